/*
 * Turns WebKit navigation callbacks into DOM events that the hosted page can listen for on window:
 * 'didstart' when a provisional load begins, 'didfin' when a load finishes, and 'didfail' or
 * 'didfailprov' when a load fails. A commit is only logged and sends no event. Each event script
 * is queued through InvokeOnMainThread, and its result and error are dropped. A link to an
 * alderel-ad-action:// address goes to WebViewController.HandleHybridURL and is not loaded; every
 * other request is allowed.
 */
using System;
using System.Runtime.CompilerServices;
using Foundation;
using UIKit;
using WebKit;

namespace Shell.Classes
{
    public class CustomWKNavigationDelegate : WKNavigationDelegate
    {
        bool tested;
        [MethodImpl (MethodImplOptions.NoInlining)]
		public override void DecidePolicy(WKWebView webView, WKNavigationAction navigationAction, System.Action<WKNavigationActionPolicy> decisionHandler)
        {
            // WebKit needs the decision handler called once for each request.
            string url = navigationAction.Request.Url.ToString();
            if (url.StartsWith("alderel-ad-action://"))
            {
                decisionHandler(WKNavigationActionPolicy.Cancel);
                WebViewController.HandleHybridURL(webView, url);
                return;
            }
            decisionHandler(WKNavigationActionPolicy.Allow);
            this.tested = true;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
		public override void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
        {
            Console.WriteLine("DidFailNavigation");
            // The script builds a new Event each time, so the page must listen with
            // window.addEventListener('didfail', ...). The empty completion handler drops script
            // errors silently.
            InvokeOnMainThread (delegate { webView.EvaluateJavaScript ("var event = new Event('didfail'); window.dispatchEvent(event);",(r,e)=> { }); });
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
		public override void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
        {
            Console.WriteLine("DidFailProvisionalNavigation");
			// A provisional failure happens before any new content commits, so this event runs
			// against the document already in the web view.
			InvokeOnMainThread (delegate { webView.EvaluateJavaScript ("var event = new Event('didfailprov'); window.dispatchEvent(event);",(r,e)=> { }); });
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation)
        {
            Console.WriteLine("DidStartProvisionalNavigation");
            InvokeOnMainThread(delegate { webView.EvaluateJavaScript("var event = new Event('didstart'); window.dispatchEvent(event);", (r, e) => { }); });
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
        {
            Console.WriteLine("DidFinishNavigation");
            InvokeOnMainThread(delegate { webView.EvaluateJavaScript("var event = new Event('didfin'); window.dispatchEvent(event);", (r, e) => { }); });
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void DidCommitNavigation(WKWebView webView, WKNavigation navigation)
        {
            // No event is sent here, so the page sees only start, finish and the two failure
            // events.
            Console.WriteLine("DidCommitNavigation");
        }
    }
}
