/*
 * Stand-in for the iOS SDK's WebKit namespace: only what the app calls. The web view loads pages
 * over HTTP from the URL it is given, reports navigation start, commit, finish and failure to its
 * navigation delegate on the main loop, writes the page's links, and runs the app's
 * EvaluateJavaScript calls by writing them out. The host hands a typed link to DecidePolicy, and
 * typed alerts, confirms and script messages to the UI delegate and the message handlers.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;
using UIKit;

namespace WebKit
{
	public enum WKNavigationActionPolicy { Cancel, Allow }

	public class WKNavigation : NSObject { }
	public class WKFrameInfo : NSObject { }

	public class WKNavigationAction : NSObject
	{
		public WKNavigationAction(NSUrlRequest request) { Request = request; }
		public NSUrlRequest Request { get; }
	}

	public class WKScriptMessage : NSObject
	{
		public WKScriptMessage(string name, NSObject body) { Name = name; Body = body; }
		public string Name { get; }
		public NSObject Body { get; }
	}

	public abstract class WKScriptMessageHandler : NSObject
	{
		public abstract void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message);
	}

	public class WKUserContentController : NSObject
	{
		internal readonly Dictionary<string, WKScriptMessageHandler> Handlers = new Dictionary<string, WKScriptMessageHandler>();
		public void AddScriptMessageHandler(WKScriptMessageHandler handler, string name) { Handlers[name] = handler; }
	}

	public class WKWebViewConfiguration : NSObject
	{
		public WKUserContentController UserContentController { get; set; } = new WKUserContentController();
	}

	public class WKNavigationDelegate : NSObject
	{
		public virtual void DecidePolicy(WKWebView webView, WKNavigationAction navigationAction, Action<WKNavigationActionPolicy> decisionHandler) { decisionHandler(WKNavigationActionPolicy.Allow); }
		public virtual void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation) { }
		public virtual void DidCommitNavigation(WKWebView webView, WKNavigation navigation) { }
		public virtual void DidFinishNavigation(WKWebView webView, WKNavigation navigation) { }
		public virtual void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error) { }
		public virtual void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error) { }
	}

	public class WKUIDelegate : NSObject
	{
		public virtual void RunJavaScriptAlertPanel(WKWebView webView, string message, WKFrameInfo frame, Action completionHandler) { completionHandler(); }
		public virtual void RunJavaScriptConfirmPanel(WKWebView webView, string message, WKFrameInfo frame, Action<bool> completionHandler) { completionHandler(false); }
	}

	public delegate void WKJavascriptEvaluationResult(NSObject result, NSError error);

	public class WKWebView : UIView
	{
		static readonly HttpClient http = new HttpClient();
		/// <summary>The web view that loaded last and is still on a screen; typed links go to it.</summary>
		public static WKWebView Current { get; private set; }

		public WKWebView(CGRect frame, WKWebViewConfiguration configuration) : base(frame) { Configuration = configuration; }
		public WKWebViewConfiguration Configuration { get; }
		public WKNavigationDelegate NavigationDelegate { get; set; }
		public WKUIDelegate UIDelegate { get; set; }
		public NSUrl Url { get; private set; }

		public WKNavigation LoadRequest(NSUrlRequest request)
		{
			var navigation = new WKNavigation();
			Url = request.Url;
			Current = this;
			Console.WriteLine("[webview] loading " + request.Url);
			Host.Post(() => NavigationDelegate?.DidStartProvisionalNavigation(this, navigation));
			Task.Run(async () =>
			{
				try
				{
					string page = await http.GetStringAsync(request.Url.AbsoluteString);
					Host.Post(() =>
					{
						Console.WriteLine("[webview] loaded " + request.Url);
						Host.WriteLinks(page);
						NavigationDelegate?.DidCommitNavigation(this, navigation);
						NavigationDelegate?.DidFinishNavigation(this, navigation);
					});
				}
				catch (Exception e)
				{
					Host.Post(() =>
					{
						Console.WriteLine("[webview] failed " + request.Url + ": " + e.Message);
						NavigationDelegate?.DidFailProvisionalNavigation(this, navigation, new NSError(e.Message));
					});
				}
			});
			return navigation;
		}

		public WKNavigation ReloadFromOrigin() { return LoadRequest(new NSUrlRequest(Url)); }

		public void EvaluateJavaScript(string javascript, WKJavascriptEvaluationResult completionHandler)
		{
			Console.WriteLine("[js] " + javascript);
			completionHandler?.Invoke(null, null);
		}

		/// <summary>A link the user follows: the navigation delegate decides, then it loads.</summary>
		internal void Follow(string url)
		{
			var request = new NSUrlRequest(new NSUrl(url));
			Action<WKNavigationActionPolicy> decide = policy => { if (policy == WKNavigationActionPolicy.Allow) LoadRequest(request); };
			if (NavigationDelegate != null)
				NavigationDelegate.DecidePolicy(this, new WKNavigationAction(request), decide);
			else
				decide(WKNavigationActionPolicy.Allow);
		}

		internal void PostMessage(string name, string body)
		{
			if (Configuration.UserContentController.Handlers.TryGetValue(name, out var handler))
				handler.DidReceiveScriptMessage(Configuration.UserContentController, new WKScriptMessage(name, new NSString(body)));
			else
				Console.WriteLine("[js] no message handler named " + name);
		}

		internal override string Describe() { return "webview " + Url; }
	}
}
