/*
 * Stand-in for the iOS SDK's Foundation namespace, for running the app on this machine: only the
 * types and members the app calls. NSObject's main-thread calls go to the stand-in host's main loop
 * (Host.cs), timers post to it, and the URL session downloads over HTTP.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute(string selector) { Selector = selector; }
		public string Selector { get; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class PreserveAttribute : Attribute
	{
		public bool AllMembers;
	}

	public class NSObject : IDisposable
	{
		public void InvokeOnMainThread(Action action) { UIKit.Host.Invoke(action); }
		public virtual void Dispose() { }
	}

	public class NSString : NSObject
	{
		readonly string value;
		public NSString(string value) { this.value = value; }
		public override string ToString() { return value; }
	}

	public class NSDictionary : NSObject
	{
		readonly Dictionary<string, object> items = new Dictionary<string, object>();
		public NSDictionary(string key, object value) { items[key] = value; }
		public object this[string key] { get { return items.TryGetValue(key, out var v) ? v : null; } }
		public override string ToString() { return string.Join(", ", items); }
	}

	public class NSUrl : NSObject
	{
		public NSUrl(string url) { AbsoluteString = url; }
		public static NSUrl FromFilename(string path) { return new NSUrl(new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri); }
		public string AbsoluteString { get; }
		public string Path { get { return new Uri(AbsoluteString).LocalPath; } }
		public override string ToString() { return AbsoluteString; }
	}

	public class NSUrlRequest : NSObject
	{
		public NSUrlRequest(NSUrl url) { Url = url; }
		public static NSUrlRequest FromUrl(NSUrl url) { return new NSUrlRequest(url); }
		public NSUrl Url { get; }
	}

	public class NSError : NSObject
	{
		public NSError(string description) { LocalizedDescription = description; }
		public string LocalizedDescription { get; }
		public override string ToString() { return LocalizedDescription; }
	}

	public class NSBundle : NSObject
	{
		public static NSBundle MainBundle { get; } = new NSBundle();
		/// <summary>The bundle is the app's output folder; null where no such resource is there.</summary>
		public string PathForResource(string name, string type)
		{
			string path = System.IO.Path.Combine(AppContext.BaseDirectory, type == null ? name : name + "." + type);
			return File.Exists(path) || Directory.Exists(path) ? path : null;
		}
	}

	public class NSTimer : NSObject
	{
		Timer timer;
		public static NSTimer CreateScheduledTimer(double seconds, Action<NSTimer> action) { return Create(TimeSpan.FromSeconds(seconds), action, false); }
		public static NSTimer CreateScheduledTimer(TimeSpan interval, Action<NSTimer> action) { return Create(interval, action, false); }
		public static NSTimer CreateRepeatingScheduledTimer(double seconds, Action<NSTimer> action) { return Create(TimeSpan.FromSeconds(seconds), action, true); }
		static NSTimer Create(TimeSpan interval, Action<NSTimer> action, bool repeats)
		{
			var t = new NSTimer();
			t.timer = new Timer(_ => UIKit.Host.Post(() => { if (t.timer != null) action(t); }), null, interval, repeats ? interval : Timeout.InfiniteTimeSpan);
			return t;
		}
		public void Invalidate() { timer?.Dispose(); timer = null; }
		public override void Dispose() { Invalidate(); }
	}

	public class NSUrlSessionConfiguration : NSObject
	{
		public static NSUrlSessionConfiguration DefaultSessionConfiguration { get { return new NSUrlSessionConfiguration(); } }
		public double TimeoutIntervalForRequest { get; set; } = 60;
		public double TimeoutIntervalForResource { get; set; }
		public int HTTPMaximumConnectionsPerHost { get; set; }
	}

	public class NSOperationQueue : NSObject { }

	public class NSUrlSessionDelegate : NSObject { }

	public abstract class NSUrlSessionDownloadDelegate : NSUrlSessionDelegate
	{
		/// <summary>location is a temporary file that is gone once this returns.</summary>
		public abstract void DidFinishDownloading(NSUrlSession session, NSUrlSessionDownloadTask downloadTask, NSUrl location);
		public virtual void DidCompleteWithError(NSUrlSession session, NSUrlSessionTask task, NSError error) { }
	}

	public class NSUrlSession : NSObject
	{
		NSUrlSessionConfiguration configuration;
		NSUrlSessionDelegate sessionDelegate;
		/// <summary>
		/// The queue is ignored, so delegate calls run on a thread-pool thread rather than on the
		/// given operation queue.
		/// </summary>
		public static NSUrlSession FromConfiguration(NSUrlSessionConfiguration configuration, NSUrlSessionDelegate sessionDelegate, NSOperationQueue queue)
		{
			return new NSUrlSession { configuration = configuration, sessionDelegate = sessionDelegate };
		}

		public NSUrlSessionDownloadTask CreateDownloadTask(NSUrlRequest request)
		{
			return new NSUrlSessionDownloadTask(this, request);
		}

		internal async Task Download(NSUrlSessionDownloadTask task, NSUrlRequest request)
		{
			var download = sessionDelegate as NSUrlSessionDownloadDelegate;
			string temp = System.IO.Path.GetTempFileName();
			try
			{
				// TimeoutIntervalForRequest becomes a limit on the whole download, while in iOS it
				// bounds the wait for more data. The other configuration settings are ignored.
				using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(configuration.TimeoutIntervalForRequest) })
					File.WriteAllBytes(temp, await http.GetByteArrayAsync(request.Url.AbsoluteString));
				Console.WriteLine("[download] " + request.Url + " finished");
				download?.DidFinishDownloading(this, task, NSUrl.FromFilename(temp));
				download?.DidCompleteWithError(this, task, null);
			}
			catch (Exception e)
			{
				Console.WriteLine("[download] " + request.Url + " failed: " + e.Message);
				download?.DidCompleteWithError(this, task, new NSError(e.Message));
			}
			finally { File.Delete(temp); }
		}
	}

	public class NSUrlSessionTask : NSObject
	{
		readonly NSUrlSession session;
		readonly NSUrlRequest request;
		internal NSUrlSessionTask(NSUrlSession session, NSUrlRequest request) { this.session = session; this.request = request; }
		public NSUrlRequest OriginalRequest { get { return request; } }
		public void Resume() { Task.Run(() => session.Download((NSUrlSessionDownloadTask)this, request)); }
	}

	public class NSUrlSessionDownloadTask : NSUrlSessionTask
	{
		internal NSUrlSessionDownloadTask(NSUrlSession session, NSUrlRequest request) : base(session, request) { }
	}
}
