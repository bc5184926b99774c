/*
 * Tests CDDrive and CDPlayer against a folder tree that RAPTOR_CDROM names. Each one-letter
 * subfolder is a drive, its files sorted by name are the tracks, and a letter.name file gives the
 * drive's name. The constructor points the variable at a fresh temporary folder, and Dispose
 * deletes that folder. Wav builds track files with a known byte layout. Pump dispatches messages
 * so that events delivered on the test thread can arrive. Sizes count in 2352-byte CD sectors, 75
 * to a second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using RaptorAudio;
using RaptorAudio.CDDA;
using Xunit;

/// <summary>
/// Shares its collection with ProgramTests, so the two never run at once while both set the
/// process-wide RAPTOR_CDROM.
/// </summary>
[Collection("CDROM")]
public class DriveTests : IDisposable
{
	private String msRoot = Path.Combine(Path.GetTempPath(),"cdrom" + Guid.NewGuid().ToString("N"));

	public DriveTests()
	{
		Environment.SetEnvironmentVariable("RAPTOR_CDROM",msRoot);
	}

	public void Dispose()
	{
		Directory.Delete(msRoot,true);
	}

	/// <summary>Writes a WAV of fiBytes data bytes (byte i = i*7) behind an odd-sized LIST chunk.</summary>
	internal static byte[] Wav(String fsPath,int fiBytes)
	{
		// The data chunk starts at byte 56: 12 for RIFF and WAVE, 24 for fmt, 12 for LIST, 8 for
		// data's own header. ProgramTests relies on this offset.
		Directory.CreateDirectory(Path.GetDirectoryName(fsPath));
		byte[] lbData = new byte[fiBytes];
		// i*7 truncated to a byte keeps the data non-zero and position-dependent, so a shifted or
		// misaligned rip fails the comparison.
		for(int li = 0;li < fiBytes;li++)
			lbData[li] = (byte)(li * 7);
		using(BinaryWriter loOut = new BinaryWriter(File.Create(fsPath)))
		{
			loOut.Write("RIFF".ToCharArray());
			// fiBytes + 48 is the file length less the 8 bytes of RIFF id and size.
			loOut.Write(fiBytes + 48);
			loOut.Write("WAVEfmt ".ToCharArray());
			loOut.Write(new byte[]{16,0,0,0,1,0,2,0,0x44,0xac,0,0,0x10,0xb1,2,0,4,0,16,0});
			loOut.Write("LIST".ToCharArray());
			// LIST declares 3 bytes but 4 follow, since RIFF pads odd-sized chunks to even; a
			// reader must skip the pad byte to reach the data header.
			loOut.Write(3);
			loOut.Write(new byte[4]);
			loOut.Write("data".ToCharArray());
			loOut.Write(fiBytes);
			loOut.Write(lbData);
		}
		return lbData;
	}

	private CDDrive Open(char fcDrive)
	{
		CDDrive loDrive = new CDDrive();
		Assert.True(loDrive.Open(fcDrive));
		return loDrive;
	}

	internal static void Pump(Func<bool> foUntil)
	{
		// Waits up to five seconds, dispatching queued messages so timer ticks and posted calls on
		// this thread can run; the last assertion fails if time ran out.
		DateTime ldtEnd = DateTime.Now.AddSeconds(5);
		while(!foUntil() && DateTime.Now < ldtEnd)
		{
			Application.DoEvents();
			Thread.Sleep(20);
		}
		Assert.True(foUntil());
	}

	[Fact]
	public void ListsDrivesWithNames()
	{
		// Only single-letter folders are drives, listed sorted, so notes is ignored. E.name's
		// trailing newline is trimmed, and D, with no name file, gives null.
		Directory.CreateDirectory(Path.Combine(msRoot,"E"));
		Directory.CreateDirectory(Path.Combine(msRoot,"D"));
		Directory.CreateDirectory(Path.Combine(msRoot,"notes"));
		File.WriteAllText(Path.Combine(msRoot,"E.name"),"DVD-RW\n");
		Assert.Equal(new char[]{'D','E'},CDDrive.GetCDDriveLetters());
		Assert.Null(CDDrive.GetDriveName('D'));
		Assert.Equal("DVD-RW",CDDrive.GetDriveName('E'));
		Assert.False(new CDDrive().Open('F'));
		// Without the variable no drives are listed; it is set back afterwards.
		Environment.SetEnvironmentVariable("RAPTOR_CDROM",null);
		Assert.Empty(CDDrive.GetCDDriveLetters());
		Environment.SetEnvironmentVariable("RAPTOR_CDROM",msRoot);
	}

	[Fact]
	public void ReadsTocOfMixedEmptyAndDataOnlyDiscs()
	{
		// Names sort 1, 2, 3: a data file between two WAVs, the last WAV not a whole sector.
		Wav(msRoot + "/D/1.wav",2352 * 75);
		File.WriteAllBytes(msRoot + "/D/2.bin",new byte[2353]);
		Wav(msRoot + "/D/3.wav",2352 + 4);
		CDDrive loDrive = Open('D');
		Assert.True(loDrive.Refresh());
		Assert.Equal(3,loDrive.GetNumTracks());
		Assert.Equal(2,loDrive.GetNumAudioTracks());
		Assert.False(loDrive.IsAudioTrack(2));
		// Sizes round up to whole sectors: 75 sectors give 176400, while the 2353-byte data file
		// and the 2356 data bytes of 3.wav each need 2 sectors, so 4704.
		Assert.Equal(new uint[]{176400,4704,4704},new uint[]{loDrive.TrackSize(1),loDrive.TrackSize(2),loDrive.TrackSize(3)});

		Directory.CreateDirectory(msRoot + "/E");
		// An empty drive folder reads as no disc, but one holding only a non-WAV file is a disc
		// with no audio tracks.
		Assert.False(Open('E').Refresh());
		File.WriteAllText(msRoot + "/E/readme.txt","data");
		CDDrive loData = Open('E');
		Assert.True(loData.Refresh());
		Assert.Equal(0,loData.GetNumAudioTracks());
	}

	[Fact]
	public void GivesCddbQuery()
	{
		for(int li = 1;li <= 3;li++)
			Wav(msRoot + "/D/" + li + ".wav",176400 * (li + 3));
		CDDrive loDrive = Open('D');
		loDrive.Refresh();
		// Tracks of 4, 5 and 6 s are 300, 375 and 450 frames; from 150 they start at 150, 450 and
		// 825, and the disc ends at 1275 frames, 17 s. The ID sums the digits of the start seconds
		// 2, 6 and 11 to 10 (0a), then adds 17 − 2 = 15 (000f) and 3 tracks (03).
		Assert.Equal("0a000f03 3 150 450 825 17",loDrive.GetCDDBQuery());
	}

	[Fact]
	public void RipsTrackByteForByteAndCancels()
	{
		Wav(msRoot + "/D/1.wav",2352 * 10);
		byte[] lbWav = Wav(msRoot + "/D/2.wav",2352 * 60 + 100);
		CDDrive loDrive = Open('D');
		loDrive.Refresh();
		MemoryStream loRip = new MemoryStream();
		List<ulong> loProgress = new List<ulong>();
		int liRead = loDrive.ReadTrack(2,(s,e) => loRip.Write(e.Data,0,(int)e.DataSize),(s,e) => { loProgress.Add(e.BytesRead * 100 / e.Bytes2Read); });
		byte[] lbRip = loRip.ToArray();
		// 2352 × 60 + 100 bytes fill 61 sectors; the last is padded with 2252 zero bytes, checked
		// below.
		Assert.Equal(2352 * 61,liRead);
		Assert.Equal(lbRip.Length,liRead);
		Assert.Equal(lbWav,new ArraySegment<byte>(lbRip,0,lbWav.Length));
		Assert.All(new ArraySegment<byte>(lbRip,lbWav.Length,2352 - 100),b => Assert.Equal(0,b));
		// Reads go 26 sectors at a time, 26 + 26 + 9: progress 26/61 and 52/61 truncate to 42 and
		// 85, then 100.
		Assert.Equal(new ulong[]{42,85,100},loProgress.ToArray());

		loRip.SetLength(0);
		// Cancelling in the first progress call stops after that first 26-sector block.
		Assert.Equal(2352 * 26,loDrive.ReadTrack(2,(s,e) => loRip.Write(e.Data,0,(int)e.DataSize),(s,e) => e.CancelRead = true));
		Assert.Equal(2352 * 26,loRip.Length);

		loDrive.EjectCD();
		// Reading an ejected drive returns a negative count rather than throwing.
		Assert.True(loDrive.ReadTrack(1,(s,e) => {},(s,e) => {}) < 0);
	}

	[Fact]
	public void EjectsLoadsLocksAndNoticesDiscChanges()
	{
		Wav(msRoot + "/D/1.wav",2352);
		CDDrive loDrive = Open('D');
		List<String> loEvents = new List<String>();
		int liThread = Thread.CurrentThread.ManagedThreadId;
		loDrive.CDInserted += (s,e) => loEvents.Add("in" + (Thread.CurrentThread.ManagedThreadId == liThread));
		loDrive.CDRemoved += (s,e) => loEvents.Add("out" + (Thread.CurrentThread.ManagedThreadId == liThread));

		// While the drive is locked, Eject leaves the disc in.
		loDrive.LockCD();
		loDrive.EjectCD();
		Assert.False(loDrive.IsEjected());
		loDrive.UnLockCD();
		loDrive.EjectCD();
		Assert.True(loDrive.IsEjected());
		Assert.False(loDrive.Refresh());
		Pump(() => loEvents.Count == 1);
		loDrive.LoadCD();
		Assert.True(loDrive.Refresh());
		Pump(() => loEvents.Count == 2);

		// Moving the only track out of the drive folder counts as removal, and moving it back
		// counts as insertion. Every event, ejects included, arrives on the test thread.
		File.Move(msRoot + "/D/1.wav",msRoot + "/1.wav");
		Pump(() => loEvents.Count == 3);
		File.Move(msRoot + "/1.wav",msRoot + "/D/1.wav");
		Pump(() => loEvents.Count == 4);
		Assert.Equal(new String[]{"outTrue","inTrue","outTrue","inTrue"},loEvents.ToArray());
	}

	[Fact]
	public void PlaysPausesSeeksAndMovesOn()
	{
		// Track 1 is 2 s plus 30 sectors (0.4 s); whole seconds are kept, so it is 2 s.
		Wav(msRoot + "/D/1.wav",176400 * 2 + 2352 * 30);
		Wav(msRoot + "/D/2.wav",176400 * 3);
		CDDrive loDrive = Open('D');
		loDrive.Refresh();
		CDPlayer loPlayer = new CDPlayer(loDrive);
		Assert.Equal(0,loPlayer.GetCurrentTrack());
		loPlayer.SetVolume(1234);
		// A second player on the same drive reads 1234, so the volume outlives the player object.
		Assert.Equal(1234,new CDPlayer(loDrive).GetVolume());

		// Track 1 lists as 2 s: the handler sees 1 and 2, then moves to track 2.
		List<String> loCalls = new List<String>();
		int liThread = Thread.CurrentThread.ManagedThreadId;
		PlayEventHandler loHandler = s =>
		{
			Assert.Equal(liThread,Thread.CurrentThread.ManagedThreadId);
			loCalls.Add(loPlayer.GetCurrentTrack() + ":" + s);
			return loPlayer.GetCurrentTrack() == 1 && s == 2 ? 2 : 0;
		};
		loPlayer.Play(1,loHandler,1);
		Pump(() => loCalls.Contains("2:0"));
		Assert.Equal(new String[]{"1:1","1:2","2:0"},loCalls.ToArray());
		Assert.True(loPlayer.IsPlaying());

		// Seek to the last second, pause there for over a second, resume to the end.
		loPlayer.Play(2,loHandler,2);
		loPlayer.Pause();
		Assert.True(loPlayer.IsPaused());
		// Paused for over a second with no new 2:3 call: the position does not move while paused.
		Thread.Sleep(1200);
		Application.DoEvents();
		Assert.Equal("2:2",loCalls[loCalls.Count-1]);
		loPlayer.Pause();
		Assert.False(loPlayer.IsPaused());
		Pump(() => !loPlayer.IsPlaying());
		Assert.Equal("2:3",loCalls[loCalls.Count-1]);

		// Stop keeps the current track.
		loPlayer.Play(2,loHandler,0);
		loPlayer.Stop();
		Assert.False(loPlayer.IsPlaying());
		Assert.Equal(2,loPlayer.GetCurrentTrack());
	}
}
