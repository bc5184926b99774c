/*
 * Integration tests that run each audio writer on a 1.5 s synthetic tone and check the files with
 * ffprobe and ffmpeg, which must be on the path. Convert builds the option map, the tag and the
 * stream, then feeds PCM to the writer. Probe asserts the duration and channel count and returns
 * the lowercased report. Each test then reads header bytes or report values that the settings
 * should have changed.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using RaptorAudio;
using RaptorAudio.Ape;
using RaptorAudio.FLAC;
using RaptorAudio.Lame;
using RaptorAudio.MP4;
using RaptorAudio.Vorbis;
using RaptorAudio.WMA;
using UI;
using Xunit;

public class WriterTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance per test, so each test gets its own directory, and Dispose
	/// deletes it recursively.
	/// </summary>
	private String msDir = Path.Combine(Path.GetTempPath(),"writers" + Guid.NewGuid().ToString("N"));

	public WriterTests()
	{
		Directory.CreateDirectory(msDir);
	}

	public void Dispose()
	{
		Directory.Delete(msDir,true);
	}

	/// <summary>Makes the writer as GetNewWriter does, the map changed by "key=value,..."; writes 1.5 s
	/// of a tone in 26-sector Writes and closes (canceled after half when fboolCancel). Returns the file.</summary>
	private String Convert(String fsType,String fsSettings,bool fboolCancel = false)
	{
		// Settings strings that differ give different names, so one test can keep the outputs of
		// two conversions side by side.
		String lsFile = Path.Combine(msDir,fsType + fsSettings.GetHashCode() + "." + fsType);
		ID3v2 loTag = new ID3v2();
		loTag.Artist = "Art \"Q\"";
		loTag.Album = "Alb";
		loTag.Title = "Tit";
		loTag.Genre = "Rock";
		loTag.Year = "1999";
		loTag.Track = "7";
		OptionMap loMap = fsType == "MP3" ? new MP3OptionMap() : fsType == "OGG" ? new OGGOptionMap() : fsType == "M4A" ? new MP4OptionMap()
			: fsType == "WMA" ? new WMAOptionMap() : fsType == "FLAC" ? new FLACOptionMap() : (OptionMap)new APEOptionMap();
		loMap.SetDefaults();
		// Every pair must contain '=', or the indexing of the split throws.
		foreach(String lsPair in fsSettings.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries))
			loMap[lsPair.Split('=')[0]] = lsPair.Split('=')[1];
		Stream loStream = new FileStream(lsFile,FileMode.Create,FileAccess.Write);
		AudioWriter loWriter;
		if(fsType == "MP3")
		{
			// The ID3 tag goes onto the stream before the writer exists, so it comes before the
			// first MP3 frame.
			loTag.WriteID3ToStream(loStream);
			loWriter = new Mp3Writer(loStream,lsFile,(MP3OptionMap)loMap);
		}
		else if(fsType == "OGG") loWriter = new VorbisWriter(loStream,loTag,(OGGOptionMap)loMap);
		else if(fsType == "FLAC") loWriter = new flacWriter(loStream,loTag,(FLACOptionMap)loMap);
		else if(fsType == "WMA") loWriter = new WmaWriter(loStream,loTag,(WMAOptionMap)loMap);
		else if(fsType == "AIFF") loWriter = new AiffWriter(loStream);
		else if(fsType == "AU") loWriter = new AUWriter(loStream);
		else if(fsType == "WAV") loWriter = new WaveWriter(loStream,new WaveFormat(44100,16,2));
		else
		{
			// The M4A and APE writers are given only the path, so the stream is closed first to
			// free the file.
			loStream.Close();
			loWriter = fsType == "M4A" ? (AudioWriter)new MP4Writer(lsFile,loTag,(MP4OptionMap)loMap) : new apeWriter(lsFile,loTag,(APEOptionMap)loMap);
		}
		byte[] lbData = new byte[2352 * 26];
		// 66150 frames × 4 bytes (16-bit stereo at 44100 Hz) = 264600 bytes; each buffer is 61152
		// bytes, so five writes are made and the last is 19992 bytes.
		int liTotal = 66150 * 4, liDone = 0;
		// On cancel the loop stops once more than 132300 bytes are done, after the third write at
		// 183456 bytes.
		for(int liSample = 0;liDone < liTotal && !(fboolCancel && liDone > liTotal / 2);liDone += lbData.Length)
		{
			for(int li = 0;li < lbData.Length;li += 2,liSample++)
			{
				// liSample counts 16-bit values, so even (left) and odd (right) values get
				// different sine rates plus a 0-999 offset; the output is deterministic, so the
				// WAV run gives reference PCM.
				short liValue = (short)(8000 * Math.Sin(liSample * (liSample % 2 == 0 ? 0.03 : 0.05)) + (liSample * 7919 % 1000));
				lbData[li] = (byte)liValue;
				lbData[li + 1] = (byte)(liValue >> 8);
			}
			loWriter.Write(lbData,0,Math.Min(lbData.Length,liTotal - liDone));
		}
		loWriter.Close(fboolCancel);
		return lsFile;
	}

	/// <summary>ffprobe's key=value lines, lower case; duration and channels checked here.</summary>
	private static String Probe(String fsFile,int fiChannels = 2)
	{
		ProcessStartInfo loInfo = new ProcessStartInfo("ffprobe","-v error -show_entries format=format_name,duration:stream=codec_name,channels,bit_rate:format_tags:stream_tags -of default=nw=1 \"" + fsFile + "\"");
		loInfo.UseShellExecute = false;
		loInfo.RedirectStandardOutput = true;
		Process loProbe = Process.Start(loInfo);
		// The output is lowercased here, which is why tag checks use lowercase text.
		String lsOut = loProbe.StandardOutput.ReadToEnd().ToLowerInvariant();
		loProbe.WaitForExit();
		// Only format duration is requested, so the first "duration=" line is it; the 0.05 s
		// margin allows encoder padding.
		double ldDuration = double.Parse(lsOut.Split(new String[]{"duration="},0)[1].Split('\n')[0],CultureInfo.InvariantCulture);
		Assert.InRange(ldDuration,1.5,1.55);
		// The trailing newline stops "channels=2" from matching a longer value.
		Assert.Contains("channels=" + fiChannels + "\n",lsOut);
		return lsOut;
	}

	private static void AssertTags(String fsProbe)
	{
		// "=1999" accepts the year under any key, as containers name that field differently.
		foreach(String lsTag in new String[]{"artist=art \"q\"","album=alb","title=tit","genre=rock","=1999","track=7"})
			Assert.Contains(lsTag,fsProbe);
	}

	/// <summary>The data size field (264600 bytes of PCM) at its offset, as hex.</summary>
	[Theory]
	[InlineData("WAV","codec_name=pcm_s16le",40,"98-09-04-00")]
	[InlineData("AIFF","codec_name=pcm_s16be",42,"00-04-09-A0")]
	[InlineData("AU","codec_name=pcm_s16be",8,"00-04-09-98")]
	public void PcmFormatsHaveTheirSizesSetAtClose(String fsType,String fsCodec,int fiOffset,String fsSize)
	{
		String lsFile = Convert(fsType,"");
		String lsProbe = Probe(lsFile);
		Assert.Contains(fsCodec,lsProbe);
		Assert.Contains("duration=1.500000",lsProbe);
		// The AIFF value is 8 more than the AU value because the SSND chunk size also counts its
		// offset and block-size fields.
		Assert.Equal(fsSize,BitConverter.ToString(File.ReadAllBytes(lsFile),fiOffset,4));
	}

	/// <summary>Reads the LAME tag: VBR method (1 CBR, 2 ABR, 3 VBR old, 4 VBR new) and quality.</summary>
	[Theory]
	[InlineData("",2,57,2)]
	[InlineData("RestrictCBR=True",1,57,2)]
	[InlineData("TargetBitrate=False,Quality=80",3,77,2)]
	[InlineData("TargetBitrate=false,Quality=80,VBRMode=Fast",4,80,2)]
	[InlineData("EncoderQuality=High,MonoEncode=True",2,58,1)]
	[InlineData("EncoderQuality=Fast",2,53,2)]
	public void Mp3SettingsReachLame(String fsSettings,int fiMethod,int fiQuality,int fiChannels)
	{
		String lsFile = Convert("MP3",fsSettings);
		AssertTags(Probe(lsFile,fiChannels));
		byte[] lbData = File.ReadAllBytes(lsFile);
		// A version byte of 3 means an ID3v2.3 header; its size is syncsafe (7 bits per byte) and
		// excludes the 10-byte header, so liTag is where the MP3 data starts.
		int liTag = lbData[3] == 3 ? 10 + (lbData[6] << 21 | lbData[7] << 14 | lbData[8] << 7 | lbData[9]) : 0;
		// Only the first 300 bytes after the tag are searched.
		int liLame = System.Text.Encoding.ASCII.GetString(lbData,0,liTag + 300).IndexOf("LAME3",liTag);
		// The low nibble of the byte 9 past "LAME3" holds the method; the quality byte sits just
		// before the string.
		Assert.Equal(fiMethod,lbData[liLame + 9] & 15);
		Assert.Equal(fiQuality,lbData[liLame - 1]);
	}

	/// <summary>The Vorbis id header's maximum, nominal and minimum bitrates.</summary>
	[Theory]
	[InlineData("",0,160000,0)]
	[InlineData("TargetBitrate=True,Bitrate=96",-1,96000,-1)]
	[InlineData("TargetBitrate=True,Bitrate=96,RestrictCBR=True",96000,96000,96000)]
	public void OggSettingsReachVorbis(String fsSettings,int fiMax,int fiNominal,int fiMin)
	{
		String lsFile = Convert("OGG",fsSettings);
		AssertTags(Probe(lsFile));
		byte[] lbData = File.ReadAllBytes(lsFile);
		// Packet type 1 followed by "vorbis" marks the identification header.
		int liHeader = System.Text.Encoding.ASCII.GetString(lbData,0,200).IndexOf("\u0001vorbis");
		// After the 7-byte marker come version, channels and sample rate, so the three
		// little-endian bitrates start at offsets 16, 20 and 24.
		Assert.Equal(new int[]{fiMax,fiNominal,fiMin},new int[]{BitConverter.ToInt32(lbData,liHeader + 16),BitConverter.ToInt32(lbData,liHeader + 20),BitConverter.ToInt32(lbData,liHeader + 24)});
	}

	[Theory]
	[InlineData("M4A","Bitrate=64,MonoEncode=True",1,58000,70000)]
	[InlineData("M4A","TargetBitrate=False,Quality=100",2,250000,400000)]
	[InlineData("WMA","Bitrate=192,MonoEncode=True",1,192000,192000)]
	[InlineData("WMA","TargetBitrate=False,Quality=20",2,64000,64000)]
	public void LossySettingsSetTheBitrate(String fsType,String fsSettings,int fiChannels,int fiLow,int fiHigh)
	{
		String lsProbe = Probe(Convert(fsType,fsSettings),fiChannels);
		AssertTags(lsProbe);
		// Only the stream bit_rate is requested, so the first match is the stream's.
		Assert.InRange(int.Parse(lsProbe.Split(new String[]{"bit_rate="},0)[1].Split('\n')[0]),fiLow,fiHigh);
	}

	[Fact]
	public void FlacLevelShowsInTheSize()
	{
		String lsFast = Convert("FLAC","Compression=0");
		AssertTags(Probe(lsFast));
		// Level 8 must beat level 0 by more than 10000 bytes.
		Assert.True(new FileInfo(Convert("FLAC","Compression=8")).Length < new FileInfo(lsFast).Length - 10000);
	}

	/// <summary>jmac's file decodes to the PCM written (as the WAV writer holds it); its header holds the
	/// level as 1000-5000 and ffprobe reads the APEv2 tag.</summary>
	[Fact]
	public void ApeDecodesToThePcmAtTheLevel()
	{
		String lsFile = Convert("APE","Compression=3");
		AssertTags(Probe(lsFile));
		// The 52-byte descriptor is followed by the header, whose first field is the level;
		// Compression=3 is expected as 4000.
		Assert.Equal(4000,BitConverter.ToInt16(File.ReadAllBytes(lsFile),52));
		ProcessStartInfo loInfo = new ProcessStartInfo("ffmpeg","-v error -i \"" + lsFile + "\" -f s16le pipe:1");
		loInfo.UseShellExecute = false;
		loInfo.RedirectStandardOutput = true;
		Process loDecode = Process.Start(loInfo);
		MemoryStream loPcm = new MemoryStream();
		loDecode.StandardOutput.BaseStream.CopyTo(loPcm);
		loDecode.WaitForExit();
		Assert.Equal(0,loDecode.ExitCode);
		// A second WAV conversion regenerates the same tone, and skipping its 44-byte header
		// leaves the raw PCM that ffmpeg should reproduce.
		Assert.Equal(File.ReadAllBytes(Convert("WAV","")).Skip(44),loPcm.ToArray());
	}

	/// <summary>Close(true) stops the encoder and lets go of the file; a temp file is not copied in.</summary>
	[Theory]
	[InlineData("FLAC",0)]
	[InlineData("OGG",-1)]
	[InlineData("APE",0)]
	public void CancelLeavesNothingToKeep(String fsType,long flLength)
	{
		// GetFiles lists only the top level, so outputs inside msDir are not counted; an unchanged
		// count shows no temp file was left behind.
		int liTemps = Directory.GetFiles(Path.GetTempPath()).Length;
		String lsFile = Convert(fsType,"",true);
		Assert.Equal(liTemps,Directory.GetFiles(Path.GetTempPath()).Length);
		if(flLength >= 0)
			Assert.Equal(flLength,new FileInfo(lsFile).Length);
		File.Delete(lsFile);
	}
}
