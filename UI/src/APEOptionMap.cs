/*
 * Holds one APE Compression option, saved under the element name "APEoptions". A map built new
 * starts at "2".
 */
using System;
using System.Xml;

namespace UI
{	
	public class APEOptionMap : OptionMap
	{
		public static String COMPRESSION = "Compression";
		
		public static String[] FIELDS = new String[]{COMPRESSION};
		
		public static String TYPE = "APEoptions";

		public APEOptionMap()
		{
			SetDefaults();
		}
		
		/// <summary>
		/// SetDefaults is not called here, so a missing Compression attribute stays "" rather than
		/// "2".
		/// </summary>
		public APEOptionMap(XmlElement foElement) : base(foElement)
		{
		}
			
		public override String[] GetFields() { return FIELDS; }

		public override String GetOptionType() { return TYPE; }
		
		/// <summary>
		/// Level "2" on the 0–4 scale offered by APEActionInputForm.
		/// </summary>
		public override void SetDefaults()
		{
			this[COMPRESSION] = "2";
		}
	}
}
