/*
 * The kiosk's content, read from the offline folder: a franchise's background, the consistent
 * thumbnail set and its lists. Paths given back are relative to the offline folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Shell.Classes;
using Shell.Model;

namespace Shell.DAL
{
	internal partial class ALDERELContentManager
	{
		string RelativeToOffline(string path)
		{
			return "/" + Path.GetRelativePath(offlinePath, path).Replace('\\', '/');
		}

		/// <summary>The first file whose name starts with the context type, in the folder given relative to Documents.</summary>
		public KioskContent GetKioskContent(string folder, int id, KioskContextType contextType)
		{
			string path = Global.FileManager.DocumentsDirectory + "/" + folder;
			string file = Directory.Exists(path) ? Directory.EnumerateFiles(path, contextType + "*", SearchOption.AllDirectories).OrderBy(f => f).FirstOrDefault() : null;
			return new KioskContent { Background = new Globals.MediaFileSingle { Name = contextType.ToString(), AssetPath = file == null ? "" : RelativeToOffline(file) } };
		}

		/// <summary>The set named by the first folder under offline/Consistent, less its "_a" part; "default" where there is none.</summary>
		public KeyValuePair<string, string> GetConsistentThumbnailSet()
		{
			string consistent = offlinePath + "/Consistent";
			string folder = Directory.Exists(consistent) ? Directory.GetDirectories(consistent).OrderBy(d => d).FirstOrDefault() : null;
			string key = folder == null ? "default" : Path.GetFileName(folder);
			key = key.Contains('_') ? key.Substring(0, key.LastIndexOf('_')) : key;
			return new KeyValuePair<string, string>(key, folder);
		}

		/// <summary>The first file in the offline folder whose path starts with the one given; an empty AssetPath where there is none.</summary>
		public Globals.MediaFileSingle GetOfflineAsset(string name, string pathStart, string flag)
		{
			string folder = Path.GetDirectoryName(offlinePath + "/" + pathStart);
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(pathStart) + "*").OrderBy(f => f).FirstOrDefault() : null;
			return new Globals.MediaFileSingle { Name = name, AssetPath = file == null ? "" : RelativeToOffline(file) };
		}

		/// <summary>The files of offline/Consistent/setName whose names hold the asset type, in name order.</summary>
		public Globals.ThumbnailSetList GetCurrentThumbnailsetList(string setName, string assetType)
		{
			string folder = offlinePath + "/Consistent/" + setName;
			var list = new Globals.ThumbnailSetList();
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder, "*" + assetType + "*").OrderBy(f => f))
				{
					list.Items.Add(new Globals.ThumbnailSetItem { TextContent = Path.GetFileNameWithoutExtension(file), AssetPath = RelativeToOffline(file), Hints = "", Tracking = "", ExtAppID = "" });
				}
			}
			return list;
		}
	}
}
