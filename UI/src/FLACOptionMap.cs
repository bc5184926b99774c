/*
 * Holds one FLAC Compression option, saved under the element name "flacoptions". A new map starts
 * at "5", while one read from XML keeps the attribute's value, even when it is empty.
 */
using System;
using System.Xml;

namespace UI
{	
	public class FLACOptionMap : OptionMap
	{
		public static String COMPRESSION = "Compression";
		
		public static String[] FIELDS = new String[]{COMPRESSION};
		
		public static String TYPE = "flacoptions";

		public FLACOptionMap()
		{
			SetDefaults();
		}
		
		public FLACOptionMap(XmlElement foElement) : base(foElement)
		{
		}
			
		public override String[] GetFields() { return FIELDS; }

		public override String GetOptionType() { return TYPE; }
		
		public override void SetDefaults()
		{
			this[COMPRESSION] = "5";
		}
	}
}
