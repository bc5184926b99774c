// Stands in for the CD-ROM drive device. The drives are the one-letter folders under the folder
// named by the environment variable RAPTOR_CDROM (none when it is unset); a file "X.name" beside
// folder X holds the drive's name. The files in a drive's folder, in name order, are its disc:
// a WAV (44.1 kHz, 16-bit, stereo PCM) is an audio track holding the WAV's data, any other file
// a data track holding the file's bytes; no file, no disc. Audio play is silent: the position
// is kept by the clock.
namespace CDROM
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	/// <summary>
	/// One table of contents entry: the start sector and the audio flag. The last is the lead-out.
	/// </summary>
	public class TocEntry
	{
		public int Start;
		public bool Audio;
		internal String File;
		internal long Offset,Length;
	}

	public class CdRomDevice
	{
		public const int SECTOR = 2352;
		private static Dictionary<String,CdRomDevice> moDevices = new Dictionary<String,CdRomDevice>();
		private String msPath;
		private bool mboolTrayOut,mboolLocked,mboolPlaying,mboolPaused;
		private int miFrom,miTo,miPos;
		private DateTime mdtStart;

		public int Volume = 65535;

		private static String Root()
		{
			return Environment.GetEnvironmentVariable("RAPTOR_CDROM");
		}

		public static char[] GetLetters()
		{
			List<char> loLetters = new List<char>();
			if(Root() != null && Directory.Exists(Root()))
				foreach(String lsDir in Directory.GetDirectories(Root()))
					if(Path.GetFileName(lsDir).Length == 1)
						loLetters.Add(Path.GetFileName(lsDir)[0]);
			loLetters.Sort();
			return loLetters.ToArray();
		}

		public static String GetName(char fcLetter)
		{
			String lsFile = Path.Combine(Root(),fcLetter+".name");
			return File.Exists(lsFile) ? File.ReadAllText(lsFile).Trim() : null;
		}

		/// <summary>
		/// The device of a drive folder, the same one each time; null when there is no such drive.
		/// </summary>
		public static CdRomDevice Open(char fcLetter)
		{
			if(Array.IndexOf(GetLetters(),fcLetter) < 0)
				return null;
			String lsPath = Path.Combine(Root(),fcLetter+"");
			if(!moDevices.ContainsKey(lsPath))
			{
				moDevices[lsPath] = new CdRomDevice();
				moDevices[lsPath].msPath = lsPath;
			}
			return moDevices[lsPath];
		}

		public bool IsTrayOut()
		{
			return mboolTrayOut;
		}

		public bool MediaPresent()
		{
			return !mboolTrayOut && Directory.Exists(msPath) && Directory.GetFiles(msPath).Length > 0;
		}

		/// <summary>
		/// Opens the tray, unless locked; play stops.
		/// </summary>
		public bool Eject()
		{
			if(mboolLocked)
				return false;
			StopAudio();
			mboolTrayOut = true;
			return true;
		}

		public void Load()
		{
			mboolTrayOut = false;
		}

		public void Lock(bool fboolLock)
		{
			mboolLocked = fboolLock;
		}

		/// <summary>
		/// The tracks and then the lead-out; null with no disc.
		/// </summary>
		public TocEntry[] ReadToc()
		{
			if(!MediaPresent())
				return null;
			String[] lsaFiles = Directory.GetFiles(msPath);
			Array.Sort(lsaFiles,StringComparer.Ordinal);
			TocEntry[] loToc = new TocEntry[lsaFiles.Length+1];
			int liStart = 0;
			for(int li = 0;li < lsaFiles.Length;li++)
			{
				TocEntry loEntry = loToc[li] = new TocEntry();
				loEntry.File = lsaFiles[li];
				loEntry.Start = liStart;
				using(BinaryReader loReader = new BinaryReader(File.OpenRead(lsaFiles[li])))
				{
					loEntry.Length = loReader.BaseStream.Length;
					loEntry.Audio = lsaFiles[li].ToLower().EndsWith(".wav");
					// Walks the RIFF chunks to the "data" chunk.
					for(long llPos = 12;loEntry.Audio && llPos + 8 <= loEntry.Length;)
					{
						loReader.BaseStream.Position = llPos;
						String lsId = Encoding.ASCII.GetString(loReader.ReadBytes(4));
						long llSize = loReader.ReadUInt32();
						if(lsId == "data")
						{
							loEntry.Offset = llPos + 8;
							loEntry.Length = Math.Min(llSize,loEntry.Length - llPos - 8);
							break;
						}
						llPos += 8 + llSize + (llSize & 1);
					}
				}
				liStart += (int)((loEntry.Length + SECTOR - 1) / SECTOR);
			}
			loToc[lsaFiles.Length] = new TocEntry();
			loToc[lsaFiles.Length].Start = liStart;
			return loToc;
		}

		/// <summary>
		/// Reads raw sectors into the buffer; a track's last sector is padded with zeros. False
		/// with no disc or past the lead-out.
		/// </summary>
		public bool ReadSectors(int fiSector,int fiCount,byte[] fbBuffer)
		{
			TocEntry[] loToc = ReadToc();
			if(loToc == null || fiSector < 0 || fiSector + fiCount > loToc[loToc.Length-1].Start)
				return false;
			Array.Clear(fbBuffer,0,fiCount * SECTOR);
			for(int li = 0;li < loToc.Length-1;li++)
			{
				int liFrom = Math.Max(fiSector,loToc[li].Start);
				int liTo = Math.Min(fiSector + fiCount,loToc[li+1].Start);
				if(liFrom >= liTo)
					continue;
				long llSkip = (long)(liFrom - loToc[li].Start) * SECTOR;
				using(FileStream loStream = File.OpenRead(loToc[li].File))
				{
					loStream.Position = loToc[li].Offset + llSkip;
					int liLeft = (int)Math.Min((liTo - liFrom) * SECTOR,loToc[li].Length - llSkip);
					int liAt = (liFrom - fiSector) * SECTOR,liRead;
					while(liLeft > 0 && (liRead = loStream.Read(fbBuffer,liAt,liLeft)) > 0)
					{
						liAt += liRead;
						liLeft -= liRead;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Plays the sectors from fiFrom up to fiTo; false with no disc.
		/// </summary>
		public bool PlayAudio(int fiFrom,int fiTo)
		{
			if(!MediaPresent())
				return false;
			miFrom = miPos = fiFrom;
			miTo = fiTo;
			mdtStart = DateTime.Now;
			mboolPlaying = true;
			mboolPaused = false;
			return true;
		}

		public void PauseAudio()
		{
			miPos = GetPosition();
			mboolPaused = true;
		}

		public void ResumeAudio()
		{
			if(mboolPaused)
				PlayAudio(miPos,miTo);
		}

		public void StopAudio()
		{
			miPos = GetPosition();
			mboolPlaying = false;
		}

		/// <summary>
		/// The sector being played; after play it stays where play ended.
		/// </summary>
		public int GetPosition()
		{
			if(mboolPlaying && !mboolPaused)
				return Math.Min(miTo,miFrom + (int)((DateTime.Now - mdtStart).TotalSeconds * 75));
			return miPos;
		}

		/// <summary>
		/// True from play until stopped or at the end, paused included.
		/// </summary>
		public bool IsPlaying()
		{
			return mboolPlaying && GetPosition() < miTo;
		}
	}
}
