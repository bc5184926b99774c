/*
 * Modal dialog for editing a track name. Rename shows it and returns msText. OK or Enter copies
 * the text box into msText before closing, and any other close keeps the original.
 */
using System.Drawing;
using System.Windows.Forms;

namespace UI {
	public class RenameTrackForm : BasicForm {
		private TextBox moTextBox;
		private string msText;
		private string msOriginalText;
		
		public RenameTrackForm(string fsOriginalText)
			: base("app.gif") {
			// Both start as the original, so a cancelled dialog returns the text unchanged.
			msText = msOriginalText = fsOriginalText;
			InitializeComponent();
		}

		/// <summary>
		/// Blocks until the dialog closes. It returns the original text unless OK or Enter was
		/// used.
		/// </summary>
		public string Rename() {
			ShowDialog();
			return msText;
		}

		protected void InitializeComponent() {
			ForeColor                    = System.Drawing.Color.Black;
			Name                         = "Rename Track";
			Text                         = "Rename Track";
			StartPosition                = System.Windows.Forms.FormStartPosition.CenterScreen;
			ClientSize                   = new System.Drawing.Size(180, 60);
			MinimizeBox                  = false;
			MaximizeBox                  = false;
			ShowInTaskbar                = false;
                     
			moTextBox = WindowUtil.CreateTextBox(new Point(5, 30), new Size(160, 16), 0);
			moTextBox.Text = msOriginalText;
			moTextBox.KeyPress += new KeyPressEventHandler(ReturnClicked);

			Controls.AddRange(new System.Windows.Forms.Control[] {
				moTextBox,
				WindowUtil.CreateButton(new Point(80, 60), "Cancel", new Size(70,20), 1,
					new System.EventHandler(Cancel_Clicked)),
				WindowUtil.CreateButton(new Point(5, 60), "OK", new Size(70,20), 2,
					new System.EventHandler(OK_Clicked))
			});
		}

		protected void OK_Clicked(object foSender, System.EventArgs foEventArgs) {
			msText = moTextBox.Text;
			Close();
		}

		protected void Cancel_Clicked(object foSender, System.EventArgs foEventArgs) {
			Close();
		}

		protected void ReturnClicked(object foSender, KeyPressEventArgs foEventArgs) {
			// Enter accepts the text like OK.
			if (foEventArgs.KeyChar == (char)Keys.Enter) {
				msText = moTextBox.Text;
				Close();
			}
		}
	}
}
