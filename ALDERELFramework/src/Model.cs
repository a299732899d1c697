/*
 * Describes one model line by BrandID, FamilyID, name and year, plus truck and towing flags.
 * Values go in through setters, and the class declares IXmlSerializable.
 */
namespace ALDEREL.Framework
{
	using System.Xml;
	using System.Xml.Serialization;

	public partial class Model : IXmlSerializable {
		/// <summary>
		/// BrandID and FamilyID read 0 until set, and ReadXml fills every field directly rather
		/// than through the setters.
		/// </summary>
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
			get { return _BrandID; }
			set {
				_BrandID = value;
			}
		}

		public int FamilyID {
			get { return _FamilyID; }
			set {
				_FamilyID = value;
			}
		}

		public string Name {
			get { return _Name; }
			set {
				_Name = value;
			}
		}

		public bool IsTruck {
			get { return _IsTruck; }
			set {
				_IsTruck = value;
			}
		}

		public bool HasTowing {
			get { return _HasTowing; }
			set {
				_HasTowing = value;
			}
		}

		public int Year {
			get { return _Year; }
			set {
				_Year = value;
			}
		}
		public System.Xml.Schema.XmlSchema GetSchema() {
			return null;
		}

		/// <summary>
		/// Int and boolean elements are parsed by ReadElementContentAsInt and
		/// ReadElementContentAsBoolean, which throw on text they cannot parse, such as a Year of
		/// "twenty"; the boolean reader takes "true", "false", "1" or "0", and unknown names are
		/// skipped.
		/// </summary>
		public void ReadXml(XmlReader reader) {
			XmlData.ReadElements(reader, name => {
				switch (name) {
					case "BrandID": _BrandID = reader.ReadElementContentAsInt(); break;
					case "FamilyID": _FamilyID = reader.ReadElementContentAsInt(); break;
					case "Name": _Name = reader.ReadElementContentAsString(); break;
					case "IsTruck": _IsTruck = reader.ReadElementContentAsBoolean(); break;
					case "HasTowing": _HasTowing = reader.ReadElementContentAsBoolean(); break;
					case "Year": _Year = reader.ReadElementContentAsInt(); break;
					default: reader.Skip(); break;
				}
			});
		}

		/// <summary>
		/// The flags are written with XmlConvert.ToString, which gives lowercase "true" or "false"
		/// that ReadElementContentAsBoolean reads back, whereas Convert.ToString would give "True",
		/// which that reader rejects; the ints use invariant culture, so a Year of 2024 is always
		/// written "2024".
		/// </summary>
		public void WriteXml(XmlWriter writer) {
			writer.WriteElementString("BrandID", System.Convert.ToString(_BrandID, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("FamilyID", System.Convert.ToString(_FamilyID, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("Name", System.Convert.ToString(_Name, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("IsTruck", XmlConvert.ToString(_IsTruck));
			writer.WriteElementString("HasTowing", XmlConvert.ToString(_HasTowing));
			writer.WriteElementString("Year", System.Convert.ToString(_Year, System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
