/*
 * MP4 variant of the lossy options, differing only in its option type name and keeping the
 * inherited defaults.
 */
namespace UI {
	using System.Xml;

	public class MP4OptionMap : LossyOptionMap {
		public static string TYPE = "mp4options";

		public MP4OptionMap() : base() {}
		public MP4OptionMap(XmlElement foElement) : base(foElement) {}

		public override string GetOptionType() {
			return TYPE;
		}
	}
}
