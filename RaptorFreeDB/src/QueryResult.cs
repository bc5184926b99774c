using System;
using System.Collections.Generic;

namespace RaptorFreeDB
{
	/// <summary>
	/// One disc found by a query: "category discid artist / album".
	/// </summary>
	public class QueryResult
	{
		public String Category;
		public String Discid;

		public QueryResult(String fsLine)
		{
			String[] lsWords = fsLine.Split(' ');
			Category = lsWords[0];
			Discid = lsWords[1];
		}
	}

	/// <summary>
	/// The discs listed by a 210 or 211 query reply.
	/// </summary>
	public class QueryResultCollection : List<QueryResult>
	{
	}
}
