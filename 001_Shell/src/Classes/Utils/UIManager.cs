/*
 * Keeps one root view controller in a static field that is set through a write-only property.
 * Declares static helpers to run actions on the UI thread, show one- and two-button popups,
 * dismiss an alert and open an address in the default browser.
 */
using System;
using System.Runtime.CompilerServices;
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
		public static UIViewController RootUIViewController
		{
			set { sRootUIViewController = value; }
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void RunOnUIThread(Action action)
		{

		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void DisplayOKPopup(string title, string message, Action okAction, object androidContext = null)
		{

		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void DisplayTwoActionsPopup(string title, string message, string firstBtnLabel, string secondBtnLabel, Action firstAction, Action secondAction)
		{

		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void DismissAlert()
		{

		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void LaunchDefaultBrowser(string url)
		{

		}

	}
}
