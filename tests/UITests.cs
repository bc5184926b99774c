/*
 * Tests the option maps, dialogs and custom controls of the UI library without the main form.
 * Drive queues an action to run inside a modal dialog's own message loop once the dialog is shown.
 * The action must end by closing the dialog, or the call that showed it never returns. Find
 * searches the control tree and Press clicks a ButtonEx by caption. Raise and Clicker reach
 * protected event raisers, so input arrives as it would from a user.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NETUILibrary.WinControls;
using UI;
using Xunit;

namespace Raptor.Tests
{
	public class UITests
	{
		/// <summary>Raises a control's Click as a user's click does.</summary>
		private class Clicker : Control
		{
			/// <summary>
			/// InvokeOnClick is protected on Control, so a subclass is needed to raise Click on
			/// another control.
			/// </summary>
			public static void Hit(Control foControl) { new Clicker().InvokeOnClick(foControl, EventArgs.Empty); }
		}

		/// <summary>Reads the background flag that setTheme sets on every BasicForm.</summary>
		private class Theme : AboutForm
		{
			/// <summary>
			/// mboolShowBackground is a protected static of a base class, readable only from a
			/// subclass; being static, it is one flag for every form.
			/// </summary>
			public static bool Background { get { return mboolShowBackground; } }
		}

		private static T Find<T>(Control foRoot, Func<T, bool> foWhere = null) where T : Control
		{
			// Depth-first, parent before its children, in Controls order; returns the first match,
			// or null.
			foreach (Control loChild in foRoot.Controls)
			{
				T loFound = loChild as T;
				if (loFound != null && (foWhere == null || foWhere(loFound)))
					return loFound;
				loFound = Find<T>(loChild, foWhere);
				if (loFound != null)
					return loFound;
			}
			return null;
		}

		/// <summary>Runs foAct once the dialog is up; foAct closes it.</summary>
		private static T Drive<T>(T foForm, Action<T> foAct) where T : Form
		{
			// BeginInvoke posts the action so it runs after Shown returns, inside the modal loop
			// that ShowActionInput or Rename starts.
			foForm.Shown += delegate { foForm.BeginInvoke(foAct, foForm); };
			return foForm;
		}

		private static void Press(Form foForm, String fsButton)
		{
			// Throws NullReferenceException if no button has that caption.
			Find<ButtonEx>(foForm, b => b.Text == fsButton).PerformClick();
		}

		private static void Raise(Control foControl, String fsMethod, EventArgs foArgs)
		{
			// Looks up the protected On method by name on Control, so that name must not be
			// overloaded there.
			typeof(Control).GetMethod(fsMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(foControl, new object[] { foArgs });
		}

		[Fact]
		public void SettingsSurviveSaveAndRead()
		{
			Hashtable loTable = new Hashtable();
			foreach (OptionMap loMap in new OptionMap[] { new MainOptionMap(), new MP3OptionMap(), new WMAOptionMap(), new OGGOptionMap(), new MP4OptionMap(), new FLACOptionMap(), new APEOptionMap() })
				loTable[loMap.GetOptionType()] = loMap;
			// Defaults are checked before saving: CREATEDIR is empty, FLAC compression 5, APE 2.
			// The MP3 bitrate becomes 320, so a non-default value must also survive.
			Assert.Equal("", ((OptionMap)loTable[MainOptionMap.TYPE])[MainOptionMap.CREATEDIR]);
			Assert.Equal("5", ((OptionMap)loTable[FLACOptionMap.TYPE])[FLACOptionMap.COMPRESSION]);
			Assert.Equal("2", ((OptionMap)loTable[APEOptionMap.TYPE])[APEOptionMap.COMPRESSION]);
			((OptionMap)loTable[MP3OptionMap.TYPE])[LossyOptionMap.BITRATE] = "320";

			String lsFile = Path.GetTempFileName();
			try
			{
				new XMLOptions().Save(loTable, lsFile);
				Hashtable loRead = new XMLOptions().ReadXMLIntoHash(lsFile);
				// Each map must come back as the same OptionMap subclass with every field equal.
				Assert.Equal(loTable.Count, loRead.Count);
				foreach (String lsType in loTable.Keys)
				{
					OptionMap loWant = (OptionMap)loTable[lsType], loGot = (OptionMap)loRead[lsType];
					Assert.Equal(loWant.GetType(), loGot.GetType());
					foreach (String lsField in loWant.GetFields())
						Assert.Equal(loWant[lsField], loGot[lsField]);
				}
			}
			finally
			{
				File.Delete(lsFile);
			}
			// Reading a file that no longer exists gives an empty table, not an exception.
			Assert.Empty(new XMLOptions().ReadXMLIntoHash(lsFile));
		}

		[Fact]
		public void EncoderDialogWritesOnOkOnlyAndDefaultResets()
		{
			OptionMap loFlac = new FLACOptionMap();
			// Cancel discards the bar's change; OK below writes it.
			Drive(new FLACActionInputForm(loFlac, "FLAC", "flac.gif"), f => { Find<ValueBar>(f).Text = "1"; Press(f, "Cancel"); }).ShowActionInput();
			Assert.Equal("5", loFlac[FLACOptionMap.COMPRESSION]);
			Drive(new FLACActionInputForm(loFlac, "FLAC", "flac.gif"), f => { Find<ValueBar>(f).Text = "8"; Press(f, "OK"); }).ShowActionInput();
			Assert.Equal("8", loFlac[FLACOptionMap.COMPRESSION]);

			OptionMap loApe = new APEOptionMap();
			loApe[APEOptionMap.COMPRESSION] = "4";
			String lsShown = null;
			// Default acts on the map at once: it shows 2, and the map holds 2 although Cancel
			// follows.
			Drive(new APEActionInputForm(loApe, "APE", "monkey.gif"), f => { Press(f, "Default"); lsShown = Find<ValueBar>(f).Text; Press(f, "Cancel"); }).ShowActionInput();
			Assert.Equal("2", lsShown);
			Assert.Equal("2", loApe[APEOptionMap.COMPRESSION]);
		}

		[Fact]
		public void LossyDialogFollowsTheChosenTarget()
		{
			OptionMap loMap = new MP3OptionMap();
			bool lboolBitrateOff = false, lboolQualityOn = false;
			Drive(new LossyActionInputForm(loMap, "MP3", "mp3.gif"), f =>
			{
				// Controls are picked by their Y position in the dialog layout.
				RadioBox loQuality = Find<RadioBox>(f, r => r.Location.Y == 42);
				Clicker.Hit(loQuality);
				// Two clicks leave the quality target chosen, unlike a lone RadioBox, which the
				// second click clears.
				Clicker.Hit(loQuality);
				ValueBar loBar = Find<ValueBar>(f, v => v.Location.Y == 40);
				// A left click at x = 7 × 26 + 5 = 187 on the quality bar; after OK the map must
				// hold QUALITY 80.
				Raise(loBar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 7 * 26 + 5, 5, 0));
				// Results are only recorded here and asserted after the dialog returns, so the
				// action always reaches OK.
				lboolBitrateOff = !Find<ValueBar>(f, v => v.Location.Y == 25).Parent.Enabled;
				lboolQualityOn = loBar.Parent.Enabled;
				Press(f, "OK");
			}).ShowActionInput();
			Assert.True(lboolBitrateOff && lboolQualityOn);
			Assert.Equal("True", loMap[LossyOptionMap.TARGETQUALITY]);
			Assert.Equal("False", loMap[LossyOptionMap.TARGETBITRATE]);
			Assert.Equal("80", loMap[LossyOptionMap.QUALITY]);
		}

		[Fact]
		public void OptionsOkWritesAndAppliesThemeCancelLeaves()
		{
			// A shown owner for the options dialog, whose OK applies the theme to it.
			AboutForm loOwner = new AboutForm();
			loOwner.Show();
			try
			{
				OptionMap loMap = new MainOptionMap();
				Action<OptionActionInputForm> loEdit = f => { Find<TextComboBox>(f).Text = "Simple"; Find<TextBoxEx>(f, t => t.Text == "Output").Text = "/tmp/x"; };
				Drive(new OptionActionInputForm(loMap, "Options") { Owner = loOwner }, f => { loEdit(f); Press(f, "Cancel"); }).ShowActionInput();
				// Cancel leaves the map and the background flag unchanged.
				Assert.Equal("Metal", loMap[MainOptionMap.THEME]);
				Assert.True(Theme.Background);
				Drive(new OptionActionInputForm(loMap, "Options") { Owner = loOwner }, f => { loEdit(f); Press(f, "OK"); }).ShowActionInput();
				Assert.Equal("Simple", loMap[MainOptionMap.THEME]);
				Assert.Equal("/tmp/x", loMap[MainOptionMap.OUTDIR]);
				// OK writes both edits and, with the Simple theme, turns the shared background
				// flag off.
				Assert.False(Theme.Background);
			}
			finally
			{
				// The flag is static, so setTheme(null) runs before the owner closes, whatever the
				// outcome.
				loOwner.setTheme(null);
				loOwner.Close();
			}
		}

		[Fact]
		public void AboutLinksGoToTheDesktopOpener()
		{
			String lsDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), lsPath = Environment.GetEnvironmentVariable("PATH");
			Directory.CreateDirectory(lsDir);
			// A shell script named xdg-open, placed first on PATH, appends its first argument to
			// xdg-open.log beside itself.
			File.WriteAllText(lsDir + "/xdg-open", "#!/bin/sh\necho \"$1\" >> \"$0.log\"\n");
			System.Diagnostics.Process.Start("chmod", "+x " + lsDir + "/xdg-open").WaitForExit();
			Environment.SetEnvironmentVariable("PATH", lsDir + ":" + lsPath);
			try
			{
				foreach (LinkLabel loLink in new AboutForm().Controls.OfType<LinkLabel>())
					typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(loLink, new object[] { new LinkLabelLinkClickedEventArgs(loLink.Links[0]) });
				// Polls up to 50 × 100 ms for two logged lines; the openers run as separate
				// processes, so the lines are sorted before comparing.
				for (int i = 0; i < 50 && (!File.Exists(lsDir + "/xdg-open.log") || File.ReadAllLines(lsDir + "/xdg-open.log").Length < 2); i++)
					System.Threading.Thread.Sleep(100);
				Assert.Equal(new String[] { "http://www.northwind-sound.example/", "mailto:support@northwind-sound.example" }, File.ReadAllLines(lsDir + "/xdg-open.log").OrderBy(l => l));
			}
			finally
			{
				// PATH is restored even when the test fails.
				Environment.SetEnvironmentVariable("PATH", lsPath);
				Directory.Delete(lsDir, true);
			}
		}

		[Fact]
		public void RenameTakesOkOrEnterAndCancelKeeps()
		{
			// Rename returns the typed text after OK and the original text after Cancel.
			Assert.Equal("New", Drive(new RenameTrackForm("Track1"), f => { Find<TextBox>(f).Text = "New"; Press(f, "OK"); }).Rename());
			Assert.Equal("Track1", Drive(new RenameTrackForm("Track1"), f => { Find<TextBox>(f).Text = "New"; Press(f, "Cancel"); }).Rename());
			Assert.Equal("Typed", Drive(new RenameTrackForm("Track1"), f =>
			{
				TextBox loBox = Find<TextBox>(f);
				loBox.Text = "Typed";
				// Another key leaves the dialog open; Enter, char 13, accepts the text as OK does.
				Raise(loBox, "OnKeyPress", new KeyPressEventArgs('x'));
				Raise(loBox, "OnKeyPress", new KeyPressEventArgs((char)13));
			}).Rename());
		}

		[Fact]
		public void ControlRulesTheDialogsRestOn()
		{
			TextComboBox loCombo = WindowUtil.CreateComboBox(Point.Empty, "c", new Size(100, 18), 0, new String[] { "Standard", "Fast" });
			loCombo.Text = "Fast";
			// Setting Text to a listed item selects it; other text selects nothing.
			Assert.Equal(1, loCombo.SelectedIndex);
			loCombo.Text = "Other";
			Assert.Equal(-1, loCombo.SelectedIndex);

			ValueBar loBar = new ValueBar();
			loBar.AddOptions(new String[] { "0", "1" });
			loBar.Text = "7";
			// A value not among the options is refused, and Text is empty.
			Assert.Equal("", loBar.Text);

			RadioBox loAlone = new RadioBox();
			Clicker.Hit(loAlone);
			Assert.True(loAlone.Checked);
			Clicker.Hit(loAlone);
			Assert.False(loAlone.Checked);

			ImageList loStates = new ImageList();
			loStates.ImageSize = new Size(13, 15);
			HSkinnedSlider loSlider = WindowUtil.CreateHSkinnedSlider(new Bitmap(75, 3), loStates, Point.Empty, new Size(75, 3), 0, 100, 0);
			// Height comes from the 15-px state images, not from the given height of 3.
			Assert.Equal(15, loSlider.Height);
			int liSeen = -1;
			loSlider.MouseDown += delegate { liSeen = loSlider.Value; };
			// x = 6 + 31: about half the 13-px thumb plus half of the 75 − 13 px it travels, so
			// the value is 50 of 0..100. That value is already set when MouseDown handlers run.
			Raise(loSlider, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 6 + 31, 1, 0));
			Assert.Equal(50, liSeen);
			loSlider.Maximum = 20;
			// Lowering Maximum below the value pulls the value down to 20.
			Assert.Equal(20, loSlider.Value);
		}
	}
}
