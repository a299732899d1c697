/*
 * Keeps the connection status from two reachability objects, the ad hoc Wi-Fi network and the
 * default route: it raises NetworkStatusChanged when the status changes and keeps
 * Global.NetworkAvailable.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using SystemConfiguration;
using Shell.Classes;

namespace Shell.Classes.Utils
{
	public enum NetworkStatus {
		Unknown,
		NotConnected,
		ConnectedViaCarrierDataNetwork,
		ConnectedViaWiFiNetwork
	}

	public class NetworkManager
	{
		/// <summary>
		/// Starts as Unknown and is shared by the whole process, since the class has only static
		/// members.
		/// </summary>
		static NetworkStatus mCurrentStatus = NetworkStatus.Unknown;

		public static event EventHandler NetworkStatusChanged;
		static NetworkReachability IOS_adHocWiFiNetworkReachability;
		static NetworkReachability IOS_defaultRouteReachability;
		[MethodImpl (MethodImplOptions.NoInlining)]
		static void IOS_OnChange(NetworkReachabilityFlags flags)
		{
			NetworkStatus status = NotConnected(flags) ? NetworkStatus.NotConnected
				: (flags & NetworkReachabilityFlags.IsWWAN) != 0 ? NetworkStatus.ConnectedViaCarrierDataNetwork : NetworkStatus.ConnectedViaWiFiNetwork;
			Global.NetworkAvailable = status != NetworkStatus.NotConnected;
			if (status != mCurrentStatus)
			{
				mCurrentStatus = status;
				NetworkStatusChanged?.Invoke(null, EventArgs.Empty);
			}
		}

		static bool NotConnected(NetworkReachabilityFlags flags)
		{
			return (flags & NetworkReachabilityFlags.Reachable) == 0 || (flags & NetworkReachabilityFlags.ConnectionRequired) != 0;
		}

		public static NetworkStatus CurrentStatus
		{
			get { return mCurrentStatus; }
		}

		/// <summary>Starts watching both reachability objects and takes the status they give now.</summary>
		public static void StartMonitoring()
		{
			IOS_adHocWiFiNetworkReachability = new NetworkReachability(new IPAddress(new byte[] { 169, 254, 0, 0 }));
			IOS_defaultRouteReachability = new NetworkReachability(new IPAddress(0));
			foreach (var reachability in new[] { IOS_adHocWiFiNetworkReachability, IOS_defaultRouteReachability })
			{
				reachability.SetNotification(IOS_OnChange);
				reachability.Schedule();
			}
			IOS_defaultRouteReachability.TryGetFlags(out NetworkReachabilityFlags flags);
			IOS_OnChange(flags);
		}
	}
}
