// Stand-in for the app's web server: a small HTTP server on 127.0.0.1 that serves the files of
// its data folder by path, and records each request under /message/, /location/ and /purchase/
// (appends the decoded path to its log and answers OK).
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public class ServerStandIn : IDisposable
{
    readonly HttpListener mListener = new HttpListener();
    readonly string mDataFolder;
    public string LogPath { get; }

    public ServerStandIn(string dataFolder, int port, string logPath)
    {
        mDataFolder = Path.GetFullPath(dataFolder);
        LogPath = logPath;
        mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        mListener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (mListener.IsListening)
        {
            HttpListenerContext context;
            try { context = await mListener.GetContextAsync(); }
            catch (Exception) { return; }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
        byte[] body;
        if (path.StartsWith("/message/") || path.StartsWith("/location/") || path.StartsWith("/purchase/"))
        {
            lock (this) File.AppendAllText(LogPath, path + "\n");
            Console.WriteLine("server recorded: " + path);
            body = System.Text.Encoding.UTF8.GetBytes("OK");
        }
        else
        {
            string file = Path.GetFullPath(Path.Combine(mDataFolder, path.TrimStart('/')));
            if (file.StartsWith(mDataFolder + Path.DirectorySeparatorChar) && File.Exists(file))
            {
                body = File.ReadAllBytes(file);
            }
            else
            {
                context.Response.StatusCode = 404;
                body = System.Text.Encoding.UTF8.GetBytes("Not Found");
            }
        }
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    public void Dispose()
    {
        mListener.Stop();
        mListener.Close();
    }
}
