namespace RaptorAudio.Ape
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using UI;

	/// <summary>
	/// Monkey's Audio: the PCM goes into a temporary WAV file, which Debian's jmac compresses into
	/// the file named at Close, at the map's level (0-4 as jmac's c1-c5); then an APEv2 tag is
	/// added at the end. The temporary file is always deleted.
	/// </summary>
	public class apeWriter : WaveWriter
	{
		private String msName,msWave;
		private ID3v2 moTag;
		private int miLevel;

		// jmac takes its input by the .wav ending.
		public apeWriter(String fsName,ID3v2 foTag,APEOptionMap foOptions)
			: this(fsName,Path.Combine(Path.GetTempPath(),Path.GetRandomFileName()+".wav"),foTag,foOptions)
		{
		}

		private apeWriter(String fsName,String fsWave,ID3v2 foTag,APEOptionMap foOptions)
			: base(new FileStream(fsWave,FileMode.Create,FileAccess.Write),new WaveFormat(44100,16,2))
		{
			// The program's names have backslashes, which jmac would keep in the name; Mono's own file
			// calls map them, so they become the system's separator.
			msName = fsName.Replace('\\',Path.DirectorySeparatorChar);
			msWave = fsWave;
			moTag = foTag;
			miLevel = Value(foOptions[APEOptionMap.COMPRESSION])+1;
		}

		public override void Close(bool fboolCancel)
		{
			base.Close(fboolCancel);
			if(!fboolCancel)
			{
				ProcessStartInfo loInfo = new ProcessStartInfo("jmac","c"+miLevel+" "+FfmpegWriter.Quote(msWave)+" "+FfmpegWriter.Quote(msName));
				loInfo.UseShellExecute = false;
				Process.Start(loInfo).WaitForExit();
				moStream = new FileStream(msName,FileMode.Append,FileAccess.Write);
				WriteTag();
				moStream.Close();
			}
			File.Delete(msWave);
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
