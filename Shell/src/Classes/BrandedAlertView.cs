/*
 * An alert in the app's colours that shows itself when made; each of its buttons runs the action.
 */
using System;
using UIKit;
using Shell.Classes.Utils;

namespace Shell.Classes
{
	public class BrandedAlertView
	{
		public BrandedAlertView(string message, string[] buttons, Action action)
		{
			var alert = UIAlertController.Create(null, message, UIAlertControllerStyle.Alert);
			foreach (string button in buttons)
			{
				alert.AddAction(UIAlertAction.Create(button, UIAlertActionStyle.Default, (a) => action()));
			}
			UIManager.Present(alert);
		}
	}
}
