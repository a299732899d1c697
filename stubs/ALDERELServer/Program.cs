/*
 * Stand-in for the ALDEREL server, an outside program: serves the service operations the app's
 * ALDERELServiceClient calls at /WCFService/ALDERELService.svc, and every other path as a file
 * from its data folder (web pages, the update .ipa). Bound to 127.0.0.1 on the port given.
 * Usage: ALDERELServer <port> [data folder]
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;

class Program
{
	const string Service = "/WCFService/ALDERELService.svc/";

	static void Main(string[] args)
	{
		string data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
		listener.Start();
		Console.WriteLine("ALDEREL server stand-in on 127.0.0.1:" + args[0] + " serving " + data);
		while (true)
		{
			var context = listener.GetContext();
			string path = context.Request.Url.AbsolutePath;
			string file = path.StartsWith(Service) ? ServiceFile(data, path.Substring(Service.Length), context.Request.QueryString["path"]) : Path.Combine(data, "www", path.TrimStart('/'));
			if (Directory.Exists(file))
				file = Path.Combine(file, "index.html");
			byte[] body = file == null ? Zip(Path.Combine(data, "webview")) : File.Exists(file) && !file.Contains("..") ? File.ReadAllBytes(file) : null;
			context.Response.StatusCode = body == null ? 404 : 200;
			Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + context.Response.StatusCode);
			if (body != null)
				context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	/// <summary>
	/// The file an operation answers with; null stands for the web view resources zip.
	/// </summary>
	static string ServiceFile(string data, string operation, string assetPath)
	{
		switch (operation)
		{
			case "GetALDERELData": return Path.Combine(data, "alderel.json");
			case "GetAppInfo": return Path.Combine(data, "appinfo.json");
			case "GetWebViewResource": return null;
			case "GetModelAsset": return Path.Combine(data, "offline", (assetPath ?? "").TrimStart('/'));
			default: return "";
		}
	}

	static byte[] Zip(string folder)
	{
		var stream = new MemoryStream();
		using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
			foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
				zip.CreateEntryFromFile(file, Path.GetRelativePath(folder, file).Replace('\\', '/'));
		return stream.ToArray();
	}
}
