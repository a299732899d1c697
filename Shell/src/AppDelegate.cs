/*
 * The app's delegate: sets up Global and the network watch, shows the main screen, then syncs the
 * content from the ALDEREL service and checks for a newer version of the app.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Foundation;
using UIKit;
using Shell.Classes;
using Shell.Classes.Utils;

namespace Shell
{
	public class AppDelegate : UIApplicationDelegate
	{
		public override UIWindow Window { get; set; }

		public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
		{
			Global.InitializeApp();
			NetworkManager.StartMonitoring();

			var main = new MainViewController();
			var root = new UINavigationController(main);
			UIManager.RootUIViewController = root;
			Window = new UIWindow(UIScreen.MainScreen.Bounds);
			Window.RootViewController = root;
			Window.MakeKeyAndVisible();

			Task.Run(() =>
			{
				try
				{
					SyncContent();
					CheckForUpdate(root);
				}
				catch (Exception e)
				{
					Console.WriteLine("[sync] failed: " + e.Message);
				}
			});
			return true;
		}

		public static void SyncContent()
		{
			Global.ContentManager.SyncDataAsync(Global.ALDERELServiceToken);
			Global.ContentManager.SyncHTMLResources();
			Global.ContentManager.SyncAllAssetsAsync();
			Console.WriteLine("[sync] content synced into " + Global.FileManager.DocumentsDirectory);
		}

		/// <summary>Shows the update screen when the service has a newer version than this one.</summary>
		public static bool CheckForUpdate(UIViewController root)
		{
			AppInfo info = new ALDERELServiceClient(Global.ALDERELServiceURL).GetAppInfo();
			if (float.Parse(info.Version, CultureInfo.InvariantCulture) <= Global.APPVERSION)
			{
				return false;
			}
			root.InvokeOnMainThread(() => root.PresentViewController(new UINavigationController(new DownloadUpdateController(Globals.UpdateURL)), true, null));
			return true;
		}
	}
}
