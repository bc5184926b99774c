using System;
using System.IO;
using System.Net;
using System.Text;

namespace RaptorFreeDB
{
	/// <summary>
	/// Asks a FreeDB server for disc information, with CDDB commands sent over HTTP.
	/// </summary>
	public class FreedbHelper
	{
		/// <summary>
		/// The proxy, as "http://proxyserver:port"; empty for none.
		/// </summary>
		public String Proxy;
		public String UserName;
		public String Hostname;
		public String ClientName;
		public String Version;
		private String msAddress;

		/// <summary>
		/// Sets the server as host[:port].
		/// </summary>
		public void SetDefaultSiteAddress(String fsAddress)
		{
			msAddress = fsAddress;
		}

		/// <summary>
		/// Sends "cddb query" and returns the reply's code: 200 fills foResult, 210 and 211 foResults.
		/// </summary>
		public String Query(String fsQuery,out QueryResult foResult,out QueryResultCollection foResults)
		{
			String[] lsLines = Send("cddb query " + fsQuery);
			String lsCode = lsLines[0].Substring(0,3);
			foResult = null;
			foResults = null;
			if(lsCode == "200")
				foResult = new QueryResult(lsLines[0].Substring(4));
			else if(lsCode == "210" || lsCode == "211")
			{
				foResults = new QueryResultCollection();
				for(int liLine = 1;liLine < lsLines.Length && lsLines[liLine] != ".";liLine++)
					foResults.Add(new QueryResult(lsLines[liLine]));
			}
			return lsCode;
		}

		/// <summary>
		/// Sends "cddb read" for a query result and returns the reply's code; 210 fills foEntry.
		/// </summary>
		public String Read(QueryResult foResult,out CDEntry foEntry)
		{
			String[] lsLines = Send("cddb read " + foResult.Category + " " + foResult.Discid);
			String lsCode = lsLines[0].Substring(0,3);
			foEntry = lsCode == "210" ? new CDEntry(lsLines) : null;
			return lsCode;
		}

		/// <summary>
		/// Sends one command to the server's cddb.cgi and returns the reply's lines.
		/// </summary>
		private String[] Send(String fsCommand)
		{
			HttpWebRequest loRequest = (HttpWebRequest)WebRequest.Create("http://" + msAddress + "/~cddb/cddb.cgi?cmd=" +
				Uri.EscapeDataString(fsCommand) + "&hello=" + Uri.EscapeDataString(UserName + " " + Hostname + " " + ClientName + " " + Version) + "&proto=6");
			loRequest.Proxy = Proxy == null || Proxy.Trim().Length < 1 ? null : new WebProxy(Proxy);
			using(WebResponse loResponse = loRequest.GetResponse())
			using(StreamReader loReader = new StreamReader(loResponse.GetResponseStream(),Encoding.UTF8))
				return loReader.ReadToEnd().Replace("\r","").Split('\n');
		}
	}
}
