/*
 * Declares the connection states a status can take, plus a static holder for the current status, a
 * change event and two reachability objects.
 */
using System;
using System.Runtime.CompilerServices;
using SystemConfiguration;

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
		}
	}
}
