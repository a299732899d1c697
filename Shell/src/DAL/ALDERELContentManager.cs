/*
 * Keeps an offline copy of the service's brand, family and vehicle data and media under the
 * offline folder in the documents directory. The constructor creates the service client, trims
 * offline media and loads the colour lists. SyncDataAsync fetches the data, saves it as JSON and
 * to the database, and creates each brand's logo and model folders. SyncAllAssets and
 * SyncModelAssets then request every missing logo and vehicle asset, and their callbacks write the
 * results through the file manager. Both asset syncs hold syncLock and read alderelData, so a data
 * sync must have filled it first. The "Async" wrappers shown run synchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Runtime.CompilerServices;
using Shell.Classes;

namespace Shell.DAL
{
	internal partial class ALDERELContentManager
	{
		/// <summary>
		/// Sizes are in bytes. ManageOfflineFolder clears non-logo .jpg files once their total
		/// passes 1,000,000,000, and FreeSpaceLow is true below 100,000,000 free bytes.
		/// </summary>
		const long offlineFolderSizeThreshold = 1000000000; //1 GB
		const long sizeToCleanup = 100000000;  //100 MB
		string offlinePath;
		ALDERELData alderelData;
		ALDEREL.Framework.ALDERELServiceClient alderelServiceClient;

		/// <summary>
		/// Serialises SyncAllAssets and SyncModelAssets, so two syncs never move or fill the
		/// offline folders at the same time.
		/// </summary>
		object syncLock;

		public ALDERELContentManager(string alderelServiceURL)
		{
			alderelServiceClient = new ALDEREL.Framework.ALDERELServiceClient(alderelServiceURL);
			syncLock = new object();

			// Asset paths from the service are appended to this path with no separator added.
			offlinePath = Global.FileManager.DocumentsDirectory + @"/" + Globals.OfflineFolder;

			// Media is trimmed before the colour lists load, and both happen when the manager is
			// created.
			ManageOfflineFolder();

			Global.InitializeListsFromJson();
		}

		public bool IsDataValid
		{
			get
			{
				// True only after data holding at least one family has been loaded.
				return (alderelData != null && alderelData.Families != null && alderelData.Families.Count > 0);
			}
		}

		public long FreeSpace
		{
			get
			{
				return Global.FileManager.GetFreeSpace;

			}
		}

		public bool FreeSpaceLow
		{
			get
			{
				return Global.FileManager.GetFreeSpace < sizeToCleanup;
			}
		}

		public void SyncDataAsync(string token)
		{      
			try
			{
				string alderelDataFilename = Global.FileManager.DocumentsDirectory + @"/" + Globals.BrandsOfflineFile + ".json";

				ALDERELData alderelData;
				// A missing JSON file causes an extra fetch and save here. In every case the data
				// is then fetched again, written to the file and database, and becomes current.
				// Any exception ends the sync quietly; alderelData changes only if both saves
				// succeeded.
				if (File.Exists(alderelDataFilename))
				{
					alderelData = ALDERELData.FromDB();
				}
				else
				{
					alderelData = Global.ALDERELContentManager.alderelServiceClient.GetALDERELData();
					SaveALDERELDataToFile(alderelDataFilename, alderelData);

				}

				alderelData = Global.ALDERELContentManager.alderelServiceClient.GetALDERELData();
				SaveALDERELDataToFile(alderelDataFilename, alderelData);
				ALDERELData.saveToDB(alderelData);

				this.alderelData = alderelData;

				foreach (Brand brand in alderelData.Brands)
				{
					// Each brand gets a folder named ID_Code, for example 12_ABC for ID 12 and
					// code ABC, with logo and model subfolders.
					string brandDirectoryPath = offlinePath + @"/" + brand.ID + @"_" + brand.Code;
					if (!Directory.Exists(brandDirectoryPath))
					{
						Directory.CreateDirectory(brandDirectoryPath);

					}
					if (!Directory.Exists(brandDirectoryPath + @"/" + Globals.OfflineLogos))
					{
						Directory.CreateDirectory(brandDirectoryPath + @"/" + Globals.OfflineLogos);
					}
					if(!Directory.Exists(brandDirectoryPath + @"/" + Globals.OfflineModels))
					{
						Directory.CreateDirectory(brandDirectoryPath + @"/" + Globals.OfflineModels);
					}
				}
			}
			catch(Exception)
			{
			}
		}

		public void SyncAllAssetsAsync()
		{
			// Both wrappers run on the caller's thread and wait for the lock.
			SyncAllAssets();
		}

		public void SyncModelAssetsAsync(int brandID, int familyID)
		{
			SyncModelAssets(brandID, familyID);
		}

		public void SyncHTMLResources()
		{
			string webviewresourcesFilename = Global.FileManager.DocumentsDirectory + @"/" + Globals.WebviewResourcesOfflineFilename + ".zip";

			// Downloads only when the zip is missing, so an existing zip is never refreshed here.
			// An empty response writes nothing, and errors are swallowed.
			if (!File.Exists(webviewresourcesFilename))
			{
				try	{
						byte[] bytes = Global.ALDERELContentManager.alderelServiceClient.GetWebViewResource();
						if (bytes.Length > 0)
						{    
							File.WriteAllBytes(Global.FileManager.DocumentsDirectory + @"/" + Globals.WebviewResourcesOfflineFilename + ".zip", bytes);
							Global.FileManager.UnzipSimple(Global.FileManager.DocumentsDirectory + @"/" + Globals.WebviewResourcesOfflineFilename + ".zip");
						}
					} catch(Exception){
					}
			}
		}

		void DownloadAsset(string url)
		{
			string filename = Path.GetFileName(url);
			string filePath = offlinePath + url;
			// Removes the file name from the full path to get the folder; for example,
			// offline/Media/a.png gives offline/Media/.
			string absolutePath = Path.GetFullPath(filePath).Replace(filename, "");

			if (!Directory.Exists(absolutePath))
			{
				Directory.CreateDirectory(absolutePath);
			}

			using (WebClient client = new WebClient())
			{
				try
				{
					filename = filename.Replace("'", "");
					Global.ALDERELContentManager.alderelServiceClient.StartGetModelAssetAsync((ar) =>
					{
						string result = Global.ALDERELContentManager.alderelServiceClient.EndGetAssetAsync(ar);

						if (!string.IsNullOrWhiteSpace(result))
						{
							// The callback strips "localsearch/offline/" from the returned path.
							// It saves the bytes only if no segment is "..", passing the path
							// as-is to SaveBytesToFile.
							result = result.Replace("localsearch/offline/", "");

							byte[] bytes = Global.ALDERELContentManager.alderelServiceClient.EndGetModelAsset(ar);

							if (!HasParentSegment(result))
							{
								Global.FileManager.SaveBytesToFile(result, bytes);
							}
						}
					}, url);
				}
				catch { }
			}
		}

		void ManageOfflineFolder()
		{
			// On every start the Media folder in the documents directory is emptied and recreated,
			// and any failure there is ignored.
			string isolatedOfflinePath = Global.FileManager.AppSupportDirectory + @"/" + Globals.OfflineFolder;
			Directory.CreateDirectory(isolatedOfflinePath);

			try
			{
				string mediaPath = Global.FileManager.DocumentsDirectory + @"/" + "Media";
				string[] mediaFilePaths = Directory.GetFiles(mediaPath + @"/", "*.*", SearchOption.AllDirectories);
				
					foreach (string mediaFilePath in mediaFilePaths)
					{
						File.Delete(mediaFilePath);
					}

					Directory.Delete(mediaPath, true);
					
					Directory.CreateDirectory(mediaPath);
            
			}
			catch
			{
			}
			try
			{
				var list = new DirectoryInfo(offlinePath + @"/")
						   .EnumerateFiles("*.jpg", SearchOption.AllDirectories)
						   .OrderBy(x => x.Length);

				// The sum and the deletion each enumerate the directory tree.
				long offlineImagesSize = list.Aggregate(0L, (acc, f) => acc + f.Length);

				// Above the threshold, every .jpg whose path does not contain OfflineLogos is
				// deleted, not just enough to get under the limit.
				if (offlineImagesSize > offlineFolderSizeThreshold)
				{
					foreach (FileInfo fileinfo in list)
					{
						if ((fileinfo.FullName.IndexOf(Globals.OfflineLogos) < 0))
						{
							System.IO.File.Delete(fileinfo.FullName);
							fileinfo.Delete();
						}
					}
				}
			}
			catch
			{
			}
		}

		void SaveALDERELDataToFile(string filename, ALDERELData alderelData)
		{
			// Replaces the file with the data's JSON.
			if (File.Exists(filename))
			{
				File.Delete(filename);
			}
			using (StreamWriter streamWriter = File.CreateText(filename))
			{
				streamWriter.Write(alderelData.ToJson());
			}
		}

		private static bool HasParentSegment(string path)
		{
			// Splits on both slash kinds and trims each segment: "a/../b" and "a/ .. /b" give
			// true, while "a/..b" gives false.
			return path.Split('/', '\\').Any(segment => segment.Trim() == "..");
		}

		void SyncAllAssets()
		{
			lock(syncLock)
			{
				try
				{
					if (Directory.Exists(offlinePath + @"/Media/"))
					{
						// Current media moves aside to _Media_ before the downloads, and the merge
						// below copies it back afterwards.
						Directory.Move(offlinePath + @"/Media/", offlinePath + @"/_Media_/");
					}
				}
				catch
				{
				}
					
				// The username is changed for each brand while its downloads start, then restored
				// after the loop. For example, FirstName "Ab" and LastName "Cd" give "Abcd".
				string old_username = Global.FileManager.Username; //save current username in device.
				foreach (Brand brand in alderelData.Sort(alderelData.Brands))
				{
					string brandDirectory = offlinePath + @"/" + brand.ID + @"_" + brand.Code;
					if (!Directory.Exists(brandDirectory))
					{
						Directory.CreateDirectory(brandDirectory);
					}

					string modelsDirectory = offlinePath + @"/" + brand.ID + @"_" + brand.Code + @"/" + Globals.OfflineModels;
					if (!Directory.Exists(modelsDirectory))
					{
						Directory.CreateDirectory(modelsDirectory);
					}

					string logosDirectory = offlinePath + @"/" + brand.ID + @"_" + brand.Code + @"/" + Globals.OfflineLogos;
					if (!Directory.Exists(logosDirectory))
					{
						Directory.CreateDirectory(logosDirectory);
					}

					try //download logo if does not exist.
					{ 
						string localPath = offlinePath + brand.Logo;
						if (!File.Exists(localPath))
						{
							string filename = Path.GetFileName(brand.Logo);
							string filePath = offlinePath + brand.Logo;
							string absolutePath = System.IO.Path.GetFullPath(filePath).Replace(filename, "");
							
							if (!Directory.Exists(absolutePath))
							{
								Directory.CreateDirectory(absolutePath);
							}

							using (WebClient client = new WebClient())
							{
								filename = filename.Replace("'", "");

								Global.ALDERELContentManager.alderelServiceClient.StartGetModelAssetAsync((ar) => {
								string result = Global.ALDERELContentManager.alderelServiceClient.EndGetAssetAsync(ar);
								if (!string.IsNullOrWhiteSpace(result))
								{
									result = result.Replace("localsearch/offline/", "");

									byte[] bytes = Global.ALDERELContentManager.alderelServiceClient.EndGetModelAsset(ar);

									if (!HasParentSegment(result))
									{
										Global.FileManager.SaveBytesToFile(result, bytes);
									}
								}}, brand.Logo);
							}
						}
					}
					catch
					{
					}

					Global.FileManager.Username = brand.FirstName.ToString()+brand.LastName.ToString().ToLower();           //this is just for download.

					foreach (Family family in alderelData.Families.FindAll(f => f.BrandID == brand.ID))
					{
						string imagesDirectory = offlinePath + @"/" + brand.ID + @"_" + brand.Code + @"/" + Globals.OfflineModels + @"/" + family.ID + @"_" + family.Code + @"/";
						if (!Directory.Exists(imagesDirectory))
						{
							Directory.CreateDirectory(imagesDirectory);
						}

						foreach (Vehicle vehicle in alderelData.Vehicles.FindAll(v => v.BrandID == brand.ID && v.FamilyID == family.ID))
						{
							if (string.IsNullOrWhiteSpace(vehicle.AssetPath))
							{
								continue;
							}
							else
							{
								string localPath = offlinePath + vehicle.AssetPath;

								// A vehicle asset already in the documents offline folder is
								// copied into isolated storage under "offline/" and removed, and
								// no request is made for it.
								if (File.Exists(localPath))
								{
									byte[] imageBytes = File.ReadAllBytes(localPath);
									Global.FileManager.SaveIsolatedFile("offline/" + vehicle.AssetPath, imageBytes);
									if (File.Exists(localPath)){ File.Delete(localPath); }
									continue;
								}

								try
								{
									Global.ALDERELContentManager.alderelServiceClient.StartGetModelAssetAsync((ar) =>
									{
										string result = Global.ALDERELContentManager.alderelServiceClient.EndGetAssetAsync(ar);

										if (!string.IsNullOrWhiteSpace(result))
										{
											result = result.Replace("localsearch/offline/", "");

											byte[] bytes = Global.ALDERELContentManager.alderelServiceClient.EndGetModelAsset(ar);

											if (!HasParentSegment(result))
											{
												Global.FileManager.SaveBytesToFile(result, bytes);
											}
										}
									}, vehicle.AssetPath);
								}
								catch
								{ }
							}
						}
					}
				}
				Global.FileManager.Username = old_username;                            //retrive old username if there is one.

				bool bl_failed = false;
				int count_back = 0;
				bool dir_equal = false;
				if (Directory.Exists(offlinePath + @"/Media/"))
				{
					Directory.Move(offlinePath + @"/Media/", offlinePath + @"/_Media_/");
				}
				// Each pass moves into Media every file it does not already have, folder by
				// folder, and deletes _Media_ once it is empty. The loop ends when _Media_ is gone
				// or, after more than 100 passes, when Media and _Media_Backup_ have the same
				// number of folders.
				while ((Directory.Exists(offlinePath + @"/_Media_/"))&&(!bl_failed))
				{
					int count;
					if (!Directory.Exists(offlinePath + @"/Media/"))
					{
						Directory.CreateDirectory(offlinePath + @"/Media/");
					}
					// The _Media_ root is appended so its own files are visited too.
					foreach (string dirPath in Directory.GetDirectories(offlinePath + @"/_Media_/", "*", SearchOption.AllDirectories).Append(offlinePath + @"/_Media_"))
					{
						if (!Directory.Exists(dirPath.Replace(Globals.OfflineFolder + "/_Media_/", Globals.OfflineFolder + "/Media/")))
						{
							Directory.CreateDirectory(dirPath.Replace(Globals.OfflineFolder+"/_Media_/", Globals.OfflineFolder+"/Media/"));
						}
						foreach (string filePath in Directory.GetFiles(dirPath + @"/", "*.*", SearchOption.AllDirectories))
						{
							if (!File.Exists(filePath.Replace(Globals.OfflineFolder + "/_Media_/", Globals.OfflineFolder + "/Media/")))
							{
								try //(priority is to copy as much to the new folder as possible, and remaining size is taken care of when not in sync time.
								{
									File.Move(filePath, filePath.Replace(Globals.OfflineFolder + "/_Media_/", Globals.OfflineFolder + "/Media/"));
								}
								catch
								{
								}
							}
						}
					}
					// Counts the files still left in _Media_, meaning those whose names already
					// existed in Media.
					count = Directory.GetFiles(offlinePath + @"/_Media_/", "*.*", SearchOption.AllDirectories).Length;
					if (count <= 0)
					{
						Directory.Delete(offlinePath + @"/_Media_/", true);
					}

					try
					{ 
						dir_equal = Directory.GetDirectories(offlinePath + @"/Media/", "*.*", SearchOption.AllDirectories).Length == Directory.GetDirectories(offlinePath + @"/_Media_Backup_/", "*.*", SearchOption.AllDirectories).Length;
					}
					catch { } //if first time => no old directory.
					if ((count_back++ > 100)&&(dir_equal))
					{ 
						bl_failed = true; 
					}
				}

				if (File.Exists(offlinePath + @"/Media/" + Globals.BarcodeIconThumbFilename))
				{
					if (new FileInfo(offlinePath + @"/Media/" + Globals.BarcodeIconThumbFilename).Length <= 0)
					{
						File.Delete(offlinePath + @"/Media/" + Globals.BarcodeIconThumbFilename);
					}
				}

				// Deletes zero-byte copies of the barcode and scan icons, so a non-empty copy can
				// be fetched later.
				foreach (string iconFilename in new List<string>{Globals.BarcodeIconThumbFilename, Globals.BarcodeIconFilename, Globals.BarcodeIconHighlightedFilename, Globals.ScanIconFilename})
				{ 
					if (File.Exists(offlinePath + @"/Media/" + iconFilename))
					{
						if (new FileInfo(offlinePath + @"/Media/" + iconFilename).Length <= 0)
						{
							File.Delete(offlinePath + @"/Media/" + iconFilename);
						}
					}
				}

				if (Directory.Exists(offlinePath + @"/_Media_/"))
				{
					// Leftovers become _Media_Backup_, which the next sync compares folder counts
					// against.
					Directory.Move(offlinePath + @"/_Media_/", offlinePath + @"/_Media_Backup_/");
				}
			}
		}


		void SyncModelAssets(int brandID, int familyID)
		{
			lock(syncLock)
			{
				// Brand ID 5 with familyID 0, for example, syncs every family of brand 5. Unlike
				// SyncAllAssets, existing vehicle files are simply skipped, and there is no
				// username switch or media merge.
				foreach(Brand brand in alderelData.Brands.FindAll(b => b.ID == brandID))
				{
					string brandDirectory = offlinePath + @"/" + brand.ID + @"_" + brand.Code;
					if (!Directory.Exists(brandDirectory))
					{
						Directory.CreateDirectory(brandDirectory);
					}

					string modelsDirectory = offlinePath + @"/" + brand.ID + @"_" + brand.Code + @"/" + Globals.OfflineModels;
					if (!Directory.Exists(modelsDirectory))
					{
						Directory.CreateDirectory(modelsDirectory);
					}

					string logosDirectory = offlinePath + @"/" + brand.ID + @"_" + brand.Code + @"/" + Globals.OfflineLogos;
					if (!Directory.Exists(logosDirectory))
					{
						Directory.CreateDirectory(logosDirectory);
					}

					try //download logo if does not exist.
					{
						string localPath = offlinePath + brand.Logo;
						if (!File.Exists(localPath))
						{
							string filename = Path.GetFileName(brand.Logo);
							string filePath = offlinePath + brand.Logo;
							string absolutePath = System.IO.Path.GetFullPath(filePath).Replace(filename, "");

							if (!Directory.Exists(absolutePath))
							{
								Directory.CreateDirectory(absolutePath);
							}

							using (WebClient client = new WebClient())
							{
								filename = filename.Replace("'", "");

								Global.ALDERELContentManager.alderelServiceClient.StartGetModelAssetAsync((ar) =>
								{
									string result = Global.ALDERELContentManager.alderelServiceClient.EndGetAssetAsync(ar);

									if (!string.IsNullOrWhiteSpace(result))
									{
										result = result.Replace("localsearch/offline/", "");

										byte[] bytes = Global.ALDERELContentManager.alderelServiceClient.EndGetModelAsset(ar);

										if (!HasParentSegment(result))
										{
											Global.FileManager.SaveBytesToFile(result, bytes);
										}
									}
								}, brand.Logo);
							}
						}
					}
					catch { }

					foreach (Family family in alderelData.Families.FindAll(f => f.BrandID == brand.ID && ((f.ID == familyID || familyID == 0))))
					{
						string imagesDirectory = offlinePath + @"/" + brand.ID + @"_" + brand.Code + @"/" + Globals.OfflineModels + @"/" + family.ID + @"_" + family.Code + @"/";
						if (!Directory.Exists(imagesDirectory))
						{
							Directory.CreateDirectory(imagesDirectory);
						}

						foreach (Vehicle vehicle in alderelData.Vehicles.FindAll(v => v.BrandID == brand.ID && v.FamilyID == family.ID))
						{
							if (string.IsNullOrWhiteSpace(vehicle.AssetPath))
							{
								continue;
							}
							else
							{
								string localPath = offlinePath + vehicle.AssetPath;

								if (File.Exists(localPath))
								{
									continue;
								}

								try
								{
									Global.ALDERELContentManager.alderelServiceClient.StartGetModelAssetAsync((ar) =>
									{
										string result = Global.ALDERELContentManager.alderelServiceClient.EndGetAssetAsync(ar);

										if (!string.IsNullOrWhiteSpace(result))
										{
											result = result.Replace("localsearch/offline/", "");

											byte[] bytes = Global.ALDERELContentManager.alderelServiceClient.EndGetModelAsset(ar);

											if (!HasParentSegment(result))
											{
												Global.FileManager.SaveBytesToFile(result, bytes);
											}
										}
									}, vehicle.AssetPath);
								}
								catch
								{ }
							}
						}
					}
				}
			}
		}



		void SyncData_Completed(IAsyncResult ar)
		{
			try
			{
				// This is the callback form of a data sync. It stores and saves the JSON, but not
				// to the database, then syncs the HTML resources and all assets in that order.
				// Exceptions are swallowed.
				ALDERELData alderelData = Global.ALDERELContentManager.alderelServiceClient.EndGetALDERELData(ar);
				this.alderelData = alderelData;
				SaveALDERELDataToFile(Global.FileManager.DocumentsDirectory + @"/" + Globals.BrandsOfflineFile + ".json", alderelData);

				Global.ALDERELContentManager.SyncHTMLResources();

				Global.ALDERELContentManager.SyncAllAssetsAsync();
			}
			catch(Exception)
			{
				
			}
		}

		private delegate ALDERELData GetALDERELDataFromServiceAsync(string token);
		private delegate void GetModelAssetsAsync(int brandID, int familyID);

	}
}
