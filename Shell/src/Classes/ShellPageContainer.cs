/*
 * Holds the app's web view controllers; the first one is the page the bridge actions reload.
 */
using System.Collections.Generic;
using UIKit;

namespace Shell.Classes
{
	public class ShellPageContainer : UIViewController
	{
		public List<WebViewController> Controllers = new List<WebViewController>();

		public ShellPageContainer(params WebViewController[] controllers)
		{
			Controllers.AddRange(controllers);
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			foreach (WebViewController controller in Controllers)
			{
				AddChildViewController(controller);
				View.AddSubview(controller.View);
			}
		}
	}
}
