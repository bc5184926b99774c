// Stand-in for the FreeDB server: answers CDDB over HTTP (cddb query, cddb read) on 127.0.0.1
// from a folder of xmcd entries laid out as <category>/<discid>.
// Start: mono FreeDBServer.exe PORT [FOLDER]   (FOLDER: the db folder beside the program by default)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace FreeDBServer
{
	public class Program
	{
		public static void Main(String[] fsArgs)
		{
			String lsRoot = fsArgs.Length > 1 ? fsArgs[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"db");
			HttpListener loListener = new HttpListener();
			loListener.Prefixes.Add("http://127.0.0.1:" + fsArgs[0] + "/");
			loListener.Start();
			while(true)
			{
				HttpListenerContext loContext = loListener.GetContext();
				byte[] lbReply = Encoding.UTF8.GetBytes(Answer(lsRoot,loContext.Request.QueryString["cmd"]));
				loContext.Response.ContentType = "text/plain; charset=utf-8";
				loContext.Response.OutputStream.Write(lbReply,0,lbReply.Length);
				loContext.Response.Close();
			}
		}

		/// <summary>
		/// The reply to "cddb query discid ..." or "cddb read category discid".
		/// </summary>
		private static String Answer(String fsRoot,String fsCommand)
		{
			String[] lsWords = fsCommand.Split(' ');
			if(lsWords[1] == "read")
			{
				String lsFile = Path.Combine(fsRoot,lsWords[2],lsWords[3]);
				if(!File.Exists(lsFile))
					return "401 " + lsWords[2] + " " + lsWords[3] + " No such CD entry in database.\r\n";
				return "210 " + lsWords[2] + " " + lsWords[3] + " CD database entry follows (until terminating `.')\r\n" +
					File.ReadAllText(lsFile).TrimEnd().Replace("\r","").Replace("\n","\r\n") + "\r\n.\r\n";
			}
			String[] lsFound = Directory.GetDirectories(fsRoot).Select(ls => Path.Combine(ls,lsWords[2])).Where(File.Exists)
				.Select(ls => Path.GetFileName(Path.GetDirectoryName(ls)) + " " + lsWords[2] + " " +
					File.ReadAllLines(ls).First(lsLine => lsLine.StartsWith("DTITLE=")).Substring(7)).ToArray();
			if(lsFound.Length == 0)
				return "202 No match found\r\n";
			if(lsFound.Length == 1)
				return "200 " + lsFound[0] + "\r\n";
			return "210 Found exact matches, list follows (until terminating `.')\r\n" + String.Join("\r\n",lsFound) + "\r\n.\r\n";
		}
	}
}
