/*
 * Dialog for one compression level, 0 to 8, bound to FLACOptionMap.COMPRESSION; OK copies it into
 * the option map, Cancel closes without copying.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NETUILibrary.WinControls;

namespace UI
{
	public class FLACActionInputForm : ActionInputForm
	{
		private GroupBox moCompressionBox = null;
	        
		public FLACActionInputForm(OptionMap foOptions, String fsTitle, String fsAppImage) : base(foOptions, fsTitle, fsAppImage)
		{
		}

        /// <summary>
        /// Controls and mapping are set before base.InitializeComponent adds and fills them; the
        /// size comes after to replace the base's.
        /// </summary>
        protected override void InitializeComponent()
		{
			moCompressionBox = new GroupBox();
			
			ValueBar levelBar = new ValueBar();
			levelBar.Location = new Point(10, 25);
			levelBar.AddOptions(new String[]{"0", "1", "2", "3", "4", "5", "6", "7", "8"});
				
			moCompressionBox.Location = new System.Drawing.Point(10, 30);
			moCompressionBox.Name = "Compression Level";
			moCompressionBox.Text = "Compression Level ( 8 is best )";
			moCompressionBox.Size = new Size(260, 55);
			moCompressionBox.BackColor = Color.Transparent;
			
			moCompressionBox.Controls.Add(levelBar);

			this.moControls = new Control[]{	WindowUtil.CreateButton(new Point(200, 95), "Cancel", new Size(70, 20), 5, new EventHandler(Cancel_Clicked)),
								WindowUtil.CreateButton(new Point(125, 95), "Default", new Size(70, 20), 5, new EventHandler(Default_Clicked)),
								WindowUtil.CreateButton(new Point(50, 95), "OK", new Size(70, 20), 5, new EventHandler(OK_Clicked)),
 								moCompressionBox
 								};
 			moControlMapping[FLACOptionMap.COMPRESSION] = levelBar;
 			
 			base.InitializeComponent();
 			
 		    this.Size = new Size(285, 120);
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
		
		protected void Default_Clicked(Object foSender, EventArgs foEventArgs)
		{
			moOptions.SetDefaults();
 			SetControls();
		}
	}
}
