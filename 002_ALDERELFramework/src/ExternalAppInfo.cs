/*
 * Describes a companion app tied to a BrandID and FamilyID pair, with button and body text plus a
 * web URL, an Android URL, an Android app ID and an iOS app ID. Every value is stored through a
 * write-only setter.
 */
namespace ALDEREL.Framework
{
	using System.Xml.Serialization;

	public class ExternalAppInfo
	{
		/// <summary>
		/// Integer IDs read as 0 until set, so 0 stands for both an unset ID and a real zero.
		/// </summary>
		private int _BrandID;
		private int _FamilyID;
		private string _AID;
		private string _CCode;
		private string _LLP;
		private string _ButtonText;
		private string _Text;
		private string _URL;
		private string _AndroidURL;
		private string _AndroidAppID;
		private string _iOSAppID;

		public int BrandID {
			set {
				_BrandID = value;
			}
		}

		public int FamilyID {
			set {
				_FamilyID = value;
			}
		}

		public string AID {
			set {
				_AID = value;
			}
		}

		public string CCode {
			set {
				_CCode = value;
			}
		}

		public string LLP {
			set {
				_LLP = value;
			}
		}

		public string ButtonText {
			set {
				_ButtonText = value;
			}
		}

		public string Text {
			set {
				_Text= value;
			}
		}

		public string URL {
			set {
				_URL = value;
			}
		}

		public string AndroidURL {
			set {
				_AndroidURL = value;
			}
		}

		public string AndroidAppID {
			set {
				_AndroidAppID = value;
			}
		}

		public string iOSAppID {
			set {
				_iOSAppID = value;
			}
		}
	}
}
