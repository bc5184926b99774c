/*
 * Dialog for one compression level, 0 to 4, on a value bar bound to APEOptionMap.COMPRESSION; OK
 * copies it into the option map, Cancel closes without copying.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using NETUILibrary.WinControls;

namespace UI
{
	public class APEActionInputForm : ActionInputForm
	{
		private GroupBox moCompressionBox = null;
	        
		public APEActionInputForm(OptionMap foOptions, String fsTitle, String fsAppImage) : base(foOptions, fsTitle, fsAppImage)
		{
		}

        protected override void InitializeComponent()
		{
			moCompressionBox = new GroupBox();
			
			ValueBar valueBar = new ValueBar();
			valueBar.Location = new Point(45, 25);
			valueBar.AddOptions(new String[]{"0", "1", "2", "3", "4"});
				
			moCompressionBox.Location = new System.Drawing.Point(10, 30);
			moCompressionBox.Name = "Compression Level";
			moCompressionBox.Text = "Compression Level ( 4 is best )";
			moCompressionBox.Size = new Size(230, 55);
			moCompressionBox.BackColor = Color.Transparent;
			
			moCompressionBox.Controls.Add(valueBar);

			this.moControls = new Control[]{	WindowUtil.CreateButton(new Point(170, 95), "Cancel", new Size(70, 20), 5, new EventHandler(Cancel_Clicked)),
								WindowUtil.CreateButton(new Point(95, 95), "Default", new Size(70, 20), 5, new EventHandler(Default_Clicked)),
								WindowUtil.CreateButton(new Point(20, 95), "OK", new Size(70, 20), 5, new EventHandler(OK_Clicked)),
 								moCompressionBox
 								};
 			moControlMapping[APEOptionMap.COMPRESSION] = valueBar;
 			
 			base.InitializeComponent();
 			
 		    this.Size = new Size(255, 120);
		}
		
		protected void OK_Clicked(Object foSender, EventArgs foEventArgs)
		{
			WriteOptionMap();
 			this.Close();
		}
		
		protected void Cancel_Clicked(Object foSender, EventArgs foEventArgs)
		{
			this.Close();
		}
		
		/// <summary>
		/// Defaults go into the map at once, then the bar is refreshed from it.
		/// </summary>
		protected void Default_Clicked(Object foSender, EventArgs foEventArgs)
		{
			moOptions.SetDefaults();
 			SetControls();
		}
	}
}
