namespace RaptorAudio.Vorbis
{
	using System;
	using System.IO;
	using UI;

	/// <summary>
	/// Ogg Vorbis through ffmpeg's libvorbis, streamed into the stream. Bitrate target: average
	/// bitrate, or constant (min = max) with RESTRICTCBR. Quality target: QUALITY/10 as -q:a (1-10).
	/// </summary>
	public class VorbisWriter : FfmpegWriter
	{
		public VorbisWriter(Stream foStream,ID3v2 foTag,OGGOptionMap foOptions)
			: base(foStream,false,foTag,"-f ogg -c:a libvorbis "+Rate(foOptions))
		{
		}

		private static String Rate(OGGOptionMap foOptions)
		{
			String lsRate = foOptions[LossyOptionMap.BITRATE]+"k";
			return Lossy(foOptions,"-q:a "+Value(foOptions[LossyOptionMap.QUALITY])/10)
				+(Is(foOptions[LossyOptionMap.TARGETBITRATE],"true") && Is(foOptions[LossyOptionMap.RESTRICTCBR],"true") ? " -minrate "+lsRate+" -maxrate "+lsRate : "");
		}
	}
}
