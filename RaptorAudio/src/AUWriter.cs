namespace RaptorAudio
{
	using System;
	using System.IO;

	/// <summary>
	/// Sun .au: a 24-byte header (16-bit linear, 44.1 kHz, stereo), samples big-endian.
	/// </summary>
	public class AUWriter : AudioWriter
	{
		public AUWriter(Stream foStream) : base(foStream)
		{
			mboolBigEndian = true;
			WriteHeader();
		}

		protected override void WriteHeader()
		{
			WriteBE(0x2E736E64,4);//.snd
			WriteBE(24,4);
			WriteBE(mlData,4);
			WriteBE(3,4);//16-bit linear PCM
			WriteBE(44100,4);
			WriteBE(2,4);
		}
	}
}
