using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using NETUILibrary.WinControls;

namespace UI
{
	/// <summary>
	/// Base for the skinned windows. The embedded font loads once per process and the background
	/// image is shared by all instances; both come from manifest resources in the concrete type's
	/// assembly.
	/// </summary>
	public abstract class BasicForm : Form
	{
		private const string BACKGROUND = "mainbg.gif";
		private const int WS_CAPTION = 0x00C00000;
		private const int WS_SYSMENU = 0x00080000;
		private static bool mboolFontLoaded = false;
		private static Image moImage;
		
		protected static bool mboolShowBackground = true;
		private static bool mboolMono = Type.GetType("Mono.Runtime") != null;
		
		public BasicForm(string fsAppImage) : base()
		{
			// This must run before this.Font is set below, which reads FontUtil.MAINFONT. The
			// static flag limits loading to the first window.
			if (!mboolFontLoaded)
			{
				FontUtil.loadFont(this.GetType().Assembly.GetManifestResourceStream("Vera.ttf"));
				mboolFontLoaded = true;
			}
			
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer, true);

   			if (moImage == null)
				moImage = Image.FromStream(this.GetType().Assembly.GetManifestResourceStream(BACKGROUND));

			this.MaximizeBox = false;
			this.BackColor = Color.FromArgb( 230, 230, 230 );
			this.Font = FontUtil.MAINFONT;
			
			this.Controls.Add(new TitleBar(fsAppImage));
		}
		
		/// <summary>
		/// Only the value "Simple" hides the background; a null map or any other value shows it.
		/// The flag is static and so affects every BasicForm, but only this window is invalidated.
		/// </summary>
		public void setTheme(OptionMap foOptions)
		{
			bool lboolVal = true;
			if (foOptions != null && ((String)foOptions[MainOptionMap.THEME]) == "Simple")
				lboolVal = false;
			if (mboolShowBackground != lboolVal)
				this.Invalidate();
			mboolShowBackground = lboolVal;
		}
		
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			Graphics leGraph = pe.Graphics;
			
			Rectangle rect = this.ClientRectangle;
			
