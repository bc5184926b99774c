/*
 * MP3 variant of the lossy options, differing only in its option type name and keeping the
 * inherited defaults.
 */
namespace UI {
	using System.Xml;

	public class MP3OptionMap : LossyOptionMap {
		public static string TYPE = "mp3options";

		public MP3OptionMap() : base() {}
		public MP3OptionMap(XmlElement foElement) : base(foElement) {}

		public override string GetOptionType() {
			return TYPE;
		}
	}
}
