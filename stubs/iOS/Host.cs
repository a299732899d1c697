/*
 * The stand-in iOS host: runs the app's delegate on a main loop, writes what the screens show to
 * standard output, and takes typed commands on standard input in place of touches, the camera and
 * the network. Type "help" for the commands.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using SystemConfiguration;
using WebKit;

namespace UIKit
{
	public static class Host
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static int mainThread = -1;
		static bool running;
		public static UIWindow KeyWindow { get; internal set; }
		/// <summary>Where a typed barcode goes: the scanner view that is scanning, if any.</summary>
		public static Action<string> Camera;

		const string Help = "commands: tap <title> | link <url> | alert <text> | confirm <text> | post <handler> <body> | scan <barcode> | photo <file> | net on|off|wwan | wait <seconds> | screen | quit";

		public static void Run(Action start)
		{
			mainThread = Environment.CurrentManagedThreadId;
			running = true;
			Console.WriteLine(Help);
			new Thread(ReadCommands) { IsBackground = true }.Start();
			Post(start);
			foreach (var action in queue.GetConsumingEnumerable())
			{
				try { action(); }
				catch (Exception e) { Console.WriteLine("[error] " + e); }
			}
			Environment.Exit(0);
		}

		/// <summary>Runs the action on the main loop and waits for it; runs it at once on the main thread or where no host runs.</summary>
		public static void Invoke(Action action)
		{
			if (!running || Environment.CurrentManagedThreadId == mainThread)
			{
				action();
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				Post(() => { try { action(); } finally { done.Set(); } });
				done.Wait();
			}
		}

		public static void Post(Action action)
		{
			if (running)
				queue.Add(action);
			else
				action();
		}

		internal static void Show(UIViewController controller)
		{
			if (controller is UIAlertController alert)
			{
				Console.WriteLine("== alert: " + alert.Title + (alert.Title != null && alert.Message != null ? ": " : "") + alert.Message + " " + string.Concat(alert.Actions.Select(a => "[" + a.Title + "]")));
				return;
			}
			Console.WriteLine("== screen " + controller.GetType().Name + (controller.Title != null ? " \"" + controller.Title + "\"" : ""));
			foreach (var view in controller.View.Tree().Where(v => v.Describe() != null))
				Console.WriteLine("   " + view.Describe());
		}

		internal static void WriteLinks(string page)
		{
			foreach (Match m in Regex.Matches(page, "<title>([^<]*)</title>|href=\"([^\"]+)\""))
				Console.WriteLine(m.Groups[1].Success ? "   page \"" + m.Groups[1].Value + "\"" : "   link " + m.Groups[2].Value);
		}

		static void ReadCommands()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] parts = line.Trim().Split(' ', 2);
				string arg = parts.Length > 1 ? parts[1].Trim() : "";
				if (parts[0] == "quit")
					break;
				if (parts[0] == "wait")
					Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)));
				else if (parts[0] != "")
					Invoke(() => Command(parts[0], arg));
			}
			queue.CompleteAdding();
		}

		static void Command(string name, string arg)
		{
			var top = KeyWindow?.RootViewController.Top;
			switch (name)
			{
				case "tap": Tap(top, arg); break;
				case "link": WithWebView(w => w.Follow(arg)); break;
				case "alert": WithWebView(w => w.UIDelegate.RunJavaScriptAlertPanel(w, arg, new WKFrameInfo(), () => Console.WriteLine("[js] alert closed"))); break;
				case "confirm": WithWebView(w => w.UIDelegate.RunJavaScriptConfirmPanel(w, arg, new WKFrameInfo(), ok => Console.WriteLine("[js] confirm returned " + ok))); break;
				case "post": WithWebView(w => w.PostMessage(arg.Split(' ', 2)[0], arg.Contains(' ') ? arg.Split(' ', 2)[1] : "")); break;
				case "scan":
					if (Camera == null) Console.WriteLine("[camera] no scanner is scanning");
					else Camera(arg);
					break;
				case "photo":
					if (top is UIImagePickerController picker)
						picker.Delegate.FinishedPickingMedia(picker, new Foundation.NSDictionary(UIImagePickerController.OriginalImage, UIImage.FromFile(System.IO.Path.GetFullPath(arg))));
					else
						Console.WriteLine("[camera] no photo picker is open");
					break;
				case "net":
					NetworkReachability.Change(arg == "off" ? 0 : arg == "wwan" ? NetworkReachabilityFlags.Reachable | NetworkReachabilityFlags.IsWWAN : NetworkReachabilityFlags.Reachable);
					break;
				case "screen": Show(top); break;
				default: Console.WriteLine(Help); break;
			}
		}

		static void WithWebView(Action<WKWebView> action)
		{
			if (WKWebView.Current?.Window == null)
				Console.WriteLine("[webview] no web view on screen");
			else
				action(WKWebView.Current);
		}

		static void Tap(UIViewController top, string title)
		{
			if (top is UIAlertController alert)
			{
				var action = alert.Actions.FirstOrDefault(a => string.Equals(a.Title, title, StringComparison.OrdinalIgnoreCase));
				if (action == null)
				{
					Console.WriteLine("[tap] the alert has no " + title);
					return;
				}
				alert.DismissViewController(true, null);
				action.Handler?.Invoke(action);
				return;
			}
			var button = top.View.Tree().Concat(KeyWindow.Tree()).OfType<UIButton>()
				.FirstOrDefault(b => string.Equals(b.CurrentTitle, title, StringComparison.OrdinalIgnoreCase));
			if (button == null)
				Console.WriteLine("[tap] no button " + title + " on screen");
			else
				button.Tap();
		}
	}
}
