/*
 * Shows the bundled no-internet image in a fixed 320-point square placed 130 points from the top.
 * WebViewController presents it when the offline page fails to load and no server web view exists.
 */
using UIKit;
using CoreGraphics;
using Shell.Classes;
using System.Runtime.CompilerServices;

namespace Shell.Classes
{
	public class ImageViewController : UIViewController
	{
		private UIImageView imageNoInternet;

		public ImageViewController ()
		{
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			this.imageNoInternet = new UIImageView (UIImage.FromFile ("media/image/no-internet.jpg"));
			this.imageNoInternet.Frame = new CGRect (0f, 130, 320f, 320f);

			this.View.AddSubview (this.imageNoInternet);
		}
    }
}
