/*
 * Tests FreedbHelper over HTTP against the FreeDBServer program, run in-process on a free loopback
 * port. The server uses its built-in sample disc or a given folder of category/discid files. One
 * test uses a one-shot listener acting as a proxy instead. Answers are CDDB codes: 200 one match,
 * 210 several matches or an entry follows, 202 no match, 401 entry not found.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RaptorFreeDB;
using Xunit;

public class FreeDBTests
{
	static int FreePort()
	{
		// Port 0 lets the OS choose an unused port; the listener is stopped so the server, or a
		// test wanting a port with nothing behind it, can use the number.
		TcpListener loListener = new TcpListener(IPAddress.Loopback,0);
		loListener.Start();
		int liPort = ((IPEndPoint)loListener.LocalEndpoint).Port;
		loListener.Stop();
		return liPort;
	}

	/// <summary>
	/// Starts the stand-in server in-process on a free port and returns its address.
	/// </summary>
	internal static String Start(params String[] fsRoot)
	{
		int liPort = FreePort();
		// The first argument is the port; a second, if given, is the data folder.
		String[] lsArgs = fsRoot.Length > 0 ? new[] { "" + liPort,fsRoot[0] } : new[] { "" + liPort };
		// A background thread, so the endless server does not keep the test process alive.
		new Thread(() => FreeDBServer.Program.Main(lsArgs)) { IsBackground = true }.Start();
		// Polls until a connection succeeds, so callers get the address only once the server
		// accepts.
		while(true)
			try { new TcpClient("127.0.0.1",liPort).Close(); return "127.0.0.1:" + liPort; }
			catch(SocketException) { Thread.Sleep(50); }
	}

	/// <summary>
	/// Made the way RaptorForm.getNewFreeDB makes it.
	/// </summary>
	static FreedbHelper Helper(String fsAddress,String fsProxy = "")
	{
		FreedbHelper loDb = new FreedbHelper();
		loDb.Proxy = fsProxy;
		loDb.UserName = loDb.Hostname = loDb.ClientName = "Raptor";
		loDb.Version = "2.1";
		loDb.SetDefaultSiteAddress(fsAddress);
		return loDb;
	}

	[Fact]
	public void LookupOfTheSampleDiscFillsTheAlbum()
	{
		FreedbHelper loDb = Helper(Start());
		QueryResult loResult;
		QueryResultCollection loCol;
		// The query DriveTests derives for its three-track disc; the server's sample data matches
		// it exactly.
		Assert.Equal("200",loDb.Query("0a000f03 3 150 450 825 17",out loResult,out loCol));
		CDEntry loEntry;
		Assert.Equal("210",loDb.Read(loResult,out loEntry));
		Assert.Equal("The Sample Players",loEntry.GetArtist());
		Assert.Equal("Three Short Tones",loEntry.GetAlbumTitle());
		Assert.Equal("Test",loEntry.GetGenre());
		Assert.Equal("2005",loEntry.GetYear());
		Assert.Equal(new[] { "First Tone","Second Tone","Third Tone" },loEntry.Tracks.ConvertAll(lo => lo.Title));
	}

	[Fact]
	public void SeveralMatchesListedAndContinuedKeysJoined()
	{
		String lsRoot = Path.Combine(Path.GetTempPath(),"fdb" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(lsRoot,"rock"));
		Directory.CreateDirectory(Path.Combine(lsRoot,"jazz"));
		// The same disc ID in two categories gives a 210 list holding both.
		File.WriteAllText(Path.Combine(lsRoot,"rock","11111111"),"DTITLE=Band Only\nTTITLE0=One\n");
		// Repeated keys are joined in order: DTITLE becomes "A Long Name / Its Album", split at "
		// / " into artist and album, and TTITLE0 becomes "Part One".
		File.WriteAllText(Path.Combine(lsRoot,"jazz","11111111"),
			"# xmcd\nDTITLE=A Long Na\nDTITLE=me / Its Al\nDTITLE=bum\nDYEAR=1999\nTTITLE0=Par\nTTITLE0=t One\nTTITLE1=Two\n");
		FreedbHelper loDb = Helper(Start(lsRoot));
		QueryResult loResult;
		QueryResultCollection loCol;
		Assert.Equal("210",loDb.Query("11111111 2 150 300 10",out loResult,out loCol));
		Assert.Equal(2,loCol.Count);
		CDEntry loEntry;
		loDb.Read(loCol.Find(lo => lo.Category == "jazz"),out loEntry);
		Assert.Equal("A Long Name",loEntry.GetArtist());
		Assert.Equal("Its Album",loEntry.GetAlbumTitle());
		Assert.Equal(new[] { "Part One","Two" },loEntry.Tracks.ConvertAll(lo => lo.Title));
		loDb.Read(loCol.Find(lo => lo.Category == "rock"),out loEntry);
		// A DTITLE without " / " fills both artist and album.
		Assert.Equal("Band Only",loEntry.GetArtist());
		Assert.Equal("Band Only",loEntry.GetAlbumTitle());
	}

	[Fact]
	public void UnknownDiscAndStoppedServerFail()
	{
		FreedbHelper loDb = Helper(Start());
		QueryResult loResult;
		QueryResultCollection loCol;
		Assert.Equal("202",loDb.Query("22222222 1 150 10",out loResult,out loCol));
		CDEntry loEntry;
		Assert.Equal("401",loDb.Read(new QueryResult("misc 22222222"),out loEntry));
		Assert.Null(loEntry);
		// With nothing on the port, Query throws WebException instead of returning a code.
		Assert.Throws<WebException>(() => Helper("127.0.0.1:" + FreePort()).Query("0a000f03 3 150 450 825 17",out loResult,out loCol));
	}

	[Fact]
	public void ProxySettingSendsTheRequestToTheProxy()
	{
		TcpListener loProxy = new TcpListener(IPAddress.Loopback,0);
		loProxy.Start();
		String lsLine = null;
		// Reads the request line, skips headers up to the blank line, and answers with a bare HTTP
		// 200 whose body is a CDDB 202.
		Thread loThread = new Thread(() => {
			using(TcpClient loClient = loProxy.AcceptTcpClient())
			{
				StreamReader loReader = new StreamReader(loClient.GetStream());
				lsLine = loReader.ReadLine();
				while(loReader.ReadLine() != "") { }
				byte[] lbReply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\n202 No match found\r\n");
				loClient.GetStream().Write(lbReply,0,lbReply.Length);
			}
		}) { IsBackground = true };
		loThread.Start();
		QueryResult loResult;
		QueryResultCollection loCol;
		String lsCode = Helper("freedb.invalid","http://127.0.0.1:" + ((IPEndPoint)loProxy.LocalEndpoint).Port).Query("0a000f03 1 150 10",out loResult,out loCol);
		// Join before reading lsLine, so the proxy thread's write is seen.
		loThread.Join();
		loProxy.Stop();
		Assert.Equal("202",lsCode);
		// A proxy gets the absolute URI. The .invalid host never resolves, so a 202 can only have
		// come through the proxy.
		Assert.StartsWith("GET http://freedb.invalid/~cddb/cddb.cgi?cmd=cddb%20query%200a000f03",lsLine);
	}
}
