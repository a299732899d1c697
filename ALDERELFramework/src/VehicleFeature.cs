/*
 * Describes one feature by category, feature and feature-detail integer IDs, plus a title,
 * description and asset URL. Values go in through setters. The class declares
 * IXmlSerializable and ICloneable and is used in the feature lists of ModelFeature and
 * VehicleHighlight.
 */
namespace ALDEREL.Framework
{
	using System;
	using System.Xml;
	using System.Xml.Serialization;

	public partial class VehicleFeature : IXmlSerializable, System.ICloneable {
		/// <summary>
		/// The three IDs read 0 until set, and ReadXml writes every field directly without going
		/// through the setters.
		/// </summary>
		private int _CategoryID;
		private int _FeatureID;
		private int _FeatureDetailID;
		private string _Title;
		private string _Description;
		private string _AssetURL;

		public int CategoryID {
			get { return _CategoryID; }
			set {
				_CategoryID = value;
			}
		}

		public int FeatureID {
			get { return _FeatureID; }
			set {
				_FeatureID = value;
			}
		}

		public int FeatureDetailID {
			get { return _FeatureDetailID; }
			set {
				_FeatureDetailID = value;
			}
		}

		public string Title {
			get { return _Title; }
			set {
				_Title = value;
			}
		}

		public string Description {
			get { return _Description; }
			set {
				_Description = value;
			}
		}

		public string AssetURL {
			get { return _AssetURL; }
			set {
				_AssetURL = value;
			}
		}

		public System.Xml.Schema.XmlSchema GetSchema() {
			return null;
		}

		/// <summary>
		/// Each case reads its element's content and advances past it, so elements may arrive in
		/// any order: a later duplicate overwrites the earlier value, a missing element leaves the
		/// field as it was, and a non-numeric ID makes ReadElementContentAsInt throw.
		/// </summary>
		public void ReadXml(XmlReader reader) {
			XmlData.ReadElements(reader, name => {
				switch (name) {
					case "CategoryID": _CategoryID = reader.ReadElementContentAsInt(); break;
					case "FeatureID": _FeatureID = reader.ReadElementContentAsInt(); break;
					case "FeatureDetailID": _FeatureDetailID = reader.ReadElementContentAsInt(); break;
					case "Title": _Title = reader.ReadElementContentAsString(); break;
					case "Description": _Description = reader.ReadElementContentAsString(); break;
					case "AssetURL": _AssetURL = reader.ReadElementContentAsString(); break;
					default: reader.Skip(); break;
				}
			});
		}

		/// <summary>
		/// Emits the six elements under the names ReadXml matches, with the IDs formatted in
		/// invariant culture so that, for example, FeatureID 1500 is written "1500" whatever the
		/// current culture; ModelFeature.WriteList writes the enclosing VehicleFeature element.
		/// </summary>
		public void WriteXml(XmlWriter writer) {
			writer.WriteElementString("CategoryID", System.Convert.ToString(_CategoryID, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("FeatureID", System.Convert.ToString(_FeatureID, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("FeatureDetailID", System.Convert.ToString(_FeatureDetailID, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("Title", System.Convert.ToString(_Title, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("Description", System.Convert.ToString(_Description, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("AssetURL", System.Convert.ToString(_AssetURL, System.Globalization.CultureInfo.InvariantCulture));
		}
	
		/// <summary>
		/// A shallow copy is enough here because every field is an int or an immutable string, so
		/// the copy shares no mutable state, which ModelFeature.Clone relies on when it clones its
		/// list.
		/// </summary>
		public object Clone() {
			return MemberwiseClone();
		}
	}
}
