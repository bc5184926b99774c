/*
 * Shows help text in a borderless popup shaped by a shared bitmap. Pure green is the form's
 * transparency key and also the color key when painting, so green image pixels leave the green
 * form background showing, and that becomes see-through.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace UI
{
	/// <summary>
	/// Borderless help popup. A click on the form itself closes it; a click on the label does not.
	/// </summary>
	public class DescribeForm : Form
	{
		private String msText;

		private Label moText = null;
    	/// <summary>
    	/// Static, so the image is read once and shared by every popup.
    	/// </summary>
    	private static System.Drawing.Bitmap moImage;

        public DescribeForm(String fsText) : base()
        {
            this.msText = fsText;

            // The image is copied into a new Bitmap so it no longer depends on the stream, which
            // the using blocks then close.
            if (moImage == null)
                using (System.IO.Stream loStream = this.GetType().Assembly.GetManifestResourceStream("helpbox.gif"))
                using (Image loImage = Image.FromStream(loStream))
                    moImage = new Bitmap(loImage);
            InitializeComponent();
        }
        
	    public String HelpText
	    {
			get { return moText.Text; }
			set { moText.Text = value; }
    	}

        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);
    	}

        private void InitializeComponent() 
        {
        	this.SuspendLayout();
			
	        moText = WindowUtil.CreateLabel(new Point(5, 5), msText, new Size(170, 60), 0);
    	    moText.Font = new System.Drawing.Font("Verdana", 7f);
    	    moText.BackColor = WindowUtil.HELPCOLOR;
			

   	    	this.BackColor = Color.FromArgb(0, 255, 0);
			
   	    	this.TransparencyKey = Color.FromArgb(0, 255, 0);

			this.ClientSize = new Size(177, 84);
			
    	    this.Controls.AddRange(new Control[]{moText});

       	    this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;		
			this.ControlBox = false;
			this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;

			this.Click += new EventHandler(CloseWindow);
			
			this.ResumeLayout(false);
        }

		protected override void OnPaint(PaintEventArgs foArgs)
        {
			ImageAttributes loAttr = new ImageAttributes();

			loAttr.SetColorKey(Color.FromArgb(0, 255, 0), Color.FromArgb(0, 255, 0), ColorAdjustType.Default);
			
			// Drawn at the image's own size from the top-left, not scaled to the 177×84 client
			// area.
			foArgs.Graphics.DrawImage(moImage, new Rectangle(0, 0, moImage.Width, moImage.Height), 0, 0, moImage.Width, moImage.Height, GraphicsUnit.Pixel, loAttr);

			loAttr.Dispose();
        }

		private void CloseWindow(Object foSender, EventArgs foEventArgs)
		{
			this.Close();
		}
	}
}
