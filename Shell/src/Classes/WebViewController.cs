/*
 * Holds WebViewController's fields, its constructor and the [Export] methods that pages reach by
 * name through HandleHybridURL. The send methods push values into the page as window CustomEvents.
 * The reload methods refresh the web view of the first controller in the parent
 * ShellPageContainer. AutoLogin fills and submits the login form. The mirror methods start and
 * stop a single Signals session kept in mirror.
 */
using System;
using System.Drawing;
using Foundation;
using UIKit;
using WebKit;
using Shell.Classes;
using Shell.DAL;
using System.Runtime.CompilerServices;
using System.Timers;
using Cyvirel.Utilities.Mirroring;
using Shell.Classes.Utils;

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
		/// <summary>
		/// Gives both web views their frame, placed at the view's origin.
		/// </summary>
		private Size webviewSize;
		private bool webViewCreated = false;
		private bool networkAvailable = false;
		private WKWebView webView;
		private UIWebView offlineWebView;
		private bool observingLoginPage;
		private Signals mirror;

		public WebViewController(string url, bool scalePage, bool passCodeLockEnabled, bool testReachability, bool networkMonitored, Size webviewSize)
		{
			this.url = url;
			this.scalePage = scalePage;
			this.passCodeLockEnabled = passCodeLockEnabled;
			this.testReachability = testReachability;
			this.networkMonitored = networkMonitored;
			this.webviewSize = webviewSize;
		}

		/// <summary>
		/// Raises the named event on the page's window with the value as its detail, escaped as
		/// AutoLogin escapes its values.
		/// </summary>
		private void SendWindowEvent(string name, string value)
		{
			// Backslashes are escaped before quotes so the quote escapes are not doubled; for
			// example, a'b\c becomes a\'b\\c inside the single-quoted detail. The name is not
			// escaped, and the callers here pass fixed names.
			string script = "window.dispatchEvent(new CustomEvent('" + name + "', { detail: '" + value.Replace("\\", "\\\\").Replace("'", "\\'") + "' }));";
			webView?.EvaluateJavaScript(script, (r, e) => {
				if (e != null)
				{
					Console.WriteLine("Couldn't run javascript: " + script);
				}
			});
		}

		#region outbound functions

		[Export("sendVIN:")]
		public void SendVIN(string vin)
		{
			SendWindowEvent("sendVIN", vin);
		}

		[Export("sendOSPlusVIN:")]
		public void SendOSPlusVIN(string vin)
		{
			SendWindowEvent("sendOSPlusVIN", vin);
		}

		[Export("sendDLInfo:")]
		public void SendDLInfo(string dlInfo)
		{
			SendWindowEvent("sendDLInfo", dlInfo);
		}

		[Export("sendOREInfo:")]
		public void SendOREInfo(string oreInfo)
		{
			SendWindowEvent("sendOREInfo", oreInfo);
		}

		[Export("reloadCurrentCustomer:")]
		public void ReloadCurrentCustomer(string photoURL)
		{
			// The parent must be a ShellPageContainer. Its first controller, which may be this
			// one, reloads its web view from origin.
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

		public bool IsOnLoginPage
		{
			// False when there is no web view or no URL yet, and otherwise true when the URL
			// contains "#/login".
			get { return webView?.Url != null && webView.Url.ToString().Contains("#/login"); }
		}

		/// <summary>HandlePageFinished then acts once the login page has loaded.</summary>
		public void StartObservingLoginPageLoadComplete()
		{
			observingLoginPage = true;
		}

		[Export("autoLogin:")]
		public void AutoLogin(string script)
		{
			// script has the form "first;second": vals[0] goes into the first field and vals[1]
			// into the second. Without a ';', vals[1] throws, and the catch only logs it.
			string[] vals = script.Split(';');

			if (webView != null)
			{
				try
				{
					// Each value gets the same backslash-then-quote escaping as SendWindowEvent.
					// The three scripts are queued in order: two fields filled, then submit
					// clicked.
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
			// Any earlier session is disposed first, so at most one is live.
			mirror?.Dispose();
			Signals signals = null;
			// Discovery gives up after 10 seconds, resending its message every second, and a TCP
			// connection is retried up to 3 times.
			var config = new Signals.Config
			{
				DiscoveryTimeout = TimeSpan.FromSeconds(10),
				DiscoveryMessageResendDelay = TimeSpan.FromSeconds(1),
				TcpConnectionRetryCount = 3,
				LocalPort = Globals.MirrorLocalPort,
				DiscoveryAddress = Globals.MirrorDiscoveryAddress,
				MessageListener = (signal) => {
					Console.WriteLine("[mirror] " + signal);
					if (signal == Signals.CONNECTION_ESTABLISHED)
					{
						// The listener uses the local signals variable, which is assigned before
						// Mirror is called. An established connection resumes the session.
						signals.Resume();
					}
				}
			};
			signals = new Signals(Global.APPID, Globals.MirrorServerName, Globals.MirrorServerPort, config);
			mirror = signals;
			mirror.Mirror();
		}

		[Export("endMirrorTracking")]
		public void EndMirrorTracking()
		{
			// Calling this again does nothing, because mirror is then null.
			mirror?.Dispose();
			mirror = null;
		}

		#endregion

	}
}
