/*
 * Shows the page's JavaScript alert() and confirm() calls as native UIAlertControllers, presented
 * from the root view controller of the web view's window. The user's tap is passed back through
 * WebKit's completion handler, which the page's call waits on.
 */
using System;
using System.Runtime.CompilerServices;
using Foundation;
using UIKit;
using WebKit;

namespace Shell.Classes
{
    public class UIDelegate : WKUIDelegate
    {
        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void RunJavaScriptAlertPanel(WKWebView webView, string message, WKFrameInfo frame, Action completionHandler)
        {
            var alertController = UIAlertController.Create(null, message, UIAlertControllerStyle.Alert);

            // The completion handler runs only when OK is tapped, and WebKit expects it to be
            // called exactly once.
            alertController.AddAction(UIAlertAction.Create("OK", UIAlertActionStyle.Cancel, (alert) => completionHandler()));
            webView.Window.RootViewController.PresentViewController(alertController, true, null);
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void RunJavaScriptConfirmPanel(WKWebView webView, string message, WKFrameInfo frame, Action<bool> completionHandler)
        {
            var alertController = UIAlertController.Create(null, message, UIAlertControllerStyle.Alert);

            alertController.AddAction(UIAlertAction.Create("Cancel", UIAlertActionStyle.Default, (alert) => completionHandler(false)));
            // Tapping OK makes confirm() return true in the page, and tapping Cancel makes it
            // return false.
            alertController.AddAction(UIAlertAction.Create("OK", UIAlertActionStyle.Cancel, (alert) => completionHandler(true)));
            webView.Window.RootViewController.PresentViewController(alertController, true, null);
        }
    }
}
