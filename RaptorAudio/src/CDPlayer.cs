namespace RaptorAudio
{
	using System;
	using System.Windows.Forms;
	using RaptorAudio.CDDA;
	using CDROM;

	/// <summary>
	/// Told the elapsed seconds of the playing track; a non-zero return is the next track to play.
	/// </summary>
	public delegate int PlayEventHandler(int fiSeconds);

	/// <summary>
	/// Plays a disc's tracks on the drive and reports the time once a second on the UI thread.
	/// </summary>
	public class CDPlayer
	{
		private CDDrive moDrive;
		private PlayEventHandler moHandler;
		private Timer moTimer = new Timer();
		private int miTrack,miStart,miEnd,miLength,miLast;
		private bool mboolPaused;

		public CDPlayer(CDDrive foDrive)
		{
			moDrive = foDrive;
			moTimer.Interval = 200;
			moTimer.Tick += new EventHandler(Tick);
		}

		/// <summary>
		/// Plays the track from fiStart seconds to its end.
		/// </summary>
		public void Play(int fiTrack,PlayEventHandler foHandler,int fiStart)
		{
			miTrack = fiTrack;
			moHandler = foHandler;
			miStart = moDrive.moToc[fiTrack-1].Start;
			miEnd = moDrive.moToc[fiTrack].Start;
			miLength = (int)(moDrive.TrackSize(fiTrack) / 176400);
			miLast = -1;
			mboolPaused = false;
			moTimer.Enabled = moDrive.moDevice.PlayAudio(miStart + fiStart * 75,miEnd);
		}

		private void Tick(object sender,EventArgs e)
		{
			CdRomDevice loDevice = moDrive.moDevice;
			int liPos = loDevice.GetPosition();
			bool lboolEnd = liPos >= miEnd;
			// Play stopped short of the end, as by an eject.
			if(!lboolEnd && !loDevice.IsPlaying())
			{
				Stop();
				return;
			}
			int liSeconds = lboolEnd ? miLength : Math.Min((liPos - miStart) / 75,miLength);
			if(liSeconds != miLast)
			{
				miLast = liSeconds;
				int liNext = moHandler(liSeconds);
				if(liNext != 0)
				{
					Play(liNext,moHandler,0);
					return;
				}
			}
			if(lboolEnd)
				Stop();
		}

		public void Stop()
		{
			moTimer.Stop();
			mboolPaused = false;
			// The drive may have failed to open since.
			if(moDrive.moDevice != null)
				moDrive.moDevice.StopAudio();
		}

		/// <summary>
		/// Pauses play, or resumes it when paused.
		/// </summary>
		public void Pause()
		{
			if(mboolPaused)
				moDrive.moDevice.ResumeAudio();
			else if(IsPlaying())
				moDrive.moDevice.PauseAudio();
			else
				return;
			mboolPaused = !mboolPaused;
		}

		public bool IsPaused()
		{
			return mboolPaused;
		}

		public bool IsPlaying()
		{
			return moTimer.Enabled;
		}

		public int GetCurrentTrack()
		{
			return miTrack;
		}

		public int GetVolume()
		{
			return moDrive.moDevice.Volume;
		}

		public void SetVolume(int fiVolume)
		{
			moDrive.moDevice.Volume = fiVolume;
		}
	}
}
