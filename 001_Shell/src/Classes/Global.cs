using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;

using Shell.DAL;
using Foundation;

namespace Shell.Classes
{
	static class Global
	{
		private static ALDERELContentManager sALDERELContentManager = null;

		public static string APPID = "<APP_ID>";
		public static float APPVERSION  = 4.2f;
		public static string Mode = "Default";
		public static bool DoKioskAutoLogin = false;          //if auto login for Kiosk Mode the flag is used to supress "Loading..." anouncement.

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


		public static string sALDERELStartingURL = "http://" + Globals.ALDERELServer + "/mobile/braroren/prod/ish/" + "#/login";
		public static string sALDERELPasscodeAlertURL = "http://" + Globals.ALDERELServer + "/mobile/braroren/prod/ish/" + "#/cwat";
		public static string sALDERELStartingURLKiosk = "http://" + Globals.ALDERELServer + "/mobile/braroren/prod/ish/kiosk/" + "#/login";
		private static bool networkAvailable = false;

		public static bool NetworkAvailable
		{
			set
			{
				Global.networkAvailable = value;
			}
		}

	
		
		public static void InitializeApp()
		{
			try	{ new CYVIRELRestLib().initialise_keyboard(); } catch { }
		
			sALDERELServiceURL = "http://" + Globals.ALDERELServer + "/WCFService/ALDERELService.svc";
				
			sALDERELContentManager = new ALDERELContentManager(sALDERELServiceURL);
		}
	}
}
