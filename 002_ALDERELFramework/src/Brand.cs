/*
 * Describes a brand by integer ID, name, code, type and year, together with its list of Model
 * objects. Each value goes in through a write-only setter, and the class declares
 * IXmlSerializable.
 */
namespace ALDEREL.Framework 
{
	using System.Collections.Generic;
	using System.Xml;
	using System.Xml.Serialization;

	public partial class Brand : IXmlSerializable {
		private int _ID;
		private string _Name;
		private string _Code;
		private string _Type;
		private int _Year;
		/// <summary>
		/// The setter stores the caller's list reference itself, not a copy, so later edits to that
		/// list show up here.
		/// </summary>
		private List<Model> _Models;

		public int ID {
			set { 
				_ID = value;
			}
		}

		public string Name {
			set {
				_Name = value;
			}
		}

		public string Code {
			set {
				_Code = value;
			}
		}

		public string Type {
			set {
				_Type = value;
			}
		}

		public int Year {
			set {
				_Year = value;
			}
		}

		public List<Model> Models {
			set {
				_Models = value;
			}
		}

		public void ReadXml(XmlReader reader) {
		}

		public void WriteXml(XmlWriter writer) {
		}

		private void ReadXml_Models(XmlReader reader) {
		}
	}
}
