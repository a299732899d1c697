/*
 * Describes one feature by category, feature and feature-detail integer IDs, plus a title,
 * description and asset URL. Values go in through write-only setters. The class declares
 * IXmlSerializable and ICloneable and is used in the feature lists of ModelFeature and
 * VehicleHighlight.
 */
namespace ALDEREL.Framework
{
	using System;
	using System.Xml;
	using System.Xml.Serialization;

	public partial class VehicleFeature : IXmlSerializable, System.ICloneable {
		private int _CategoryID;
		private int _FeatureID;
		private int _FeatureDetailID;
		private string _Title;
		private string _Description;
		private string _AssetURL;

		public int CategoryID {
			set {
				_CategoryID = value;
			}
		}

		public int FeatureID {
			set {
				_FeatureID = value;
			}
		}

		public int FeatureDetailID {
			set {
				_FeatureDetailID = value;
			}
		}

		public string Title {
			set {
				_Title = value;
			}
		}

		public string Description {
			set {
				_Description = value;
			}
		}

		public string AssetURL {
			set {
				_AssetURL = value;
			}
		}

		public void ReadXml(XmlReader reader) {
		}

		public void WriteXml(XmlWriter writer) {
		}
	}
}
