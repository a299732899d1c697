/*
 * Stand-in for the iOS SDK's CoreGraphics, SystemConfiguration, CoreAnimation, CoreMedia and
 * AVFoundation namespaces: only what the app calls. Reachability flags are set by the host's
 * "net" command.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using nfloat = System.Runtime.InteropServices.NFloat;

namespace CoreGraphics
{
	public struct CGSize
	{
		public CGSize(nfloat width, nfloat height) { Width = width; Height = height; }
		public nfloat Width;
		public nfloat Height;
	}

	public struct CGRect
	{
		public CGRect(nfloat x, nfloat y, nfloat width, nfloat height) { X = x; Y = y; Width = width; Height = height; }
		public nfloat X, Y, Width, Height;
		public static implicit operator CGRect(RectangleF r) { return new CGRect(r.X, r.Y, r.Width, r.Height); }
		public override string ToString() { return "(" + X + "," + Y + " " + Width + "x" + Height + ")"; }
	}
}

namespace SystemConfiguration
{
	[Flags]
	public enum NetworkReachabilityFlags
	{
		TransientConnection = 1, Reachable = 2, ConnectionRequired = 4, ConnectionOnTraffic = 8,
		InterventionRequired = 16, ConnectionOnDemand = 32, IsLocalAddress = 65536, IsDirect = 131072, IsWWAN = 262144
	}

	public class NetworkReachability
	{
		internal static readonly List<NetworkReachability> All = new List<NetworkReachability>();
		/// <summary>What this machine's network gives: reachable over Wi-Fi until the host's "net off".</summary>
		internal static NetworkReachabilityFlags Current = NetworkReachabilityFlags.Reachable;
		Action<NetworkReachabilityFlags> notification;

		public NetworkReachability(System.Net.IPAddress address) { lock (All) All.Add(this); }

		/// <summary>
		/// Always returns true with the flags last set through Change, whatever the address, while
		/// iOS reports the flags it finds for the target.
		/// </summary>
		public bool TryGetFlags(out NetworkReachabilityFlags flags) { flags = Current; return true; }
		public int SetNotification(Action<NetworkReachabilityFlags> callback) { notification = callback; return 0; }
		/// <summary>
		/// Does nothing and returns true, and notifications come only from Change.
		/// </summary>
		public bool Schedule() { return true; }

		internal static void Change(NetworkReachabilityFlags flags)
		{
			Current = flags;
			lock (All) foreach (var r in All.ToArray()) r.notification?.Invoke(flags);
		}
	}
}

namespace CoreAnimation { class CALayer { } }
namespace CoreMedia { class CMTime { } }
namespace AVFoundation { class AVCaptureDevice { } }
