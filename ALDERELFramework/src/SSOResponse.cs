/*
 * Carries the user ID, password and dealer code for single sign-on, each stored through a
 * setter.
 */
namespace ALDEREL.Framework
{
	public class SSOResponse
	{
		private string _UserID;
		private string _Password;
		private string _DealerCode;

		public string UserID {
			get { return _UserID; }
			set { 
				_UserID = value;
			}
		}

		public string Password {
			get { return _Password; }
			set {
				_Password = value;
			}
		}

		public string DealerCode {
			get { return _DealerCode; }
			set {
				_DealerCode = value;
			}
		}
	}
}
