namespace RaptorAudio.FLAC
{
	using System;
	using System.IO;
	using UI;

	/// <summary>
	/// FLAC through ffmpeg at the map's compression level (0-8), via a temp file because the
	/// muxer finishes STREAMINFO by seeking back.
	/// </summary>
	public class flacWriter : FfmpegWriter
	{
		public flacWriter(Stream foStream,ID3v2 foTag,FLACOptionMap foOptions)
			: base(foStream,true,foTag,"-f flac -c:a flac -compression_level "+Value(foOptions[FLACOptionMap.COMPRESSION]))
		{
		}
	}
}
