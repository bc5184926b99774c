/*
 * Base for modal option dialogs: a subclass's InitializeComponent fills moControls and
 * moControlMapping, which ties option keys to controls, then calls this base version to lay out
 * the form and load each control from the OptionMap. ShowActionInput blocks until the dialog
 * closes and returns that same map, which WriteOptionMap updates in place.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using NETUILibrary.WinControls;

namespace UI
{
	public abstract class ActionInputForm : BasicForm
	{
		private System.ComponentModel.Container moComponents = null;
		
		protected Hashtable moControlMapping = null;
		
		protected OptionMap moOptions = null;
		protected Control[] moControls = null;
		protected String msTitle = null;
			
		public ActionInputForm(OptionMap foOptions, String fsTitle, String fsImage) : base(fsImage)
		{
 			moControlMapping = new Hashtable();

			moOptions = foOptions;
			msTitle = fsTitle;
			
			// This virtual call runs the subclass override before the subclass constructor body,
			// so overrides can rely only on what is set above, such as moControlMapping.
			InitializeComponent();
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
				if (moComponents != null)
					moComponents.Dispose();

    		base.Dispose(disposing);
		}
		
		protected virtual void InitializeComponent() 
		{
			this.ForeColor = Color.Black;
			this.Text = GetTitle();
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Size = new Size(520,430);
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.Controls.AddRange(moControls);
			this.ShowInTaskbar = false;
			
			SetControls();
		}

		public OptionMap ShowActionInput()
		{
			this.ShowDialog();
			return moOptions;
		}
			
		protected String GetTitle() { return msTitle; }

		protected void SetControls()
		{
			foreach (Object loObject in moControlMapping.Keys)
			{
				String lsKey = (String) loObject;
				Control loControl = (Control) moControlMapping[lsKey];
				
				if (loControl is RadioBox)
				{
					String lsVal = (String) moOptions[lsKey];
					// Case-insensitive, so the "True" or "False" that WriteOptionMap stores reads
					// back; null or any other text unchecks.
					if (lsVal != null && lsVal.ToUpper().Equals("TRUE"))
						((RadioBox ) loControl).Checked = true;
					else
						((RadioBox) loControl).Checked = false;
				}
				else
					loControl.Text = (String) moOptions[lsKey];
			}
		}
		
		protected void WriteOptionMap()
		{
			foreach (Object loObject in moControlMapping.Keys)
			{
				String lsKey = (String) loObject;
				Control loControl = (Control) moControlMapping[lsKey];
				
				if (loControl is RadioBox)
					moOptions[lsKey] = ((RadioBox) loControl).Checked.ToString();
				else
					moOptions[lsKey] = loControl.Text;
			}
		}
	}
}
