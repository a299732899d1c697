/*
 * Keeps two web views stacked in the same frame: a UIWebView showing the offline page from the
 * unpacked resources, and above it a WKWebView loading the server page in url. When the network is
 * lost, the WKWebView is removed so the offline page shows; when the network returns, the
 * WKWebView is created again. Pages call back through the "native" script message handler and
 * through alderel-ad-action links, which HandleHybridURL maps by selector name onto the [Export]
 * methods. SwitchToFranchiseMode writes the kiosk background, three thumbnail-set assets and three
 * vehicle-list files for the chosen franchise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using UIKit;
using WebKit;
using Shell.DAL;
using System.Runtime.CompilerServices;
using Foundation;
using Shell.Classes;
using Shell.Model;
using System.Xml.Serialization;
using System.Reflection;
using CoreGraphics;
using Shell.Classes.Utils;

namespace Shell.Classes
{
	public partial class WebViewController : UIViewController
	{
		public void ReloadWebView()
		{
			// With no WKWebView present, this reloads the offline page instead (see
			// LoadCurrentURL).
			LoadCurrentURL();
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			this.View.AccessibilityLabel = "webview-container";
			// The offline view is created first so that the WKWebView, added afterwards, sits on
			// top of it.
			CreateOfflineWebView();
			CreateWebView();
			if (this.networkMonitored)
			{
				// Subscribes only when networkMonitored is set. NetworkChanged touches views, so
				// it is moved to the main thread.
				NetworkManager.NetworkStatusChanged += (sender, e) => InvokeOnMainThread(NetworkChanged);
			}
		}

		/// <summary>
		/// The web view for the pages from the server, with the script message handler, the
		/// navigation and UI delegates joined; it loads the start page.
		/// </summary>
		private void CreateWebView()
		{
			var configuration = new WKWebViewConfiguration();
			// Scripts post to window.webkit.messageHandlers.native, and JSHandler receives those
			// messages.
			configuration.UserContentController.AddScriptMessageHandler(new JSHandler(), "native");
			// Uses the same origin and size as the offline view, so it fully covers it.
			this.webView = new WKWebView(new CGRect(0, 0, webviewSize.Width, webviewSize.Height), configuration)
			{
				NavigationDelegate = new CustomWKNavigationDelegate(),
				UIDelegate = new UIDelegate()
			};
			this.View.AddSubview(this.webView);
			// NetworkChanged recreates the web view only while this flag is false.
			this.webViewCreated = true;
			LoadCurrentURL();
		}

		/// <summary>The web view for the offline pages that the resources zip holds.</summary>
		private void CreateOfflineWebView()
		{
			// The offline view is created once and reused. Later calls only reload its page, and
			// only while no WKWebView exists.
			if (this.offlineWebView == null)
			{
				this.offlineWebView = new UIWebView(new CGRect(0, 0, webviewSize.Width, webviewSize.Height)) { ScalesPageToFit = this.scalePage };
				this.offlineWebView.LoadError += UIWebView_LoadError;
				this.offlineWebView.LoadFinished += UIWebView_LoadFinished;
				this.View.AddSubview(this.offlineWebView);
			}
			if (this.webView == null)
			{
				// Loads offline.html from the documents folder named by
				// Globals.WebviewResourcesOfflineFilename.
				this.offlineWebView.LoadRequest(new NSUrlRequest(NSUrl.FromFilename(Global.FileManager.DocumentsDirectory + "/" + Globals.WebviewResourcesOfflineFilename + "/offline.html")));
			}
		}

		private void RemoveWebView()
		{
			// Assumes webView is not null; HandleLoadError checks this before calling.
			this.webView.RemoveFromSuperview();
			this.webView = null;
			this.webViewCreated = false;
		}

		private void LoadCurrentURL()
		{
			// After a network loss webView is null, so the offline page is reloaded instead of the
			// server URL.
			if (this.webView == null)
			{
				CreateOfflineWebView();
				return;
			}
			// For a login URL the observer is armed before the load starts, so HandlePageFinished
			// can act when that load finishes.
			if (this.url.Contains("#/login"))
			{
				StartObservingLoginPageLoadComplete();
			}
			this.webView.LoadRequest(new NSUrlRequest(new NSUrl(this.url)));
		}

		/// <summary>Without a network the page goes offline; with it back, the server's page returns.</summary>
		private void NetworkChanged()
		{
			// The global flag is copied here. On loss, HandleLoadError swaps to the offline page;
			// on return, the web view is recreated only if it was removed, which reloads url.
			this.networkAvailable = Global.NetworkAvailable;
			if (!this.networkAvailable)
			{
				HandleLoadError();
			}
			else if (!this.webViewCreated)
			{
				CreateWebView();
			}
		}

		private void UIWebView_LoadError(object sender, UIWebErrorArgs e)
		{
			Console.WriteLine("Offline page could not load: " + e.Error.LocalizedDescription);
			// The no-internet image is presented only when the offline page fails and no server
			// web view is present to show.
			if (this.webView == null)
			{
				this.PresentViewController(new ImageViewController(), true, null);
			}
		}

		private void UIWebView_LoadFinished(object sender, EventArgs e)
		{
			Console.WriteLine("Offline page loaded");
		}

		/// <summary>
		/// Runs the exported action that an alderel-ad-action:// link names on the web view's
		/// controller, with the link's parameter; an unknown action is shown by HandleURLAction.
		/// </summary>
		public static void HandleHybridURL(WKWebView webView, string url)
		{
			// Walks up the responder chain from the web view to the first WebViewController that
			// owns it.
			UIResponder responder = webView;
			while (responder != null && !(responder is WebViewController))
			{
				responder = responder.NextResponder;
			}
			var controller = (WebViewController)responder;

			// Splits the link into an action name and a single parameter.
			URLParsers.ParseURLAction(url, out string urlAction, out string urlParam);
			// Matching compares each Export selector with its trailing colon removed, so an action
			// "sendVIN" finds [Export("sendVIN:")]. NonPublic is included so private exports such
			// as handleLoadError are reachable. A null action skips the lookup.
			MethodInfo method = urlAction == null ? null : typeof(WebViewController).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.GetCustomAttribute<ExportAttribute>()?.Selector.TrimEnd(':') == urlAction);
			if (method == null)
			{
				controller.HandleURLAction(url);
				return;
			}
			// Parameterless methods get no arguments and all others get urlParam as their only
			// argument, so exported methods take at most one string.
			method.Invoke(controller, method.GetParameters().Length == 0 ? null : new object[] { urlParam });
		}

		public void LoadOfflineFeature(int featureID, int featureDetailID)
		{
			// Acts only while the server web view's current URL contains "offline". For example,
			// featureID 3 and featureDetailID 7 store '3' and '7' in localStorage and then call
			// goMenuOption(3) on the page's Angular scope.
			if (this.webView != null && this.webView.Url.ToString().Contains("offline"))
			{
				string scriptSource = "localStorage.setItem('offline-feature', '" + featureID + "');" +
									  "localStorage.setItem('offline-featuredetail', '" + featureDetailID + "');" +
									  "angular.element(document.getElementById('DocumentRoot')).scope().menuController.goMenuOption(" + featureID + ");";
				this.webView.EvaluateJavaScript(scriptSource, (r, e) => {
					if (e != null)
					{
						Console.WriteLine("Couldn't run javascript: " + scriptSource);
					}
				});
			}
		}

		public void LoadPasscodeAlertPage()
		{
			// Does nothing when there is no server web view.
			this.webView?.LoadRequest(new NSUrlRequest(new NSUrl(Global.sALDERELPasscodeAlertURL)));
		}

		public void HideISPPane()
		{
			if (this.webView != null)
			{
				// Acts only on a page whose URL contains Globals.ISPURLString. setAttribute
				// replaces every class on isp-container with hidepanel.
				if (this.webView.Url.ToString().Contains(Globals.ISPURLString))
				{
					string script = "document.getElementById(\"isp-container\").setAttribute(\"class\", \"hidepanel\");";
					this.webView.EvaluateJavaScript(script, (r, e) => {
						if (e != null)
						{
							Console.WriteLine("Couldn't run javascript: " + script);
						}
					});
				}
			}
		}

		public void ShowKioskModePopout()
		{
			// The counter lives in Globals, so calls from any controller add up. On reaching 10
			// the panel is revealed and the count resets to 0, so every tenth call reveals it.
			Globals.ISPKioskModeRevealClickCount += 1;

			if (Globals.ISPKioskModeRevealClickCount >= 10)
			{
				this.webView.EvaluateJavaScript("document.getElementById(\"isp-kioskmode-container\").setAttribute(\"class\",\"revealpanel\")", (r, e) => {
					if (e != null)
					{
						Console.WriteLine("Couldn't run javascript: " + "document.getElementById(\"isp-kioskmode-container\").setAttribute(\"class\",\"revealpanel\")");
					}
				});
				Globals.ISPKioskModeRevealClickCount = 0;
			}
		}

		[Export("switchToDefaultMode")]
		public void SwitchToDefaultMode()
		{
			MainViewController.HideKioskConfig();
			Global.Mode = "Default";
			// Replaces the default colours with a new ColorSettings, dropping any loaded from the
			// colours file. With Mode now "Default", the three conditionals take the default
			// list's values.
			Global.DefaultColoursList = new Globals.ColorSettings();

			Globals.ColorC1 = Global.Mode == "Kiosk" ? Global.KioskColoursList.ColorC1 : Global.DefaultColoursList.ColorC1;
			Globals.ColorC2 = Global.Mode == "Kiosk" ? Global.KioskColoursList.ColorC2 : Global.DefaultColoursList.ColorC2;
			Globals.ColorC3 = Global.Mode == "Kiosk" ? Global.KioskColoursList.ColorC3 : Global.DefaultColoursList.ColorC3;
		}

		[Export("switchToKioskMode")]
		public void SwitchToKioskMode()
		{
			MainViewController.ShowKioskConfig();
			Global.Mode = "Kiosk";
			// The kiosk file state is reset before the conditionals pick the kiosk list's colours.
			Global.FileManager.ResetKiosk();
			Globals.ColorC1 = Global.Mode == "Kiosk" ? Global.KioskColoursList.ColorC1 : Global.DefaultColoursList.ColorC1;
			Globals.ColorC2 = Global.Mode == "Kiosk" ? Global.KioskColoursList.ColorC2 : Global.DefaultColoursList.ColorC2;
			Globals.ColorC3 = Global.Mode == "Kiosk" ? Global.KioskColoursList.ColorC3 : Global.DefaultColoursList.ColorC3;
		}

		[Export("switchToFranchiseMode:")]
		public void SwitchToFranchiseMode(string BrandLetter)
		{
			MainViewController.ShowKioskConfig();
			Global.Mode = "Kiosk";

			// Quotes are removed from the letter before the franchise lookup.
			string brandLetter = BrandLetter.Replace("\"", "");
			var franchise = Global.FileManager.GetFranchiseForBrandLetter(brandLetter);
			// Family 0 means every family of the brand. The sync runs on this thread under the
			// content manager's lock before the kiosk content is read.
			Global.ContentManager.SyncModelAssetsAsync(franchise.BrandID, 0);

			var kioskContent = Global.ContentManager.GetKioskContent(Globals.OfflineFolder + "/" + franchise.ID + "_" + franchise.Code, franchise.ID, KioskContextType.FranchiseHome);

			Globals.MediaFileSingle m = kioskContent.Background;
			// A blank asset path becomes a path to /Media/nonexistingfile, so the stored JSON
			// always holds a path. Each of the three thumbnail-set assets below gets the same
			// treatment and its own kiosk file.
			m.AssetPath = (!string.IsNullOrWhiteSpace(m.AssetPath) ? Globals.OfflineFolder + m.AssetPath : Globals.OfflineFolder + "/Media/nonexistingfile");
			Global.FileManager.setIsolatedFileAsString(Globals.GlobalsFilenameForKiosk, m.ToJson());

			var thumbnailSet = Global.ContentManager.GetConsistentThumbnailSet();

			m = Global.ContentManager.GetOfflineAsset("thumbnailseta", @"Consistent" + "/" + thumbnailSet.Key + "_" + Globals.RequestAssetTypeThumbnailA, "N");
			m.AssetPath = (!string.IsNullOrWhiteSpace(m.AssetPath) ? Globals.OfflineFolder + m.AssetPath : Globals.OfflineFolder + "/Media/nonexistingfile");
			Global.FileManager.setIsolatedFileAsString(Globals.ConsistentThumbnailSetAFilenameForKiosk, m.ToJson());
			m = Global.ContentManager.GetOfflineAsset("thumbnailsetb", @"Consistent" + "/" + thumbnailSet.Key + "_" + Globals.RequestAssetTypeThumbnailB, "N");
			m.AssetPath = (!string.IsNullOrWhiteSpace(m.AssetPath) ? Globals.OfflineFolder + m.AssetPath : Globals.OfflineFolder + "/Media/nonexistingfile");
			Global.FileManager.setIsolatedFileAsString(Globals.ConsistentThumbnailSetBFilenameForKiosk, m.ToJson());
			m = Global.ContentManager.GetOfflineAsset("thumbnailsetc", @"Consistent" + "/" + thumbnailSet.Key + "_" + Globals.RequestAssetTypeThumbnailC, "N");
			m.AssetPath = (!string.IsNullOrWhiteSpace(m.AssetPath) ? Globals.OfflineFolder + m.AssetPath : Globals.OfflineFolder + "/Media/nonexistingfile");
			Global.FileManager.setIsolatedFileAsString(Globals.ConsistentThumbnailSetCFilenameForKiosk, m.ToJson());

			List<VehicleListItem> items = new List<VehicleListItem>();
			Globals.ISPLayoutMode isplayoutMode = Global.GeneralPreferences.ISPLayoutMode;

			#region patternA

			// The list key is the thumbnail-set key plus "_a". Tile layout requests ThumbnailA
			// assets and any other layout ThumbnailB.
			Globals.ThumbnailSetList thumbnailsetlist = Global.ContentManager.GetCurrentThumbnailsetList(thumbnailSet.Key + "_a", isplayoutMode == Globals.ISPLayoutMode.Tile ? Globals.RequestAssetTypeThumbnailA : Globals.RequestAssetTypeThumbnailB);
			int index = 0;

			foreach (Globals.ThumbnailSetItem model in thumbnailsetlist.Items)
			{
				VehicleListItem item = new VehicleListItem();
				item.License = model.TextContent;
				item.BackgroundImageFilePath = (!string.IsNullOrWhiteSpace(model.AssetPath) ? Globals.OfflineFolder + model.AssetPath : Globals.OfflineFolder + "/Media/nonexistingfile");
				// Every "Thumbnail" in the image path becomes "Video"; for example,
				// .../Thumbnail/x.jpg gives .../Video/x.jpg.
				item.videoClipPath = item.BackgroundImageFilePath.Replace("Thumbnail", "Video");
				item.thumbnailHint = model.Hints;
				item.trackingType = model.Tracking;
				item.ExtAppId = model.ExtAppID;
				item.iShowroomConsistentPing = Global.mediaController.IShowroomConsistentPing;
				// Index records each item's position as a string ("0", "1", …) before
				// initializeRandomList reorders the list.
				item.Index = index.ToString();
				items.Add(item);

				++index;
			}
			VehicleListOrder vehiclelistorder = new VehicleListOrder();
			vehiclelistorder.Items = items;
			bool isTileMode = isplayoutMode == Globals.ISPLayoutMode.Tile;
			// ShuffleMode is 0 in tile layout and int.MaxValue otherwise.
			vehiclelistorder.ShuffleMode = isTileMode ? 0 : int.MaxValue;
			vehiclelistorder.initializeRandomList();

			XmlSerializer vehiclelistSerializer = new XmlSerializer(vehiclelistorder.GetType());
			StringWriter textWriter = new StringWriter();
			vehiclelistSerializer.Serialize(textWriter, vehiclelistorder);
			// The list is written as XML to the kiosk vehicle-list file with the "_a" suffix.
			Global.FileManager.setIsolatedFileAsString(Globals.VehicleListFilenameForKiosk + "_a", textWriter.ToString());

			#endregion

			#region patternB

			// Pattern B repeats pattern A with the "_b" key and the "_b" file.
			thumbnailsetlist = Global.ContentManager.GetCurrentThumbnailsetList(thumbnailSet.Key + "_b", isplayoutMode == Globals.ISPLayoutMode.Tile ? Globals.RequestAssetTypeThumbnailA : Globals.RequestAssetTypeThumbnailB);
			index = 0;
			items = new List<VehicleListItem>();

			foreach (Globals.ThumbnailSetItem model in thumbnailsetlist.Items)
			{
				VehicleListItem item = new VehicleListItem();
				item.License = model.TextContent;
				item.BackgroundImageFilePath = (!string.IsNullOrWhiteSpace(model.AssetPath) ? Globals.OfflineFolder + model.AssetPath : Globals.OfflineFolder + "/Media/nonexistingfile");
				item.videoClipPath = item.BackgroundImageFilePath.Replace("Thumbnail", "Video");
				item.thumbnailHint = model.Hints;
				item.trackingType = model.Tracking;
				item.ExtAppId = model.ExtAppID;
				item.iShowroomConsistentPing = Global.mediaController.IShowroomConsistentPing;
				item.Index = index.ToString();
				items.Add(item);

				++index;
			}
			vehiclelistorder = new VehicleListOrder();
			vehiclelistorder.Items = items;
			vehiclelistorder.ShuffleMode = isTileMode ? 0 : int.MaxValue;
			vehiclelistorder.initializeRandomList();

			vehiclelistSerializer = new XmlSerializer(vehiclelistorder.GetType());
			textWriter = new StringWriter();
			vehiclelistSerializer.Serialize(textWriter, vehiclelistorder);
			Global.FileManager.setIsolatedFileAsString(Globals.VehicleListFilenameForKiosk + "_b", textWriter.ToString());

			#endregion

			#region patternC

			// Pattern C repeats pattern A with the "_c" key and the "_c" file.
			thumbnailsetlist = Global.ContentManager.GetCurrentThumbnailsetList(thumbnailSet.Key + "_c", isplayoutMode == Globals.ISPLayoutMode.Tile ? Globals.RequestAssetTypeThumbnailA : Globals.RequestAssetTypeThumbnailB);
			index = 0;
			items = new List<VehicleListItem>();

			foreach (Globals.ThumbnailSetItem model in thumbnailsetlist.Items)
			{
				VehicleListItem item = new VehicleListItem();
				item.License = model.TextContent;
				item.BackgroundImageFilePath = (!string.IsNullOrWhiteSpace(model.AssetPath) ? Globals.OfflineFolder + model.AssetPath : Globals.OfflineFolder + "/Media/nonexistingfile");
				item.videoClipPath = item.BackgroundImageFilePath.Replace("Thumbnail", "Video");
				item.thumbnailHint = model.Hints;
				item.trackingType = model.Tracking;
				item.ExtAppId = model.ExtAppID;
				item.iShowroomConsistentPing = Global.mediaController.IShowroomConsistentPing;
				item.Index = index.ToString();
				items.Add(item);

				++index;
			}
			vehiclelistorder = new VehicleListOrder();
			vehiclelistorder.Items = items;
			vehiclelistorder.ShuffleMode = isTileMode ? 0 : int.MaxValue;
			vehiclelistorder.initializeRandomList();

			vehiclelistSerializer = new XmlSerializer(vehiclelistorder.GetType());
			textWriter = new StringWriter();
			vehiclelistSerializer.Serialize(textWriter, vehiclelistorder);
			Global.FileManager.setIsolatedFileAsString(Globals.VehicleListFilenameForKiosk + "_c", textWriter.ToString());
			#endregion
		}

		#region methods

		[Export("handleURLAction:")]
		private void HandleURLAction(string url)
		{
			Console.WriteLine("URL Action!:" + url);
			using (var alert = new UIAlertView(url, null, null, "OK"))
			{
				alert.Show();
			}
		}

		[Export("handleLoadError")]
		private void HandleLoadError()
		{
			// With a server web view present, it is removed and the offline page loads in its
			// place, since webView is then null.
			if (webView != null)
			{
				this.RemoveWebView();
				this.CreateOfflineWebView();
			}
		}

		[Export("handlePageFinished")]
		public void HandlePageFinished()
		{
			// The flag clears only once a finished load is on the login page, so other pages
			// finishing earlier leave it armed. With the passcode lock on, the passcode alert page
			// then loads.
			if (this.observingLoginPage && IsOnLoginPage)
			{
				this.observingLoginPage = false;
				if (this.passCodeLockEnabled)
				{
					LoadPasscodeAlertPage();
				}
			}
		}
        
		#endregion
	}
}
