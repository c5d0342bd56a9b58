// Stand-in for the Unity engine's web and asset bundle side: WWW (a real HTTP GET; host names in
// the host map are sent as plain http to this machine), and AssetBundle in a plain-text format:
// "scene NAME" for a scene it holds, "bundle NAME DEPENDENCY..." in the manifest bundle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        internal static readonly Dictionary<string, string> sHostMap = new Dictionary<string, string>();

        readonly Task mTask;
        byte[] mBytes = new byte[0];
        string mError;
        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            mTask = Fetch(url);
            Engine.Requests.Add(mTask);
        }

        async Task Fetch(string address)
        {
            try
            {
                Uri uri = new Uri(address);
                if (sHostMap.TryGetValue(uri.Host, out string local)) uri = new Uri("http://" + local + uri.PathAndQuery);
                using (HttpResponseMessage response = await sClient.GetAsync(uri))
                {
                    mBytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { mError = e.Message; }
        }

        public bool isDone { get { return mTask.IsCompleted; } }
        /// <summary>
        /// Only 0 or 1, unlike Unity, where progress rises as the download arrives.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? mError : null; } }
        public byte[] bytes { get { return mBytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(mBytes); } }
        public string data { get { return text; } }
        public Texture2D texture
        {
            get { Texture2D t = Texture2D.FromPng(mBytes); t.name = url.Split('/').Last(); return t; }
        }
        public AssetBundle assetBundle { get { return AssetBundle.Parse(url.Split('/').Last(), text); } }
    }

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> sLoaded = new List<AssetBundle>();
        readonly List<string> mScenes = new List<string>();
        readonly Dictionary<string, string[]> mDependencies = new Dictionary<string, string[]>();

        internal static void UnloadAll() { sLoaded.Clear(); }

        internal static bool HoldsScene(string scene) { return sLoaded.Any(b => b.mScenes.Contains(scene)); }

        /// <summary>Null when the data is not a bundle, or a bundle of that name is loaded already.</summary>
        internal static AssetBundle Parse(string bundleName, string text)
        {
            if (sLoaded.Any(b => b.name == bundleName))
            {
                Debug.LogError("The AssetBundle '" + bundleName + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            AssetBundle bundle = new AssetBundle { name = bundleName };
            foreach (string[] entry in text.Split('\n').Select(l => l.Split(new[] { ' ', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries)).Where(e => e.Length > 0))
            {
                if (entry[0] == "scene" && entry.Length == 2) bundle.mScenes.Add(entry[1]);
                else if (entry[0] == "bundle" && entry.Length >= 2) bundle.mDependencies[entry[1]] = entry.Skip(2).ToArray();
                else return null;
            }
            sLoaded.Add(bundle);
            return bundle;
        }

        public AssetBundleRequest LoadAssetAsync(string assetName, Type type)
        {
            // The type is ignored, and only the name AssetBundleManifest in a bundle with bundle
            // lines gives an asset, unlike Unity, which loads any asset the bundle holds of that
            // name and type.
            Object asset = assetName == "AssetBundleManifest" && mDependencies.Count > 0 ? new AssetBundleManifest(mDependencies) : null;
            return new AssetBundleRequest { asset = asset, isDone = true };
        }

        /// <summary>
        /// The argument is ignored and only the bundle's loaded entry is dropped, unlike Unity,
        /// where true also destroys the objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            sLoaded.Remove(this);
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> mDependencies;
        internal AssetBundleManifest(Dictionary<string, string[]> dependencies) { mDependencies = dependencies; }

        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            void Add(string bundle)
            {
                if (!mDependencies.TryGetValue(bundle, out string[] direct)) return;
                foreach (string d in direct.Where(d => !all.Contains(d))) { all.Add(d); Add(d); }
            }
            Add(assetBundleName);
            return all.ToArray();
        }
    }
}
