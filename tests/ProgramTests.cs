/*
 * Runs RaptorForm end to end on the DriveTests folder tree; the constructor puts tracks of 4, 5
 * and 6 s on drive D. Start saves a config.xml with the FreeDB address and output folder, then
 * builds and shows the form, which reads that file. Get and Call reach private fields and methods
 * by name through reflection, so renaming a member breaks tests at run time, not at compile time.
 * Dispose needs Start to have run: it disposes the drive's timer and the form, then deletes the
 * config and the tree.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Main;
using RaptorAudio;
using UI;
using Xunit;

// The windows of all tests share Mono's one UI connection, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives RaptorForm as its Main starts it, on a disc under RAPTOR_CDROM and a config.xml beside
/// Raptor.exe.
/// </summary>
[Collection("CDROM")]
public class ProgramTests : IDisposable
{
	private String msRoot = Path.Combine(Path.GetTempPath(),"raptor" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Folder of the assembly holding RaptorForm, taken from its CodeBase URI.
	/// </summary>
	private String msConfig = Path.Combine(Path.GetDirectoryName(new Uri(typeof(RaptorForm).Assembly.CodeBase).LocalPath),"config.xml");
	private RaptorForm moForm;

	public ProgramTests()
	{
		Environment.SetEnvironmentVariable("RAPTOR_CDROM",msRoot);
		for(int li = 1;li <= 3;li++)
			DriveTests.Wav(msRoot + "/D/" + li + ".wav",176400 * (li + 3));
	}

	public void Dispose()
	{
		// The drive polls until its timer goes; the program itself ends with its window.
		Object loDrive = Get<Object>("moDrive");
		if(loDrive != null)
			((Timer)loDrive.GetType().GetField("moTimer",BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loDrive)).Dispose();
		moForm.Dispose();
		File.Delete(msConfig);
		Directory.Delete(msRoot,true);
	}

	private RaptorForm Start(String fsWebAddr)
	{
		MainOptionMap loMain = new MainOptionMap();
		loMain[MainOptionMap.WEBADDR] = fsWebAddr;
		loMain[MainOptionMap.OUTDIR] = msRoot + "/out";
		Hashtable loOptions = new Hashtable();
		loOptions[MainOptionMap.TYPE] = loMain;
		new XMLOptions().Save(loOptions,msConfig);
		moForm = new RaptorForm("app.gif");
		moForm.Show();
		return moForm;
	}

	private T Get<T>(String fsField)
	{
		return (T)typeof(RaptorForm).GetField(fsField,BindingFlags.NonPublic | BindingFlags.Instance).GetValue(moForm);
	}

	private void Call(String fsMethod,params Object[] foArgs)
	{
		// Takes the first non-public instance method with that name and argument count; among
		// overloads of equal arity, whichever reflection lists first wins.
		typeof(RaptorForm).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
			.First(lo => lo.Name == fsMethod && lo.GetParameters().Length == foArgs.Length).Invoke(moForm,foArgs);
	}

	private String Status()
	{
		return Get<Control>("moStatus").Text;
	}

	private String[] Rows()
	{
		// Each row as number, title and length joined by spaces.
		return Get<ListView>("moTracks").Items.Cast<ListViewItem>()
			.Select(lo => lo.SubItems[0].Text + " " + lo.SubItems[1].Text + " " + lo.SubItems[2].Text).ToArray();
	}

	[Fact]
	public void StartsWithTheDiscAndItsFreeDBEntry()
	{
		Start(FreeDBTests.Start());
		Assert.Equal("CDROM (D:)",Get<Control>("moCBDrives").Text);
		// Lengths follow the track sizes, for example 176400 × 4 bytes is 0:04; titles and album
		// fields come from the sample FreeDB entry.
		Assert.Equal(new[]{"01 First Tone 0:04","02 Second Tone 0:05","03 Third Tone 0:06"},Rows());
		Assert.Equal("The Sample Players|Three Short Tones|Test|2005",String.Join("|",
			new[]{"moArtistName","moAlbumName","moGenreName","moAlbumYear"}.Select(ls => Get<Control>(ls).Text)));
		Assert.Equal("CD Ready",Status());
	}

	[Fact]
	public void FailedLookupEmptyDriveAndDataDisc()
	{
		Directory.CreateDirectory(msRoot + "/E");
		Directory.CreateDirectory(msRoot + "/F");
		File.WriteAllText(msRoot + "/F/data.txt","data");
		Start("127.0.0.1:1");
		Assert.Equal("Unable to query CDDB",Status());
		Assert.Equal("02 Track2 0:05",Rows()[1]);
		Call("queryCDDBClick");
		Assert.Equal("Unable to query CDDB",Status());
		Assert.Equal(3,Rows().Length);
		// The drives list D, E and F in order; E is empty and F holds only data.
		Get<ComboBox>("moCBDrives").SelectedIndex = 1;
		Assert.Equal("No CD found",Status());
		Get<ComboBox>("moCBDrives").SelectedIndex = 2;
		Assert.Equal("Invalid Audio CD",Status());
		// A drive that has gone since the list was made: the poll, Eject and the next choice go on,
		// also where it was the last one listed.
		Directory.Delete(msRoot + "/E");
		Get<ComboBox>("moCBDrives").SelectedIndex = 1;
		Assert.Equal("CD drive could not be opened",Status());
		// Waits past a poll of the vanished drive, which must not stop the form.
		DateTime ldtPoll = DateTime.Now.AddSeconds(1);
		DriveTests.Pump(() => DateTime.Now > ldtPoll);
		Call("DriveAction_Click",null,EventArgs.Empty);
		Assert.Equal("CD drive could not be opened",Status());
		// Choosing D again restores its three rows.
		Get<ComboBox>("moCBDrives").SelectedIndex = 0;
		Assert.Equal(3,Rows().Length);
		Directory.Delete(msRoot + "/F",true);
		Get<ComboBox>("moCBDrives").SelectedIndex = 1;
		Assert.Equal("CD drive could not be opened",Status());
		Get<ComboBox>("moCBDrives").SelectedIndex = 0;
		Assert.Equal(3,Rows().Length);
	}

	[Fact]
	public void ConvertsCancelsAndReportsAnUnwritableTarget()
	{
		// Drive E: track 1 has no data bytes, track 2 one second.
		DriveTests.Wav(msRoot + "/E/1.wav",0);
		DriveTests.Wav(msRoot + "/E/2.wav",176400);
		Start("127.0.0.1:1");
		Get<Control>("moOutputTypes").Text = "WAV";
		// WAV has no encoder settings, so the settings button is off.
		Assert.False(Get<Control>("moEncodeConfig").Enabled);
		ListView loTracks = Get<ListView>("moTracks");
		loTracks.Items[1].Checked = true;
		// The menu bar takes no Convert or FreeDB click while a conversion runs.
		bool lboolMenu = true;
		Control loCancel = Get<Control>("moCancel");
		// Each time Cancel appears, the menu bar must already be disabled.
		loCancel.VisibleChanged += delegate { lboolMenu &= !loCancel.Visible || !Get<Control>("moMenuBar").Enabled; };
		Call("ConvertFilesClick");
		Assert.StartsWith("Converted 1 file(s) in ",Status());
		Assert.True(lboolMenu && Get<Control>("moMenuBar").Enabled);
		byte[] lbWav = File.ReadAllBytes(msRoot + "/out/Track2.wav");
		// Source PCM starts at byte 56 of the Wav layout and output PCM after WaveWriter's 44-byte
		// header; the bytes must match exactly.
		Assert.Equal(File.ReadAllBytes(msRoot + "/D/2.wav").Skip(56),lbWav.Skip(44));
		// A converted track is unchecked.
		Assert.False(loTracks.Items[1].Checked);
		Get<Control>("moOutputTypes").Text = "APE";
		loTracks.Items[1].Checked = true;
		Call("ConvertFilesClick");
		// An APE file begins with the four bytes "MAC ".
		Assert.Equal("MAC ",System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(msRoot + "/out/Track2.ape"),0,4));
		Get<Control>("moOutputTypes").Text = "WAV";

		// The form's cancel flag is set beforehand, so the conversion is cancelled and leaves no
		// Track1.wav.
		typeof(RaptorForm).GetField("mboolCancelConvert",BindingFlags.NonPublic | BindingFlags.Instance).SetValue(moForm,true);
		loTracks.Items[0].Checked = true;
		Call("ConvertFilesClick");
		Assert.Equal("Audio conversion canceled",Status());
		Assert.False(File.Exists(msRoot + "/out/Track1.wav"));

		// A folder where Track3.wav should go makes the output file unwritable.
		Directory.CreateDirectory(msRoot + "/out/Track3.wav");
		loTracks.Items[2].Checked = true;
		Call("ConvertFilesClick");
		Assert.StartsWith("Write permission denied on ",Status());

		// An output folder that cannot be made ends the conversion with its reason.
		Get<OptionMap>("moOptions")[MainOptionMap.OUTDIR] = msRoot + "/D/1.wav/out";
		// The output folder lies under a file, so it cannot be made; the status names the path and
		// mboolConverting is cleared.
		Call("ConvertFilesClick");
		Assert.Contains("1.wav",Status());
		Assert.False(Get<bool>("mboolConverting"));

		// A track that gives no data keeps its error, though a later track is written.
		Get<OptionMap>("moOptions")[MainOptionMap.OUTDIR] = msRoot + "/out";
		// Drive E's empty track 1 fails, yet track 2 is written: 176444 bytes, 44 of header and
		// 176400 of data.
		Get<ComboBox>("moCBDrives").SelectedIndex = 1;
		Call("ConvertFilesClick");
		Assert.Equal("There was an error reading track 1",Status());
		Assert.Equal(176444,new FileInfo(msRoot + "/out/Track2.wav").Length);
	}

	[Fact]
	public void KeepsSettingsAcrossARestart()
	{
		Start("127.0.0.1:1");
		Get<Control>("moOutputTypes").Text = "FLAC";
		// Closing saves the settings; the new form reads them back, FLAC compression still at its
		// default 5.
		moForm.Close();
		moForm = new RaptorForm("app.gif");
		Assert.Equal("FLAC",Get<Control>("moOutputTypes").Text);
		Assert.Equal("127.0.0.1:1",Get<OptionMap>("moOptions")[MainOptionMap.WEBADDR]);
		Assert.Equal("5",Get<OptionMap>("moFLACOptions")[FLACOptionMap.COMPRESSION]);
	}

	[Fact]
	public void PlaysPausesSkipsSeeksAndMovesOn()
	{
		// Before any audio disc the skip buttons do nothing.
		foreach(String ls in new[]{"/1.wav","/2.wav","/3.wav"})
			File.Move(msRoot + "/D" + ls,msRoot + ls);
		// The tracks were moved out, so the form starts with D empty and the skip calls have no
		// disc.
		Start("127.0.0.1:1");
		Call("PrevTrack");
		Call("NextTrack");
		foreach(String ls in new[]{"/1.wav","/2.wav","/3.wav"})
			File.Move(msRoot + ls,msRoot + "/D" + ls);
		// The drive poll notices the returned files and fills the rows.
		DriveTests.Pump(() => Rows().Length == 3);
		Call("PlayTrack",0);
		CDPlayer loPlayer = Get<CDPlayer>("moPlayer");
		Assert.Equal("Playing 01 - Track1",Status());
		// One second into the 4-second track 1.
		DriveTests.Pump(() => Get<Control>("moTrackTime").Text == "0:01/0:04");
		Call("Pause");
		Assert.True(loPlayer.IsPaused());
		// Playing the paused row again resumes it.
		Call("PlayTrack",0);
		Assert.False(loPlayer.IsPaused());
		Call("NextTrack");
		Assert.Equal("Playing 02 - Track2",Status());
		Call("PrevTrack");
		// From track 2, Previous goes to 1 and then wraps to the last track, 3.
		Call("PrevTrack");
		Assert.Equal("Playing 03 - Track3",Status());
		// Row 5 is past the three rows; playback ends up on track 1.
		Call("PlayTrack",5);
		DriveTests.Pump(() => Status() == "Playing 01 - Track1");
		Assert.Equal(1,loPlayer.GetCurrentTrack());
		// The volume slider's value goes straight to the player.
		Get<NETUILibrary.WinControls.HSkinnedSlider>("moVolume").Value = 30000;
		Assert.Equal(30000,loPlayer.GetVolume());
	}

	[Fact]
	public void EjectsLoadsAndNoticesTheDiscGoing()
	{
		Start("127.0.0.1:1");
		// DriveAction_Click toggles: this one ejects and clears the rows, and the removal status
		// arrives through the drive's events.
		Call("DriveAction_Click",null,EventArgs.Empty);
		Assert.Empty(Rows());
		DriveTests.Pump(() => Status() == "CD Removed");
		Call("DriveAction_Click",null,EventArgs.Empty);
		Assert.Equal(3,Rows().Length);
		// Taking the files away without ejecting is also seen as removal, and returning them
		// reloads the disc.
		foreach(String ls in new[]{"/1.wav","/2.wav","/3.wav"})
			File.Move(msRoot + "/D" + ls,msRoot + ls);
		DriveTests.Pump(() => Status() == "CD Removed" && Rows().Length == 0);
		foreach(String ls in new[]{"/1.wav","/2.wav","/3.wav"})
			File.Move(msRoot + ls,msRoot + "/D" + ls);
		DriveTests.Pump(() => Rows().Length == 3);
	}

	[Fact]
	public void SelectsAllAndShowsTheHelpPopup()
	{
		Start("127.0.0.1:1");
		Call("SelectAll",null,EventArgs.Empty);
		Assert.Equal(3,Get<ListView>("moTracks").CheckedItems.Count);
		Call("UnselectAll",null,EventArgs.Empty);
		Assert.Empty(Get<ListView>("moTracks").CheckedItems);
		// Rename with no track selected opens nothing.
		Call("RenameTrack",null,EventArgs.Empty);
		Call("CreateHelpBox",null,EventArgs.Empty);
		Assert.True(Get<DescribeForm>("moHelpForm").Visible);
		Assert.StartsWith("MP3 is",Get<DescribeForm>("moHelpForm").HelpText);
		Call("DestroyHelpBox",null,EventArgs.Empty);
		Assert.False(Get<DescribeForm>("moHelpForm").Visible);
	}
}
