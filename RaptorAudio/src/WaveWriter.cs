/*
 * Writes a canonical RIFF WAVE header from a WaveFormat at construction, ahead of the PCM the base
 * writer appends.
 */
namespace RaptorAudio
{
	using System;
	using System.IO;

	/// <summary>
	/// RIFF WAVE: a 44-byte header (RIFF, fmt, data), then the PCM as it comes.
	/// </summary>
	public class WaveWriter : AudioWriter
	{
		private WaveFormat moFormat;

		public WaveWriter(Stream foStream,WaveFormat foFormat) : base(foStream)
		{
			moFormat = foFormat;
			WriteHeader();
		}

		/// <summary>
		/// RIFF size is 36 + mlData: the 44 header bytes minus the 8 of the RIFF id and size field,
		/// plus the data. BinaryWriter writes these ASCII ids one byte per char.
		/// </summary>
		protected override void WriteHeader()
		{
			BinaryWriter loOut = new BinaryWriter(moStream);
			loOut.Write("RIFF".ToCharArray());
			loOut.Write((int)(36+mlData));
			loOut.Write("WAVEfmt ".ToCharArray());
			loOut.Write(16);
			loOut.Write(moFormat.wFormatTag);
			loOut.Write(moFormat.nChannels);
			loOut.Write(moFormat.nSamplesPerSec);
			loOut.Write(moFormat.nAvgBytesPerSec);
			loOut.Write(moFormat.nBlockAlign);
			loOut.Write(moFormat.wBitsPerSample);
			loOut.Write("data".ToCharArray());
			loOut.Write((int)mlData);
			loOut.Flush();
		}
	}
}
