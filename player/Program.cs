// The start: `--server` also starts the server replacement (stubs/server) on AR_SERVER_PORT
// (8765 unless set) and maps the app's host names to it. Then the app starts and the player
// reads its commands from standard input, one a line.
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        Func<string, string> setting = Environment.GetEnvironmentVariable;
        ServerStandIn server = null;
        if (Array.IndexOf(args, "--server") >= 0)
        {
            int port = int.Parse(setting("AR_SERVER_PORT") ?? "8765");
            server = new ServerStandIn(Path.Combine(AppContext.BaseDirectory, "data"), port, Path.Combine(AppContext.BaseDirectory, "server-requests.log"));
            string hosts = "www.arcatalog.example=127.0.0.1:" + port + ",www.catalog-service.example=127.0.0.1:" + port;
            setting = name => name == "AR_HOSTS" ? Environment.GetEnvironmentVariable(name) ?? hosts : Environment.GetEnvironmentVariable(name);
            Console.WriteLine("server replacement on 127.0.0.1:" + port + ", log " + server.LogPath);
        }
        Player.Configure(setting);
        Player.Boot();
        string line;
        while ((line = Console.ReadLine()) != null) Player.Run(line);
        server?.Dispose();
    }
}
