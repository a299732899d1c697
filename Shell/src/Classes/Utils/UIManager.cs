/*
 * Keeps one root view controller in a static field that is set through a write-only property.
 * Declares static helpers to run actions on the UI thread, show one- and two-button popups,
 * dismiss an alert and open an address in the default browser.
 */
using System;
using System.Runtime.CompilerServices;
using Foundation;
using UIKit;

namespace Shell.Classes.Utils
{
	public class UIManager
	{
		/// <summary>
		/// One controller is shared by every helper; the property has no getter, so only this class
		/// can read the field.
		/// </summary>
		static UIViewController sRootUIViewController;
		static UIAlertController sAlert;
		public static UIViewController RootUIViewController
		{
			set { sRootUIViewController = value; }
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void RunOnUIThread(Action action)
		{
			UIApplication.SharedApplication.InvokeOnMainThread(action);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void DisplayOKPopup(string title, string message, Action okAction, object androidContext = null)
		{
			var alert = UIAlertController.Create(title, message, UIAlertControllerStyle.Alert);
			alert.AddAction(UIAlertAction.Create("OK", UIAlertActionStyle.Default, (a) => okAction?.Invoke()));
			Present(alert);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void DisplayTwoActionsPopup(string title, string message, string firstBtnLabel, string secondBtnLabel, Action firstAction, Action secondAction)
		{
			var alert = UIAlertController.Create(title, message, UIAlertControllerStyle.Alert);
			alert.AddAction(UIAlertAction.Create(firstBtnLabel, UIAlertActionStyle.Default, (a) => firstAction?.Invoke()));
			alert.AddAction(UIAlertAction.Create(secondBtnLabel, UIAlertActionStyle.Cancel, (a) => secondAction?.Invoke()));
			Present(alert);
		}

		internal static void Present(UIAlertController alert)
		{
			RunOnUIThread(() =>
			{
				sAlert = alert;
				sRootUIViewController.PresentViewController(alert, true, null);
			});
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void DismissAlert()
		{
			RunOnUIThread(() => sAlert?.DismissViewController(true, null));
			sAlert = null;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void LaunchDefaultBrowser(string url)
		{
			UIApplication.SharedApplication.OpenUrl(new NSUrl(url));
		}

	}
}
