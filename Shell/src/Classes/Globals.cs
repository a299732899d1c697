/*
 * The app's settings, file names, texts and colours, and the small types its kiosk files are made
 * of. Server addresses come from environment settings so a run can point them at this machine.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;

namespace Shell.Classes
{
	public static class Globals
	{
		static string Setting(string name, string fallback)
		{
			// Only an unset variable falls back: ?? tests for null, so a variable set to an empty
			// string is used as it is.
			return Environment.GetEnvironmentVariable(name) ?? fallback;
		}

		public static string ALDERELServer = Setting("ALDEREL_SERVER", "127.0.0.1:10301");
		public static string UpdateURL = Setting("ALDEREL_UPDATE_URL", "http://" + ALDERELServer + "/app/OSPlusApp_pkg.ipa");
		public static string MirrorServerName = Setting("MIRROR_SERVER_NAME", "ALDEREL-Screen");
		/// <summary>
		/// int.Parse throws on a non-numeric setting, and that failure surfaces as a
		/// TypeInitializationException the first time any member of Globals is used.
		/// </summary>
		public static int MirrorServerPort = int.Parse(Setting("MIRROR_SERVER_PORT", "10302"));
		public static int MirrorLocalPort = int.Parse(Setting("MIRROR_LOCAL_PORT", "10303"));
		/// <summary>
		/// With no setting, discovery goes to the limited broadcast address 255.255.255.255.
		/// </summary>
		public static IPAddress MirrorDiscoveryAddress = IPAddress.Parse(Setting("MIRROR_DISCOVERY_ADDRESS", IPAddress.Broadcast.ToString()));

		public const string UpdateFolder = "Update";
		public const string OfflineFolder = "offline";
		public const string OfflineLogos = "Logos";
		public const string OfflineModels = "Models";
		public const string BrandsOfflineFile = "brands";
		public const string WebviewResourcesOfflineFilename = "webviewresources";
		public const string ColoursFilename = "colours";
		public const string GlobalsFilenameForKiosk = "kiosk_globals.json";
		public const string ConsistentThumbnailSetAFilenameForKiosk = "kiosk_thumbnailseta.json";
		public const string ConsistentThumbnailSetBFilenameForKiosk = "kiosk_thumbnailsetb.json";
		public const string ConsistentThumbnailSetCFilenameForKiosk = "kiosk_thumbnailsetc.json";
		/// <summary>
		/// Has no extension of its own; FileManager.ResetKiosk adds "_a", "_b" and "_c" to form the
		/// three vehicle list file names.
		/// </summary>
		public const string VehicleListFilenameForKiosk = "kiosk_vehiclelist";
		public const string RequestAssetTypeThumbnailA = "ThumbnailA";
		public const string RequestAssetTypeThumbnailB = "ThumbnailB";
		public const string RequestAssetTypeThumbnailC = "ThumbnailC";
		public const string BarcodeIconThumbFilename = "barcode_thumb.png";
		public const string BarcodeIconFilename = "barcode.png";
		public const string BarcodeIconHighlightedFilename = "barcode_highlighted.png";
		public const string ScanIconFilename = "scan.png";
		public const string ISPURLString = "/ish/";
		public const string FontTypeLight = ".SFNSText-Light";

		public const string ScanningVINReadError = "The VIN could not be read. Please try again.";
		public const string ScanningBarcodeReadError = "The barcode could not be read. Please try again.";
		public const string StatusDecodeNoInternetRetry = "Retry";

		public static int ISPKioskModeRevealClickCount = 0;

		/// <summary>
		/// MainViewController uses these three values as the red, green and blue of its background.
		/// They hold the same defaults as ColorSettings.
		/// </summary>
		public static int ColorC1 = 0;
		public static int ColorC2 = 61;
		public static int ColorC3 = 121;

		public enum ISPLayoutMode { Tile, List }

		public class ColorSettings
		{
			public int ColorC1 { get; set; } = 0;
			public int ColorC2 { get; set; } = 61;
			public int ColorC3 { get; set; } = 121;
		}

		public class Preferences
		{
			public ISPLayoutMode ISPLayoutMode { get; set; } = ISPLayoutMode.Tile;
		}

		public class MediaController
		{
			public bool IShowroomConsistentPing { get; set; }
		}

		/// <summary>
		/// AssetPath is relative to the offline folder and begins with "/". ALDERELContentManager
		/// leaves it empty when no file matches.
		/// </summary>
		public class MediaFileSingle
		{
			public string Name { get; set; }
			public string AssetPath { get; set; }

			public string ToJson()
			{
				return JsonConvert.SerializeObject(this);
			}
		}

		/// <summary>
		/// GetCurrentThumbnailsetList fills TextContent with the file name without its extension
		/// and sets Hints, Tracking and ExtAppID to empty strings.
		/// </summary>
		public class ThumbnailSetItem
		{
			public string TextContent { get; set; }
			public string AssetPath { get; set; }
			public string Hints { get; set; }
			public string Tracking { get; set; }
			public string ExtAppID { get; set; }
		}

		public class ThumbnailSetList
		{
			public List<ThumbnailSetItem> Items { get; set; } = new List<ThumbnailSetItem>();
		}
	}
}
