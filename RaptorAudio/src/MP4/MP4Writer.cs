namespace RaptorAudio.MP4
{
	using System;
	using System.Globalization;
	using System.IO;
	using UI;

	/// <summary>
	/// AAC (ffmpeg's aac encoder) in the .m4a named, via a temp file. Bitrate target: -b:a;
	/// quality target: QUALITY/50 as -q:a (0.2-2).
	/// </summary>
	public class MP4Writer : FfmpegWriter
	{
		public MP4Writer(String fsName,ID3v2 foTag,MP4OptionMap foOptions)
			: base(new FileStream(fsName,FileMode.Create,FileAccess.Write),true,foTag,"-f ipod -c:a aac "+Lossy(foOptions,"-q:a "+(Value(foOptions[LossyOptionMap.QUALITY])/50.0).ToString(CultureInfo.InvariantCulture)))
		{
		}
	}
}
