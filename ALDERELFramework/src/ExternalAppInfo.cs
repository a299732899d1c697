/*
 * Describes a companion app tied to a BrandID and FamilyID pair, with button and body text plus a
 * web URL, an Android URL, an Android app ID and an iOS app ID. Every value is stored through a
 * setter.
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

		public string AID {
			get { return _AID; }
			set {
				_AID = value;
			}
		}

		public string CCode {
			get { return _CCode; }
			set {
				_CCode = value;
			}
		}

		public string LLP {
			get { return _LLP; }
			set {
				_LLP = value;
			}
		}

		public string ButtonText {
			get { return _ButtonText; }
			set {
				_ButtonText = value;
			}
		}

		public string Text {
			get { return _Text; }
			set {
				_Text= value;
			}
		}

		public string URL {
			get { return _URL; }
			set {
				_URL = value;
			}
		}

		public string AndroidURL {
			get { return _AndroidURL; }
			set {
				_AndroidURL = value;
			}
		}

		public string AndroidAppID {
			get { return _AndroidAppID; }
			set {
				_AndroidAppID = value;
			}
		}

		public string iOSAppID {
			get { return _iOSAppID; }
			set {
				_iOSAppID = value;
			}
		}
	}
}
