/*
 * Shared option keys and defaults for lossy encoder settings, stored as strings through the
 * inherited indexer. Subclasses supply the option type name and may replace SetDefaults. The
 * parameterless constructor applies defaults, while the XML constructor leaves the values to the
 * base class.
 */
namespace UI {
	using System.Xml;

	public abstract class LossyOptionMap : OptionMap {
		
		public static string TARGETBITRATE     = "TargetBitrate";
		public static string TARGETQUALITY     = "TargetQuality";
		public static string BITRATE           = "Bitrate";
		public static string QUALITY           = "Quality";
		public static string ENCODERQUALITY    = "EncoderQuality";
		public static string VBR_MODE          = "VBRMode";
		public static string MONOENCODE        = "MonoEncode";
		public static string RESTRICTCBR       = "RestrictCBR";

		/// <summary>
		/// GetFields returns this list, so a new key belongs here.
		/// </summary>
		public static string[] FIELDS       =
			new string[] { TARGETBITRATE, TARGETQUALITY, ENCODERQUALITY, MONOENCODE,
			               BITRATE, RESTRICTCBR, QUALITY, VBR_MODE };

		public LossyOptionMap()
			: base() {
			// SetDefaults is virtual, so a subclass override such as OGGOptionMap's runs here,
			// before the subclass constructor body does.
			SetDefaults();
		}

		public LossyOptionMap(XmlElement foElement)
			: base(foElement) {}

		public override string[] GetFields() {
			return FIELDS;
		}

		public override string GetOptionType() {
			// Empty here; each shown subclass returns its own TYPE instead.
			return "";
		}

		public override void SetDefaults() {
			this[TARGETBITRATE]     = "true";
			this[TARGETQUALITY]     = "false";
			this[BITRATE]           = "128";
			this[QUALITY]           = "50";
			this[ENCODERQUALITY]    = "Standard";
			this[VBR_MODE]          = "Standard";
			this[MONOENCODE]        = "false";
			this[RESTRICTCBR]       = "false";
		}
	}
}
