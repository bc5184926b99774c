/*
 * Builds an OptionMap subclass from an XML element by resolving the type named in one of its
 * attributes.
 */
namespace UI {
	using System;
	using System.Xml;

	public class OptionMapFactory {
		private static OptionMapFactory moFactory = null;

		public static OptionMapFactory GetInstance() {
			if (moFactory == null)
				moFactory = new OptionMapFactory();
			return moFactory;
		}
		
		private OptionMapFactory() {}
		
		public OptionMap CreateOptionMap(XmlElement foElement) {
			// Assembly.GetType needs the namespace-qualified name, such as UI.MP3OptionMap, and
			// yields null for an unknown name.
			Type loClass = this.GetType().Assembly.GetType(foElement.GetAttribute(OptionMap.TYPENAME));
			if (loClass != null) {
				return (OptionMap)Activator.CreateInstance(loClass,
					new object[]{foElement});
			} else {
				return null;
			}
		}
	}
}
