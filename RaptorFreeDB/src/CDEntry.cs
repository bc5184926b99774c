using System;
using System.Collections.Generic;

namespace RaptorFreeDB
{
	/// <summary>
	/// A disc's xmcd entry. A key repeated on several lines continues its value.
	/// </summary>
	public class CDEntry
	{
		public List<Track> Tracks = new List<Track>();
		private Dictionary<String,String> moValues = new Dictionary<String,String>();

		public CDEntry(String[] fsLines)
		{
			foreach(String lsLine in fsLines)
			{
				int liEquals = lsLine.IndexOf('=');
				if(lsLine.StartsWith("#") || liEquals < 0)
					continue;
				String lsKey = lsLine.Substring(0,liEquals);
				moValues[lsKey] = Get(lsKey) + lsLine.Substring(liEquals + 1);
			}
			for(int liTrack = 0;moValues.ContainsKey("TTITLE" + liTrack);liTrack++)
				Tracks.Add(new Track(Get("TTITLE" + liTrack)));
		}

		private String Get(String fsKey)
		{
			String lsValue;
			return moValues.TryGetValue(fsKey,out lsValue) ? lsValue : "";
		}

		/// <summary>
		/// DTITLE is "artist / album"; without the separator it is both.
		/// </summary>
		public String GetArtist()
		{
			String lsTitle = Get("DTITLE");
			int liSep = lsTitle.IndexOf(" / ");
			return liSep < 0 ? lsTitle : lsTitle.Substring(0,liSep);
		}

		public String GetAlbumTitle()
		{
			String lsTitle = Get("DTITLE");
			int liSep = lsTitle.IndexOf(" / ");
			return liSep < 0 ? lsTitle : lsTitle.Substring(liSep + 3);
		}

		public String GetGenre()
		{
			return Get("DGENRE");
		}

		public String GetYear()
		{
			return Get("DYEAR");
		}
	}

	/// <summary>
	/// One track of an entry.
	/// </summary>
	public class Track
	{
		public String Title;

		public Track(String fsTitle)
		{
			Title = fsTitle;
		}
	}
}
