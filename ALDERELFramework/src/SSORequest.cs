/*
 * Carries one passcode for a single sign-on request.
 */
namespace ALDEREL.Framework
{
	public class SSORequest
	{ 
		private string _Passcode;

		public string Passcode {
			get { return _Passcode; }
			set {
				_Passcode = value;
			}
		}
	}
}
