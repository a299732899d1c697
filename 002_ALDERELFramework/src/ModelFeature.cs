/*
 * Groups a list of VehicleFeature entries under a BrandID, FamilyID and model name. Values arrive
 * through write-only setters, and the class declares both IXmlSerializable and ICloneable.
 */
namespace ALDEREL.Framework
{
	using System.Collections.Generic;
	using System.Xml;
	using System.Xml.Serialization;

	public partial class ModelFeature : IXmlSerializable, System.ICloneable {
		private int _BrandID;
		private int _FamilyID;
		private string _ModelName;
		/// <summary>
		/// Holds the list reference passed to the setter, so the caller and this object share one
		/// list.
		/// </summary>
		private List<VehicleFeature> _ModelFeatures;

		public int BrandID {
			set {
				_BrandID = value;
			}
		}

		public int FamilyID {
			set {
				_FamilyID = value;
			}
		}

		public string ModelName {
			set {
				_ModelName = value;
			}
		}

		public List<VehicleFeature> ModelFeatures {
			set {
				_ModelFeatures = value;
			}
		}

		public void ReadXml(XmlReader reader) {
		}

		public void WriteXml(XmlWriter writer) {
		}

		private void ReadXml_ModelFeatures(XmlReader reader) {
		}
	}
}
