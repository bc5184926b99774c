// Stands in for the outside NETUILibrary control library (temporary skeleton).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NETUILibrary.Drawing { public class DrawUtil { } }
namespace NETUILibrary.Win32 { public class Win32Constants { public static IntPtr TRUE = new IntPtr(1); public static IntPtr FALSE = IntPtr.Zero; } }
namespace NETUILibrary.WinControls
{
	public class ButtonEx : Button { }
	public class TextBoxEx : TextBox { }
	public class TextComboBox : ComboBox { }
	public class ImageComboBox : TextComboBox { public ImageList Images; }
	public class ListViewEx : ListView { public Color HeaderColor; public bool AutoSizeLastColumn, SortingEnabled, CheckBookLookEnabled; }
	public class ProgressBarEx : Control { public int Value; }
	public class HSkinnedSlider : Control
	{
		public HSkinnedSlider(Bitmap foBackground, ImageList foStates) { }
		public int Minimum, Maximum, Value;
		public event EventHandler ValueChanged;
	}
	public class StatusBarEx : Control { }
	public class MenuBar : Control { public void AddOption(String fsText, EventHandler foHandler) { } }
	public class TitleBar : Control { public TitleBar(String fsImage) { } }
	public class ValueBar : Control { public void AddOptions(String[] fsValues) { } }
	public class RadioBox : Control { public bool Checked; public RadioBox OtherBox; public event EventHandler CheckedChanged; }
}
