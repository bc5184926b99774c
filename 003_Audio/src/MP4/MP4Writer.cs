namespace RaptorAudio.MP4
{
	using System;
	using System.Globalization;
	using System.IO;
	using UI;

	/// <summary>
	/// AAC (ffmpeg's aac encoder) in an .m4a that ffmpeg writes by name. Bitrate target: -b:a;
	/// quality target: QUALITY/50 as -q:a (0.2-2).
	/// </summary>
	public class MP4Writer : FfmpegWriter
	{
		public MP4Writer(String fsName,ID3v2 foTag,MP4OptionMap foOptions)
			: base(null,fsName,foTag,"-f ipod -c:a aac "+Lossy(foOptions,"-q:a "+(Value(foOptions[LossyOptionMap.QUALITY])/50.0).ToString(CultureInfo.InvariantCulture)))
		{
		}
	}
}
