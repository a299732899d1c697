/*
 * Holds an app's ID, version and URL in private fields that callers fill through
 * setters, and declares XML serialization support through IXmlSerializable.
 */
namespace ALDEREL.Framework
{
	using System.Xml;
	using System.Xml.Serialization;

	public partial class AppInfo : IXmlSerializable {
		/// <summary>
		/// The three fields stay null until a setter or ReadXml fills them, and ReadXml assigns the
		/// fields directly instead of going through the setters.
		/// </summary>
		private string _ID;
		private string _Version;
		private string _URL;

		public string ID {
			get { return _ID; }
			set {
				_ID = value;
			}
		}

		public string Version {
			get { return _Version; }
			set {
				_Version = value;
			}
		}

		public string URL {
			get { return _URL; }
			set {
				_URL = value;
			}
		}

		public System.Xml.Schema.XmlSchema GetSchema() {
			return null;
		}

		/// <summary>
		/// Each case moves the reader past its element, either by reading the content as a string
		/// or, for any other name, by Skip, so unknown elements are ignored and a field whose
		/// element is absent keeps its previous value.
		/// </summary>
		public void ReadXml(XmlReader reader) {
			XmlData.ReadElements(reader, name => {
				switch (name) {
					case "ID": _ID = reader.ReadElementContentAsString(); break;
					case "Version": _Version = reader.ReadElementContentAsString(); break;
					case "URL": _URL = reader.ReadElementContentAsString(); break;
					default: reader.Skip(); break;
				}
			});
		} 

		/// <summary>
		/// Writes ID, Version and URL as child elements under the names ReadXml matches, while the
		/// caller writes the enclosing element.
		/// </summary>
		public void WriteXml(XmlWriter writer) {
			writer.WriteElementString("ID", System.Convert.ToString(_ID, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("Version", System.Convert.ToString(_Version, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("URL", System.Convert.ToString(_URL, System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
