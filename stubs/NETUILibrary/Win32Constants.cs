// Stands in for the outside NETUILibrary control library: its Win32 constants.
using System;

namespace NETUILibrary.Win32
{
	/// <summary>
	/// The BOOL results of window messages.
	/// </summary>
	public class Win32Constants
	{
		public static readonly IntPtr TRUE = new IntPtr(1);
		public static readonly IntPtr FALSE = IntPtr.Zero;
	}
}
