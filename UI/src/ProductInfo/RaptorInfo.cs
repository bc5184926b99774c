/*
 * Compile-time constants giving the product's version, maker, name and release date.
 */
namespace ProductInfo {
	public class RaptorInfo {
		public const string Version = "2.1";
		public const string Company = "Raptor Audio";
		public const string Product = "Raptor Audio";
		public const string Date    = "30 Apr 2007";
	}
}
