namespace RaptorAudio
{
	using System;
	using System.IO;

	/// <summary>
	/// AIFF for 44.1 kHz 16-bit stereo: FORM, COMM and SSND chunks, samples big-endian.
	/// </summary>
	public class AiffWriter : AudioWriter
	{
		// 44100 as an 80-bit IEEE extended number.
		private static byte[] RATE = new byte[]{0x40,0x0E,0xAC,0x44,0,0,0,0,0,0};

		public AiffWriter(Stream foStream) : base(foStream)
		{
			mboolBigEndian = true;
			WriteHeader();
		}

		protected override void WriteHeader()
		{
			WriteBE(0x464F524D,4);//FORM
			WriteBE(46+mlData,4);
			WriteBE(0x41494646,4);//AIFF
			WriteBE(0x434F4D4D,4);//COMM
			WriteBE(18,4);
			WriteBE(2,2);
			WriteBE(mlData/4,4);
			WriteBE(16,2);
			moStream.Write(RATE,0,RATE.Length);
			WriteBE(0x53534E44,4);//SSND
			WriteBE(8+mlData,4);
			WriteBE(0,8);//offset and block size
		}
	}
}
