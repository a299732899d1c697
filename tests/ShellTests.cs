/*
 * Integration tests that drive the app's Shell classes and UIKit, WebKit and SystemConfiguration
 * types against a StandIn ALDERELServer process on port 10311. The static constructor runs once
 * for the class: it creates a per-process sandbox, points HOME and the server and mirror settings
 * at it through environment variables, and sends all console output into one synchronized log. It
 * then starts the server and runs the app's initial sync. Tests check files under the sandbox's
 * Documents folder and text in the log. Mark records the log length before an action, and Output
 * returns only what was written after it. Follow feeds an alderel-ad-action URL to a web view's
 * navigation delegate, which is how most page-bridge behaviour is triggered. The sandbox, the log,
 * the server and the Global settings are shared by every test, so a test that changes one restores
 * it in a finally block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using ALDEREL.Framework;
using CoreGraphics;
using Foundation;
using Shell;
using Shell.Classes;
using Shell.Classes.Utils;
using Shell.DAL;
using Shell.Model;
using SystemConfiguration;
using UIKit;
using WebKit;
using Xunit;

/// <summary>The app against the ALDEREL server stand-in, with its sandbox in a temporary folder.</summary>
public class ShellTests : IDisposable
{
    /// <summary>
    /// The process id in the folder name keeps concurrent test runs from sharing files.
    /// </summary>
    static readonly string Sandbox = Path.Combine(Path.GetTempPath(), "shell-tests-" + Environment.ProcessId);
    static readonly StandIn Server;
    /// <summary>
    /// Receives everything written to Console. Mark and Output lock Console.Out, the synchronized
    /// writer that wraps this log, so they never read it while a write is half done.
    /// </summary>
    static readonly StringWriter Log = new StringWriter();
    static readonly Size PageSize = new Size(320, 480);

    /// <summary>
    /// The environment variables and HOME are set before Global.InitializeApp, and the server is
    /// started before SyncContent, so both are in place when the app first runs.
    /// </summary>
    static ShellTests()
    {
        Directory.CreateDirectory(Path.Combine(Sandbox, "Documents"));
        Environment.SetEnvironmentVariable("HOME", Sandbox);
        Environment.SetEnvironmentVariable("ALDEREL_SERVER", "127.0.0.1:10311");
        Environment.SetEnvironmentVariable("MIRROR_SERVER_PORT", "10312");
        Environment.SetEnvironmentVariable("MIRROR_LOCAL_PORT", "10313");
        Environment.SetEnvironmentVariable("MIRROR_DISCOVERY_ADDRESS", "127.0.0.1");
        Console.SetOut(TextWriter.Synchronized(Log));
        // The server gets its port and the data folder under the repository's stubs directory. Its
        // constructor returns only once the server prints its address.
        Server = new StandIn("ALDERELServer", "10311 " + Path.Combine(StandIn.Repo, "stubs/ALDERELServer/data"));
        // There is no per-test teardown; the shared server process is killed when the test process
        // exits.
        AppDomain.CurrentDomain.ProcessExit += (s, e) => Server.Dispose();
        Global.InitializeApp();
        AppDelegate.SyncContent();
    }

    /// <summary>
    /// Nothing to undo per test: the shared state lives for the whole run.
    /// </summary>
    public void Dispose() { }

    static string Documents(string path) { return Path.Combine(Sandbox, "Documents", path); }

    /// <summary>
    /// Files from the sync can appear after it returns. This polls for up to about five seconds,
    /// then asserts, with the path as the failure message.
    /// </summary>
    static void WaitFor(string path)
    {
        Poll.Until(() => File.Exists(path));
        Assert.True(File.Exists(path), path);
    }

    /// <summary>
    /// GetStringBuilder().Length equals the length of the log text at this moment, so
    /// Output(Mark()) later yields only new lines.
    /// </summary>
    static int Mark() { lock (Console.Out) return Log.GetStringBuilder().Length; }

    static string Output(int from) { lock (Console.Out) return Log.ToString().Substring(from); }

    static void WaitForOutput(int from, string text)
    {
        Poll.Until(() => Output(from).Contains(text));
        Assert.Contains(text, Output(from));
    }

    /// <summary>The screen as the window's root, with the UI helpers presenting on it, as AppDelegate sets it.</summary>
    static T Show<T>(T root) where T : UIViewController
    {
        new UIWindow(UIScreen.MainScreen.Bounds) { RootViewController = root }.MakeKeyAndVisible();
        UIManager.RootUIViewController = root;
        return root;
    }

    static WebViewController ShowPage(string url, bool passcode = false)
    {
        // The third of the four flags is the passcode option; the page is sized to 320 by 480.
        var page = new WebViewController(url, false, passcode, false, false, PageSize);
        // The page's view is placed inside a window's root controller, so its web view has a
        // Window whose RootViewController can present alerts. The tests inspect those alerts.
        Show(new UIViewController()).View.AddSubview(page.View);
        return page;
    }

    /// <summary>
    /// Yields null when the page no longer holds a WKWebView, which is how tests detect that a page
    /// has switched to its offline view. SingleOrDefault throws if there is more than one.
    /// </summary>
    static WKWebView WebViewOf(WebViewController page) { return page.View.Subviews.OfType<WKWebView>().SingleOrDefault(); }

    /// <summary>
    /// Taps the first button anywhere in the view tree whose title matches; First throws if there
    /// is none.
    /// </summary>
    static void Tap(UIViewController screen, string title) { screen.View.Tree().OfType<UIButton>().First(b => b.CurrentTitle == title).Tap(); }

    static void Choose(UIViewController presenting, string title)
    {
        // The presented controller must be an alert. The chosen action's handler is run directly,
        // and Single throws unless exactly one action has the title.
        var alert = (UIAlertController)presenting.PresentedViewController;
        alert.Actions.Single(a => a.Title == title).Handler(null);
    }

    [Fact]
    public void SyncWritesDataDatabaseResourcesAndAssets()
    {
        // This test relies on the sync run by the static constructor.
        Assert.Contains("Aldra", File.ReadAllText(Documents("brands.json")));
        Assert.Equal(2, ALDERELData.FromDB().Brands.Count);
        Assert.True(File.Exists(Documents("webviewresources/offline.html")));
        WaitFor(Documents("offline/1_ALD/Logos/ald.png"));
        WaitFor(Documents("offline/1_ALD/Models/10_SED/sedan.jpg"));
        // The sync must not create this picture.
        Assert.False(File.Exists(Documents("offline/2_BRV/Models/20_PCK/missing.jpg")));
    }

    [Fact]
    public void SyncMovesTheMediaFolderBackAndDropsEmptyIcons()
    {
        Directory.CreateDirectory(Documents("offline/Media/Sub"));
        Directory.CreateDirectory(Documents("offline/Media/Empty"));
        File.WriteAllText(Documents("offline/Media/barcode.png"), "x");
        File.WriteAllText(Documents("offline/Media/scan.png"), "");
        File.WriteAllText(Documents("offline/Media/Sub/clip.mp4"), "x");

        // The sync runs on a task so that a hang fails the test after 30 seconds instead of
        // blocking the run.
        Assert.True(System.Threading.Tasks.Task.Run(AppDelegate.SyncContent).Wait(TimeSpan.FromSeconds(30)), "the sync did not return");

        // After the sync, the files with content and the empty Sub and Empty folders are back
        // under Media. The zero-length scan.png is gone, and no _Media_ folder is left behind.
        Assert.True(File.Exists(Documents("offline/Media/barcode.png")));
        Assert.True(File.Exists(Documents("offline/Media/Sub/clip.mp4")));
        Assert.True(Directory.Exists(Documents("offline/Media/Empty")));
        Assert.False(File.Exists(Documents("offline/Media/scan.png")));
        Assert.False(Directory.Exists(Documents("offline/_Media_")));
    }

    [Fact]
    public void FranchiseModeWritesKioskFilesAndVehicleLists()
    {
        // Set A gets one picture inside spring_a and a top-level spring_ThumbnailA.jpg thumbnail.
        Directory.CreateDirectory(Documents("offline/Consistent/spring_a"));
        File.WriteAllText(Documents("offline/Consistent/spring_a/ThumbnailA_red.jpg"), "x");
        File.WriteAllText(Documents("offline/Consistent/spring_ThumbnailA.jpg"), "x");

        // The argument is the quoted JSON string the page sends, here naming set A.
        new WebViewController("http://127.0.0.1:10311/", false, false, false, false, new Size(320, 480)).SwitchToFranchiseMode("\"A\"");

        Assert.Equal("Kiosk", Global.Mode);
        string store = Global.FileManager.AppSupportDirectory + "/";
        Assert.Contains("/Consistent/spring_ThumbnailA.jpg", File.ReadAllText(store + Globals.ConsistentThumbnailSetAFilenameForKiosk));
        Assert.Contains("nonexistingfile", File.ReadAllText(store + Globals.GlobalsFilenameForKiosk));
        // Worked example: ThumbnailA_red.jpg becomes an item with License ThumbnailA_red and a
        // video path ending in VideoA_red.jpg. Set B has no files, so its list is empty.
        var list = (VehicleListOrder)new XmlSerializer(typeof(VehicleListOrder)).Deserialize(new StringReader(File.ReadAllText(store + Globals.VehicleListFilenameForKiosk + "_a")));
        Assert.Equal("ThumbnailA_red", list.Items.Single().License);
        Assert.EndsWith("VideoA_red.jpg", list.Items.Single().videoClipPath);
        Assert.Empty(((VehicleListOrder)new XmlSerializer(typeof(VehicleListOrder)).Deserialize(new StringReader(File.ReadAllText(store + Globals.VehicleListFilenameForKiosk + "_b")))).Items);

        // Resetting the kiosk must remove the globals file written above.
        Global.FileManager.ResetKiosk();
        Assert.False(File.Exists(store + Globals.GlobalsFilenameForKiosk));
    }

    [Fact]
    public void UpdateScreenOnlyForANewerVersion()
    {
        var root = new UIViewController();
        Assert.True(AppDelegate.CheckForUpdate(root));
        // A newer version presents a navigation controller whose top screen is the update screen,
        // carrying Globals.UpdateURL. Tapping its button downloads the package into
        // _Backup_/Update.
        var update = (DownloadUpdateController)((UINavigationController)root.PresentedViewController).TopViewController;
        Assert.Equal(Globals.UpdateURL, update.UpdateURL);
        Tap(update, "Click here to update");
        WaitFor(Documents("_Backup_/Update/OSPlusApp_pkg.ipa"));

        root.DismissViewController(false, null);
        float version = Global.APPVERSION;
        // With APPVERSION at 4.3 the check returns false and presents nothing. The real version is
        // restored in finally so later tests still see it.
        Global.APPVERSION = 4.3f;
        try { Assert.False(AppDelegate.CheckForUpdate(root)); }
        finally { Global.APPVERSION = version; }
        Assert.Null(root.PresentedViewController);
    }

    [Fact]
    public void CopyFolderFromBundleGoesToLibraryEmbedded()
    {
        // The folder is created under the test's base directory, and the copy must land under
        // Library/embedded in the sandbox, not under Documents.
        string bundle = Path.Combine(AppContext.BaseDirectory, "embedded/catalog/pages");
        Directory.CreateDirectory(bundle);
        File.WriteAllText(Path.Combine(bundle, "one.html"), "one");

        FileManager.CopyFolderFromBundleToDocuments("catalog");

        Assert.Equal("one", File.ReadAllText(Path.Combine(Sandbox, "Library/embedded/catalog/pages/one.html")));
    }

    [Fact]
    public void OfflineFolderPastOneGigabyteLosesPicturesButKeepsLogos()
    {
        string big = Documents("offline/9_BIG/Models/big.jpg"), logo = Documents("offline/9_BIG/Logos/logo.jpg");
        Directory.CreateDirectory(Path.GetDirectoryName(big));
        Directory.CreateDirectory(Path.GetDirectoryName(logo));
        // SetLength makes the file 1,000,000,001 bytes, one byte past 1,000,000,000, without
        // writing any content.
        using (var f = File.Create(big)) f.SetLength(1000000001);
        File.WriteAllText(logo, "logo");

        // Constructing the content manager is enough to run the size check; the instance itself is
        // not used.
        new ALDERELContentManager(Global.ALDERELServiceURL);

        Assert.False(File.Exists(big));
        Assert.True(File.Exists(logo));
    }

    [Fact]
    public void ParseURLActionTakesTheLongestActionAndTheUrlValue()
    {
        // Worked example: reloadCurrentCustomer is itself an action and a prefix of
        // reloadCurrentCustomerDLPhoto, yet the longer name must win. The value after ?url=
        // becomes the parameter.
        URLParsers.ParseURLAction("alderel-ad-action://reloadCurrentCustomerDLPhoto?url=p.jpg", out string action, out string param);
        Assert.Equal(("reloadCurrentCustomerDLPhoto", "p.jpg"), (action, param));
        // An action with no url value gives an empty parameter, and an unknown action gives a null
        // action.
        URLParsers.ParseURLAction("alderel-ad-action://switchToKioskMode", out action, out param);
        Assert.Equal(("switchToKioskMode", ""), (action, param));
        URLParsers.ParseURLAction("alderel-ad-action://nothing", out action, out param);
        Assert.Null(action);
    }

    [Fact]
    public void BridgeLinkRunsTheActionWithEscapedValueAndShowsUnknownOnes()
    {
        var webView = WebViewOf(ShowPage(Global.sALDERELStartingURL));
        int from = Mark();
        // Worked example: the value a'b\c must reach the page as 'a\'b\\c': the quote gains a
        // backslash and the backslash is doubled.
        Follow(webView, "alderel-ad-action://sendVIN?url=a'b\\c");
        Follow(webView, "alderel-ad-action://unknownThing");

        Assert.Contains("new CustomEvent('sendVIN', { detail: 'a\\'b\\\\c' })", Output(from));
        // An unknown action presents an alert titled with the whole URL.
        Assert.Equal("alderel-ad-action://unknownThing", webView.Window.RootViewController.PresentedViewController.Title);
    }

    [Fact]
    public void LoginPageSendsEventsAsksForPasscodeConfirmsAndGoesOfflineOnLoadError()
    {
        // The mark is taken before the page is created, so both the didstart and the didfin events
        // are captured.
        int from = Mark();
        var page = ShowPage(Global.sALDERELStartingURL, passcode: true);
        var webView = WebViewOf(page);
        WaitForOutput(from, "new Event('didfin')");
        Assert.Contains("new Event('didstart')", Output(from));
        Follow(webView, "alderel-ad-action://handlePageFinished");
        // With the passcode option on, handlePageFinished sends the web view to the passcode alert
        // URL.
        Assert.Equal(Global.sALDERELPasscodeAlertURL, webView.Url.ToString());

        bool confirmed = false;
        // The confirm panel must show its message in an alert, and choosing OK must pass true to
        // the completion handler.
        webView.UIDelegate.RunJavaScriptConfirmPanel(webView, "Leave?", new WKFrameInfo(), ok => confirmed = ok);
        Assert.Equal("Leave?", ((UIAlertController)webView.Window.RootViewController.PresentedViewController).Message);
        Choose(webView.Window.RootViewController, "OK");
        Assert.True(confirmed);

        Follow(webView, "alderel-ad-action://handleLoadError");
        // A load error removes the WKWebView and leaves a UIWebView showing the local
        // offline.html.
        Assert.Null(WebViewOf(page));
        Assert.EndsWith("/offline.html", page.View.Subviews.OfType<UIWebView>().Single().Request.Url.ToString());
    }

    [Fact]
    public void FailedLoadTellsThePage()
    {
        int from = Mark();
        // The server has no page at this path, so the page must be told of the failed load.
        ShowPage("http://127.0.0.1:10311/none");
        WaitForOutput(from, "new Event('didfailprov')");
    }

    [Fact]
    public void AutoLoginFillsAndSubmitsAndTheTenthLogoTapRevealsTheKioskPanel()
    {
        var main = Show(new MainViewController());
        int from = Mark();
        // Worked example: the value p'w;12 is split at the semicolon into p'w, with its quote
        // escaped, and 12. Each goes into a val call, and the form is then submitted with click.
        Follow(WebViewOf(main.PageContainer.Controllers[0]), "alderel-ad-action://autoLogin?url=p'w;12");
        Assert.Contains("val('p\\'w')", Output(from));
        Assert.Contains("val('12')", Output(from));
        Assert.Contains("').click()", Output(from));

        // Nine taps on LOGO leave the panel hidden, and only the tenth reveals it.
        for (int i = 0; i < 9; i++) Tap(main, "LOGO");
        Assert.DoesNotContain("revealpanel", Output(from));
        Tap(main, "LOGO");
        Assert.Contains("revealpanel", Output(from));
    }

    [Fact]
    public void CustomerPhotoChangeReloadsThePage()
    {
        var main = Show(new MainViewController());
        var webView = WebViewOf(main.PageContainer.Controllers[0]);
        int from = Mark();
        Follow(webView, "alderel-ad-action://reloadCurrentCustomer?url=p.jpg");
        // The reload is seen as the log line for loading the web view's current URL again.
        WaitForOutput(from, "[webview] loading " + webView.Url);
    }

    [Fact]
    public void ExternalAppPopupOpensTheAppAndAnUnknownAppIsTold()
    {
        var main = Show(new MainViewController());
        var webView = WebViewOf(main.PageContainer.Controllers[0]);
        int from = Mark();
        Follow(webView, "alderel-ad-action://externalAppInstructionsPopup?url=maps");
        Choose(main, "Open");
        // Choosing Open for the maps entry opens the maps URL built with the dealer query; an app
        // name with no entry gives an alert saying it is not known.
        Assert.Contains("[open] maps://dealer?q=Aldra", Output(from));

        main.DismissViewController(false, null);
        Follow(webView, "alderel-ad-action://externalAppInstructionsPopup?url=none");
        Assert.Contains("not known", ((UIAlertController)main.PresentedViewController).Message);
    }

    [Fact]
    public void UIManagerPopupsRunTheChosenActionAndDismiss()
    {
        var root = Show(new UIViewController());
        string chosen = null;
        UIManager.DisplayTwoActionsPopup("Sync", "Now?", "Yes", "No", () => chosen = "Yes", () => chosen = "No");
        // Choosing No must run only the second action; DismissAlert then leaves nothing presented.
        Choose(root, "No");
        Assert.Equal("No", chosen);
        UIManager.DismissAlert();
        Assert.Null(root.PresentedViewController);

        UIManager.DisplayOKPopup("Done", "Saved", () => chosen = "OK");
        Choose(root, "OK");
        Assert.Equal("OK", chosen);
        int from = Mark();
        UIManager.LaunchDefaultBrowser("http://127.0.0.1:10311/help");
        // Opening the browser is seen in the log as an [open] line with the URL.
        Assert.Contains("[open] http://127.0.0.1:10311/help", Output(from));
    }

    [Fact]
    public void ScanButtonReadsTheVinSendsItToThePageAndCloses()
    {
        var main = Show(new MainViewController());
        Tap(main, "SCAN");
        Assert.IsType<BarcodeScannerViewController>(((UINavigationController)main.PresentedViewController).TopViewController);
        int from = Mark();
        // Host.Camera is invoked like a delegate with the scanned text. The page must then get
        // sendVIN with that text, the scanner must be dismissed, and Host.Camera must be cleared.
        Host.Camera("1FTFW1ET5DFC10312");
        Assert.Contains("new CustomEvent('sendVIN', { detail: '1FTFW1ET5DFC10312' })", Output(from));
        Assert.Null(main.PresentedViewController);
        Assert.Null(Host.Camera);
    }

    [Fact]
    public void ScannerTimeoutOffersRetryThatScansAgain()
    {
        var main = Show(new MainViewController());
        Tap(main, "SCAN");
        var scanner = main.PresentedViewController;
        // The scanner presents an alert on its own controller when decoding times out, and
        // choosing retry must arm the camera again.
        Poll.Until(() => scanner.PresentedViewController != null);
        Choose(scanner, Globals.StatusDecodeNoInternetRetry);
        int from = Mark();
        Host.Camera("1FTFW1ET5DFC10312");
        Assert.Contains("sendVIN", Output(from));
    }

    [Fact]
    public void TakePictureHandsThePhotoBackAndClosesThePicker()
    {
        var root = Show(new UIViewController());
        NSDictionary photo = null;
        // The picker must use the camera source. Finishing it hands the exact same dictionary to
        // the callback and dismisses the picker.
        CameraController.TakePicture(root, info => photo = info);
        var picker = (UIImagePickerController)root.PresentedViewController;
        Assert.Equal(UIImagePickerControllerSourceType.Camera, picker.SourceType);
        var taken = new NSDictionary(UIImagePickerController.OriginalImage, UIImage.FromFile("car.jpg"));
        picker.Delegate.FinishedPickingMedia(picker, taken);
        Assert.Same(taken, photo);
        Assert.Null(root.PresentedViewController);
    }

    [Fact]
    public void NetworkLossTakesTheMonitoredPageOfflineAndItsReturnBringsItBack()
    {
        NetworkManager.StartMonitoring();
        int changes = 0;
        EventHandler counted = (s, e) => changes++;
        NetworkManager.NetworkStatusChanged += counted;
        var page = Show(new MainViewController()).PageContainer.Controllers[0];
        try
        {
            // Worked example: there are three changes here but only two status changes, carrier
            // data and then not connected, because the repeated flags leave the status as it was.
            // The handler therefore counts 2.
            NetworkReachability.Change(NetworkReachabilityFlags.Reachable | NetworkReachabilityFlags.IsWWAN);
            Assert.Equal(NetworkStatus.ConnectedViaCarrierDataNetwork, NetworkManager.CurrentStatus);
            NetworkReachability.Change(NetworkReachabilityFlags.Reachable | NetworkReachabilityFlags.ConnectionRequired);
            NetworkReachability.Change(NetworkReachabilityFlags.Reachable | NetworkReachabilityFlags.ConnectionRequired);
            Assert.Equal(NetworkStatus.NotConnected, NetworkManager.CurrentStatus);
            Assert.Equal(2, changes);
            Assert.False(Global.NetworkAvailable);
            // Losing the network removes the page's web view, and regaining it puts the web view
            // back.
            Assert.Null(WebViewOf(page));

            NetworkReachability.Change(NetworkReachabilityFlags.Reachable);
            Assert.True(Global.NetworkAvailable);
            Assert.NotNull(WebViewOf(page));
        }
        finally
        {
            NetworkManager.NetworkStatusChanged -= counted;
            // Handler removal and reachability reset happen in finally so later tests run with the
            // network available and this counter detached.
            NetworkReachability.Change(NetworkReachabilityFlags.Reachable);
        }
    }

    [Fact]
    public void NoInternetScreenWhenTheOfflinePageIsMissingToo()
    {
        string offline = Documents("webviewresources/offline.html");
        // With offline.html moved away, a load error must present the image screen instead. The
        // file is moved back in finally for the other tests.
        File.Move(offline, offline + ".moved");
        try
        {
            var page = ShowPage(Global.sALDERELStartingURL);
            Follow(WebViewOf(page), "alderel-ad-action://handleLoadError");
            Poll.Until(() => page.PresentedViewController != null);
            Assert.IsType<ImageViewController>(page.PresentedViewController);
        }
        finally { File.Move(offline + ".moved", offline); }
    }

    [Fact]
    public void MirrorTrackingEndFreesItsPortAndStartResumesAtTheScreenServer()
    {
        var webView = WebViewOf(ShowPage(Global.sALDERELStartingURL));
        Follow(webView, "alderel-ad-action://sendMirrorTracking");
        // While tracking, the app holds the mirror local port, so binding it again throws
        // SocketException. Ending tracking frees the port, which the new client then proves.
        Assert.Throws<SocketException>(() => new UdpClient(Globals.MirrorLocalPort));
        Follow(webView, "alderel-ad-action://endMirrorTracking");
        new UdpClient(Globals.MirrorLocalPort).Dispose();

        // With a mirror server listening on the configured ports, starting tracking must deliver a
        // Resume message to it.
        using (var screen = new StandIn("MirrorServer", "10312 10313 10314"))
        {
            Follow(webView, "alderel-ad-action://sendMirrorTracking");
            Poll.Until(() => screen.Text.Contains("Resume"));
            Assert.Contains("\"Resume\"", screen.Text);
            Follow(webView, "alderel-ad-action://endMirrorTracking");
        }
    }

    static void Follow(WKWebView webView, string url)
    {
        // The policy starts as Allow, so if the delegate never calls back the assertion fails.
        // Every bridge URL must be cancelled, not navigated to.
        var policy = WKNavigationActionPolicy.Allow;
        webView.NavigationDelegate.DecidePolicy(webView, new WKNavigationAction(new NSUrlRequest(new NSUrl(url))), p => policy = p);
        Assert.Equal(WKNavigationActionPolicy.Cancel, policy);
    }
}
