/*
 * Builds WinForms menu items, error boxes and controls preset with a shared look: most input
 * controls get FontUtil.INFOFONT and the LCDCOLOR background, while labels and group boxes are
 * transparent with black text. Each factory creates a new control, copies the caller's position,
 * size, tab order and handlers onto it and returns it without adding it to any form, so the caller
 * must place it in a container. The only state is the two static colours, which are public and
 * read when a control is created, so changing one later does not recolour existing controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NETUILibrary.Drawing;
using NETUILibrary.WinControls;

namespace UI
{
	/// <summary>
	/// Factory helpers for creating styled window controls.
	/// </summary>
	public class WindowUtil
	{
		static public Color HELPCOLOR = Color.FromArgb(255, 255, 205);
		/// <summary>
		/// Background shared by the combo boxes, text box and list view created below.
		/// </summary>
		static public Color LCDCOLOR = System.Drawing.Color.FromArgb(223,226,236);


		public WindowUtil()
		{
		}

		public static MenuItem CreateMenuItem(String fsText, int fiIndex, MenuItem []foMenuItem)
		{
			// Builds the parent through the text-and-index overload, then attaches foMenuItem as
			// its submenu; the array must not be null, and an empty array leaves a plain item.
			MenuItem Item = CreateMenuItem(fsText, fiIndex);
			Item.MenuItems.AddRange(foMenuItem);

			return Item;
		}

        public static MenuItem CreateMenuItem(String fsText, EventHandler foEventHandler, int fiIndex)
        {
            MenuItem Item = new MenuItem(fsText, foEventHandler);
            Item.Index = 0;

            return Item;
        }

        public static MenuItem CreateMenuItem(String fsText, EventHandler foEventHandler, int fiIndex, Shortcut foShortcut)
        {
            MenuItem Item = new MenuItem(fsText, foEventHandler, foShortcut);
            Item.Index = 0;

            return Item;
        }

        public static MenuItem CreateMenuItem(String fsText, int fiIndex)
        {
            MenuItem Item = new MenuItem();
            Item.Index = fiIndex;
            Item.Text = fsText;

            return Item;
        }

        public static void DisplayError(String fsHeader, String fsMsg)
        {
            // The message comes first and the caption second, the reverse of this method's
            // parameter order; the call blocks until the box is dismissed.
            MessageBox.Show(fsMsg, fsHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        
		/// <summary>
        /// Create a Combo Box and populate it with values given in the foControls array.
		/// </summary>
		/// <param name="foPoint"></param>
        /// <param name="fsName"></param>
		/// <param name="foSize"></param>
		/// <param name="fiTabIndex"></param>
		/// <param name="foControls"></param>
		/// <returns></returns>
		public static TextComboBox CreateComboBox(Point foPoint, String fsName, 
            Size foSize, int fiTabIndex, Object[] foControls)
        {
            TextComboBox loBox = new TextComboBox();
            // foControls must not be null here, unlike in CreateImageComboBox.
            loBox.Items.AddRange(foControls);
            loBox.Location = foPoint;
            loBox.Name = fsName;
            loBox.Size = foSize;
            loBox.TabIndex = fiTabIndex;
            // DropDownList stops free typing, so a selection can only be one of the supplied
            // items.
            loBox.DropDownStyle = ComboBoxStyle.DropDownList;
            loBox.Font = FontUtil.INFOFONT;
            loBox.BackColor = LCDCOLOR;

            return loBox;
        }

		public static ImageComboBox CreateImageComboBox(Point foPoint,
			Size foSize, EventHandler foSelect, ImageList foImages, Object[] foControls, int fiTabIndex)
		{
            ImageComboBox loBox = new ImageComboBox();
			loBox.DropDownStyle = ComboBoxStyle.DropDownList;
			loBox.BackColor = LCDCOLOR;
            loBox.Font = FontUtil.INFOFONT;
			loBox.Location = foPoint;
			loBox.Size = foSize;
			loBox.TabIndex = fiTabIndex;
			loBox.SelectedIndexChanged += foSelect;
			loBox.Images = foImages;
            // A null foControls is accepted and leaves the list empty for the caller to fill
            // later.
            if (foControls != null)
                loBox.Items.AddRange(foControls);
			return loBox;
		}

		/// <summary>
		/// Create a custom TextBox.
		/// </summary>
		/// <param name="foPoint"></param>
		/// <param name="foSize"></param>
		/// <param name="fiTabIndex"></param>
		/// <returns></returns>
		public static TextBoxEx CreateTextBox(Point foPoint, Size foSize, int fiTabIndex)
		{
			TextBoxEx loBox = new TextBoxEx();
			loBox.Location = foPoint;
			loBox.Size = foSize;
			loBox.TabIndex = fiTabIndex;
			loBox.Text = "";
			loBox.Font = FontUtil.INFOFONT;
			loBox.BackColor = LCDCOLOR;
			loBox.BorderStyle = BorderStyle.FixedSingle;

		    return loBox;
		}

		/// <summary>
		/// Create a Label.
		/// </summary>
		/// <param name="foPoint"></param>
		/// <param name="fsLabel"></param>
		/// <param name="foSize"></param>
		/// <param name="fiTabIndex"></param>
		/// <returns></returns>
		public static Label CreateLabel(Point foPoint, String fsLabel, 
            Size foSize, int fiTabIndex)
        {
            
            Label loLabel = new Label();
            loLabel.ForeColor = Color.Black;
            loLabel.BackColor = Color.Transparent;
			loLabel.Location = foPoint;
			// The label text doubles as its Name, so two labels with the same text share a Name.
			loLabel.Name = fsLabel;
			loLabel.Size = foSize;
			loLabel.TabIndex = fiTabIndex;
			loLabel.Text = fsLabel;
			loLabel.Font = FontUtil.INFOFONT;
            return loLabel;
		}

        public static ButtonEx CreateImageButton(Image foBackImage, Point foPoint, EventHandler foClickHandler)
        {
            ButtonEx loButton = new ButtonEx();
            loButton.Location = foPoint;
            // Only image, position and handler are set, so size, font and colours stay at the
            // ButtonEx defaults.
            loButton.Click += foClickHandler;
            loButton.Image = foBackImage;
            return loButton;
        }

        /// <summary>
        /// Create a Button
        /// </summary>
        /// <param name="foPoint"></param>
        /// <param name="fsText"></param>
        /// <param name="foSize"></param>
        /// <param name="fiTabIndex"></param>
        /// <param name="foClickHandler"></param>
        /// <returns></returns>
        public static ButtonEx CreateButton(Point foPoint, String fsText, 
            Size foSize, int fiTabIndex, EventHandler foClickHandler)
        {
            ButtonEx loButton = new ButtonEx();        
            loButton.Text = fsText;
            loButton.Size = foSize;
            loButton.Location = foPoint;
            loButton.TabIndex = fiTabIndex;
            loButton.Click += foClickHandler;
            loButton.Font = FontUtil.INFOFONT;
            // Light grey face, the same value used for the list view header colour.
            loButton.BackColor = Color.FromArgb(230, 230, 230); // backcolor

            return loButton;
        }

		/// <summary>
		/// Create a ListView.
		/// </summary>
		/// <param name="foColHeader"></param>
		/// <param name="fiTabIndex"></param>
		/// <returns></returns>
        public static ListViewEx CreateListView(ColumnHeader[] foColHeader, int fiTabIndex)
        {
            ListViewEx loListView = new ListViewEx();
            loListView.BorderStyle = BorderStyle.FixedSingle;
            loListView.Columns.AddRange(foColHeader);
            // Docking to the top stretches the list to the parent's width and pins it to the top
            // edge, so of the Size and Location set below only the 260 height lasts.
            loListView.Dock = DockStyle.Top;
            loListView.FullRowSelect = true;
            loListView.MultiSelect = true;
			loListView.GridLines = false;
			loListView.AutoSizeLastColumn = true;
            loListView.Size = new Size(670, 260);
            loListView.TabIndex = fiTabIndex;
            loListView.View = View.Details;
            loListView.SortingEnabled = false;
            loListView.CheckBookLookEnabled = false;
            // Check boxes, multi-select and in-place label editing are all on; foColHeader must
            // not be null.
            loListView.CheckBoxes = true;
            loListView.LabelEdit = true;
            loListView.HeaderColor = Color.FromArgb(230, 230, 230);
            loListView.Location = new Point(5, 5);
            loListView.BackColor = LCDCOLOR;
            loListView.Font = FontUtil.INFOFONT;

            return loListView;
        }

		public static ColumnHeader CreateColumnHeader(String fsName, int fiWidth)
		{
			ColumnHeader loColHeader = new ColumnHeader();
			loColHeader.Text = fsName;
			// A width of zero or less keeps the default column width: CreateColumnHeader("Name",
			// 0) gets the default, while 120 sets 120 pixels.
			if (fiWidth > 0)
				loColHeader.Width = fiWidth;
			return loColHeader;
		}

		public static ImageList CreateImageList(Form foForm, String[] fsImages, Size foImageSize)
		{
            ImageList loImageList = new ImageList();
			for (int liIndex = 0; liIndex < fsImages.Length; liIndex++)
                loImageList.Images.Add(Image.FromStream(foForm.GetType().Assembly.GetManifestResourceStream(fsImages[liIndex])));
			
            loImageList.ImageSize = foImageSize;

			return loImageList;
		}
		
		public static HSkinnedSlider CreateHSkinnedSlider(Bitmap foBackground, ImageList foStateList,
			Point foPoint, Size foSize, int fiMin, int fiMax, int fiValue)
		{
			HSkinnedSlider loSlider = new HSkinnedSlider(foBackground, foStateList);
			loSlider.Location = foPoint;
			loSlider.Size = foSize;
			loSlider.Minimum = fiMin;
			loSlider.Maximum = fiMax;
			loSlider.Value = fiValue;
			return loSlider;
		}

		public static GroupBox CreateGroupBox(Point foPoint, Size foSize, String fsText, int fiTab)
		{
			GroupBox loGroupBox = new GroupBox();
			loGroupBox.Location = foPoint;
			loGroupBox.Size = foSize;
			loGroupBox.TabIndex = fiTab;
			loGroupBox.ForeColor = Color.Black;
			loGroupBox.BackColor = Color.Transparent;
			loGroupBox.Text = fsText;
			// Group boxes use MAINFONT for their caption, unlike the INFOFONT given by the other
			// factories.
			loGroupBox.Font = FontUtil.MAINFONT;
			return loGroupBox;
		}
	}
}
