/*
 * Describes one model line by BrandID, FamilyID, name and year, plus truck and towing flags.
 * Values go in through write-only setters, and the class declares IXmlSerializable.
 */
namespace ALDEREL.Framework
{
	using System.Xml;
	using System.Xml.Serialization;

	public partial class Model : IXmlSerializable {
		private int _BrandID;
		private int _FamilyID;
		private string _Name;
		/// <summary>
		/// Both flags stay false until their setters run.
		/// </summary>
		private bool _IsTruck;
		private bool _HasTowing;
		private int _Year;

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

		public string Name {
			set {
				_Name = value;
			}
		}

		public bool IsTruck {
			set {
				_IsTruck = value;
			}
		}

		public bool HasTowing {
			set {
				_HasTowing = value;
			}
		}

		public int Year {
			set {
				_Year = value;
			}
		}
		public void ReadXml(XmlReader reader) {
		}

		public void WriteXml(XmlWriter writer) {
		}
	}
}
