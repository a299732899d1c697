/*
 * Client for the backing service, built from a service URL string. Each operation is a GET of
 * <url>/<operation>; data comes as JSON, resources and assets as bytes.
 */
namespace ALDEREL.Framework
{
	using System;
	using System.Net.Http;
	using System.Threading.Tasks;
	using System.Xml.Serialization;
	using Newtonsoft.Json;

	public class ALDERELServiceClient
	{
		private string url;
		private static readonly HttpClient http = new HttpClient();

		public ALDERELServiceClient(string url)
		{
			this.url = url;
		}

		public ALDERELData GetALDERELData()
		{
			return ALDERELData.FromJson(GetString("GetALDERELData"));
		}

		public IAsyncResult BeginGetALDERELData(AsyncCallback callback, object state)
		{
			var task = Task.Factory.StartNew(_ => GetALDERELData(), state);
			task.ContinueWith(t => callback?.Invoke(t));
			return task;
		}

		public ALDERELData EndGetALDERELData(IAsyncResult result)
		{
			return ((Task<ALDERELData>)result).GetAwaiter().GetResult();
		}

		public byte[] GetWebViewResource()
		{
			return GetBytes("GetWebViewResource");
		}

		public AppInfo GetAppInfo()
		{
			return JsonConvert.DeserializeObject<AppInfo>(GetString("GetAppInfo"));
		}

		/// <summary>
		/// Downloads the asset at assetPath; the callback gets the result for EndGetAssetAsync and
		/// EndGetModelAsset.
		/// </summary>
		public IAsyncResult StartGetModelAssetAsync(AsyncCallback callback, string assetPath)
		{
			var task = Task.Factory.StartNew(path => GetBytes("GetModelAsset?path=" + Uri.EscapeDataString((string)path)), assetPath);
			task.ContinueWith(t => callback(t));
			return task;
		}

		/// <summary>
		/// The path of the asset fetched, or null where the fetch failed.
		/// </summary>
		public string EndGetAssetAsync(IAsyncResult result)
		{
			return ((Task<byte[]>)result).IsFaulted ? null : (string)result.AsyncState;
		}

		public byte[] EndGetModelAsset(IAsyncResult result)
		{
			return ((Task<byte[]>)result).GetAwaiter().GetResult();
		}

		string GetString(string operation)
		{
			return http.GetStringAsync(url + "/" + operation).GetAwaiter().GetResult();
		}

		byte[] GetBytes(string operation)
		{
			return http.GetByteArrayAsync(url + "/" + operation).GetAwaiter().GetResult();
		}
	}
}