			bool lboolHasStatus = false;
			// Source and destination rectangles both match the client size, so the image is
			// cropped rather than scaled.
			if (moImage != null && mboolShowBackground)
				leGraph.DrawImage(moImage, new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height), new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height), GraphicsUnit.Pixel);
			
			for (int i = 0; i < this.Controls.Count; i++ )
				if (this.Controls[i] is StatusBarEx)
				{
					lboolHasStatus = true;
					break;
				}
				
			Brush leBrush = new SolidBrush(Color.FromArgb( 205, 206, 205));
			
			try
			{
				// Side lines start 18 px below the top. When a StatusBarEx is present they stop 35
				// px higher and no bottom line is drawn.
				int liHeight = rect.Height - 1;
				if (lboolHasStatus)
					liHeight -= 35;
				else
					leGraph.FillRectangle(leBrush, rect.Left, rect.Bottom-1, rect.Width, 1);
				
				leGraph.FillRectangle(leBrush, rect.Left, rect.Top+18, 1, liHeight);
				leGraph.FillRectangle(leBrush, rect.Right-1, rect.Top+18, 1, liHeight);
			}
			finally
			{
				if (leBrush != null)
					leBrush.Dispose();
			}
		}
		
		protected override CreateParams CreateParams
		{
   			get
			{
      			CreateParams cp = base.CreateParams;
      			// On Windows caption and system menu styles are added on top of whatever the base class
      			// sets. Mono keeps room for a window manager's frame where caption or frame styles are
      			// set, which WndProc has taken away; there the window goes without them.
      			if (!mboolMono)
      				cp.Style |= (WS_CAPTION | WS_SYSMENU);
      			else
      				cp.Style &= ~(WS_CAPTION | 0x00040000);
      			return cp;
   			}
		}

		/// <summary>
		/// Under Mono, where the window has no frame, a client size still gets the room that caption
		/// and frame take on Windows, where WndProc hands that room to the client.
		/// </summary>
		protected override void SetClientSizeCore(int x, int y)
		{
			if (mboolMono)
			{
				x += 2 * SystemInformation.FrameBorderSize.Width;
				y += 2 * SystemInformation.FrameBorderSize.Height + SystemInformation.CaptionHeight;
			}
			base.SetClientSizeCore(x, y);
		}

		/// <summary>
		/// Opens a link or folder the desktop's way. Mono's shell start no longer hands these to
		/// the desktop's opener, so there xdg-open is called, with the folder's backslashes as "/".
		/// </summary>
		protected static void Open(String fsTarget)
		{
			if (mboolMono)
				Process.Start("xdg-open", "\"" + fsTarget.Replace('\\', '/') + "\"");
			else
				Process.Start(fsTarget);
		}

   		protected override void WndProc(ref System.Windows.Forms.Message msg)
    	{
      		switch (msg.Msg)
      		{
         		// When WParam is FALSE, MaximumSize is pinned to the current size. FALSE is
         		// returned in every case.
         		case 0x83: 
           			if (msg.WParam == NETUILibrary.Win32.Win32Constants.FALSE)
             			this.MaximumSize = this.Size;

           			msg.Result = NETUILibrary.Win32.Win32Constants.FALSE;

		        	break;

         		// These messages return TRUE without reaching base.WndProc, so their default
         		// handling is skipped; Mono repaints a window that another uncovers only there.
         		case 0x85:  
         		case 0x86: 
           			if (mboolMono)
           				base.WndProc(ref msg);
           			msg.Result = NETUILibrary.Win32.Win32Constants.TRUE;
		        	break;

         		case 0x84:        
         		default:
           			base.WndProc(ref msg);
		        	break;
      		}
   		} 
	}
	
	public class AboutForm : BasicForm
	{
		private Label moTitle;
		private LinkLabel moWebSite;
		private LinkLabel moEmail;
		
		public AboutForm() : base("app.gif")
		{
			InitializeComponent();
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
		}
		
		private void InitializeComponent() 
		{
			this.SuspendLayout();
			this.MinimizeBox = false;

			moEmail = new LinkLabel();
			moEmail.Location = new Point(40, 63);
			moEmail.Size = new Size(180, 20);
			moEmail.TabIndex = 3;
			moEmail.Text = "Email Northwind Sound";
			moEmail.LinkClicked += new LinkLabelLinkClickedEventHandler(emailClicked);
			moEmail.BackColor = Color.Transparent;
			
			moWebSite = new LinkLabel();
			moWebSite.Location = new Point(40, 87);
			moWebSite.Size = new Size(188, 20);
			moWebSite.TabIndex = 3;
			moWebSite.Text = "Northwind Sound Website";
			moWebSite.LinkClicked += new LinkLabelLinkClickedEventHandler(websiteClicked);
			moWebSite.BackColor = Color.Transparent;
			
			this.Size = new Size(220, 160);
			this.Controls.AddRange(new Control[]{
											WindowUtil.CreateLabel(new Point(40, 125), "MP3, MP4, OGG, WMA, FLAC, APE, WAV, AIFF, AU", new Size(150, 22), 3),
											WindowUtil.CreateLabel(new Point(40, 110), "Supported CODECS:", new Size(180, 22), 2),
											moWebSite, moEmail,
											WindowUtil.CreateLabel(new Point(40, 48), "Build Date " + ProductInfo.RaptorInfo.Date, new Size(140, 22), 1),
											WindowUtil.CreateLabel(new Point(40, 33), "Version " + ProductInfo.RaptorInfo.Version, new Size(100, 22), 1),
											moTitle});
											
			this.Text = "Raptor - About";
		
			this.ResumeLayout(false);
		}

 		private void websiteClicked(Object foSender, LinkLabelLinkClickedEventArgs e)
		{
			Open("http://www.northwind-sound.example/");
		} 
		
		private void emailClicked(Object foSender, LinkLabelLinkClickedEventArgs e)
		{
			Open("mailto:support@northwind-sound.example");
		}
	}
}
