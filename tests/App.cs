using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The engine's state is static, as Unity's is: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The player's app with its own server replacement (a copy of the sample data, on a free
/// port) and its own persistent data folder; the app's log is captured.</summary>
public sealed class App : IDisposable
{
    static readonly TextWriter sConsole = Console.Out;
    readonly StringWriter mOut = new StringWriter();
    public ServerStandIn Server { get; private set; }
    public string ServerData { get; }
    public string Persistent { get; }

    public App(string platform = "Android", string location = "6.9271,79.8612", Action<string> editServerData = null, string persistent = null)
    {
        ServerData = Temp();
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(ServerData, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        editServerData?.Invoke(ServerData);
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Server = new ServerStandIn(ServerData, port, Path.Combine(ServerData, "requests.log"));
        Persistent = persistent ?? Temp();
        var settings = new Dictionary<string, string>
        {
            ["AR_DATA"] = Persistent, ["AR_PLATFORM"] = platform, ["AR_LOCATION"] = location,
            ["AR_HOSTS"] = "www.arcatalog.example=127.0.0.1:" + port + ",www.catalog-service.example=127.0.0.1:" + port,
        };
        Console.SetOut(mOut);
        Player.Configure(name => settings.GetValueOrDefault(name));
        Player.Boot();
    }

    static string Temp()
    {
        string folder = Path.Combine(Path.GetTempPath(), "arcatalog-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static string Picture(string name) { return Path.Combine(AppContext.BaseDirectory, "pictures", name + ".pgm"); }

    /// <summary>Runs the player's commands and gives what the app logged meanwhile.</summary>
    public string Run(params string[] commands)
    {
        int from = mOut.GetStringBuilder().Length;
        foreach (string command in commands) Player.Run(command);
        return mOut.ToString().Substring(from);
    }

    public string Show() { return Player.Show(); }

    /// <summary>The shown line of the first active object of that name, or null.</summary>
    public string Line(string name)
    {
        return Show().Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l == name || l.StartsWith(name + "  "));
    }

    /// <summary>Scans a picture on the ScanningQR screen and lets the scene load.</summary>
    public string Scan(string picture)
    {
        return Run("wait 1", "press ScreenManager ReloadScreen ScanningQR", "camera " + Picture(picture), "wait 3", "camera none");
    }

    public string[] Recorded
    {
        get { string log = Path.Combine(ServerData, "requests.log"); return File.Exists(log) ? File.ReadAllLines(log) : new string[0]; }
    }

    public void StopServer() { Server.Dispose(); Server = null; }

    public void Dispose()
    {
        Server?.Dispose();
        Console.SetOut(sConsole);
    }
}
