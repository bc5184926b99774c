/*
 * Dialog for choosing how lossy encoding targets its output: either a bitrate or a quality level,
 * with related encoder settings. InitializeComponent builds the groups and registers each option
 * control in moControlMapping under a LossyOptionMap key. It then calls base.InitializeComponent
 * and ToggleView. The two target radios fire ToggleView, which enables only the group for the
 * chosen target. OK writes the controls back to the option map, Default resets the map and
 * redisplays it, and Cancel just closes.
 */
using NETUILibrary.WinControls;

namespace UI {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Dialog for lossy encoder options. Each control is bound to an option key through
	/// moControlMapping.
	/// </summary>
	public class LossyActionInputForm : ActionInputForm {
		
		#region ControlDeclarations
			private GroupBox moBitRateBox = null;
			private GroupBox moQualityBox = null;
			private TextComboBox moEncoderValues = null;
			private TextComboBox moVBRQuality = null;
			private RadioBox moCBR = null;
			private RadioBox moBitrate = null;
			private RadioBox moQuality = null;
		#endregion ControlDeclarations

		public LossyActionInputForm(OptionMap foOptions, string fsTitle, string fsImage)
			: base(foOptions, fsTitle, fsImage) {}
		
		/// <summary>
		/// The two target radios name each other as OtherBox. Both fire ToggleView, so the enabled
		/// group always follows the chosen target.
		/// </summary>
		protected override void InitializeComponent() {
			GroupBox loTarget        = new GroupBox();
			GroupBox loEncoderOption = new GroupBox();

			moBitRateBox = new GroupBox();
			moQualityBox = new GroupBox();

			moBitrate              = new RadioBox();
			moBitrate.Checked      = true;
			moBitrate.Location     = new Point(15, 20);
			moBitrate.Size         = new Size(12, 12);
			moBitrate.CheckedChanged += new EventHandler(ToggleView);
			moBitrate.BackColor = WindowUtil.LCDCOLOR;
              
			moQuality              = new RadioBox();
			moQuality.Location     = new Point(15, 42);
			moQuality.Size         = new Size(12, 12);
			moQuality.CheckedChanged += new EventHandler(ToggleView);
			moQuality.BackColor = WindowUtil.LCDCOLOR;
			moQuality.OtherBox = moBitrate;
			moBitrate.OtherBox = moQuality;

			moCBR                  = new RadioBox();
			moCBR.Location         = new Point(10, 50);
			moCBR.Size             = new Size(12, 12);
			moCBR.BackColor = WindowUtil.LCDCOLOR;

			ValueBar loBitRateBar  = new ValueBar();
			loBitRateBar.Location  = new Point(5, 25);
			loBitRateBar.AddOptions(new String[] { "32", "48", "64", "80", "96", "112", "128", "160", "192", "224", "256", "320" });
                             
			ValueBar loQualityBar  = new ValueBar();
			loQualityBar.Location  = new Point(45, 40);
			loQualityBar.AddOptions(new String[] { "10", "20", "30", "40", "50", "60", "70", "80", "90", "100" });

			moEncoderValues        = WindowUtil.CreateComboBox(
				new Point(35, 25), "EncoderValues", new Size(100, 18), 2,
				new string[] { "Standard", "Fast", "High" } );

			moVBRQuality           = WindowUtil.CreateComboBox(
				new Point(169, 70), "VBRQuality", new Size(100, 18), 2,
				new string[] { "Standard", "Fast" } );

			loTarget.Location   = new Point (10, 24);
			loTarget.Name       = "Target";
			loTarget.Text       = "Target";
			loTarget.Size       = new Size  (115, 70);
			loTarget.BackColor  = Color.Transparent;
			loTarget.Controls.AddRange(new System.Windows.Forms.Control[] {
				moBitrate, moQuality,
				WindowUtil.CreateLabel(new Point(32, 20), "Bitrate", new Size(65, 18), 1), 
				WindowUtil.CreateLabel(new Point(32, 42), "Quality", new Size(65, 18), 1) });

			loEncoderOption.Location   = new Point (130, 24);
			loEncoderOption.Name       = "Encoder Engine Quality";
			loEncoderOption.Text       = "Encoder Engine Quality";
			loEncoderOption.Size       = new Size  (170, 70);
			loEncoderOption.BackColor  = Color.Transparent;
			loEncoderOption.Controls.AddRange(new System.Windows.Forms.Control[] {
				moEncoderValues });

			moBitRateBox.Location   = new Point (10, 99);
			moBitRateBox.Name       = "Bitrate";
			moBitRateBox.Text       = "Bitrate";
			moBitRateBox.Size       = new Size  (440, 80);
			moBitRateBox.BackColor  = Color.Transparent;
			moBitRateBox.Controls.AddRange(new System.Windows.Forms.Control[] {
				WindowUtil.CreateLabel(new Point(25, 50), "Restrict encoder to constant bitrate", new Size(235, 18), 1),
				loBitRateBar, moCBR });

			moQualityBox.Location   = new Point (10, 185);
			moQualityBox.Name       = "Quality";
			moQualityBox.Text       = "Quality";
			moQualityBox.Size       = new Size  (440, 105);
			moQualityBox.BackColor  = Color.Transparent;
			moQualityBox.Controls.AddRange(new System.Windows.Forms.Control[] {
				WindowUtil.CreateLabel(new Point(22, 75), "Variable Bitrate Mode", new Size(145, 18), 1),
				loQualityBar, moVBRQuality });
			
			moControls = new System.Windows.Forms.Control[]{
				WindowUtil.CreateButton(new Point(370, 310), "Cancel", new Size(70,20),5,
				new EventHandler(Cancel_Clicked)),
				WindowUtil.CreateButton(new Point(295, 310), "Default", new Size(70,20),5,
				new EventHandler(Default_Clicked)),
				WindowUtil.CreateButton(new Point(220, 310), "OK", new Size(70,20),5,
				new EventHandler(OK_Clicked)),
				moQualityBox, moBitRateBox, loEncoderOption, loTarget
			};			
			
			moControlMapping[LossyOptionMap.TARGETBITRATE]   = moBitrate;
			moControlMapping[LossyOptionMap.TARGETQUALITY]   = moQuality;
			moControlMapping[LossyOptionMap.BITRATE]         = loBitRateBar;
			moControlMapping[LossyOptionMap.QUALITY]         = loQualityBar;
			moControlMapping[LossyOptionMap.ENCODERQUALITY]  = moEncoderValues;
			moControlMapping[LossyOptionMap.VBR_MODE]        = moVBRQuality;
			moControlMapping[LossyOptionMap.RESTRICTCBR]     = moCBR;

			base.InitializeComponent();
			ToggleView();
			ClientSize = new Size(460, 310);
		}

