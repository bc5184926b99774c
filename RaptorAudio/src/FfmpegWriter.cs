namespace RaptorAudio
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Threading;
	using UI;

	/// <summary>
	/// Hands the PCM to Debian's ffmpeg, a child process reading raw s16le 44.1 kHz stereo on its
	/// stdin, with the tag fields as metadata. Its output goes into the stream as it comes, or, for
	/// muxers that seek back to finish their header (fboolSeek), into a temp file that Close copies
	/// into the stream.
	/// </summary>
	public abstract class FfmpegWriter : AudioWriter
	{
		private Process moProcess;
		private Stream moInput;
		private Thread moPump;
		private String msFile;

		protected FfmpegWriter(Stream foStream,bool fboolSeek,ID3v2 foTag,String fsArgs) : base(foStream)
		{
			msFile = fboolSeek ? Path.GetTempFileName() : null;
			String[] lsaTags = new String[]{"artist",foTag.Artist,"album",foTag.Album,"title",foTag.Title,"genre",foTag.Genre,"date",foTag.Year,"track",foTag.Track};
			String lsArgs = "-v error -f s16le -ar 44100 -ac 2 -i pipe:0 "+fsArgs;
			for(int liIdx=0;liIdx<lsaTags.Length;liIdx+=2)
				if(lsaTags[liIdx+1] != null && lsaTags[liIdx+1].Length > 0)
					lsArgs += " -metadata "+Quote(lsaTags[liIdx]+"="+lsaTags[liIdx+1]);
			lsArgs += " -y "+(fboolSeek ? Quote(msFile) : "pipe:1");

			ProcessStartInfo loInfo = new ProcessStartInfo("ffmpeg",lsArgs);
			loInfo.UseShellExecute = false;
			loInfo.RedirectStandardInput = true;
			loInfo.RedirectStandardOutput = !fboolSeek;
			moProcess = Process.Start(loInfo);
			moInput = moProcess.StandardInput.BaseStream;
			if(!fboolSeek)
			{
				moPump = new Thread(new ThreadStart(Pump));
				moPump.Start();
			}
		}

		public override void Write(byte[] fbBuffer,int fiOffset,int fiCount)
		{
			moInput.Write(fbBuffer,fiOffset,fiCount);
		}

		public override void Close(bool fboolCancel)
		{
			if(fboolCancel)
				moProcess.Kill();
			else
				moInput.Close();
			moProcess.WaitForExit();
			if(moPump != null)
				moPump.Join();
			if(msFile != null)
			{
				if(!fboolCancel)
					using(FileStream loFile = File.OpenRead(msFile))
						loFile.CopyTo(moStream);
				File.Delete(msFile);
			}
			moStream.Close();
		}

		/// <summary>
		/// MONOENCODE as -ac 1, then the bitrate target's -b:a, or fsQuality for the quality target.
		/// </summary>
		protected static String Lossy(LossyOptionMap foOptions,String fsQuality)
		{
			String lsArgs = Is(foOptions[LossyOptionMap.MONOENCODE],"true") ? "-ac 1 " : "";
			return lsArgs+(Is(foOptions[LossyOptionMap.TARGETBITRATE],"true") ? "-b:a "+foOptions[LossyOptionMap.BITRATE]+"k" : fsQuality);
		}

		private void Pump()
		{
			moProcess.StandardOutput.BaseStream.CopyTo(moStream);
		}

		internal static String Quote(String fsValue)
		{
			return "\""+fsValue.Replace("\\","\\\\").Replace("\"","\\\"")+"\"";
		}
	}
}
