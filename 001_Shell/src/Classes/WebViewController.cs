using System;
using System.Drawing;
using Foundation;
using UIKit;
using WebKit;
using Shell.Classes;
using Shell.DAL;
using System.Runtime.CompilerServices;
using System.Timers;

namespace Shell.Classes
{
	[Preserve(AllMembers = true)]
	public partial class WebViewController : UIViewController
	{


		private string url;
		private bool scalePage;
		private bool passCodeLockEnabled; //If true, start screen will prompt for passcode login.
		private bool testReachability;
		private bool networkMonitored;
		private Size webviewSize;
		private bool webViewCreated = false;
		private bool networkAvailable = false;
		private WKWebView webView;
		private UIWebView offlineWebView;

		#region outbound functions

		[Export("sendVIN:")]
		public void SendVIN(string vin)
		{
		}

		[Export("sendOSPlusVIN:")]
		public void SendOSPlusVIN(string vin)
		{
		}

		[Export("sendDLInfo:")]
		public void SendDLInfo(string dlInfo)
		{
		}

		[Export("sendOREInfo:")]
		public void SendOREInfo(string oreInfo)
		{
		}

		[Export("reloadCurrentCustomer:")]
		public void ReloadCurrentCustomer(string photoURL)
		{
			WebViewController parent = ((ShellPageContainer)this.ParentViewController).Controllers[0];

			parent.webView.ReloadFromOrigin();

		}

		[Export("reloadCurrentCustomerDLPhoto:")]
		public void ReloadCurrentCustomerDLPhoto(string photoURL)
		{
			WebViewController parent = ((ShellPageContainer)this.ParentViewController).Controllers[0];

			parent.webView.ReloadFromOrigin();
		}

		[Export("catalogCameraImageAdded:")]
		public void CatalogCameraImageAdded(string queryStr)
		{
			WebViewController parent = ((ShellPageContainer)this.ParentViewController).Controllers[0];

			parent.webView.ReloadFromOrigin();

		}

		[Export("externalAppInstructionsPopup:")]
		public void ExternalAppInstructionsPopup(string extAppId)
		{
			MainViewController.LaunchApp(extAppId);
		}

		public bool IsOnLoginPage { get; }

		public void StartObservingLoginPageLoadComplete()
		{
		}

		[Export("autoLogin:")]
		public void AutoLogin(string script)
		{
			string[] vals = script.Split(';');

			if (webView != null)
			{
				try
				{
					webView.EvaluateJavaScript("jQuery('#pass-g0yw1seu9v7jkoaz2').val('" + vals[0].Replace("\\", "\\\\").Replace("'", "\\'") + "')", (r, e) => {
						if (e != null)
						{
							Console.WriteLine("Couldn't run javascript.");
						}
					});

					webView.EvaluateJavaScript("jQuery('#pin-x3ricwhs68id5oyqfux').val('" + vals[1].Replace("\\", "\\\\").Replace("'", "\\'") + "')", (r, e) => {
						if (e != null)
						{
							Console.WriteLine("Couldn't run javascript.");
						}
					});
					webView.EvaluateJavaScript("jQuery('button[type=\\'submit\\']').click()", (r, e) => {
						if (e != null)
						{
							Console.WriteLine("Couldn't run javascript.");
						}
					});
				}
				catch(Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			}
		}

		[Export("sendMirrorTracking")]
		public void SendMirrorTracking()
		{
		}

		[Export("endMirrorTracking")]
		public void EndMirrorTracking()
		{
		}

		#endregion

	}
}
