/*
 * Stand-in for the iOS SDK's UIKit namespace: only the types and members the app calls. Views keep
 * their tree so the host (Host.cs) can write a screen's labels, buttons and images to standard
 * output and tap a button or an alert action by its title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using nfloat = System.Runtime.InteropServices.NFloat;

namespace UIKit
{
	[Flags] public enum UIViewAutoresizing { None = 0, FlexibleLeftMargin = 1, FlexibleWidth = 2, FlexibleRightMargin = 4, FlexibleTopMargin = 8, FlexibleHeight = 16, FlexibleBottomMargin = 32, FlexibleMargins = 45, FlexibleDimensions = 18 }
	public enum UIControlState { Normal }
	public enum UIControlContentHorizontalAlignment { Center, Left, Right }
	public enum UILineBreakMode { WordWrap }
	public enum UITextAlignment { Left, Center, Right }
	public enum UIActivityIndicatorViewStyle { WhiteLarge, White, Gray }
	public enum UIAlertControllerStyle { ActionSheet, Alert }
	public enum UIAlertActionStyle { Default, Cancel, Destructive }
	public enum UIImagePickerControllerSourceType { PhotoLibrary, Camera, SavedPhotosAlbum }

	public struct UIEdgeInsets
	{
		public UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right) { Top = top; Left = left; Bottom = bottom; Right = right; }
		public nfloat Top, Left, Bottom, Right;
	}

	public class UIColor : NSObject
	{
		readonly string name;
		UIColor(string name) { this.name = name; }
		public static UIColor FromRGB(int red, int green, int blue) { return new UIColor("rgb(" + red + "," + green + "," + blue + ")"); }
		public static UIColor White { get; } = new UIColor("white");
		public static UIColor Black { get; } = new UIColor("black");
		public static UIColor Clear { get; } = new UIColor("clear");
		public override string ToString() { return name; }
	}

	public class UIFont : NSObject
	{
		/// <summary>
		/// Ignores the name and size and never returns null, while UIKit gives null for a font name
		/// it does not know.
		/// </summary>
		public static UIFont FromName(string name, nfloat size) { return new UIFont(); }
	}

	public class UIImage : NSObject
	{
		public UIImage(string path) { Path = path; }
		public string Path { get; }
		public bool Exists { get { return System.IO.File.Exists(Path); } }
		/// <summary>
		/// Never returns null, even where the file is missing, while UIKit gives null for an image
		/// it cannot load. An absolute filename is used as it stands, because Path.Combine drops
		/// the base directory.
		/// </summary>
		public static UIImage FromFile(string filename) { return new UIImage(System.IO.Path.Combine(AppContext.BaseDirectory, filename)); }
		/// <summary>
		/// Never null, unlike UIKit, which gives null where no such image is bundled.
		/// </summary>
		public static UIImage FromBundle(string name) { return new UIImage(System.IO.Path.Combine(AppContext.BaseDirectory, name)); }
	}

	public class UIScreen : NSObject
	{
		public static UIScreen MainScreen { get; } = new UIScreen();
		/// <summary>
		/// One fixed screen size, whatever the device.
		/// </summary>
		public CGRect Bounds { get { return new CGRect(0, 0, 320, 568); } }
	}

	public class UIResponder : NSObject
	{
		public virtual UIResponder NextResponder { get { return null; } }
	}

	public class UIView : UIResponder
	{
		readonly List<UIView> subviews = new List<UIView>();
		internal UIViewController Controller;

		public UIView() : this(UIScreen.MainScreen.Bounds) { }
		public UIView(CGRect frame) { Frame = frame; }

		public CGRect Frame { get; set; }
		public UIColor BackgroundColor { get; set; }
		public UIViewAutoresizing AutoresizingMask { get; set; }
		public nfloat Alpha { get; set; } = 1;
		public bool Hidden { get; set; }
		public string AccessibilityLabel { get; set; }
		public UIView Superview { get; private set; }
		public UIView[] Subviews { get { return subviews.ToArray(); } }
		public override UIResponder NextResponder { get { return (UIResponder)Controller ?? Superview; } }

		public virtual UIWindow Window { get { return Superview?.Window; } }

		public void AddSubview(UIView view)
		{
			view.RemoveFromSuperview();
			subviews.Add(view);
			view.Superview = this;
			// Lays out the added view at once, while UIKit defers layout to its next layout pass.
			view.LayoutSubviews();
		}

		public void Add(UIView view) { AddSubview(view); }
		public void BringSubviewToFront(UIView view) { if (subviews.Remove(view)) subviews.Add(view); }

		public void RemoveFromSuperview()
		{
			Superview?.subviews.Remove(this);
			Superview = null;
		}

		public T SubviewFor<T>() where T : UIView { return subviews.OfType<T>().FirstOrDefault(); }
		public virtual void LayoutSubviews() { }
		public virtual CGSize SizeThatFits(CGSize size) { return size; }

		/// <summary>What the view shows, for the host to write; null for a plain container.</summary>
		internal virtual string Describe() { return null; }

		internal IEnumerable<UIView> Tree()
		{
			yield return this;
			foreach (var child in Subviews.Where(v => !v.Hidden))
				foreach (var v in child.Tree())
					yield return v;
		}
	}

	public class UIWindow : UIView
	{
		UIViewController root;
		public UIWindow(CGRect frame) : base(frame) { }
		public override UIWindow Window { get { return this; } }

		public UIViewController RootViewController
		{
			get { return root; }
			set { root = value; AddSubview(value.View); }
		}

		public void MakeKeyAndVisible()
		{
			Host.KeyWindow = this;
			root.ViewDidAppear(false);
			Host.Show(root);
		}
	}

	public class UIControl : UIView
	{
		public UIControl() { }
		public UIControl(CGRect frame) : base(frame) { }
		public bool Enabled { get; set; } = true;
		public UIControlContentHorizontalAlignment HorizontalAlignment { get; set; }
		public event EventHandler TouchUpInside;
		internal void Tap() { if (Enabled) TouchUpInside?.Invoke(this, EventArgs.Empty); }
	}

	public class UIButton : UIControl
	{
		string title;
		UIImage image;
		public UIButton() { }
		public UIButton(CGRect frame) : base(frame) { }
		public UIEdgeInsets ContentEdgeInsets { get; set; }
		public UIEdgeInsets ImageEdgeInsets { get; set; }
		public string CurrentTitle { get { return title; } }
		/// <summary>
		/// Keeps one title for all states, where UIKit keeps one per state.
		/// </summary>
		public void SetTitle(string title, UIControlState state) { this.title = title; }
		/// <summary>
		/// Ignored: no colour is kept.
		/// </summary>
		public void SetTitleColor(UIColor color, UIControlState state) { }
		public void SetImage(UIImage image, UIControlState state) { this.image = image; }
		internal override string Describe() { return "button [" + title + "]" + (image != null ? " image " + image.Path : ""); }
	}

	public class UILabel : UIView
	{
		public string Text { get; set; }
		public UIFont Font { get; set; }
		public nint Lines { get; set; }
		public UILineBreakMode LineBreakMode { get; set; }
		public UIColor TextColor { get; set; }
		public UITextAlignment TextAlignment { get; set; }
		/// <summary>
		/// Estimates 9 points per character, capped at the offered width, with a fixed height of
		/// 40, ignoring font and line count. UIKit measures the text.
		/// </summary>
		public override CGSize SizeThatFits(CGSize size) { return new CGSize(Math.Min((Text ?? "").Length * 9, (float)size.Width), 40); }
		internal override string Describe() { return "label \"" + Text + "\""; }
	}

	public class UIImageView : UIView
	{
		public UIImageView(UIImage image) { Image = image; }
		public UIImage Image { get; set; }
		internal override string Describe() { return "image " + Image?.Path + (Image != null && Image.Exists ? "" : " (missing)"); }
	}

	public class UIToolbar : UIView { }

	public class UIActivityIndicatorView : UIView
	{
		public UIColor Color { get; set; }
		public UIActivityIndicatorViewStyle ActivityIndicatorViewStyle { get; set; }
		public bool IsAnimating { get; private set; }
		public void StartAnimating() { IsAnimating = true; Console.WriteLine("[activity] spinning"); }
		public void StopAnimating() { IsAnimating = false; }
	}

	public class UIScrollViewDelegate : NSObject { }

	public class UIViewController : UIResponder
	{
		UIView view;
		public UIViewController() { }
		public string Title { get; set; }
		public UINavigationController NavigationController { get; internal set; }
		public UIViewController ParentViewController { get; private set; }
		public UIViewController PresentedViewController { get; private set; }
		public UIViewController PresentingViewController { get; private set; }
		readonly List<UIViewController> children = new List<UIViewController>();

		public UIView View
		{
			get
			{
				if (view == null)
				{
					view = new UIView { Controller = this };
					ViewDidLoad();
				}
				return view;
			}
			set { view = value; view.Controller = this; }
		}

		public virtual void ViewDidLoad() { }
		public virtual void ViewDidAppear(bool animated) { foreach (var c in children) c.ViewDidAppear(animated); }
		public virtual void ViewWillDisappear(bool animated) { }
		public virtual void ViewDidDisappear(bool animated) { }

		public void AddChildViewController(UIViewController child)
		{
			children.Add(child);
			child.ParentViewController = this;
			child.NavigationController = NavigationController;
		}

		/// <summary>Presents over the window, as iOS does: above what the controller's outermost container already shows.</summary>
		public virtual void PresentViewController(UIViewController controller, bool animated, Action completion)
		{
			var top = this;
			// UIKit will not present from a controller that is already presenting one. This stub
			// instead climbs to the outermost container and presents above whatever is topmost.
			while ((top.ParentViewController ?? top.NavigationController) is UIViewController container)
				top = container;
			top = top.Top;
			top.PresentedViewController = controller;
			controller.PresentingViewController = top;
			controller.View.ToString();
			controller.ViewDidAppear(animated);
			Host.Show(controller);
			// Completion runs synchronously, before this returns.
			completion?.Invoke();
		}

		public void PresentModalViewController(UIViewController controller, bool animated) { PresentViewController(controller, animated, null); }
		public void DismissModalViewController(bool animated) { DismissViewController(animated, null); }

		public virtual void DismissViewController(bool animated, Action completion)
		{
			var presented = PresentedViewController;
			if (presented == null)
			{
				var self = (UIViewController)NavigationController ?? this;
				while (self.PresentingViewController == null && self.ParentViewController != null)
					self = self.ParentViewController;
				presented = self.PresentingViewController == null ? null : self;
			}
			if (presented == null)
				return;
			presented.Disappear(animated);
			presented.PresentingViewController.PresentedViewController = null;
			presented.PresentingViewController = null;
			Console.WriteLine("[dismissed] " + presented.GetType().Name);
			completion?.Invoke();
		}

		internal virtual void Disappear(bool animated)
		{
			ViewWillDisappear(animated);
			ViewDidDisappear(animated);
		}

		/// <summary>The controller on screen: the top presented one, or else this.</summary>
		internal UIViewController Top { get { return PresentedViewController?.Top ?? this; } }
	}

	public class UINavigationController : UIViewController
	{
		readonly List<UIViewController> stack = new List<UIViewController>();
		public UINavigationController(UIViewController root) { PushViewController(root, false); }
		public bool NavigationBarHidden { get; set; }
		public UIViewController TopViewController { get { return stack.Last(); } }

		public void PushViewController(UIViewController controller, bool animated)
		{
			stack.Add(controller);
			controller.NavigationController = this;
			if (stack.Count > 1)
			{
				// The previous top controller gets no disappear calls and its view stays beneath
				// the new one, unlike UIKit.
				View.AddSubview(controller.View);
				controller.ViewDidAppear(animated);
				Host.Show(controller);
			}
		}

		public override void ViewDidLoad() { View.AddSubview(stack[0].View); }
		public override void ViewDidAppear(bool animated) { TopViewController.ViewDidAppear(animated); }
		internal override void Disappear(bool animated) { TopViewController.Disappear(animated); }
	}

	public class UIAlertAction : NSObject
	{
		internal Action<UIAlertAction> Handler;
		public string Title { get; private set; }
		/// <summary>
		/// The style is ignored.
		/// </summary>
		public static UIAlertAction Create(string title, UIAlertActionStyle style, Action<UIAlertAction> handler)
		{
			return new UIAlertAction { Title = title, Handler = handler };
		}
	}

	public class UIAlertController : UIViewController
	{
		internal readonly List<UIAlertAction> Actions = new List<UIAlertAction>();
		public string Message { get; set; }
		public static UIAlertController Create(string title, string message, UIAlertControllerStyle style)
		{
			// The style is ignored, so an action sheet is shown as an alert.
			return new UIAlertController { Title = title, Message = message };
		}
		public void AddAction(UIAlertAction action) { Actions.Add(action); }
	}

	/// <summary>The old alert view; Show presents it as an alert whose buttons only dismiss it.</summary>
	public class UIAlertView : NSObject
	{
		readonly UIAlertController alert;
		public UIAlertView(string title, string message, object del, string cancelButtonTitle, params string[] otherButtons)
		{
			alert = UIAlertController.Create(title, message, UIAlertControllerStyle.Alert);
			foreach (var button in new[] { cancelButtonTitle }.Concat(otherButtons).Where(b => b != null))
				alert.AddAction(UIAlertAction.Create(button, UIAlertActionStyle.Default, null));
		}
		/// <summary>
		/// The delegate given to the constructor is ignored and the buttons have no handlers, so no
		/// delegate hears which button was tapped, unlike UIKit.
		/// </summary>
		public void Show() { Host.KeyWindow.RootViewController.PresentViewController(alert, true, null); }
	}

	public class UIImagePickerControllerDelegate : NSObject
	{
		public virtual void FinishedPickingMedia(UIImagePickerController picker, NSDictionary info) { }
	}

	public class UIImagePickerController : UIViewController
	{
		public static readonly string OriginalImage = "UIImagePickerControllerOriginalImage";
		public UIImagePickerControllerDelegate Delegate { get; set; }
		public UIImagePickerControllerSourceType SourceType { get; set; }
	}

	public class UIWebErrorArgs : EventArgs
	{
		public UIWebErrorArgs(NSError error) { Error = error; }
		public NSError Error { get; }
	}

	/// <summary>The old web view, for local pages: reads the file a request names.</summary>
	public class UIWebView : UIView
	{
		public UIWebView(CGRect frame) : base(frame) { }
		public event EventHandler LoadFinished;
		public event EventHandler<UIWebErrorArgs> LoadError;
		public NSUrlRequest Request { get; private set; }
		public bool ScalesPageToFit { get; set; }

		public void LoadRequest(NSUrlRequest request)
		{
			Request = request;
			Host.Post(() =>
			{
				try
				{
					// Reads only a local file path, so an http URL fails here, while UIKit's web
					// view loads it.
					string page = System.IO.File.ReadAllText(request.Url.Path);
					Console.WriteLine("[offline webview] loaded " + request.Url);
					Host.WriteLinks(page);
					LoadFinished?.Invoke(this, EventArgs.Empty);
				}
				catch (Exception e)
				{
					Console.WriteLine("[offline webview] failed " + request.Url + ": " + e.Message);
					LoadError?.Invoke(this, new UIWebErrorArgs(new NSError(e.Message)));
				}
			});
		}

		internal override string Describe() { return "offline webview " + Request?.Url; }
	}

	public class UIApplication : NSObject
	{
		public static UIApplication SharedApplication { get; } = new UIApplication();

		public bool OpenUrl(NSUrl url)
		{
			Console.WriteLine("[open] " + url);
			// Always returns true and opens nothing.
			return true;
		}

		/// <summary>Starts the app: makes its delegate, calls FinishedLaunching and runs the host's main loop.</summary>
		public static void Main(string[] args, Type principalClass, Type delegateClass)
		{
			// The principal class and args are ignored, and the delegate gets SharedApplication
			// with null launch options.
			Host.Run(() => ((UIApplicationDelegate)Activator.CreateInstance(delegateClass)).FinishedLaunching(SharedApplication, null));
		}
	}

	public class UIApplicationDelegate : UIResponder
	{
		public virtual UIWindow Window { get; set; }
		public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) { return true; }
	}
}
