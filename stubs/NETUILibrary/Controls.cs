// Stands in for the outside NETUILibrary control library: its buttons, choosers and bars.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NETUILibrary.Drawing;

namespace NETUILibrary.WinControls
{
	/// <summary>
	/// Flat button showing its Image, or else its Text. Setting an Image sizes the button to it.
	/// </summary>
	public class ButtonEx : Button
	{
		public ButtonEx()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public new Image Image
		{
			get { return base.Image; }
			set { base.Image = value; Size = value.Size; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle loRect = ClientRectangle;
			DrawUtil.Fill(e.Graphics, Parent != null && Image != null ? Parent.BackColor : BackColor, loRect);
			if (Image != null)
				DrawUtil.Picture(e.Graphics, Image, loRect, Enabled);
			else
			{
				DrawUtil.Frame(e.Graphics, DrawUtil.FRAME, loRect);
				DrawUtil.Text(e.Graphics, Text, Font, ForeColor, loRect, true, Enabled);
			}
		}
	}

	/// <summary>
	/// A small check square. A click checks it and unchecks its OtherBox; one without an OtherBox
	/// toggles.
	/// </summary>
	public class RadioBox : Control
	{
		private bool mboolChecked;

		public RadioBox OtherBox { get; set; }
		public event EventHandler CheckedChanged;

		public RadioBox()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public bool Checked
		{
			get { return mboolChecked; }
			set
			{
				if (mboolChecked == value)
					return;
				mboolChecked = value;
				Invalidate();
				if (CheckedChanged != null)
					CheckedChanged(this, EventArgs.Empty);
			}
		}

		protected override void OnClick(EventArgs e)
		{
			if (OtherBox == null)
				Checked = !Checked;
			else
			{
				OtherBox.Checked = false;
				Checked = true;
			}
			base.OnClick(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle loRect = ClientRectangle;
			DrawUtil.Fill(e.Graphics, BackColor, loRect);
			DrawUtil.Frame(e.Graphics, DrawUtil.FRAME, loRect);
			if (mboolChecked)
			{
				loRect.Inflate(-3, -3);
				DrawUtil.Fill(e.Graphics, Enabled ? ForeColor : SystemColors.GrayText, loRect);
			}
		}
	}

	/// <summary>
	/// A row of values, one cell each; a click selects one. Text is the selected value, "" when
	/// none; setting a value that is not offered selects none.
	/// </summary>
	public class ValueBar : Control
	{
		private const int CELL = 26;
		private List<String> moValues = new List<String>();
		private int miSelected = -1;

		public ValueBar()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			Height = 18;
		}

		public void AddOptions(String[] fsValues)
		{
			moValues.AddRange(fsValues);
			Width = CELL * moValues.Count + 1;
		}

		public override String Text
		{
			get { return miSelected < 0 ? "" : moValues[miSelected]; }
			set { miSelected = moValues.IndexOf(value); Invalidate(); }
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.X / CELL < moValues.Count)
				Text = moValues[e.X / CELL];
			base.OnMouseDown(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			for (int i = 0; i < moValues.Count; i++)
			{
				Rectangle loRect = new Rectangle(i * CELL, 0, CELL + 1, Height);
				DrawUtil.Fill(e.Graphics, i == miSelected ? DrawUtil.FACE : Color.White, loRect);
				DrawUtil.Frame(e.Graphics, DrawUtil.FRAME, loRect);
				DrawUtil.Text(e.Graphics, moValues[i], Font, ForeColor, loRect, true, Enabled);
			}
		}
	}

	/// <summary>
	/// Value 0 to 100, drawn as a bar in ForeColor on BackColor with the percentage in Font.
	/// </summary>
	public class ProgressBarEx : Control
	{
		private int miValue;

		public ProgressBarEx()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public int Value
		{
			get { return miValue; }
			set { miValue = Math.Max(0, Math.Min(100, value)); Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle loRect = ClientRectangle;
			DrawUtil.Fill(e.Graphics, BackColor, loRect);
			DrawUtil.Fill(e.Graphics, ForeColor, new Rectangle(0, 0, loRect.Width * miValue / 100, loRect.Height));
			DrawUtil.Frame(e.Graphics, DrawUtil.FRAME, loRect);
			DrawUtil.Text(e.Graphics, miValue + "%", Font, Color.Black, loRect, true, true);
		}
	}

	/// <summary>
	/// Horizontal slider on a background bitmap. The thumb is image 0 (unpressed), 1 (mouse over)
	/// or 2 (pressed) of the list; the control is never lower than the thumb. Pressing and dragging
	/// sets Value before the MouseDown and MouseMove events go out.
	/// </summary>
	public class HSkinnedSlider : Control
	{
		private Bitmap moBackground;
		private ImageList moStates;
		private int miMinimum, miMaximum = 100, miValue, miState;

		public event EventHandler ValueChanged;

		public HSkinnedSlider(Bitmap foBackground, ImageList foStates)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			moBackground = foBackground;
			moStates = foStates;
		}

		public int Minimum
		{
			get { return miMinimum; }
			set { miMinimum = value; Value = miValue; Invalidate(); }
		}

		public int Maximum
		{
			get { return miMaximum; }
			set { miMaximum = value; Value = miValue; Invalidate(); }
		}

		/// <summary>
		/// Kept within Minimum to Maximum, also when they change.
		/// </summary>
		public int Value
		{
			get { return miValue; }
			set
			{
				int liValue = Math.Max(miMinimum, Math.Min(miMaximum, value));
				if (liValue == miValue)
					return;
				miValue = liValue;
				Invalidate();
				if (ValueChanged != null)
					ValueChanged(this, EventArgs.Empty);
			}
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, width, Math.Max(height, moStates.ImageSize.Height), specified);
		}

		private void SetState(int fiState)
		{
			miState = fiState;
			Invalidate();
		}

		private void Slide(int fiX)
		{
			int liRange = Width - moStates.ImageSize.Width;
			if (liRange > 0)
				Value = miMinimum + (int)((long)(fiX - moStates.ImageSize.Width / 2) * (miMaximum - miMinimum) / liRange);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			SetState(2);
			Slide(e.X);
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (miState == 2)
				Slide(e.X);
			else
				SetState(1);
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			SetState(ClientRectangle.Contains(e.Location) ? 1 : 0);
			base.OnMouseUp(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (miState == 1)
				SetState(0);
			base.OnMouseLeave(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Size loThumb = moStates.ImageSize;
			e.Graphics.DrawImage(moBackground, ClientRectangle, ClientRectangle, GraphicsUnit.Pixel);
			DrawUtil.Fill(e.Graphics, DrawUtil.FRAME, new Rectangle(loThumb.Width / 2, Height / 2 - 1, Width - loThumb.Width, 2));
			int liRange = Math.Max(1, miMaximum - miMinimum);
			int liX = (int)((long)(Width - loThumb.Width) * (miValue - miMinimum) / liRange);
			DrawUtil.Picture(e.Graphics, moStates.Images[miState], new Rectangle(liX, 0, loThumb.Width, Height), Enabled);
		}
	}
}
