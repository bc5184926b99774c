// Stands in for the outside NETUILibrary control library: its text, combo and list boxes.
using System;
using System.Drawing;
using System.Windows.Forms;
using NETUILibrary.Drawing;

namespace NETUILibrary.WinControls
{
	public class TextBoxEx : TextBox
	{
	}

	/// <summary>
	/// Setting Text selects the item of that text; other text selects nothing, as the boxes are
	/// DropDownList. Items are drawn here, grey when disabled, where Mono would leave them blank.
	/// </summary>
	public class TextComboBox : ComboBox
	{
		protected int miIndent = 2;

		public TextComboBox()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
		}

		public override String Text
		{
			get { return base.Text; }
			set { SelectedIndex = value == null ? -1 : FindStringExact(value); }
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
				DrawUtil.Text(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.ForeColor, new Rectangle(e.Bounds.X + miIndent, e.Bounds.Y, e.Bounds.Width - miIndent, e.Bounds.Height), false, Enabled);
		}
	}

	/// <summary>
	/// Item i shows image i of Images, or the last image when there are fewer.
	/// </summary>
	public class ImageComboBox : TextComboBox
	{
		public ImageList Images { get; set; }

		public ImageComboBox()
		{
			ItemHeight = 16;
			miIndent = 20;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			if (e.Index >= 0 && Images != null && Images.Images.Count > 0)
				DrawUtil.Picture(e.Graphics, Images.Images[Math.Min(e.Index, Images.Images.Count - 1)], new Rectangle(e.Bounds.X, e.Bounds.Y, 18, e.Bounds.Height), Enabled);
		}
	}

	/// <summary>
	/// Column headers are painted in HeaderColor; items draw as usual. With AutoSizeLastColumn the
	/// last column fills the width the others leave. Sorting and the check-book look are not
	/// offered: the two flags stay as set, off.
	/// </summary>
	public class ListViewEx : ListView
	{
		private Color moHeaderColor;
		private bool mboolAutoSize;

		public bool SortingEnabled { get; set; }
		public bool CheckBookLookEnabled { get; set; }

		public Color HeaderColor
		{
			get { return moHeaderColor; }
			set { moHeaderColor = value; OwnerDraw = true; Invalidate(); }
		}

		public bool AutoSizeLastColumn
		{
			get { return mboolAutoSize; }
			set { mboolAutoSize = value; FitLastColumn(); }
		}

		private void FitLastColumn()
		{
			int liLast = Columns.Count - 1, liWidth = ClientSize.Width;
			if (!mboolAutoSize || liLast < 0)
				return;
			for (int i = 0; i < liLast; i++)
				liWidth -= Columns[i].Width;
			if (liWidth > 0 && Columns[liLast].Width != liWidth)
				Columns[liLast].Width = liWidth;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			FitLastColumn();
		}

		protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
		{
			base.OnColumnWidthChanged(e);
			if (e.ColumnIndex < Columns.Count - 1)
				FitLastColumn();
		}

		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			DrawUtil.Fill(e.Graphics, moHeaderColor, e.Bounds);
			DrawUtil.Frame(e.Graphics, DrawUtil.FACE, e.Bounds);
			DrawUtil.Text(e.Graphics, e.Header.Text, Font, ForeColor, new Rectangle(e.Bounds.X + 4, e.Bounds.Y, e.Bounds.Width - 4, e.Bounds.Height), false, Enabled);
		}

		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			e.DrawDefault = true;
		}

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			e.DrawDefault = true;
		}
	}
}
