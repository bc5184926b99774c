namespace RaptorAudio
{
	using System;
	using System.IO;
	using System.Text;

	/// <summary>
	/// A track's tag fields. WriteID3ToStream writes them as an ID3v2.3 tag (UTF-16 text frames,
	/// blank fields left out); the other writers put them in their own tags.
	/// </summary>
	public class ID3v2
	{
		public String Artist,Album,Title,Genre,Year,Track;

		public void WriteID3ToStream(Stream foStream)
		{
			String[] lsaFrames = new String[]{"TPE1",Artist,"TALB",Album,"TIT2",Title,"TCON",Genre,"TYER",Year,"TRCK",Track};
			MemoryStream loFrames = new MemoryStream();
			for(int liIdx=0;liIdx<lsaFrames.Length;liIdx+=2)
			{
				if(lsaFrames[liIdx+1] == null || lsaFrames[liIdx+1].Length == 0)
					continue;
				byte[] lbText = Encoding.Unicode.GetBytes("\uFEFF"+lsaFrames[liIdx+1]);
				loFrames.Write(Encoding.ASCII.GetBytes(lsaFrames[liIdx]),0,4);
				WriteSize(loFrames,lbText.Length+1,8);
				loFrames.Write(new byte[]{0,0,1},0,3);//flags, UTF-16
				loFrames.Write(lbText,0,lbText.Length);
			}
			foStream.Write(new byte[]{(byte)'I',(byte)'D',(byte)'3',3,0,0},0,6);
			WriteSize(foStream,(int)loFrames.Length,7);
			loFrames.WriteTo(foStream);
		}

		/// <summary>
		/// Four bytes, high first, of fiBits bits each (7 for the tag's sync-safe size).
		/// </summary>
		private static void WriteSize(Stream foStream,int fiSize,int fiBits)
		{
			for(int liIdx=3;liIdx>=0;liIdx--)
				foStream.WriteByte((byte)((fiSize >> (fiBits*liIdx)) & ((1 << fiBits)-1)));
		}
	}
}
