/*
 * Loads option maps from an XML file into a Hashtable keyed by option type, and writes such a
 * table back as config/optionmaps with one child per map, the shape the reader expects.
 * OptionMapFactory turns elements into maps; each map's ToXmlElement does the reverse.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace UI
{
    /// <summary>
    /// Reads and writes option maps to an XML file.
    /// </summary>
    public class XMLOptions
    {
        XmlDocument moDocument;

        public XMLOptions()
        {
        }

		public Hashtable ReadXMLIntoHash(String fsFileName)
		{
			// A missing file yields an empty table rather than an error.
			if (File.Exists(fsFileName) == false)
				return new Hashtable();

			Hashtable loOptions = new Hashtable();
			moDocument = new XmlDocument();
			moDocument.XmlResolver = null;
			moDocument.Load(fsFileName);
			XmlElement loDocElement = moDocument.DocumentElement;

			XmlNodeList loOptionMaps = loDocElement.GetElementsByTagName("optionmaps");
			if (loOptionMaps != null && loOptionMaps.Count > 0) 
			{
				XmlElement loOptionMap = (XmlElement) loOptionMaps[0];
				XmlNodeList loMaps = loOptionMap.ChildNodes;
				if (loMaps != null) 
				{
					for (int i = 0; i < loMaps.Count; i++) 
					{
						// Every child must be an element; a comment node would fail this cast.
						XmlElement loElement = (XmlElement) loMaps[i];
						OptionMap loOptionMapping = OptionMapFactory.GetInstance().CreateOptionMap(loElement);
						if (loOptionMapping != null)
							loOptions[loOptionMapping.GetOptionType()] = loOptionMapping;
					} // for
				}
			}
			return loOptions;
		}

        public void Save(Hashtable foOptions, String fsFileName) 
        {
            moDocument = new XmlDocument();
            XmlDeclaration ddecl = moDocument.CreateXmlDeclaration("1.0","utf-8",null);
            XmlElement root = moDocument.CreateElement("config");
            moDocument.InsertBefore(ddecl, moDocument.DocumentElement);
            moDocument.AppendChild(root);

			XmlElement loOptionMap = moDocument.CreateElement("optionmaps");
			root.AppendChild(loOptionMap);

			// Keys must be strings; Hashtable order is unspecified, so element order can differ
			// between saves.
			foreach (Object loKey in foOptions.Keys)
			{
				String lsKey = (String) loKey;
				OptionMap loOptionMapping = (OptionMap) foOptions[lsKey];
				loOptionMap.AppendChild(loOptionMapping.ToXmlElement(moDocument));
			}
        
            moDocument.Normalize();
            moDocument.Save(fsFileName);
        }
    }
}
