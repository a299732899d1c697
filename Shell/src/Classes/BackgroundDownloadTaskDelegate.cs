/*
 * Keeps the downloaded app update in Documents/_Backup_/<UpdateFolder>, under the name it has on
 * the server.
 */
using System;
using System.IO;
using Foundation;

namespace Shell.Classes
{
	public class BackgroundDownloadTaskDelegate : NSUrlSessionDownloadDelegate
	{
		public override void DidFinishDownloading(NSUrlSession session, NSUrlSessionDownloadTask downloadTask, NSUrl location)
		{
			string target = Global.FileManager.DocumentsDirectory + @"/_Backup_/" + Globals.UpdateFolder + "/" + Path.GetFileName(new Uri(downloadTask.OriginalRequest.Url.AbsoluteString).LocalPath);
			File.Copy(location.Path, target, true);
			Console.WriteLine("[update] saved " + target);
		}
	}
}
