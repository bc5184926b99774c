// Stands in for the outside NETUILibrary control library: the drawing its controls share.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NETUILibrary.Drawing
{
	/// <summary>
	/// Flat fills, one pixel frames, text and images, as the skinned controls draw them.
	/// </summary>
	public class DrawUtil
	{
		public static Color FRAME = Color.FromArgb(128, 128, 128);
		public static Color FACE = Color.FromArgb(205, 206, 205);

		public static void Fill(Graphics foGraph, Color foColor, Rectangle foRect)
		{
			using (SolidBrush loBrush = new SolidBrush(foColor))
				foGraph.FillRectangle(loBrush, foRect);
		}

		/// <summary>
		/// The frame lies inside foRect.
		/// </summary>
		public static void Frame(Graphics foGraph, Color foColor, Rectangle foRect)
		{
			using (Pen loPen = new Pen(foColor))
				foGraph.DrawRectangle(loPen, foRect.X, foRect.Y, foRect.Width - 1, foRect.Height - 1);
		}

		/// <summary>
		/// One line, vertically centred; grey when the control is disabled.
		/// </summary>
		public static void Text(Graphics foGraph, String fsText, Font foFont, Color foColor, Rectangle foRect, bool fboolCentre, bool fboolEnabled)
		{
			TextFormatFlags liFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding
				| (fboolCentre ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left);
			TextRenderer.DrawText(foGraph, fsText, foFont, foRect, fboolEnabled ? foColor : SystemColors.GrayText, liFlags);
		}

		/// <summary>
		/// Draws the image at its own size, centred in foRect; faded when disabled.
		/// </summary>
		public static void Picture(Graphics foGraph, Image foImage, Rectangle foRect, bool fboolEnabled)
		{
			int liX = foRect.X + (foRect.Width - foImage.Width) / 2, liY = foRect.Y + (foRect.Height - foImage.Height) / 2;
			if (fboolEnabled)
				foGraph.DrawImage(foImage, liX, liY, foImage.Width, foImage.Height);
			else
				ControlPaint.DrawImageDisabled(foGraph, foImage, liX, liY, Color.Transparent);
		}
	}
}
