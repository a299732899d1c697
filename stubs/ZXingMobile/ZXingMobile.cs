/*
 * Stand-in for ZXing.Mobile, the camera barcode scanner: only the types and members the app calls.
 * The stand-in host's "scan <barcode>" command is the camera: the typed text is drawn as a
 * barcode picture and that picture is decoded by ZXing.Net, as a camera frame would be.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;
using ZXing.Common;

namespace ZXing.Mobile
{
	public class CameraResolution
	{
		public int Width { get; set; }
		public int Height { get; set; }
	}

	public class MobileBarcodeScanningOptions
	{
		public int DelayBetweenContinuousScans { get; set; }
		public int InitialDelayBeforeAnalyzingFrames { get; set; }
		public Func<List<CameraResolution>, CameraResolution> CameraResolutionSelector { get; set; }
		public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

		public static CameraResolution HighResSelector(List<CameraResolution> resolutions)
		{
			return resolutions.OrderByDescending(r => r.Width * r.Height).FirstOrDefault();
		}
	}

	public class MobileBarcodeScanner { }

	public class ZXingScannerView : UIView
	{
		Action<Result> callback;
		bool analysisPaused;
		bool torch;

		public event Action OnScannerSetupComplete;
		public bool UseCustomOverlayView { get; set; }
		public UIView CustomOverlayView { get; set; }
		public MobileBarcodeScanningOptions ScanningOptions { get; set; }

		public bool TorchOn
		{
			get { return torch; }
			set { torch = value; Console.WriteLine("[camera] torch " + (value ? "on" : "off")); }
		}

		public void StartScanning(Action<Result> scanResultHandler, MobileBarcodeScanningOptions options)
		{
			if (CustomOverlayView != null && UseCustomOverlayView && CustomOverlayView.Superview != this)
				AddSubview(CustomOverlayView);
			callback = scanResultHandler;
			ScanningOptions = options;
			Host.Camera = CameraFrame;
			Console.WriteLine("[camera] scanning");
			OnScannerSetupComplete?.Invoke();
		}

		public void StopScanning()
		{
			callback = null;
			if (Host.Camera == CameraFrame)
				Host.Camera = null;
		}

		public void PauseAnalysis() { analysisPaused = true; }
		public void ResumeAnalysis() { analysisPaused = false; }
		public void FocusTouch(float x, float y) { }

		/// <summary>A camera frame showing the typed text as a barcode, decoded as the options allow.</summary>
		void CameraFrame(string text)
		{
			if (callback == null || analysisPaused)
				return;
			var matrix = new MultiFormatWriter().encode(text, BarcodeFormat.CODE_128, 600, 120);
			var pixels = new byte[matrix.Width * matrix.Height];
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
					pixels[y * matrix.Width + x] = matrix[x, y] ? (byte)0 : (byte)255;
			var hints = new Dictionary<DecodeHintType, object> { { DecodeHintType.TRY_HARDER, true } };
			if (ScanningOptions?.PossibleFormats.Count > 0)
				hints[DecodeHintType.POSSIBLE_FORMATS] = ScanningOptions.PossibleFormats;
			var source = new RGBLuminanceSource(pixels, matrix.Width, matrix.Height, RGBLuminanceSource.BitmapFormat.Gray8);
			var result = new MultiFormatReader().decode(new BinaryBitmap(new HybridBinarizer(source)), hints);
			if (result == null)
				Console.WriteLine("[camera] no barcode read");
			else
				callback(result);
		}

	}
}
