using ALDEREL.Framework.Constants;
using System;
using System.Runtime.CompilerServices;

namespace Shell.Classes.Utils
{
	public class URLParsers
	{
		public static void ParseURLAction(string url, out string urlAction, out string urlParam)
		{
			if (url.Contains ("://"))
			{
				string uri = url.Replace ("alderel-ad-action://", "");
				foreach (string action in UrlParamUtils.DeeplinkActions)
				{
					// This is a substring match, so list order decides which action wins when one
					// action name contains another.
					if (uri.Contains (action))
					{
						urlAction = action;
						string parameters = uri.Replace (action + "?", "");
						urlParam = "";
						// Tokens are separated by spaces. A later matching token overwrites
						// urlParam, so the last match wins.
						foreach (string param in parameters.Split (' '))
						{
							switch (param)
							{
							// A case matches only when the whole token equals the constant. Title,
							// content and badge tokens are skipped.
							case UrlParamUtils.NotificationTitle:
								{
									break;
								}
							case UrlParamUtils.NotificationContent:
								{
									break;
								}
							case UrlParamUtils.BadgeNumber:
								{
									break;
								}
							case UrlParamUtils.CategoryUrl:
								{
									urlParam = param.Replace (UrlParamUtils.CategoryUrl + "=", "");
									break;
								}
							case UrlParamUtils.ChannelUrl:
								{
									// Deprecated
									break;
								}
							case UrlParamUtils.ChannelId:
								{
									// Deprecated
									break;
								}
							case UrlParamUtils.ChannelUrlSlug:
								{
									// Deprecated
									break;
								}
							default:
								{
									// A token with "key=value" splits into two parts. For example,
									// "K=v", where K equals ProductUrl, sets urlParam to "v". A
									// value that itself contains '=' gives more than two parts and
									// is ignored.
									string[] paramSeparated = param.Split ('=');
									if (paramSeparated.Length == 2)
									{
										string key = paramSeparated [0];

										if (key == UrlParamUtils.ProductUrl)
										{
											// Deprecated
											urlParam = paramSeparated [1];
										}
										else if (key == UrlParamUtils.ProductId)
										{
											// Deprecated
										}
										else if (key == UrlParamUtils.ProductUrlSlug)
										{
											// Deprecated
										}

									}
									break;
								}

							}
						}
						// The method returns after the first matching action; urlParam stays "" if
						// no token set it.
						return;
					}
				}
				urlAction = null;
				urlParam = null;
			}
			else
			{
				urlAction = null;
				urlParam = null;
			}
		}
	}
}
