/*
 * Holds one specification as category, name and value strings, each set through a
 * setter.
 */
namespace ALDEREL.Framework
{
	public class VehicleSpec
	{
		private string _Category;
		private string _Name;
		private string _Value;

		public string Category {
			get { return _Category; }
			set {
				_Category = value;
			}
		}

		public string Name {
			get { return _Name; }
			set {
				_Name = value;
			}
		}

		public string Value {
			get { return _Value; }
			set {
				_Value = value;
			}
		}
	}
}
