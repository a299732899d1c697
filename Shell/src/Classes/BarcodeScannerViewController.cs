/*
 * Runs a full-screen ZXing camera scanner with a custom overlay and raises OnScannedResult with
 * the first decoded barcode of each scanning pass. ViewDidLoad builds the scanner view, the
 * overlay buttons and a transparent loading layer. ViewDidAppear starts scanning, a repeating
 * focus timer and a one-shot two-second timeout alert. HandleScanResult uses the decoded flag so
 * that one result per pass reaches ResultIsReady. ResultIsReady then either dismisses the
 * controller or, in continuous mode, resets the loading layer and starts scanning again.
 * ScanningOptions must be set before the view loads, because ViewDidLoad writes into it.
 */
using System;
using System.Threading;

using Foundation;
using UIKit;
using CoreGraphics;
using CoreAnimation;
using AVFoundation;

using ZXing;
using ZXing.Mobile;
using CoreMedia;
using Shell.Classes;
using System.Runtime.CompilerServices;

namespace Shell.Classes
{
	public class BarcodeScannerViewController : UIViewController
	{
		public event Action<Result> OnScannedResult;
		/// <summary>
		/// "VIN" selects the VIN read-error text in the timeout alert; any other value gets the
		/// barcode read-error text.
		/// </summary>
		public string ScanMode;
		private MobileBarcodeScanningOptions _ScanningOptions;

		public MobileBarcodeScanningOptions ScanningOptions
		{
			set { _ScanningOptions = value; }
		}

		private MobileBarcodeScanner _Scanner;

		public MobileBarcodeScanner Scanner
		{
			set { _Scanner = value; }
		}

		private ZXingScannerView scannerView;
		private UIActivityIndicatorView loadingView;
		private UIView loadingBg;
		private NSTimer focusTimer;
		private NSTimer timeoutTimer;

		/// <summary>
		/// Set only through continuousScanning; when true, ResultIsReady restarts scanning instead
		/// of dismissing the controller.
		/// </summary>
		private bool isContinuousScanning;

		public bool continuousScanning { set { isContinuousScanning = value; } }
		/// <summary>
		/// Set by the first result of a scanning pass and cleared before each restart, so further
		/// callbacks in the same pass are dropped.
		/// </summary>
		private bool decoded;

		public BarcodeScannerViewController (string scanMode)
		{
			ScanMode = scanMode;
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			View.BackgroundColor = UIColor.FromRGB
				(Globals.ColorC1,
									Globals.ColorC2,
									Globals.ColorC3);
			NavigationController.NavigationBarHidden = true;

			// Both values are milliseconds: one second before frames are analysed and one second
			// between continuous results. _ScanningOptions is dereferenced here, so it must
			// already be assigned.
			_ScanningOptions.DelayBetweenContinuousScans = 1000;
			_ScanningOptions.InitialDelayBeforeAnalyzingFrames = 1000;
			_ScanningOptions.CameraResolutionSelector = ZXing.Mobile.MobileBarcodeScanningOptions.HighResSelector;
            
			// Custom barcode overlay view
			var customOverlayView = new CustomOverlayView ();
			// The torch button flips whatever state the scanner view reports now, so it stays in
			// step if the torch was changed elsewhere.
			customOverlayView.ButtonTorch.TouchUpInside += (sender, e) =>
			{
				Torch(!IsTorchOn);
			};
			customOverlayView.ButtonCancel.TouchUpInside += (sender, e) =>
			{
				this.DismissViewController(true, null);
			};

			// ZxingScannerView
			scannerView = new ZXingScannerView
			{
				Frame = new CoreGraphics.CGRect(0, 0, View.Frame.Width, View.Frame.Height),
				AutoresizingMask = UIViewAutoresizing.FlexibleDimensions,
				UseCustomOverlayView = true,
				CustomOverlayView = customOverlayView,
				ScanningOptions = _ScanningOptions
			};

			View.AddSubview(scannerView);



			// Scanner
			Scanner = new MobileBarcodeScanner();
		
			scannerView.OnScannerSetupComplete += () => 
				InvokeOnMainThread (() => 
				{
				HandleOnScannerSetupComplete();
				});

			// Centres the 50-point spinner horizontally (x = width / 2 − 25) and places it 120
			// points below the vertical centre; FlexibleMargins keeps it there when the view
			// resizes.
			loadingView = new UIActivityIndicatorView {
				Color = UIColor.White,
				Frame = new CGRect (
					(View.Frame.Width / 2) - (50 / 2),
					(View.Frame.Height / 2) + 120,
					50,
					50
				),
				AutoresizingMask = UIViewAutoresizing.FlexibleMargins,
				ActivityIndicatorViewStyle = UIActivityIndicatorViewStyle.WhiteLarge
			};

			// Starts fully transparent. DisplayLoadingView raises its alpha, and ResultIsReady
			// sets it back to 0 in continuous mode.
			loadingBg = new UIView{
				AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight,
				BackgroundColor = UIColor.Black,
				Frame = View.Frame,
				Alpha = 0
			};

			// These views are added after the scanner view and brought to front, so the dimming
			// layer and then the spinner draw above the camera preview and overlay.
			View.AddSubview (loadingBg);
			View.BringSubviewToFront (loadingBg);

			View.AddSubview (loadingView);
			View.BringSubviewToFront (loadingView);
			
		}

