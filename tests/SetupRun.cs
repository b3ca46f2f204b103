using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

// Starts the built setup as the README does: from a fresh copy of its setup folder, under Mono with
// MONO_IOMAP=all and stubs/ on PATH, in a session of its own so that all it starts can be ended.
// Before and after, the server folder /test, the Desktop shortcut and /karibu-setup.lnk are removed.
sealed class SetupRun : IDisposable
{
    public const string Server = "/test";
    public static readonly string Shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Karibu Client.lnk");
    static readonly string Built = AppDomain.CurrentDomain.BaseDirectory.Replace("/tests/bin/", "/bin/");
    static readonly string Stubs = Built.Substring(0, Built.IndexOf("/bin/")) + "/stubs";

    public readonly string Folder = Path.Combine(Path.GetTempPath(), "karibu-" + Guid.NewGuid().ToString("N"));
    readonly StringBuilder output = new StringBuilder();
    Process process;

    public SetupRun()
    {
        Clean();
        Run("cp", "-a " + Built + " " + Folder);
    }

    /// Lays out a server folder with the xampp.exe stand-in, with the app in it when withApp.
    public void InstallServer(bool withApp)
    {
        Run(Folder + "/xampp.exe", "--prefix " + Server);
        if (withApp)
        {
            Directory.CreateDirectory(Server + "/htdocs/karibu-pms-lite");
        }
    }

    public void Start(string user = null)
    {
        string mono = "mono KaribuSetup.exe";
        var start = new ProcessStartInfo("setsid", user == null ? mono : "runuser -u " + user + " -- " + mono)
        {
            WorkingDirectory = Folder,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        start.EnvironmentVariables["PATH"] = Stubs + ":" + start.EnvironmentVariables["PATH"];
        process = new Process { StartInfo = start };
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public string Output
    {
        get { lock (output) return output.ToString(); }
    }

    /// Waits until the console shows text the given number of times.
    public bool WaitFor(string text, int seconds, int times = 1)
    {
        for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
        {
            if (Output.Split(new[] { text }, StringSplitOptions.None).Length > times)
            {
                return true;
            }
        }
        return false;
    }

    public bool Exited(int seconds, out int exitCode)
    {
        bool exited = process.WaitForExit(seconds * 1000);
        exitCode = exited ? process.ExitCode : -1;
        return exited;
    }

    /// Clicks a point of the screen; the form is centred on the 1024x768 Xvfb screen.
    public static void Click(int x, int y)
    {
        Thread.Sleep(1000);
        Run("xdotool", "mousemove " + x + " " + y + " click 1");
    }

    /// Waits up to 10 s for a window with this title; false when none appears.
    public static bool WindowShown(string title)
    {
        return Run("timeout", "10 xdotool search --sync --onlyvisible --name " + title) == 0;
    }

    public static int Run(string program, string arguments)
    {
        var started = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false });
        started.WaitForExit();
        return started.ExitCode;
    }

    static void Clean()
    {
        if (File.Exists(Server + "/xampp_stop.exe"))
        {
            Run(Server + "/xampp_stop.exe", "");
        }
        Run("rm", "-rf " + Server + " /karibu-setup.lnk \"" + Shortcut + "\"");
    }

    public void Dispose()
    {
        if (process != null)
        {
            Run("kill", "-KILL -- -" + process.Id);
        }
        Clean();
        Directory.Delete(Folder, true);
    }
}
