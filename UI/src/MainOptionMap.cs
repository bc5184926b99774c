/*
 * Holds general application options as string values: lookup address, proxy, output directory,
 * CDDB query flag, directory creation, default output format and theme. The parameterless
 * constructor fills in defaults, while the XML constructor leaves the values to the base class.
 */
namespace UI {
	using System.Xml;

	public class MainOptionMap : OptionMap {
		public static string WEBADDR = "WebAddr";
		public static string PROXY = "Proxy";
		public static string OUTDIR = "OurDir";
		public static string QUERYCDDB = "QueryCDDB";
		public static string CREATEDIR = "CreateDir";
		public static string DEFAULTOUT = "DefaultOut";
		public static string THEME = "Theme";
		public static string TYPE = "mainoptions";
                              
		/// <summary>
		/// GetFields returns keys in this order, so a new key must be added here as well as given a
		/// default in SetDefaults.
		/// </summary>
		public static string[] FIELDS = 
					new string[] {WEBADDR, OUTDIR, 
						QUERYCDDB, CREATEDIR, DEFAULTOUT, PROXY, THEME };

		public MainOptionMap ()
			: base () {
			SetDefaults ();
		}

		public MainOptionMap (XmlElement foElement)
			: base (foElement) {
		}

		public override string[] GetFields() {
			return FIELDS;
		}

		public override string GetOptionType() {
			return TYPE;
		}

		public override void SetDefaults() {
			this[WEBADDR] = "www.freedb.org";
			this[OUTDIR] = "Output";
			this[QUERYCDDB] = "true";
			this[CREATEDIR] = "";
			this[DEFAULTOUT] = "MP3";
			this[PROXY] = "";
			this[THEME] = "Metal";
		}
	}
}
