/*
 * The main screen: the page container with the app's web view, the scan button that opens the VIN
 * scanner, the logo whose taps reveal the kiosk panel, and the kiosk configuration notice.
 */
using System;
using System.Drawing;
using Foundation;
using UIKit;
using CoreGraphics;
using ZXing.Mobile;
using Shell.Classes.Utils;

namespace Shell.Classes
{
	public class MainViewController : UIViewController
	{
		/// <summary>
		/// The static methods below act on the most recently constructed screen. They do nothing
		/// before a screen exists or before its ViewDidLoad has made the label.
		/// </summary>
		static MainViewController sInstance;
		UILabel lblKioskConfig;
		public ShellPageContainer PageContainer;

		public MainViewController()
		{
			sInstance = this;
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			View.BackgroundColor = UIColor.FromRGB(Globals.ColorC1, Globals.ColorC2, Globals.ColorC3);

			// The comparison is exact and case-sensitive, so any mode other than "Kiosk" loads the
			// normal starting URL.
			string url = Global.Mode == "Kiosk" ? Global.sALDERELStartingURLKiosk : Global.sALDERELStartingURL;
			// The web view fills the top 320 by 488 points. The logo (80 wide) and scan (240 wide)
			// buttons share the 80-point strip below it, 320 wide in all.
			PageContainer = new ShellPageContainer(new WebViewController(url, true, false, true, true, new Size(320, 488)));
			AddChildViewController(PageContainer);
			View.AddSubview(PageContainer.View);

			UIButton btnLogo = new UIButton(new CGRect(0, 488, 80, 80));
			btnLogo.SetTitle("LOGO", UIControlState.Normal);
			// Controllers[0] is the single web view controller passed to the container just above.
			btnLogo.TouchUpInside += (sender, e) => PageContainer.Controllers[0].ShowKioskModePopout();
			View.AddSubview(btnLogo);

			UIButton btnScan = new UIButton(new CGRect(80, 488, 240, 80));
			btnScan.SetTitle("SCAN", UIControlState.Normal);
			btnScan.TouchUpInside += (sender, e) => ShowScanner("VIN");
			View.AddSubview(btnScan);

			lblKioskConfig = new UILabel { Text = "Kiosk configuration", Hidden = Global.Mode != "Kiosk", Frame = new CGRect(0, 0, 320, 20) };
			View.AddSubview(lblKioskConfig);
		}

		void ShowScanner(string scanMode)
		{
			var scanner = new BarcodeScannerViewController(scanMode) { ScanningOptions = new MobileBarcodeScanningOptions(), continuousScanning = false };
			// The scanner can report from another thread, so the VIN is handed to the web view on
			// the main thread, where UIKit work must run.
			scanner.OnScannedResult += result => InvokeOnMainThread(() => PageContainer.Controllers[0].SendVIN(result.Text));
			PresentViewController(new UINavigationController(scanner), true, null);
		}

		public static void ShowKioskConfig()
		{
			if (sInstance?.lblKioskConfig != null)
			{
				sInstance.lblKioskConfig.Hidden = false;
				Console.WriteLine("[screen] kiosk configuration shown");
			}
		}

		public static void HideKioskConfig()
		{
			if (sInstance?.lblKioskConfig != null)
			{
				sInstance.lblKioskConfig.Hidden = true;
				Console.WriteLine("[screen] kiosk configuration hidden");
			}
		}

		/// <summary>Shows the external app's instructions; its button opens the app's URL.</summary>
		public static void LaunchApp(string extAppId)
		{
			// FromDB returns null when nothing has been saved, and ?. carries that null on, so the
			// same "not known" popup covers missing data and an unknown ID alike.
			var app = ALDERELData.FromDB()?.ExternalApps.Find(a => a.AID == extAppId);
			if (app == null)
			{
				UIManager.DisplayOKPopup("External app", "The app " + extAppId + " is not known.", null);
				return;
			}
			// The title comes from ButtonText and the message from Text. Only "Open" has an
			// action; "Cancel" passes null.
			UIManager.DisplayTwoActionsPopup(app.ButtonText, app.Text, "Open", "Cancel", () => UIApplication.SharedApplication.OpenUrl(new NSUrl(app.URL)), null);
		}
	}
}
