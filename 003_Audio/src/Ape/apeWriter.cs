namespace RaptorAudio.Ape
{
	using System;
	using System.IO;
	using System.Text;
	using MonkeyAudio;
	using UI;

	/// <summary>
	/// Monkey's Audio: opens the file by name, has the codec write it at the map's level (0-4 as
	/// 1000-5000), then adds an APEv2 tag at the end.
	/// </summary>
	public class apeWriter : AudioWriter
	{
		private APECompress moCompress;
		private ID3v2 moTag;

		public apeWriter(String fsName,ID3v2 foTag,APEOptionMap foOptions)
			: base(new FileStream(fsName,FileMode.Create,FileAccess.Write))
		{
			moTag = foTag;
			moCompress = new APECompress(moStream,44100,16,2,(Value(foOptions[APEOptionMap.COMPRESSION])+1)*1000);
		}

		public override void Write(byte[] fbBuffer,int fiOffset,int fiCount)
		{
			moCompress.AddData(fbBuffer,fiOffset,fiCount);
		}

		public override void Close(bool fboolCancel)
		{
			if(!fboolCancel)
			{
				moCompress.Finish();
				WriteTag();
			}
			moStream.Close();
		}

		/// <summary>
		/// APEv2 tag, footer only: the items (size, flags, key, 0, UTF-8 value), then APETAGEX.
		/// </summary>
		private void WriteTag()
		{
			String[] lsaItems = new String[]{"Artist",moTag.Artist,"Album",moTag.Album,"Title",moTag.Title,"Genre",moTag.Genre,"Year",moTag.Year,"Track",moTag.Track};
			MemoryStream loItems = new MemoryStream();
			BinaryWriter loOut = new BinaryWriter(loItems);
			int liCount = 0;
			for(int liIdx=0;liIdx<lsaItems.Length;liIdx+=2)
			{
				if(lsaItems[liIdx+1] == null || lsaItems[liIdx+1].Length == 0)
					continue;
				byte[] lbValue = Encoding.UTF8.GetBytes(lsaItems[liIdx+1]);
				loOut.Write(lbValue.Length);
				loOut.Write(0);
				loOut.Write(Encoding.ASCII.GetBytes(lsaItems[liIdx]+"\0"));
				loOut.Write(lbValue);
				liCount++;
			}
			int liSize = (int)loItems.Length+32;//items and footer
			loOut.Write("APETAGEX".ToCharArray());
			loOut.Write(2000);
			loOut.Write(liSize);
			loOut.Write(liCount);
			loOut.Write(0);
			loOut.Write(new byte[8]);
			loItems.WriteTo(moStream);
		}
	}
}
