/*
 * Groups a list of VehicleFeature entries under a BrandID, FamilyID and model name. Values arrive
 * through setters, and the class declares both IXmlSerializable and ICloneable.
 */
namespace ALDEREL.Framework
{
	using System.Collections.Generic;
	using System.Xml;
	using System.Xml.Serialization;

	public partial class ModelFeature : IXmlSerializable, System.ICloneable {
		/// <summary>
		/// ReadXml fills all four fields directly, and ModelFeatures stays null until it is set or
		/// read, a case that both WriteList and Clone allow for.
		/// </summary>
		private int _BrandID;
		private int _FamilyID;
		private string _ModelName;
		/// <summary>
		/// Holds the list reference passed to the setter, so the caller and this object share one
		/// list.
		/// </summary>
		private List<VehicleFeature> _ModelFeatures;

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

		public string ModelName {
			get { return _ModelName; }
			set {
				_ModelName = value;
			}
		}

		public List<VehicleFeature> ModelFeatures {
			get { return _ModelFeatures; }
			set {
				_ModelFeatures = value;
			}
		}

		public System.Xml.Schema.XmlSchema GetSchema() {
			return null;
		}

		/// <summary>
		/// A ModelFeatures element replaces the current list with a fresh one built by
		/// ReadXml_ModelFeatures, the other known names read scalar content, and unknown elements
		/// are skipped.
		/// </summary>
		public void ReadXml(XmlReader reader) {
			XmlData.ReadElements(reader, name => {
				switch (name) {
					case "BrandID": _BrandID = reader.ReadElementContentAsInt(); break;
					case "FamilyID": _FamilyID = reader.ReadElementContentAsInt(); break;
					case "ModelName": _ModelName = reader.ReadElementContentAsString(); break;
					case "ModelFeatures": ReadXml_ModelFeatures(reader); break;
					default: reader.Skip(); break;
				}
			});
		}

		public void WriteXml(XmlWriter writer) {
			writer.WriteElementString("BrandID", System.Convert.ToString(_BrandID, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("FamilyID", System.Convert.ToString(_FamilyID, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("ModelName", System.Convert.ToString(_ModelName, System.Globalization.CultureInfo.InvariantCulture));
			WriteList(writer, "ModelFeatures", "VehicleFeature", _ModelFeatures);
		}

		/// <summary>
		/// The list is created before any child is read, so if the callback never runs the result
		/// is an empty list rather than null; the element name passed in is not checked, and each
		/// child is read as a new VehicleFeature.
		/// </summary>
		private void ReadXml_ModelFeatures(XmlReader reader) {
			_ModelFeatures = new List<VehicleFeature>();
			XmlData.ReadElements(reader, name => {
				var feature = new VehicleFeature();
				feature.ReadXml(reader);
				_ModelFeatures.Add(feature);
			});
		}

		/// <summary>
		/// When items is null nothing is written, so a null list leaves no element while an empty
		/// list gives an empty listName element; for example, two features give a ModelFeatures
		/// element holding two VehicleFeature elements, each wrapping that item's WriteXml output.
		/// </summary>
		internal static void WriteList<T>(XmlWriter writer, string listName, string itemName, List<T> items) where T : IXmlSerializable {
			if (items == null) return;
			writer.WriteStartElement(listName);
			foreach (var item in items) {
				writer.WriteStartElement(itemName);
				item.WriteXml(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
	
		/// <summary>
		/// MemberwiseClone copies the ints and string references, and the list is then rebuilt from
		/// clones of each VehicleFeature, so editing a feature on the copy leaves the original
		/// untouched; a null list stays null.
		/// </summary>
		public object Clone() {
			var clone = (ModelFeature)MemberwiseClone();
			clone._ModelFeatures = _ModelFeatures?.ConvertAll(f => (VehicleFeature)f.Clone());
			return clone;
		}
	}
}
