/*
 * A model family of a brand, as the ALDEREL data lists it.
 */
namespace ALDEREL.Framework
{
	public class Family
	{
		public int ID { get; set; }
		public int BrandID { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
	}
}
