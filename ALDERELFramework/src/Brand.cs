/*
 * Describes a brand by integer ID, name, code, type and year, together with its list of Model
 * objects. Each value goes in through a setter, and the class declares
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
			get { return _ID; }
			set { 
				_ID = value;
			}
		}

		public string Name {
			get { return _Name; }
			set {
				_Name = value;
			}
		}

		public string Code {
			get { return _Code; }
			set {
				_Code = value;
			}
		}

		public string Type {
			get { return _Type; }
			set {
				_Type = value;
			}
		}

		public int Year {
			get { return _Year; }
			set {
				_Year = value;
			}
		}

		public List<Model> Models {
			get { return _Models; }
			set {
				_Models = value;
			}
		}

		/// <summary>
		/// Where the brand's logo lies on the server, and the account its downloads go under.
		/// </summary>
		public string Logo { get { return _Logo; } set { _Logo = value; } }
		public string FirstName { get { return _FirstName; } set { _FirstName = value; } }
		public string LastName { get { return _LastName; } set { _LastName = value; } }
		private string _Logo;
		private string _FirstName;
		private string _LastName;

		public System.Xml.Schema.XmlSchema GetSchema() {
			return null;
		}

		public void ReadXml(XmlReader reader) {
			XmlData.ReadElements(reader, name => {
				switch (name) {
					case "ID": _ID = reader.ReadElementContentAsInt(); break;
					case "Name": _Name = reader.ReadElementContentAsString(); break;
					case "Code": _Code = reader.ReadElementContentAsString(); break;
					case "Type": _Type = reader.ReadElementContentAsString(); break;
					case "Year": _Year = reader.ReadElementContentAsInt(); break;
					case "Logo": _Logo = reader.ReadElementContentAsString(); break;
					case "FirstName": _FirstName = reader.ReadElementContentAsString(); break;
					case "LastName": _LastName = reader.ReadElementContentAsString(); break;
					case "Models": ReadXml_Models(reader); break;
					default: reader.Skip(); break;
				}
			});
		}

		public void WriteXml(XmlWriter writer) {
			writer.WriteElementString("ID", System.Convert.ToString(_ID, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("Name", System.Convert.ToString(_Name, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("Code", System.Convert.ToString(_Code, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("Type", System.Convert.ToString(_Type, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("Year", System.Convert.ToString(_Year, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("Logo", System.Convert.ToString(_Logo, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("FirstName", System.Convert.ToString(_FirstName, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("LastName", System.Convert.ToString(_LastName, System.Globalization.CultureInfo.InvariantCulture));
			ModelFeature.WriteList(writer, "Models", "Model", _Models);
		}

		private void ReadXml_Models(XmlReader reader) {
			_Models = new List<Model>();
			XmlData.ReadElements(reader, name => {
				var model = new Model();
				model.ReadXml(reader);
				_Models.Add(model);
			});
		}
	}
}
