/*
 * Gives lossy encoding options the type key held in TYPE, built either empty or from an XML
 * element passed to the base constructor.
 */
using System.Xml;

namespace UI
{
    /// <summary>
    /// Option map for WMA encoding.
    /// </summary>
    public class WMAOptionMap : LossyOptionMap
    {
        public static string TYPE = "wmaoptions";

        public WMAOptionMap() : base()
        {
        }

        public WMAOptionMap(XmlElement foElement) : base(foElement)
        {
        }

        public override string GetOptionType()
        {
            return TYPE;
        }
    }
}