		/// <summary>
		/// Enabled simply follows the argument, so both branches amount to assigning it.
		/// </summary>
		public void EnableEncoder(bool fboolEnable) {
			if(fboolEnable)
				moEncoderValues.Enabled = true;
			else
				moEncoderValues.Enabled = false;
		}

		public void EnableVBRQuality(bool fboolEnable) {
			if(fboolEnable)
				moVBRQuality.Enabled = true;
			else
				moVBRQuality.Enabled = false;
		}

		/// <summary>
		/// The CBR restriction radio sits inside the bitrate group, so it is also disabled whenever
		/// ToggleView disables that group.
		/// </summary>
		public void EnableCBRBox(bool fboolEnable) {
			if(fboolEnable)
				moCBR.Enabled = true;
			else
				moCBR.Enabled = false;
		}
		
		/// <summary>
		/// Options are written back only on OK. Cancel closes without calling WriteOptionMap.
		/// </summary>
		protected void OK_Clicked(object foSender, EventArgs foEventArgs) {
			WriteOptionMap();
			Close();
		}

		protected void Cancel_Clicked(object foSender, EventArgs foEventArgs) {
			Close();
		}

		/// <summary>
		/// Resets the option map itself, then SetControls shows those defaults.
		/// </summary>
		protected void Default_Clicked(object foSender, EventArgs foEventArgs) {
			moOptions.SetDefaults();
			SetControls();
		}

		/// <summary>
		/// Event adapter, so that both radios' CheckedChanged events reach the parameterless
		/// ToggleView.
		/// </summary>
		private void ToggleView(object foSender, EventArgs foEventArgs) {
			ToggleView();
		}

		/// <summary>
		/// Exactly one of the bitrate and quality groups is enabled at a time.
		/// </summary>
		private void ToggleView() {
			// Example: with Bitrate checked, as InitializeComponent sets it, the bitrate group is
			// enabled and the quality group is disabled.
			if (moBitrate.Checked) {
				moBitRateBox.Enabled = true;
				moQualityBox.Enabled = false;
			} else {
				moBitRateBox.Enabled = false;
				moQualityBox.Enabled = true;
			}
		}
	}
}
