namespace RaptorAudio
{
	using System;
	using System.IO;

	/// <summary>
	/// Takes a track's PCM (44.1 kHz, 16-bit, stereo, little-endian) and writes it in one format.
	/// Here: a header, then the samples as they come (byte-swapped when mboolBigEndian); the header
	/// is written again with the real sizes at Close.
	/// </summary>
	public abstract class AudioWriter
	{
		protected Stream moStream;
		protected bool mboolBigEndian = false;
		protected long mlData = 0;

		protected AudioWriter(Stream foStream)
		{
			moStream = foStream;
		}

		public virtual void Write(byte[] fbBuffer,int fiOffset,int fiCount)
		{
			if(mboolBigEndian)
			{
				byte[] lbSwap = new byte[fiCount];
				for(int liIdx=0;liIdx+1<fiCount;liIdx+=2)
				{
					lbSwap[liIdx] = fbBuffer[fiOffset+liIdx+1];
					lbSwap[liIdx+1] = fbBuffer[fiOffset+liIdx];
				}
				fbBuffer = lbSwap;
				fiOffset = 0;
			}
			moStream.Write(fbBuffer,fiOffset,fiCount);
			mlData += fiCount;
		}

		/// <summary>
		/// Finishes the file, or with fboolCancel only stops and closes it (the caller deletes it).
		/// </summary>
		public virtual void Close(bool fboolCancel)
		{
			if(!fboolCancel)
			{
				moStream.Seek(0,SeekOrigin.Begin);
				WriteHeader();
			}
			moStream.Close();
		}

		protected virtual void WriteHeader()
		{
		}

		/// <summary>
		/// A map value compared without case: the maps hold "true" or "True", "Fast" ...
		/// </summary>
		protected static bool Is(Object foValue,String fsWanted)
		{
			return fsWanted.Equals((String)foValue,StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// A map value as a number.
		/// </summary>
		protected static int Value(Object foValue)
		{
			return Int32.Parse((String)foValue);
		}

		/// <summary>
		/// Writes fiBytes bytes of flValue, high byte first.
		/// </summary>
		protected void WriteBE(long flValue,int fiBytes)
		{
			for(int liIdx=fiBytes-1;liIdx>=0;liIdx--)
				moStream.WriteByte((byte)(flValue >> (8*liIdx)));
		}
	}

	/// <summary>
	/// A PCM format, with the fields of the RIFF fmt chunk.
	/// </summary>
	public class WaveFormat
	{
		public short wFormatTag = 1;
		public short nChannels;
		public int nSamplesPerSec;
		public int nAvgBytesPerSec;
		public short nBlockAlign;
		public short wBitsPerSample;

		public WaveFormat(int fiRate,int fiBits,int fiChannels)
		{
			nChannels = (short)fiChannels;
			nSamplesPerSec = fiRate;
			wBitsPerSample = (short)fiBits;
			nBlockAlign = (short)(fiChannels*fiBits/8);
			nAvgBytesPerSec = fiRate*nBlockAlign;
		}
	}
}
