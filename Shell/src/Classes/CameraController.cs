/*
 * Shows one shared UIImagePickerController with either the camera or the photo library as its
 * source and passes the picked media's info dictionary to the caller's callback. Each call
 * rebuilds the picker with a new delegate and replaces the stored callback, so only the most
 * recent caller is notified. The delegate calls back before it dismisses the picker.
 */
using System;

using UIKit;
using Foundation;
using System.Runtime.CompilerServices;

namespace Shell.Classes
{
	public static class CameraController
	{
		private static UIImagePickerController picker;
		private static Action<NSDictionary> _callback;

		private class CameraDelegate : UIImagePickerControllerDelegate
		{
			public override void FinishedPickingMedia(UIImagePickerController picker, NSDictionary info)
			{
				CameraController._callback(info);
				picker.DismissModalViewController(false);
			}
		}

		static void Init()
		{
			picker = new UIImagePickerController()
			{
				Delegate = new CameraDelegate()
			};
		}

		public static void TakePicture(UIViewController parent, Action<NSDictionary> callback)
		{
			Init();
			_callback = callback;
			picker.SourceType = UIImagePickerControllerSourceType.Camera;
			parent.PresentModalViewController(picker, false);
		}

		public static void SelectPicture(UIViewController parent, Action<NSDictionary> callback)
		{
			Init();
			_callback = callback;
			picker.SourceType = UIImagePickerControllerSourceType.PhotoLibrary;
			parent.PresentModalViewController(picker, false);
		}
	}
}
