/*
 * The app's files in its sandbox: Documents (the home folder), the isolated store under
 * Library/Application Support, the offline assets, the resources zip and the kiosk files.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Shell.Classes.Utils
{
	public partial class FileManager
	{
		public string DocumentsDirectory
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
		}

		public string AppSupportDirectory
		{
			get { return Path.GetDirectoryName(DocumentsDirectory) + "/Library/Application Support"; }
		}

		/// <summary>The user the downloads are made for.</summary>
		public string Username { get; set; }

		public long GetFreeSpace
		{
			get { return new DriveInfo(DocumentsDirectory).AvailableFreeSpace; }
		}

		public string IsolatedPath(string filename)
		{
			return AppSupportDirectory + "/" + filename;
		}

		public void SaveIsolatedFile(string filename, byte[] bytes)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(IsolatedPath(filename)));
			File.WriteAllBytes(IsolatedPath(filename), bytes);
		}

		public void setIsolatedFileAsString(string filename, string text)
		{
			Directory.CreateDirectory(AppSupportDirectory);
			File.WriteAllText(IsolatedPath(filename), text);
		}

		/// <summary>Saves a downloaded asset at its path in the offline folder.</summary>
		public void SaveBytesToFile(string assetPath, byte[] bytes)
		{
			string path = DocumentsDirectory + "/" + Globals.OfflineFolder + "/" + assetPath.TrimStart('/');
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, bytes);
		}

		/// <summary>Unzips the zip into a folder of its own name beside it.</summary>
		public void UnzipSimple(string zipPath)
		{
			ZipFile.ExtractToDirectory(zipPath, Path.ChangeExtension(zipPath, null), true);
		}

		/// <summary>Deletes the kiosk's files, so kiosk mode starts from nothing.</summary>
		public void ResetKiosk()
		{
			foreach (string name in new[] { Globals.GlobalsFilenameForKiosk, Globals.ConsistentThumbnailSetAFilenameForKiosk, Globals.ConsistentThumbnailSetBFilenameForKiosk, Globals.ConsistentThumbnailSetCFilenameForKiosk, Globals.VehicleListFilenameForKiosk + "_a", Globals.VehicleListFilenameForKiosk + "_b", Globals.VehicleListFilenameForKiosk + "_c" })
			{
				File.Delete(IsolatedPath(name));
			}
		}

		/// <summary>The first family of the first brand whose code starts with the letter, from the saved ALDEREL data.</summary>
		public Family GetFranchiseForBrandLetter(string brandLetter)
		{
			var data = ALDERELData.FromDB();
			var brand = data.Brands.First(b => b.Code.StartsWith(brandLetter, StringComparison.OrdinalIgnoreCase));
			return data.Families.First(f => f.BrandID == brand.ID);
		}

		static void CopyFilesRecursively(string sourcePath, string targetPath)
		{
			foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
			{
				Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
			}
			foreach (string filePath in Directory.GetFiles(sourcePath, "*", SearchOption.AllDirectories))
			{
				File.Copy(filePath, filePath.Replace(sourcePath, targetPath), true);
			}
		}
	}
}
