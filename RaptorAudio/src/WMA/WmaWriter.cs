namespace RaptorAudio.WMA
{
	using System;
	using System.IO;
	using UI;

	/// <summary>
	/// WMA through ffmpeg's wmav2 in ASF, via a temp file because the muxer finishes its header
	/// by seeking back. wmav2 is constant bitrate only: the quality target picks the bitrate,
	/// QUALITY*3.2 kbps (10 gives 32, 100 gives 320).
	/// </summary>
	public class WmaWriter : FfmpegWriter
	{
		public WmaWriter(Stream foStream,ID3v2 foTag,WMAOptionMap foOptions)
			: base(foStream,true,foTag,"-f asf -c:a wmav2 "+Lossy(foOptions,"-b:a "+Value(foOptions[LossyOptionMap.QUALITY])*32/10+"k"))
		{
		}
	}
}
