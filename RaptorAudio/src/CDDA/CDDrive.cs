namespace RaptorAudio.CDDA
{
	using System;
	using System.Windows.Forms;
	using CDROM;

	public delegate void CdDataReadEventHandler(object sender,DataReadEventArgs ea);
	public delegate void CdReadProgressEventHandler(object sender,ReadProgressEventArgs ea);

	public class DataReadEventArgs : EventArgs
	{
		public byte[] Data;
		public UInt32 DataSize;

		public DataReadEventArgs(byte[] fbData,UInt32 fiSize)
		{
			Data = fbData;
			DataSize = fiSize;
		}
	}

	public class ReadProgressEventArgs : EventArgs
	{
		public UInt64 Bytes2Read,BytesRead;
		/// <summary>
		/// Set by the handler to stop the read.
		/// </summary>
		public bool CancelRead;

		public ReadProgressEventArgs(UInt64 fiBytes2Read,UInt64 fiBytesRead)
		{
			Bytes2Read = fiBytes2Read;
			BytesRead = fiBytesRead;
		}
	}

	/// <summary>
	/// A CD drive: its disc's tracks, audio extraction, the tray, and the CDDB query.
	/// </summary>
	public class CDDrive
	{
		/// <summary>
		/// Sectors read at a time.
		/// </summary>
		private const int READ_SECTORS = 26;
		internal CdRomDevice moDevice;
		internal TocEntry[] moToc;
		private Timer moTimer = new Timer();
		private bool mboolPresent;

		/// <summary>
		/// Raised on the UI thread when the open drive's disc comes or goes.
		/// </summary>
		public event EventHandler CDInserted,CDRemoved;

		public CDDrive()
		{
			moTimer.Interval = 500;
			moTimer.Tick += new EventHandler(CheckMedia);
		}

		public static char[] GetCDDriveLetters()
		{
			return CdRomDevice.GetLetters();
		}

		public static String GetDriveName(char fcDrive)
		{
			return CdRomDevice.GetName(fcDrive);
		}

		public bool Open(char fcDrive)
		{
			moToc = null;
			moDevice = CdRomDevice.Open(fcDrive);
			// The poll runs only while a drive is open.
			moTimer.Enabled = moDevice != null;
			if(moDevice == null)
				return false;
			mboolPresent = moDevice.MediaPresent();
			return true;
		}

		private void CheckMedia(object sender,EventArgs e)
		{
			bool lboolPresent = moDevice.MediaPresent();
			if(lboolPresent == mboolPresent)
				return;
			mboolPresent = lboolPresent;
			EventHandler loEvent = lboolPresent ? CDInserted : CDRemoved;
			if(loEvent != null)
				loEvent(this,EventArgs.Empty);
		}

		/// <summary>
		/// Reads the table of contents; false with no disc.
		/// </summary>
		public bool Refresh()
		{
			moToc = moDevice.ReadToc();
			return moToc != null;
		}

		public int GetNumTracks()
		{
			return moToc == null ? 0 : moToc.Length - 1;
		}

		public int GetNumAudioTracks()
		{
			int liCount = 0;
			for(int li = 1;li <= GetNumTracks();li++)
				if(IsAudioTrack(li))
					liCount++;
			return liCount;
		}

		public bool IsAudioTrack(int fiTrack)
		{
			return moToc[fiTrack-1].Audio;
		}

		/// <summary>
		/// The track's size in bytes: its sectors times 2352.
		/// </summary>
		public UInt32 TrackSize(int fiTrack)
		{
			return (UInt32)((moToc[fiTrack].Start - moToc[fiTrack-1].Start) * CdRomDevice.SECTOR);
		}

		public bool IsEjected()
		{
			// A drive that did not open has no tray to read.
			return moDevice != null && moDevice.IsTrayOut();
		}

		public void EjectCD()
		{
			if(moDevice != null)
				moDevice.Eject();
		}

		public void LoadCD()
		{
			moDevice.Load();
		}

		public void LockCD()
		{
			moDevice.Lock(true);
		}

		public void UnLockCD()
		{
			moDevice.Lock(false);
		}

		/// <summary>
		/// Reads a track in chunks, giving each to foData and then the progress to foProgress,
		/// which may cancel. Returns the bytes read, or -1 on a read error.
		/// </summary>
		public int ReadTrack(int fiTrack,CdDataReadEventHandler foData,CdReadProgressEventHandler foProgress)
		{
			int liEnd = moToc[fiTrack].Start;
			UInt64 llRead = 0;
			for(int liSector = moToc[fiTrack-1].Start;liSector < liEnd;liSector += READ_SECTORS)
			{
				int liCount = Math.Min(READ_SECTORS,liEnd - liSector);
				byte[] lbData = new byte[liCount * CdRomDevice.SECTOR];
				if(!moDevice.ReadSectors(liSector,liCount,lbData))
					return -1;
				llRead += (UInt64)lbData.Length;
				foData(this,new DataReadEventArgs(lbData,(UInt32)lbData.Length));
				ReadProgressEventArgs loProgress = new ReadProgressEventArgs(TrackSize(fiTrack),llRead);
				foProgress(this,loProgress);
				if(loProgress.CancelRead)
					break;
			}
			return (int)llRead;
		}

		/// <summary>
		/// The CDDB query "discid ntracks offset... seconds", offsets in frames counting the
		/// 150-frame lead-in.
		/// </summary>
		public String GetCDDBQuery()
		{
			int liTracks = GetNumTracks(),liSum = 0;
			String lsOffsets = "";
			for(int li = 0;li < liTracks;li++)
			{
				int liOffset = moToc[li].Start + 150;
				lsOffsets += " " + liOffset;
				for(int liSec = liOffset / 75;liSec > 0;liSec /= 10)
					liSum += liSec % 10;
			}
			int liSeconds = (moToc[liTracks].Start + 150) / 75;
			int liLength = liSeconds - (moToc[0].Start + 150) / 75;
			return String.Format("{0:x8} {1}{2} {3}",(liSum % 255) << 24 | liLength << 8 | liTracks,liTracks,lsOffsets,liSeconds);
		}
	}
}
