using System;
using System.Drawing;
using System.IO;
using System.Linq;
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
using UIKit;
using WebKit;
using Xunit;

/// <summary>The app against the ALDEREL server stand-in, with its sandbox in a temporary folder.</summary>
public class ShellTests : IDisposable
{
    static readonly string Sandbox = Path.Combine(Path.GetTempPath(), "shell-tests-" + Environment.ProcessId);
    static readonly StandIn Server;

    static ShellTests()
    {
        Directory.CreateDirectory(Path.Combine(Sandbox, "Documents"));
        Environment.SetEnvironmentVariable("HOME", Sandbox);
        Environment.SetEnvironmentVariable("ALDEREL_SERVER", "127.0.0.1:10311");
        Server = new StandIn("ALDERELServer", "10311 " + Path.Combine(StandIn.Repo, "stubs/ALDERELServer/data"));
        AppDomain.CurrentDomain.ProcessExit += (s, e) => Server.Dispose();
        Global.InitializeApp();
        AppDelegate.SyncContent();
    }

    public void Dispose() { }

    static string Documents(string path) { return Path.Combine(Sandbox, "Documents", path); }

    static void WaitFor(string path)
    {
        for (int i = 0; i < 100 && !File.Exists(path); i++) Thread.Sleep(50);
        Assert.True(File.Exists(path), path);
    }

    [Fact]
    public void SyncWritesDataDatabaseResourcesAndAssets()
    {
        Assert.Contains("Aldra", File.ReadAllText(Documents("brands.json")));
        Assert.Equal(2, ALDERELData.FromDB().Brands.Count);
        Assert.True(File.Exists(Documents("webviewresources/offline.html")));
        WaitFor(Documents("offline/1_ALD/Logos/ald.png"));
        WaitFor(Documents("offline/1_ALD/Models/10_SED/sedan.jpg"));
        Assert.False(File.Exists(Documents("offline/2_BRV/Models/20_PCK/missing.jpg")));
    }

    [Fact]
    public void FranchiseModeWritesKioskFilesAndVehicleLists()
    {
        Directory.CreateDirectory(Documents("offline/Consistent/spring_a"));
        File.WriteAllText(Documents("offline/Consistent/spring_a/ThumbnailA_red.jpg"), "x");
        File.WriteAllText(Documents("offline/Consistent/spring_ThumbnailA.jpg"), "x");

        new WebViewController("http://127.0.0.1:10311/", false, false, false, false, new Size(320, 480)).SwitchToFranchiseMode("\"A\"");

        Assert.Equal("Kiosk", Global.Mode);
        string store = Global.FileManager.AppSupportDirectory + "/";
        Assert.Contains("/Consistent/spring_ThumbnailA.jpg", File.ReadAllText(store + Globals.ConsistentThumbnailSetAFilenameForKiosk));
        Assert.Contains("nonexistingfile", File.ReadAllText(store + Globals.GlobalsFilenameForKiosk));
        var list = (VehicleListOrder)new XmlSerializer(typeof(VehicleListOrder)).Deserialize(new StringReader(File.ReadAllText(store + Globals.VehicleListFilenameForKiosk + "_a")));
        Assert.Equal("ThumbnailA_red", list.Items.Single().License);
        Assert.EndsWith("VideoA_red.jpg", list.Items.Single().videoClipPath);
        Assert.Empty(((VehicleListOrder)new XmlSerializer(typeof(VehicleListOrder)).Deserialize(new StringReader(File.ReadAllText(store + Globals.VehicleListFilenameForKiosk + "_b")))).Items);

        Global.FileManager.ResetKiosk();
        Assert.False(File.Exists(store + Globals.GlobalsFilenameForKiosk));
    }

    [Fact]
    public void UpdateScreenOnlyForANewerVersion()
    {
        var root = new UIViewController();
        Assert.True(AppDelegate.CheckForUpdate(root));
        var update = (DownloadUpdateController)((UINavigationController)root.PresentedViewController).TopViewController;
        Assert.Equal(Globals.UpdateURL, update.UpdateURL);

        root.DismissViewController(false, null);
        float version = Global.APPVERSION;
        Global.APPVERSION = 4.3f;
        try { Assert.False(AppDelegate.CheckForUpdate(root)); }
        finally { Global.APPVERSION = version; }
        Assert.Null(root.PresentedViewController);
    }

    [Fact]
    public void CopyFolderFromBundleGoesToLibraryEmbedded()
    {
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
        using (var f = File.Create(big)) f.SetLength(1000000001);
        File.WriteAllText(logo, "logo");

        new ALDERELContentManager(Global.ALDERELServiceURL);

        Assert.False(File.Exists(big));
        Assert.True(File.Exists(logo));
    }

    [Fact]
    public void ParseURLActionTakesTheLongestActionAndTheUrlValue()
    {
        URLParsers.ParseURLAction("alderel-ad-action://reloadCurrentCustomerDLPhoto?url=p.jpg", out string action, out string param);
        Assert.Equal(("reloadCurrentCustomerDLPhoto", "p.jpg"), (action, param));
        URLParsers.ParseURLAction("alderel-ad-action://switchToKioskMode", out action, out param);
        Assert.Equal(("switchToKioskMode", ""), (action, param));
        URLParsers.ParseURLAction("alderel-ad-action://nothing", out action, out param);
        Assert.Null(action);
    }

    [Fact]
    public void BridgeLinkRunsTheActionWithEscapedValueAndShowsUnknownOnes()
    {
        var window = new UIWindow(UIScreen.MainScreen.Bounds) { RootViewController = new UIViewController() };
        window.MakeKeyAndVisible();
        var controller = new WebViewController("http://127.0.0.1:10311/mobile/braroren/prod/ish/#/login", false, false, false, false, new Size(320, 480));
        window.RootViewController.View.AddSubview(controller.View);
        var webView = controller.View.Subviews.OfType<WKWebView>().Single();
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            Follow(webView, "alderel-ad-action://sendVIN?url=a'b\\c");
            Follow(webView, "alderel-ad-action://unknownThing");
        }
        finally { Console.SetOut(console); }

        Assert.Contains("new CustomEvent('sendVIN', { detail: 'a\\'b\\\\c' })", output.ToString());
        Assert.Equal("alderel-ad-action://unknownThing", window.RootViewController.PresentedViewController.Title);
    }

    static void Follow(WKWebView webView, string url)
    {
        var policy = WKNavigationActionPolicy.Allow;
        webView.NavigationDelegate.DecidePolicy(webView, new WKNavigationAction(new NSUrlRequest(new NSUrl(url))), p => policy = p);
        Assert.Equal(WKNavigationActionPolicy.Cancel, policy);
    }
}
