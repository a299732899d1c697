/*
 * Holds app-wide static state: app identity and version, the current mode, the shared file
 * manager, colour settings for default and kiosk mode, preferences, the service token, service and
 * page URLs, and network availability. InitializeApp must run before ContentManager or
 * ALDERELServiceURL are used. It builds the service URL from Globals.ALDERELServer and creates the
 * single content manager; until then these are null and empty. The content manager's constructor
 * in turn calls InitializeListsFromJson to load the saved colours.
 */
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;

using Shell.DAL;
using Shell.Classes.Utils;
using Foundation;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Shell.Classes
{
	static class Global
	{
		private static ALDERELContentManager sALDERELContentManager = null;

		public static string APPID = "<APP_ID>";
		public static float APPVERSION  = 4.2f;
		public static string Mode = "Default";
		public static bool DoKioskAutoLogin = false;          //if auto login for Kiosk Mode the flag is used to supress "Loading..." anouncement.

		public static FileManager FileManager = new FileManager();
		public static Globals.ColorSettings DefaultColoursList = new Globals.ColorSettings();
		public static Globals.ColorSettings KioskColoursList = new Globals.ColorSettings();
		public static Globals.Preferences GeneralPreferences = new Globals.Preferences();
		public static Globals.MediaController mediaController = new Globals.MediaController();

		/// <summary>
		/// ALDERELContentManager and ContentManager return the same instance.
		/// </summary>
		public static ALDERELContentManager ALDERELContentManager
		{
			get { return Global.sALDERELContentManager; }
		}

		public static ALDERELContentManager ContentManager
		{
			get
			{			
				return Global.sALDERELContentManager;			
			}
		}

		private static string sALDERELServiceToken = "<ALDEREL_SERVICE_TOKEN>";

		public static string ALDERELServiceToken
		{
			get { return sALDERELServiceToken; }
			set
			{
				sALDERELServiceToken = value;
			}
		}

		private static string sALDERELServiceURL = "";

		public static string ALDERELServiceURL
		{
			get
			{
				return sALDERELServiceURL;
			}
		}


		/// <summary>
		/// These page URLs are built once, when the type is initialised, from
		/// Globals.ALDERELServer. The kiosk start page adds a kiosk path segment, and the passcode
		/// alert page uses its own fragment.
		/// </summary>
		public static string sALDERELStartingURL = "http://" + Globals.ALDERELServer + "/mobile/braroren/prod/ish/" + "#/login";
		public static string sALDERELPasscodeAlertURL = "http://" + Globals.ALDERELServer + "/mobile/braroren/prod/ish/" + "#/cwat";
		public static string sALDERELStartingURLKiosk = "http://" + Globals.ALDERELServer + "/mobile/braroren/prod/ish/kiosk/" + "#/login";
		private static bool networkAvailable = false;

		public static bool NetworkAvailable
		{
			get { return Global.networkAvailable; }
			set
			{
				Global.networkAvailable = value;
			}
		}

		/// <summary>
		/// Reads the default and kiosk colours from the colours file, where there is one.
		/// </summary>
		public static void InitializeListsFromJson()
		{
			// The colours file holds a dictionary with "Default" and "Kiosk" keys. A missing key
			// or null entry keeps the list already in memory, and without the file both lists stay
			// unchanged.
			string path = FileManager.IsolatedPath(Globals.ColoursFilename + ".json");
			if (File.Exists(path))
			{
				var lists = JsonConvert.DeserializeObject<Dictionary<string, Globals.ColorSettings>>(File.ReadAllText(path));
				DefaultColoursList = lists.GetValueOrDefault("Default") ?? DefaultColoursList;
				KioskColoursList = lists.GetValueOrDefault("Kiosk") ?? KioskColoursList;
			}
		}

		public static void InitializeApp()
		{
			// Any failure in keyboard set-up is swallowed, so the service URL and content manager
			// are still created.
			try	{ new CYVIRELRestLib().initialise_keyboard(); } catch { }
		
			// The URL is set first because the content manager constructor receives it.
			sALDERELServiceURL = "http://" + Globals.ALDERELServer + "/WCFService/ALDERELService.svc";
				
			sALDERELContentManager = new ALDERELContentManager(sALDERELServiceURL);
		}
	}
}
