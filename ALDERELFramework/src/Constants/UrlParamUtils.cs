/*
 * The page bridge's action names and parameter keys. Longer names stand before the names they
 * contain, since URLParsers.ParseURLAction takes the first action that the link contains.
 */
namespace ALDEREL.Framework.Constants
{
	public static class UrlParamUtils
	{
		public static readonly string[] DeeplinkActions = {
			"reloadCurrentCustomerDLPhoto", "reloadCurrentCustomer", "catalogCameraImageAdded",
			"externalAppInstructionsPopup", "switchToDefaultMode", "switchToKioskMode", "switchToFranchiseMode",
			"sendOSPlusVIN", "sendVIN", "sendDLInfo", "sendOREInfo", "autoLogin", "sendMirrorTracking", "endMirrorTracking",
			"handlePageFinished", "handleLoadError"
		};

		public const string NotificationTitle = "title";
		public const string NotificationContent = "content";
		public const string BadgeNumber = "badge";
		public const string CategoryUrl = "category";
		public const string ChannelUrl = "channelurl";
		public const string ChannelId = "channelid";
		public const string ChannelUrlSlug = "channelslug";
		public const string ProductUrl = "url";
		public const string ProductId = "productid";
		public const string ProductUrlSlug = "productslug";
	}
}
