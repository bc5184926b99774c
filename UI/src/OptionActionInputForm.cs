/*
 * Dialog for application-wide options: theme, CDDB auto-query, server and proxy, and output
 * directory and format. Each input control is added to moControlMapping under a MainOptionMap key,
 * then fetched back from the mapping to be placed in the General, CDDB or Output group. OK writes
 * the options and applies the theme to the owner. Browse fills the output directory box from a
 * folder picker.
 */
using NETUILibrary.WinControls;

namespace UI {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class OptionActionInputForm : ActionInputForm {

		private System.Windows.Forms.GroupBox moGeneral;
		private System.Windows.Forms.GroupBox moFreeDB;
		private System.Windows.Forms.GroupBox moOutputOptions;

		public OptionActionInputForm(OptionMap foOptions, string fsTitle) 
			: base(foOptions, fsTitle, "app.gif") {}
		
		protected override void InitializeComponent() {
			moGeneral             = new System.Windows.Forms.GroupBox();
			moOutputOptions       = new System.Windows.Forms.GroupBox();
			moFreeDB              = new System.Windows.Forms.GroupBox();
			Label loFormatLabel   = WindowUtil.CreateLabel(new Point(140, 87),
				"Supports substitution. %A will be replaced with Artist. %N is Track Number. %Y represents year. %G is genre. %T is track name. %L is album name.",
				new System.Drawing.Size(310,50),4);
			Label loProxyLabel    = WindowUtil.CreateLabel(new Point(140, 103),
				"http://proxyserver:port", new System.Drawing.Size(200,25), 6);
			RadioBox loCDDBBox    = new RadioBox();

			loCDDBBox.Location    = new Point(140, 20);
			loCDDBBox.Size        = new Size(12, 12);
			loCDDBBox.BackColor = WindowUtil.LCDCOLOR;
			loFormatLabel.Font    = new System.Drawing.Font("Verdana", 7.5f, System.Drawing.FontStyle.Italic);
			loProxyLabel.Font     = new System.Drawing.Font("Verdana", 7.5f, System.Drawing.FontStyle.Italic);
			
			TextComboBox loTheme =
				WindowUtil.CreateComboBox(new Point(140, 20), "Theme", new Size(100, 18), 0, 
					new string[] {"Simple", "Metal"});
			moControlMapping.Add(
				MainOptionMap.THEME, loTheme);
			moControlMapping.Add(
				MainOptionMap.QUERYCDDB, loCDDBBox);
			moControlMapping.Add(
				MainOptionMap.OUTDIR, WindowUtil.CreateTextBox(new Point(140, 20), new Size(200, 16), 2));
			moControlMapping.Add(
				MainOptionMap.WEBADDR, WindowUtil.CreateTextBox(new Point(140, 48), new Size(200, 16), 0));
			moControlMapping.Add(
				MainOptionMap.CREATEDIR, WindowUtil.CreateTextBox(new Point(140, 58), new Size(200, 16), 3));
			moControlMapping.Add(
				MainOptionMap.PROXY, WindowUtil.CreateTextBox(new Point(140, 78), new Size(200, 16), 1));
			moGeneral.Location    = new Point (10, 25);
			moGeneral.Name        = "General";
			moGeneral.Text        = "General";
			moGeneral.Size        = new Size  (490, 50);
			moGeneral.BackColor   = Color.Transparent;
			moGeneral.Controls.AddRange(new System.Windows.Forms.Control[] {
				(System.Windows.Forms.Control)moControlMapping[MainOptionMap.THEME],
				WindowUtil.CreateLabel(new Point(007, 20), "Theme:",
				new Size(131,30),3)
				});
			moFreeDB.Location     = new Point (10, 90);
			moFreeDB.Name         = "CDDB";
			moFreeDB.Text         = "CDDB";
			moFreeDB.Size         = new Size  (490, 140);
			moFreeDB.BackColor    = Color.Transparent;
			moFreeDB.Controls.AddRange(new System.Windows.Forms.Control[] {
				loProxyLabel, 
				(System.Windows.Forms.Control)moControlMapping[MainOptionMap.PROXY],
				WindowUtil.CreateLabel(new Point(007, 80), "Proxy Server:",
				new Size(131,30),5),
				(System.Windows.Forms.Control)moControlMapping[MainOptionMap.WEBADDR],
				WindowUtil.CreateLabel(new Point(007, 50), "Default CDDB Server:", 
				new Size(131,30),4),
				(System.Windows.Forms.Control)moControlMapping[MainOptionMap.QUERYCDDB],
				WindowUtil.CreateLabel(new Point(007, 20), "AutoQuery CDDB:", 
				new Size(131,30),3)
				});
			moOutputOptions.Location  = new Point (10, 245);
			moOutputOptions.Name      = "Output";
			moOutputOptions.Text      = "Output";
			moOutputOptions.Size       = new Size  (490, 140);
			moOutputOptions.BackColor = Color.Transparent;
			moOutputOptions.Controls.AddRange(new System.Windows.Forms.Control[] {
				loFormatLabel,
				(System.Windows.Forms.Control)moControlMapping[MainOptionMap.CREATEDIR],
				WindowUtil.CreateLabel(new Point(007, 62), "Output Format:", 
				new Size(131,30),1),
				(System.Windows.Forms.Control)moControlMapping[MainOptionMap.OUTDIR],
				WindowUtil.CreateLabel(new Point(007, 22), "Output Directory:",
				new Size(131,30),1),
				WindowUtil.CreateButton( new Point(345, 21), "Browse", new Size(60,20),5, 
					new EventHandler(Browse_Clicked))
				});

			moControls = new System.Windows.Forms.Control[]{
				WindowUtil.CreateButton( new Point(425, 405), "Cancel", new Size(70,20),5,
					new EventHandler(Cancel_Clicked)),
				WindowUtil.CreateButton( new Point(350, 405), "OK", new Size(70,20),5,
					new EventHandler(OK_Clicked)),
				moOutputOptions, moFreeDB, moGeneral
			};	
			base.InitializeComponent();
		}

		/// <summary>
		/// The owner must be a BasicForm, or the cast throws. The theme is applied only after the
		/// options are written.
		/// </summary>
		protected void OK_Clicked(object foSender, EventArgs foEventArgs) {
			WriteOptionMap();
			((BasicForm)Owner).setTheme(moOptions);
			Close();
		}

		/// <summary>
		/// Opens at the current output directory text. The text changes only on a confirmed choice.
		/// </summary>
		protected void Browse_Clicked(object foSender, EventArgs foEventArgs) {
			FolderBrowserDialog loBrowser = new FolderBrowserDialog();
			loBrowser.SelectedPath = 
				((System.Windows.Forms.Control)moControlMapping[MainOptionMap.OUTDIR]).Text;
			if (loBrowser.ShowDialog() == DialogResult.OK) {
				((System.Windows.Forms.Control)moControlMapping[MainOptionMap.OUTDIR]).Text = loBrowser.SelectedPath;
			}
			loBrowser.Dispose();
		}

		/// <summary>
		/// The option map is left unwritten here, since only OK calls WriteOptionMap.
		/// </summary>
		protected void Cancel_Clicked(object foSender, EventArgs foEventArgs) {
			Close();
		}
	}
}
