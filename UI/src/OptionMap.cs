/*
 * String options keyed by field name, stored as a Hashtable and saved as attributes of one XML
 * element whose name comes from GetOptionType.
 */
using System;
using System.Xml;
using System.Collections;

namespace UI
{
    public abstract class OptionMap : Hashtable
    {
		public static String TYPENAME = "TypeName";
	 	
	 	public OptionMap()
		{
			// Runs before the subclass constructor, so GetFields must not depend on subclass
			// state; each field starts as "".
			initialize();
		}
	 	
	 	public OptionMap(XmlElement foElement) : this()
	 	{
	 		// A field with no attribute reads back as an empty string from GetAttribute.
	 		foreach (String lsField in GetFields())
	 			if (lsField != null && lsField.Length > 0)
						this[lsField] = foElement.GetAttribute(lsField);
	 	}

		private void initialize()
		{
			String[] lsFields = GetFields();
			for (int i = 0; i < lsFields.Length; i++)
				this[lsFields[i]] = "";
		}

	 	public XmlElement ToXmlElement(XmlDocument foDocument)
	 	{
	 		XmlElement loElement = foDocument.CreateElement(GetOptionType());
	 		loElement.SetAttribute(TYPENAME, this.GetType().FullName);
			
			String[] lsFields = GetFields();
			for (int i = 0; i < lsFields.Length; i++)
				loElement.SetAttribute(lsFields[i], (String) this[lsFields[i]]);
	 		return loElement;
	 	}

	 	public abstract String[] GetFields();

	 	public abstract String GetOptionType();
	 	
	 	public abstract void SetDefaults();
	 	
    }
}
