/*
 * Lossy options for the OGG type, whose defaults favour a target quality over a target bitrate.
 */
namespace UI {
	using System.Xml;

	public class OGGOptionMap : LossyOptionMap {
		public static string TYPE = "oggoptions";

		public OGGOptionMap() : base() {}
		public OGGOptionMap(XmlElement foElement) : base(foElement) {}

		public override string GetOptionType() {
			return TYPE;
		}

		/// <summary>
		/// The LossyOptionMap constructor reaches this override through virtual dispatch, so a new
		/// OGGOptionMap starts with TargetQuality true and TargetBitrate false.
		/// </summary>
		public override void SetDefaults() {
			this[LossyOptionMap.TARGETBITRATE]     = "false";
			this[LossyOptionMap.TARGETQUALITY]     = "true";
			this[LossyOptionMap.BITRATE]           = "128";
			this[LossyOptionMap.QUALITY]           = "50";
			this[LossyOptionMap.ENCODERQUALITY]    = "Standard";
			this[LossyOptionMap.VBR_MODE]          = "Standard";
			this[LossyOptionMap.MONOENCODE]        = "false";
			this[LossyOptionMap.RESTRICTCBR]       = "false";
		}
	}
}
