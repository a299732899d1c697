/*
 * Flat record for one vehicle, keyed by VIN. It combines brand and family IDs, body type, colour,
 * image URLs, pricing, fuel, occupancy, towing, availability and several flags. Every field is
 * private and filled through a setter, so a Vehicle is built by setting its properties
 * one at a time. VehicleHighlight holds one as its base information.
 */
namespace ALDEREL.Framework
{
	public class Vehicle
	{ 
		/// <summary>
		/// Until each setter runs, strings are null, ints are 0 and bools are false, so an unset
		/// MSRP or Towing reads the same as a real zero.
		/// </summary>
		private string _VIN;
		private int _BrandID;
		private string _BrandName;
		private int _FamilyID;
		private string _CCode;
		private string _BodyType;
		private string _BodyTypeOccupancyRange;
		/// <summary>
		/// The colour is held three ways, as a name, a hex string and an image URL, and each is set
		/// on its own.
		/// </summary>
		private string _Color;
		private string _ColorHex;
		private string _ColorImageURL;
		private string _Description;
		private bool _HasJobRating;
		private bool _HasTowing;
		/// <summary>
		/// Horsepower is text while MPG, MSRP, Occupancy and Towing are ints, so a fractional
		/// figure needs an explicit conversion before it can be set.
		/// </summary>
		private string _Horsepower;
		/// <summary>
		/// The two inventory image sizes are kept as separate URLs and are set independently.
		/// </summary>
		private string _InventoryImageURL;
		private string _InventoryImageURL_Large;
		private bool _IsAvailable;
		private bool _IsManual;
		private string _LLP;
		private string _ModelImageURL;
		private string _ModelName;
		private int _MPG;
		private int _MSRP;
		private int _Occupancy;
		private int _Towing;
		private int _UIBrandingID;
		private int _Year;
		private bool _hasDalnenor;

		public string VIN {
			get { return _VIN; }
			set {
				_VIN = value;
			}
		}

		public int BrandID {
			get { return _BrandID; }
			set {
				_BrandID = value;
			}
		}

		public string BrandName {
			get { return _BrandName; }
			set {
				_BrandName = value;
			}
		}

		public int FamilyID {
			get { return _FamilyID; }
			set {
				_FamilyID = value;
			}
		}

		public string CCode {
			get { return _CCode; }
			set {
				_CCode = value;
			}
		}

		public string BodyType {
			get { return _BodyType; }
			set {
				_BodyType = value;
			}
		}

		public string BodyTypeOccupancyRange {
			get { return _BodyTypeOccupancyRange; }
			set {
				_BodyTypeOccupancyRange = value;
			}
		}

		public string Color {
			get { return _Color; }
			set {
				_Color = value;
			}
		}

		public string ColorHex {
			get { return _ColorHex; }
			set {
				_ColorHex = value;
			}
		}

		public string ColorImageURL {
			get { return _ColorImageURL; }
			set {
				_ColorImageURL = value;
			}
		}

		public string Description {
			get { return _Description; }
			set {
				_Description = value;
			}
		}

		public bool HasJobRating {
			get { return _HasJobRating; }
			set {
				_HasJobRating = value;
			}
		}

		public bool HasTowing {
			get { return _HasTowing; }
			set {
				_HasTowing = value;
			}
		}

		public string Horsepower {
			get { return _Horsepower; }
			set {
				_Horsepower = value;
			}
		}

		public string InventoryImageURL {
			get { return _InventoryImageURL; }
			set {
				_InventoryImageURL = value;
			}
		}

		public string InventoryImageURL_Large {
			get { return _InventoryImageURL_Large; }
			set {
				_InventoryImageURL_Large = value;
			}
		}

		public bool IsAvailable {
			get { return _IsAvailable; }
			set {
				_IsAvailable = value;
			}
		}

		public bool IsManual {
			get { return _IsManual; }
			set {
				_IsManual = value;
			}
		}

		public string LLP {
			get { return _LLP; }
			set {
				_LLP = value;
			}
		}

		public string ModelImageURL {
			get { return _ModelImageURL; }
			set {
				_ModelImageURL = value;
			}
		}

		public string ModelName {
			get { return _ModelName; }
			set {
				_ModelName = value;
			}
		}

		public int MPG {
			get { return _MPG; }
			set {
				_MPG = value;
			}
		}

		public int MSRP {
			get { return _MSRP; }
			set {
				_MSRP = value;
			}
		}

		public int Occupancy {
			get { return _Occupancy; }
			set {
				_Occupancy = value;
			}
		}

		public int Towing {
			get { return _Towing; }
			set {
				_Towing = value;
			}
		}

		public int UIBrandingID {
			get { return _UIBrandingID; }
			set {
				_UIBrandingID = value;
			}
		}

		public int Year {
			get { return _Year; }
			set {
				_Year = value;
			}
		}

		/// <summary>
		/// Where the vehicle's offline asset lies on the server.
		/// </summary>
		public string AssetPath { get; set; }

		public bool hasDalnenor {
			get { return _hasDalnenor; }
			set {
				_hasDalnenor = value;
			}
		}
	}
}
