/*
 * Holds an app's ID, version and URL in private fields that callers fill through write-only
 * setters, and declares XML serialization support through IXmlSerializable.
 */
namespace ALDEREL.Framework
{
	using System.Xml;
	using System.Xml.Serialization;

	public partial class AppInfo : IXmlSerializable {
		private string _ID;
		private string _Version;
		private string _URL;

		public string ID {
			set {
				_ID = value;
			}
		}

		public string Version {
			set {
				_Version = value;
			}
		}

		public string URL {
			set {
				_URL = value;
			}
		}

		public void ReadXml(XmlReader reader) { 
		} 

		public void WriteXml(XmlWriter writer) { 
		}
	}
}