		/// <summary>
		/// Torch, PauseAnalysis and ResumeAnalysis do nothing until ViewDidLoad has created
		/// scannerView.
		/// </summary>
		public void Torch (bool on)
		{
			if (scannerView != null) {
				if (on)
					scannerView.TorchOn = true;
				else
					scannerView.TorchOn = false;
			}
		}

		public void ToggleTorch ()
		{
			Torch (!IsTorchOn);
		}

		public void PauseAnalysis ()
		{
			if (scannerView != null)
				scannerView.PauseAnalysis ();
		}

		public void ResumeAnalysis ()
		{
			if (scannerView != null)
				scannerView.ResumeAnalysis ();
		}

		public bool IsTorchOn {
			get { return scannerView != null ? scannerView.TorchOn : false; }
		}

		public override void ViewDidAppear (bool animated)
		{			
			base.ViewDidAppear (animated);

			// Clearing the guard before each start lets the first result of this pass through.
			decoded = false;

			scannerView.StartScanning(HandleScanResult, _ScanningOptions);

			// Every two seconds a focus touch at (50, 50) asks the camera to refocus. The timer
			// runs until the timeout fires or the view disappears.
			focusTimer = NSTimer.CreateRepeatingScheduledTimer(2, (t) => ForceFocus());
			// One-shot: two seconds after appearing, it shows a branded read-error alert and stops
			// the focus timer. The alert's retry action clears decoded and starts scanning again.
			timeoutTimer = NSTimer.CreateScheduledTimer(2, delegate
			{
				Console.WriteLine("Timeout Called");
				var msg = ScanMode == "VIN"? Globals.ScanningVINReadError: Globals.ScanningBarcodeReadError;
			
				InvokeOnMainThread(() => {
					new BrandedAlertView(msg, new string[] { Globals.StatusDecodeNoInternetRetry },
						() => {
							decoded = false;
							scannerView.StartScanning(HandleScanResult, _ScanningOptions); });
					});

				focusTimer.Invalidate();
			});
		}

		/// <summary>
		/// Stops the camera and both timers. The null-conditional calls cover timers that were
		/// never created because the view did not appear.
		/// </summary>
		public override void ViewWillDisappear (bool animated)
		{
			if (scannerView != null) 
				scannerView.StopScanning();
			timeoutTimer?.Invalidate();
			focusTimer?.Invalidate();
		}

		public override void ViewDidDisappear (bool animated)
		{
			base.ViewDidDisappear (animated);
		}

		void HandleOnScannerSetupComplete ()
		{}

		void ForceFocus()
		{
			scannerView.FocusTouch(50, 50);
		}

		/// <summary>
		/// UI work is moved to the main thread, but ResultIsReady runs on the thread that delivered
		/// the result.
		/// </summary>
		void HandleScanResult (ZXing.Result result)
		{
			if (!decoded) {
				decoded = true;

				InvokeOnMainThread (() => {
					loadingView.StartAnimating ();

					DisplayLoadingView();
				});

				ResultIsReady (result);
			}
		}	

		/// <summary>
		/// The label is sized to fit a 300 × 300 box, centred horizontally and placed 70 points
		/// below the vertical centre, which puts it above the spinner at +120.
		/// </summary>
		void DisplayLoadingView(string message = "Scanning,\nplease wait..."){
			var loadingLbl = new UILabel {
				BackgroundColor = UIColor.Clear,
				TextColor = UIColor.White,
				Text = message,
				Lines = 0,
				TextAlignment = UITextAlignment.Center,
				Font = UIFont.FromName(Globals.FontTypeLight,17),
			};

			CGSize labelSize = loadingLbl.SizeThatFits (new CGSize (300, 300));

			loadingLbl.Frame = new CGRect (
				View.Frame.Width / 2 - labelSize.Width / 2,
				(View.Frame.Height / 2) + 70,
				labelSize.Width,
				labelSize.Height
			);

			View.Add (loadingLbl);

            // The timer fires once after 10 ms. Because finalValue starts at 0.4, the else branch
            // runs and raises loadingBg's alpha by 0.1, for example from 0 to 0.1.
            nfloat finalValue = 0.4f;
			NSTimer.CreateScheduledTimer (new TimeSpan (0, 0, 0, 0, 10), (t) => {
				if (finalValue == 1) {
					t.Dispose ();
				} else {
					loadingBg.Alpha += 0.1f; finalValue -= 0.1f;
				}
			});
		}

		void ResultIsReady (Result result)
		{
			// The event is raised on the calling thread before the main-thread dismiss or restart,
			// so subscribers receive the result while the scanner is still on screen.
			Console.WriteLine ("ResultIsReady = " + result);

			if (OnScannedResult != null) {
				OnScannedResult (result);
			}			

			InvokeOnMainThread (() => { 
				
				// In single-scan mode the controller closes; otherwise the dimming is cleared, the
				// guard reset and scanning restarted with the same options.
				if (!isContinuousScanning) {
					this.DismissViewController (true, null); 
				} else {
					loadingBg.Alpha = 0;
					decoded = false;

					scannerView.StartScanning(HandleScanResult, _ScanningOptions);


					loadingView.StopAnimating ();
				}
			});			


		}
	}
}
