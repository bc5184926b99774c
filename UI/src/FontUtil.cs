using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Text;
using System.IO;

namespace UI
{
	public class FontUtil
	{
		public static Font MAINFONT = null;
		public static Font INFOFONT = null;
		public static Font PROGRESSFONT = null;

		private static PrivateFontCollection moCollect = null;
		
    	[DllImport("gdi32.dll")]

    	private static extern IntPtr AddFontMemResourceEx
        		(IntPtr foFont, uint fiFontLen, IntPtr fiPdv, 
				[System.Runtime.InteropServices.InAttribute()]ref uint fiInstallFont);


    	/// <summary>
    	/// Each call replaces the collection. The fonts are set only when a family named "Bitstream
    	/// Vera Sans" is found; otherwise MAINFONT, INFOFONT and PROGRESSFONT stay null.
    	/// </summary>
    	public static void loadFont(Stream foFont)
    	{
			moCollect = new PrivateFontCollection();
			FontUtil.addFontToCollection(moCollect, foFont);

			foreach (FontFamily loPrivate in moCollect.Families)
            	if (loPrivate.Name == "Bitstream Vera Sans")
            	{
            		// libgdiplus cannot measure a family of a private collection; there the installed
            		// family of the same name is used.
            		FontFamily loFamily = loPrivate;
            		try { loPrivate.GetLineSpacing(FontStyle.Regular); } catch (ArgumentException) { loFamily = new FontFamily(loPrivate.Name); }
            		MAINFONT = new Font(loFamily, 9);
            		INFOFONT = new Font(loFamily, 8);
            		PROGRESSFONT = new Font(loFamily, 7.5f);
            	}
	}
    	
		/// <summary>
		/// The font bytes are copied to unmanaged memory and registered with both the private
		/// collection and, where it exists, GDI. The stream is closed here, and its length must fit in an int.
		/// The collection reads the font from that memory while it is used, so the memory is kept.
		/// </summary>
		private static void addFontToCollection(PrivateFontCollection foCollect, Stream foStream)
		{
      		uint cFonts = 0;
			byte[] fontData = new byte[foStream.Length];

			foStream.Read(fontData, 0, (int)foStream.Length);

			IntPtr fontPtr = Marshal.AllocCoTaskMem((int) foStream.Length);
    		Marshal.Copy(fontData, 0, fontPtr, (int)foStream.Length);

    		foCollect.AddMemoryFont(fontPtr, (int)foStream.Length);
    		try { AddFontMemResourceEx(fontPtr, (uint)foStream.Length, IntPtr.Zero, ref cFonts); }
    		catch (EntryPointNotFoundException) {}

    		foStream.Close();
		}
	}
}
