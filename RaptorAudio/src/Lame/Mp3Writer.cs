/*
 * Encodes 16-bit interleaved stereo PCM at 44100 Hz to MP3 through libmp3lame, appending frames
 * from the stream's position at construction. The constructor turns the option map into encoder
 * settings and ends with lame_init_params. Write then passes each buffer to LAME and copies what
 * it returns to the stream. Close flushes, then seeks back to overwrite the first frame, so the
 * stream must be seekable. The native handle lives from the constructor until Close.
 */
namespace RaptorAudio.Lame
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using UI;

	/// <summary>
	/// MP3 through LAME (Debian's libmp3lame0), called directly. The stream may already hold an
	/// ID3v2 tag; the audio follows it, and at Close LAME's Xing/Info frame replaces its first frame.
	/// </summary>
	public class Mp3Writer : AudioWriter
	{
		private const String LAME = "libmp3lame.so.0";
		[DllImport(LAME)] private static extern IntPtr lame_init();
		[DllImport(LAME)] private static extern int lame_set_num_channels(IntPtr foLame,int fiValue);
		[DllImport(LAME)] private static extern int lame_set_in_samplerate(IntPtr foLame,int fiValue);
		[DllImport(LAME)] private static extern int lame_set_mode(IntPtr foLame,int fiValue);
		[DllImport(LAME)] private static extern int lame_set_quality(IntPtr foLame,int fiValue);
		[DllImport(LAME)] private static extern int lame_set_VBR(IntPtr foLame,int fiValue);
		[DllImport(LAME)] private static extern int lame_set_brate(IntPtr foLame,int fiValue);
		[DllImport(LAME)] private static extern int lame_set_VBR_mean_bitrate_kbps(IntPtr foLame,int fiValue);
		[DllImport(LAME)] private static extern int lame_set_VBR_q(IntPtr foLame,int fiValue);
		[DllImport(LAME)] private static extern int lame_init_params(IntPtr foLame);
		[DllImport(LAME)] private static extern int lame_encode_buffer_interleaved(IntPtr foLame,short[] fiaPcm,int fiSamples,byte[] fbMp3,int fiSize);
		[DllImport(LAME)] private static extern int lame_encode_flush(IntPtr foLame,byte[] fbMp3,int fiSize);
		[DllImport(LAME)] private static extern int lame_get_lametag_frame(IntPtr foLame,byte[] fbMp3,int fiSize);
		[DllImport(LAME)] private static extern int lame_close(IntPtr foLame);

		/// <summary>
		/// Native encoder handle from lame_init; every call below needs it, and it is not usable
		/// after lame_close in Close.
		/// </summary>
		private IntPtr moLame;
		/// <summary>
		/// Where the first MP3 frame lands, after any tag already in the stream; Close seeks back
		/// here.
		/// </summary>
		private long mlStart;
		/// <summary>
		/// Shared output buffer for Write, the flush and the tag frame; it only ever grows.
		/// </summary>
		private byte[] mbMp3 = new byte[8192];

		/// <summary>
		/// Bitrate target: constant (RESTRICTCBR) or average bitrate. Quality target: VBR, old
		/// (Standard) or new (Fast) model, QUALITY 100..10 as LAME's -V 0..9. ENCODERQUALITY is
		/// LAME's -q: High 2, Standard 3, Fast 7. MONOENCODE mixes to mono.
		/// </summary>
		public Mp3Writer(Stream foStream,String fsName,MP3OptionMap foOptions) : base(foStream)
		{
			mlStart = foStream.Position;
			moLame = lame_init();
			lame_set_num_channels(moLame,2);
			lame_set_in_samplerate(moLame,44100);
			if(Is(foOptions[LossyOptionMap.MONOENCODE],"true"))
				lame_set_mode(moLame,3);
			Object loQuality = foOptions[LossyOptionMap.ENCODERQUALITY];
			// Any ENCODERQUALITY other than High or Fast, including none, gives 3.
			lame_set_quality(moLame,Is(loQuality,"High") ? 2 : Is(loQuality,"Fast") ? 7 : 3);
			if(Is(foOptions[LossyOptionMap.TARGETBITRATE],"true"))
			{
				int liBitrate = Value(foOptions[LossyOptionMap.BITRATE]);
				if(Is(foOptions[LossyOptionMap.RESTRICTCBR],"true"))
					lame_set_brate(moLame,liBitrate);
				else
				{
					lame_set_VBR(moLame,3);//vbr_abr
					lame_set_VBR_mean_bitrate_kbps(moLame,liBitrate);
				}
			}
			else
			{
				lame_set_VBR(moLame,Is(foOptions[LossyOptionMap.VBR_MODE],"Fast") ? 4 : 2);//vbr_mtrh, vbr_rh
				// Integer division maps QUALITY to -V: for example 75 gives (100 − 75) / 10 = 2.
				lame_set_VBR_q(moLame,(100-Value(foOptions[LossyOptionMap.QUALITY]))/10);
			}
			// Must follow every setter above: LAME applies the settings made so far only here.
			lame_init_params(moLame);
		}

		public override void Write(byte[] fbBuffer,int fiOffset,int fiCount)
		{
			// Each short is one 16-bit sample; two channels of two bytes make four bytes per
			// sample pair, hence fiCount/4 as the per-channel count below.
			short[] liaPcm = new short[fiCount/2];
			Buffer.BlockCopy(fbBuffer,fiOffset,liaPcm,0,fiCount);
			// LAME's worst case for one call is 1.25 × samples + 7200 bytes; fiCount is four times
			// the samples, so fiCount + 7200 always covers it.
			if(mbMp3.Length < fiCount+7200)
				mbMp3 = new byte[fiCount+7200];
			moStream.Write(mbMp3,0,lame_encode_buffer_interleaved(moLame,liaPcm,fiCount/4,mbMp3,mbMp3.Length));
		}

		public override void Close(bool fboolCancel)
		{
			// On cancel no flush or tag frame is written, but the handle is still freed and the
			// stream closed.
			if(!fboolCancel)
			{
				// The flush emits the frames LAME still holds; it must come before the tag frame,
				// which counts all frames.
				moStream.Write(mbMp3,0,lame_encode_flush(moLame,mbMp3,mbMp3.Length));
				int liSize = lame_get_lametag_frame(moLame,mbMp3,mbMp3.Length);
				// Overwrites the placeholder frame at mlStart, leaving any ID3v2 tag before it as
				// it was.
				moStream.Seek(mlStart,SeekOrigin.Begin);
				moStream.Write(mbMp3,0,liSize);
			}
			lame_close(moLame);
			moStream.Close();
		}
	}
}
