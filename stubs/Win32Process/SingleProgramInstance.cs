// Stands in for the outside SingleProgramInstance snippet (Win32Process). Named Mutexes are not
// shared between Mono processes, so the first copy holds a loopback port named after the program
// and a later copy knocks on it to have the first window brought forward.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace Win32Process
{
	public class SingleProgramInstance : IDisposable
	{
		private TcpListener moListener = null;
		private int miPort = 0;

		/// <summary>
		/// The port is worked out from the name alone, so every copy of one program asks for the
		/// same one, between 20000 and 59999.
		/// </summary>
		public SingleProgramInstance(String fsName)
		{
			foreach (char lcChar in fsName)
				miPort = (miPort * 31 + lcChar) % 40000;
			miPort += 20000;
			try
			{
				moListener = new TcpListener(IPAddress.Loopback, miPort);
				moListener.Start();
				Thread loThread = new Thread(new ThreadStart(Listen));
				loThread.IsBackground = true;
				loThread.Start();
			}
			catch (SocketException)
			{
				moListener = null;
			}
		}

		public bool IsSingleInstance
		{
			get { return moListener != null; }
		}

		public void RaiseOtherProcess()
		{
			TcpClient loClient = new TcpClient();
			loClient.Connect(IPAddress.Loopback, miPort);
			loClient.Close();
		}

		/// <summary>
		/// Each knock brings the first open window forward, restored if it was minimised.
		/// </summary>
		private void Listen()
		{
			try
			{
				while (true)
				{
					moListener.AcceptTcpClient().Close();
					if (Application.OpenForms.Count < 1)
						continue;
					Form loForm = Application.OpenForms[0];
					loForm.BeginInvoke(new MethodInvoker(delegate
					{
						if (loForm.WindowState == FormWindowState.Minimized)
							loForm.WindowState = FormWindowState.Normal;
						loForm.Activate();
					}));
				}
			}
			catch (SocketException)
			{
				// Dispose stopped the listener.
			}
		}

		public void Dispose()
		{
			if (moListener != null)
				moListener.Stop();
		}
	}
}
