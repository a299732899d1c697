using System;
using System.Diagnostics;
using System.IO;

/// <summary>Starts a stand-in server from the test's output folder and stops it when disposed.</summary>
public sealed class StandIn : IDisposable
{
    public static readonly string Repo = FindRepo();
    readonly Process process;
    public readonly System.Text.StringBuilder Output = new System.Text.StringBuilder();

    public StandIn(string name, string args)
    {
        process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, name + ".dll") + " " + args) { RedirectStandardOutput = true });
        process.OutputDataReceived += (s, e) => { lock (Output) Output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        while (!Text.Contains("127.0.0.1")) System.Threading.Thread.Sleep(50);
    }

    public string Text { get { lock (Output) return Output.ToString(); } }

    public void Dispose() { process.Kill(); }

    static string FindRepo()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Shell.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}

public static class Poll
{
    /// <summary>Waits up to five seconds for the condition; the caller asserts what it needs afterwards.</summary>
    public static void Until(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++) System.Threading.Thread.Sleep(50);
    }
}
