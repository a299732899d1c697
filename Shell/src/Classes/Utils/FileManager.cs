/*
 * Copies a named folder from the app bundle's "embedded" resources into Library/embedded in app
 * storage. It creates the destination folder first, then copies the contents recursively.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
using Foundation;

namespace Shell.Classes.Utils
{
	public partial class FileManager
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void CopyFolderFromBundleToDocuments(string foldername)
		{
            string documentFolderPath = Environment.GetFolderPath (Environment.SpecialFolder.Personal);
			// On iOS, Personal is the Documents folder, so its parent is the app's sandbox root.
			// For example, ".../Documents" with "x" becomes ".../Library/embedded/x".
			string catalogFolderPath = Path.GetDirectoryName (documentFolderPath) + "/Library/embedded";
            catalogFolderPath = Path.Combine (catalogFolderPath, foldername);

			// With a null type, PathForResource returns the path to the folder itself, or null if
			// the bundle has no such resource.
			var bundlePath = NSBundle.MainBundle.PathForResource ("embedded/" + foldername, null);
			// Does nothing if the folder already exists, so repeated copies don't fail here.
			Directory.CreateDirectory (catalogFolderPath);

			CopyFilesRecursively (bundlePath, catalogFolderPath);
		}
	}
}
