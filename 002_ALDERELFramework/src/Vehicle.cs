/*
 * Flat record for one vehicle, keyed by VIN. It combines brand and family IDs, body type, colour,
 * image URLs, pricing, fuel, occupancy, towing, availability and several flags. Every field is
 * private and filled through a write-only setter, so a Vehicle is built by setting its properties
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
			set {
				_VIN = value;
			}
		}

		public int BrandID {
			set {
				_BrandID = value;
			}
		}

		public string BrandName {
			set {
				_BrandName = value;
			}
		}

		public int FamilyID {
			set {
				_FamilyID = value;
			}
		}

		public string CCode {
			set {
				_CCode = value;
			}
		}

		public string BodyType {
			set {
				_BodyType = value;
			}
		}

		public string BodyTypeOccupancyRange {
			set {
				_BodyTypeOccupancyRange = value;
			}
		}

		public string Color {
			set {
				_Color = value;
			}
		}

		public string ColorHex {
			set {
				_ColorHex = value;
			}
		}

		public string ColorImageURL {
			set {
				_ColorImageURL = value;
			}
		}

		public string Description {
			set {
				_Description = value;
			}
		}

		public bool HasJobRating {
			set {
				_HasJobRating = value;
			}
		}

		public bool HasTowing {
			set {
				_HasTowing = value;
			}
		}

		public string Horsepower {
			set {
				_Horsepower = value;
			}
		}

		public string InventoryImageURL {
			set {
				_InventoryImageURL = value;
			}
		}

		public string InventoryImageURL_Large {
			set {
				_InventoryImageURL_Large = value;
			}
		}

		public bool IsAvailable {
			set {
				_IsAvailable = value;
			}
		}

		public bool IsManual {
			set {
				_IsManual = value;
			}
		}

		public string LLP {
			set {
				_LLP = value;
			}
		}

		public string ModelImageURL {
			set {
				_ModelImageURL = value;
			}
		}

		public string ModelName {
			set {
				_ModelName = value;
			}
		}

		public int MPG {
			set {
				_MPG = value;
			}
		}

		public int MSRP {
			set {
				_MSRP = value;
			}
		}

		public int Occupancy {
			set {
				_Occupancy = value;
			}
		}

		public int Towing {
			set {
				_Towing = value;
			}
		}

		public int UIBrandingID {
			set {
				_UIBrandingID = value;
			}
		}

		public int Year {
			set {
				_Year = value;
			}
		}

		public bool hasDalnenor {
			set {
				_hasDalnenor = value;
			}
		}
	}
}
