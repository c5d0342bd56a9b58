// Stand-in for the Unity engine's platform side: Application, Screen, Input (touches, device
// orientation, location), PlayerPrefs (kept in a file) and AndroidJavaClass (no Java VM here).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer, Android, IPhonePlayer }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public static class Application
    {
        internal static string sPersistentDataPath = Path.Combine(Path.GetTempPath(), "arcatalog-data");
        /// <summary>
        /// Android unless changed, and platform reports this field, unlike Unity, where
        /// Application.platform reports the platform the player actually runs on.
        /// </summary>
        internal static RuntimePlatform sPlatform = RuntimePlatform.Android;

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(sPersistentDataPath); return sPersistentDataPath; }
        }
        public static RuntimePlatform platform { get { return sPlatform; } }

        /// <summary>There is no browser here: the URL is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        /// <summary>Writes a blank PNG placeholder of the screen's size into persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), BlankPng(Screen.width, Screen.height));
        }

        public static AsyncOperation LoadLevelAsync(string name) { return Engine.QueueLoad(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueLoad(name, true); }

        static byte[] BlankPng(int width, int height)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            header.Write(BigEndian(width)); header.Write(BigEndian(height));
            header.Write(new byte[] { 8, 0, 0, 0, 0 }); // 8-bit grayscale
            Chunk(png, "IHDR", header.ToArray());
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                for (int y = 0; y < height; y++) z.Write(new byte[width + 1]);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] typed = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            png.Write(BigEndian(data.Length)); png.Write(typed); png.Write(BigEndian((int)~crc));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width, height and orientation are fixed values that any code can assign, unlike Unity,
        /// where Screen.width and Screen.height are read-only and report the real display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position, deltaPosition;
        public int tapCount;
    }

    public struct LocationInfo
    {
        public float latitude, longitude;
    }

    public class LocationService
    {
        internal bool mEnabled = true;
        internal LocationInfo mData;
        bool mStarting;
        public bool isEnabledByUser { get { return mEnabled; } }
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get { return mData; } }
        public void Start() { status = LocationServiceStatus.Initializing; mStarting = true; }
        public void Stop() { status = LocationServiceStatus.Stopped; mStarting = false; }

        /// <summary>The service answers one frame after it is started.</summary>
        internal void Tick()
        {
            if (status == LocationServiceStatus.Initializing && !mStarting) status = LocationServiceStatus.Running;
            mStarting = false;
        }
    }

    public static class Input
    {
        internal static Touch[] sNextTouches = new Touch[0];
        static Touch[] sTouches = new Touch[0];
        /// <summary>
        /// A plain field that any code can set, unlike Unity's read-only Input.deviceOrientation,
        /// which follows the device's sensors.
        /// </summary>
        public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;
        public static readonly LocationService location = new LocationService();

        public static Touch[] touches { get { return sTouches; } }
        public static int touchCount { get { return sTouches.Length; } }
        public static Touch GetTouch(int index) { return sTouches[index]; }

        /// <summary>
        /// Queued touches become the current touches for exactly one frame and the queue is
        /// emptied, so a touch must be queued again to show next frame, unlike Unity, where a
        /// finger held down keeps reporting a touch each frame.
        /// </summary>
        internal static void BeginFrame()
        {
            sTouches = sNextTouches;
            sNextTouches = new Touch[0];
            location.Tick();
        }

        internal static void ResetTouches() { sTouches = new Touch[0]; }
    }

    /// <summary>Strings kept in a file in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string File_ { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Load()
        {
            if (!File.Exists(File_)) return new Dictionary<string, string>();
            return File.ReadAllLines(File_).Select(l => l.Split('\t')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Load().TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            var prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(File_, prefs.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    /// <summary>
    /// Every method throws InvalidOperationException, unlike Unity, which reaches the Java object
    /// through JNI.
    /// </summary>
    public class AndroidJavaObject
    {
        public T GetStatic<T>(string field) { throw new InvalidOperationException("no Java VM"); }
        public void Call(string method, params object[] args) { throw new InvalidOperationException("no Java VM"); }
    }

    /// <summary>There is no Java VM here: creating one throws, as the callers expect and catch.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw new InvalidOperationException("no Java VM: " + className); }
    }
}
