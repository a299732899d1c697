/*
 * Draws over the scanner's camera view a flashlight button and a close button, whose taps the
 * owning controller wires up. On each layout pass it removes a toolbar subview if SubviewFor finds
 * one, leaving these two buttons as the overlay's controls.
 */
using System.Runtime.CompilerServices;

using Foundation;
using UIKit;
using CoreGraphics;
using Shell.Classes;

namespace Shell.Classes
{
	public class CustomOverlayView : UIView
	{
		public UIButton ButtonTorch;
		public UIButton ButtonCancel;

		public CustomOverlayView ()
		{			
			ButtonTorch = new UIButton {
				BackgroundColor = UIColor.Clear,
				Frame = new CGRect (15, 35, 160, 60),
				Enabled = true,
				Hidden = false,
				HorizontalAlignment = UIControlContentHorizontalAlignment.Left,
				ContentEdgeInsets = new UIEdgeInsets (0, 5, 0, 0)
			};
			ButtonTorch.SetImage (UIImage.FromBundle ("Images/flashlight.png"), UIControlState.Normal);
            ButtonTorch.ImageEdgeInsets = new UIEdgeInsets (0, -30, 0, 0);
			ButtonTorch.SetTitle ("FLASHLIGHT", UIControlState.Normal);
			ButtonTorch.SetTitleColor (UIColor.White, UIControlState.Normal);

			// Shares the torch button's x and width (15, 160) and sits 10 points lower. Its title
			// is right-aligned with a 20-point right inset, while the torch content is
			// left-aligned.
			ButtonCancel = new UIButton {
				BackgroundColor = UIColor.Clear,
				Frame = new CGRect (15, 45, 160, 60),
				Enabled = true,
				Hidden = false,
				HorizontalAlignment = UIControlContentHorizontalAlignment.Right,
				ContentEdgeInsets = new UIEdgeInsets (0, 0, 0, 20)
			};
			ButtonCancel.SetTitle ("CLOSE", UIControlState.Normal);
			ButtonCancel.SetTitleColor (UIColor.White, UIControlState.Normal);

			Add (ButtonTorch);
			Add (ButtonCancel);
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();

			var toolbar = SubviewFor<UIToolbar> ();

			if (toolbar != null) {
				toolbar.RemoveFromSuperview ();
			}
		}
	}
}
