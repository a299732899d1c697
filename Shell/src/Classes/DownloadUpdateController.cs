/*
 * Shows an update prompt with two buttons. One starts a download of the app package from UpdateURL
 * through an NSUrlSession; the other ends the process. Before the download starts, OnUpdateClicked
 * makes sure the backup and update folders exist under the documents directory and deletes any
 * .ipa files already in the update folder. What is done with the finished download is left to
 * BackgroundDownloadTaskDelegate.
 */
using System;
using System.Drawing;
using System.IO;

using Foundation;
using UIKit;
using System.Runtime.CompilerServices;

namespace Shell.Classes
{
	public class DownloadUpdateController : UIViewController
	{
		public string UpdateURL;

		public DownloadUpdateController(string appUpdateURL)
		{
			UpdateURL = appUpdateURL;
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			this.NavigationController.NavigationBarHidden = false;
			this.NavigationController.Title = "Update Available";

			this.CreateUI();
		}


		private void CreateUI()
		{
			UILabel lblMessage = new UILabel();
			lblMessage.Text = "A newer version of the app is available. Please update to use the app.";
			lblMessage.Font = UIFont.FromName(Globals.FontTypeLight, 15);
			lblMessage.Lines = 2;
			lblMessage.LineBreakMode = UILineBreakMode.WordWrap;
			// The layout uses fixed frames: the message at y 20 wraps to at most two lines within
			// 260 points, the update button sits at y 80 and the exit button at y 130.
			lblMessage.Frame = new RectangleF(new PointF(10, 20), new SizeF(260, 50));
			this.View.AddSubview(lblMessage);

			UIButton btnClick = new UIButton(new RectangleF(new PointF(10, 80), new SizeF(260, 40)));
			btnClick.SetTitle("Click here to update", UIControlState.Normal);
			btnClick.SetTitleColor(UIColor.FromRGB(51, 181, 229), UIControlState.Normal);
			btnClick.TouchUpInside += OnUpdateClicked;
			this.View.AddSubview(btnClick);

			UIButton btnExitApp = new UIButton(new RectangleF(new PointF(10, 130), new SizeF(260, 30)));
			btnExitApp.SetTitle("Exit app", UIControlState.Normal);
			btnExitApp.SetTitleColor(UIColor.FromRGB(51, 181, 229), UIControlState.Normal);
			// Ends the process at once with exit code 0.
			btnExitApp.TouchUpInside += (sender, e) => Environment.Exit(0);
			this.View.AddSubview(btnExitApp);
		}

		private void OnUpdateClicked(object sender, EventArgs e)
		{
			NSUrlSessionConfiguration defaultSessionConfiguration = NSUrlSessionConfiguration.DefaultSessionConfiguration;
			// Timeouts are in seconds, five minutes each for a request and for the whole resource,
			// with up to four connections per host.
			defaultSessionConfiguration.TimeoutIntervalForRequest = 300;
			defaultSessionConfiguration.TimeoutIntervalForResource = 300;
			defaultSessionConfiguration.HTTPMaximumConnectionsPerHost = 4;

			BackgroundDownloadTaskDelegate downloadDelegate = new BackgroundDownloadTaskDelegate();
			NSUrlSession session = NSUrlSession.FromConfiguration(defaultSessionConfiguration, downloadDelegate, null);
			NSUrlSessionDownloadTask downloadTask = session.CreateDownloadTask(NSUrlRequest.FromUrl(new NSUrl(UpdateURL)));

			if (!File.Exists(Global.FileManager.DocumentsDirectory + @"/_Backup_/"))
			{
				Directory.CreateDirectory(Global.FileManager.DocumentsDirectory + @"/_Backup_/");
			}
			if (!File.Exists(Global.FileManager.DocumentsDirectory + @"/_Backup_/" + Globals.UpdateFolder))
			{
				Directory.CreateDirectory(Global.FileManager.DocumentsDirectory + @"/_Backup_/" + Globals.UpdateFolder);
			}

			// Removes only .ipa files directly in the update folder, so an earlier package does
			// not sit next to the new one.
			foreach (string filePath in Directory.GetFiles(Global.FileManager.DocumentsDirectory + @"/_Backup_/" + Globals.UpdateFolder, "*.ipa"))
			{
				File.Delete(filePath);
			}
			// NSUrlSession creates download tasks suspended; Resume is what starts the transfer.
			downloadTask.Resume();
		}

	}
}
