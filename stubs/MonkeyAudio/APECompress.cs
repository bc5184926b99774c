// Stands in for the Monkey's Audio codec (its compressor), which no registry serves. It writes
// the Monkey's Audio descriptor and header (version 3990: the compression level, the audio
// format, the frame counts and a seek table), then the audio as it comes, not compressed.
namespace MonkeyAudio
{
	using System;
	using System.IO;

	public class APECompress
	{
		/// <summary>
		/// Blocks (sample frames) a frame, and seek table entries kept (114 minutes at 44.1 kHz).
		/// </summary>
		private const int BLOCKS = 73728, FRAMES = 4096;
		private Stream moStream;
		private int miRate,miBits,miChannels,miLevel;
		private long mlData = 0;

		/// <summary>
		/// fiLevel: 1000 fast, 2000 normal, 3000 high, 4000 extra high, 5000 insane.
		/// </summary>
		public APECompress(Stream foStream,int fiRate,int fiBits,int fiChannels,int fiLevel)
		{
			moStream = foStream;
			miRate = fiRate;
			miBits = fiBits;
			miChannels = fiChannels;
			miLevel = fiLevel;
			WriteHeader();
		}

		public void AddData(byte[] fbBuffer,int fiOffset,int fiCount)
		{
			moStream.Write(fbBuffer,fiOffset,fiCount);
			mlData += fiCount;
		}

		/// <summary>
		/// Writes the header again with the real counts; the stream is left at its end.
		/// </summary>
		public void Finish()
		{
			long llEnd = moStream.Position;
			moStream.Seek(0,SeekOrigin.Begin);
			WriteHeader();
			moStream.Seek(llEnd,SeekOrigin.Begin);
		}

		private void WriteHeader()
		{
			BinaryWriter loOut = new BinaryWriter(moStream);
			int liAlign = miChannels*miBits/8;
			long llBlocks = mlData/liAlign;
			int liFrames = (int)((llBlocks+BLOCKS-1)/BLOCKS);
			loOut.Write("MAC ".ToCharArray());
			loOut.Write((short)3990);
			loOut.Write((short)0);
			loOut.Write(52);//descriptor, header, seek table, WAV header bytes
			loOut.Write(24);
			loOut.Write(FRAMES*4);
			loOut.Write(0);
			loOut.Write((int)mlData);//audio bytes, low and high
			loOut.Write((int)(mlData >> 32));
			loOut.Write(0);
			loOut.Write(new byte[16]);//MD5
			loOut.Write((short)miLevel);
			loOut.Write((short)32);//no WAV header stored
			loOut.Write(BLOCKS);
			loOut.Write((int)(llBlocks-(liFrames-1)*(long)BLOCKS));
			loOut.Write(liFrames);
			loOut.Write((short)miBits);
			loOut.Write((short)miChannels);
			loOut.Write(miRate);
			for(int liIdx=0;liIdx<FRAMES;liIdx++)
				loOut.Write(liIdx < liFrames ? 76+FRAMES*4+liIdx*BLOCKS*liAlign : 0);
			loOut.Flush();
		}
	}
}
