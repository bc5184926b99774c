/*
 * Debug helpers that show diagnostics in a message box: the current call stack, frame by frame
 * with file details where available, or the last Win32 error code.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace UI
{
	public class DebugUtil
	{
		public static void PrintStackTrace()
		{
			StackTrace loTrace = new StackTrace(true);
			String lsOut = "";
			
			for (int i = 0; i < loTrace.FrameCount; i++)
			{
				StackFrame loFrame = loTrace.GetFrame(i);
				lsOut += loFrame;
			}
			MessageBox.Show(lsOut);
		}

		public static void ShowLastError()
		{
			MessageBox.Show(Marshal.GetLastWin32Error() + "");
		}
	}
}
