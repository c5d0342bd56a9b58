/*
 * Keeps downloaded bundles in static dictionaries keyed by bundle name and shared by every call.
 * Initialize creates the driving component if none is found, and starts the platform manifest
 * download with its operation. Other loads need the manifest to have been set through
 * AssetBundleManifestObject. Each frame, Update moves finished downloads into the loaded or error
 * tables, then polls the queued operations, which read those tables through GetLoadedAssetBundle.
 * Loading an already loaded bundle raises its count, unloading lowers it, and the bundle is freed
 * at zero.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Downloads asset bundles from the base URL, keeps them with their reference count and loads a
/// bundle's dependencies, read from the manifest, first. Its component, on a GameObject named
/// "AssetBundleManager", drives the downloads and the load operations each frame.
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// Bundle names are appended with no separator, so a base of "/data/bundles/" and the name
    /// "Android" give "/data/bundles/Android".
    /// </summary>
    static string m_BaseDownloadingURL = "";
    /// <summary>
    /// Stays null until it is assigned, and while it is null LoadAssetBundle refuses every load
    /// except the manifest's own.
    /// </summary>
    static AssetBundleManifest m_AssetBundleManifest = null;
    static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
    static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
    static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
    static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();
    static Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();
    /// <summary>
    /// The bundle whose download progress goes to LRCommon.LR_DOWNLOAD_PROGRESS.
    /// </summary>
    static string m_SceneBundleName;

    public static AssetBundleManifest AssetBundleManifestObject
    {
        set { m_AssetBundleManifest = value; }
    }

    public static void SetSourceAssetBundleURL(string absolutePath)
    {
        m_BaseDownloadingURL = absolutePath;
    }

    /// <summary>
    /// The manifest bundle is named after the platform, as the build writes it.
    /// </summary>
    public static string GetPlatformName()
    {
        // Every platform other than IPhonePlayer gets "Android".
        return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android";
    }

    public static AssetBundleLoadManifestOperation Initialize()
    {
        // Looking the object up by name keeps a repeated Initialize from adding a second
        // component.
        if (GameObject.Find("AssetBundleManager") == null)
        {
            new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
        }
        string manifestAssetBundleName = GetPlatformName();
        // The manifest flag skips the manifest check and the dependency lookup.
        LoadAssetBundle(manifestAssetBundleName, true);
        AssetBundleLoadManifestOperation operation = new AssetBundleLoadManifestOperation(manifestAssetBundleName, "AssetBundleManifest", typeof(AssetBundleManifest));
        m_InProgressOperations.Add(operation);
        return operation;
    }

    /// <summary>
    /// Null while the bundle or one of its dependencies is still downloading; error tells of a
    /// failed download.
    /// </summary>
    public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
    {
        // A recorded error wins: null is returned, and the message comes back in error.
        if (m_DownloadingErrors.TryGetValue(assetBundleName, out error))
        {
            return null;
        }

        LoadedAssetBundle bundle = null;
        m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
        if (bundle == null)
        {
            return null;
        }

        string[] dependencies = null;
        // A bundle with no recorded dependencies is ready on its own.
        if (!m_Dependencies.TryGetValue(assetBundleName, out dependencies))
        {
            return bundle;
        }
        foreach (string dependency in dependencies)
        {
            // A failed dependency returns the bundle with that dependency's message in error. A
            // dependency still downloading returns null.
            if (m_DownloadingErrors.TryGetValue(dependency, out error))
            {
                return bundle;
            }
            if (!m_LoadedAssetBundles.ContainsKey(dependency))
            {
                return null;
            }
        }
        return bundle;
    }

    static void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest = false)
    {
        if (!isLoadingAssetBundleManifest && m_AssetBundleManifest == null)
        {
            Debug.LogError("Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()");
            return;
        }

        // Dependencies are requested only on the first load of a bundle. A later load raises the
        // bundle's own count but not theirs.
        bool isAlreadyProcessed = LoadAssetBundleInternal(assetBundleName);
        if (!isAlreadyProcessed && !isLoadingAssetBundleManifest)
        {
            LoadDependencies(assetBundleName);
        }
    }

    /// <summary>
    /// True when the bundle is loaded already (its count goes up) or is downloading.
    /// </summary>
    static bool LoadAssetBundleInternal(string assetBundleName)
    {
        LoadedAssetBundle bundle = null;
        m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
        if (bundle != null)
        {
            bundle.m_ReferencedCount++;
            return true;
        }
        if (m_DownloadingWWWs.ContainsKey(assetBundleName))
        {
            return true;
        }
        // An earlier error for this name is cleared, so the new download can record its own
        // result.
        m_DownloadingErrors.Remove(assetBundleName);
        m_DownloadingWWWs.Add(assetBundleName, new WWW(m_BaseDownloadingURL + assetBundleName));
        return false;
    }

    static void LoadDependencies(string assetBundleName)
    {
        // An empty list records nothing, so GetLoadedAssetBundle then treats the bundle as ready
        // alone.
        string[] dependencies = m_AssetBundleManifest.GetAllDependencies(assetBundleName);
        if (dependencies.Length == 0)
        {
            return;
        }
        m_Dependencies[assetBundleName] = dependencies;
        foreach (string dependency in dependencies)
        {
            // Each dependency is downloaded, or has its count raised, without a manifest lookup of
            // its own.
            LoadAssetBundleInternal(dependency);
        }
    }

    public static void UnloadAssetBundle(string assetBundleName)
    {
        // Releases the bundle and each recorded dependency once, then forgets the list.
        UnloadAssetBundleInternal(assetBundleName);
        string[] dependencies = null;
        if (m_Dependencies.TryGetValue(assetBundleName, out dependencies))
        {
            foreach (string dependency in dependencies)
            {
                UnloadAssetBundleInternal(dependency);
            }
            m_Dependencies.Remove(assetBundleName);
        }
    }

    static void UnloadAssetBundleInternal(string assetBundleName)
    {
        string error;
        // A bundle with an error, or one still waiting on a dependency, comes back null and is
        // left untouched.
        LoadedAssetBundle bundle = GetLoadedAssetBundle(assetBundleName, out error);
        if (bundle == null)
        {
            return;
        }
        // At zero the bundle is unloaded with false, which keeps assets already loaded from it,
        // and its entry is removed.
        if (--bundle.m_ReferencedCount == 0)
        {
            bundle.m_AssetBundle.Unload(false);
            m_LoadedAssetBundles.Remove(assetBundleName);
        }
    }

    void Update()
    {
        // Finished keys are removed only after the loop, because changing a Dictionary while
        // enumerating it throws.
        List<string> finished = new List<string>();
        foreach (KeyValuePair<string, WWW> download in m_DownloadingWWWs)
        {
            WWW www = download.Value;
            // The scene bundle's download is what the loading screens show.
            if (download.Key == m_SceneBundleName)
            {
                LRCommon.LR_DOWNLOAD_PROGRESS = www.progress;
            }
            if (!www.isDone)
            {
                continue;
            }
            finished.Add(download.Key);
            // A failed download and a download that is not a valid bundle each record an error.
            // Only a success reaches the loaded table.
            if (!string.IsNullOrEmpty(www.error))
            {
                m_DownloadingErrors[download.Key] = string.Format("Failed downloading bundle {0} from {1}: {2}", download.Key, www.url, www.error);
                continue;
            }
            AssetBundle bundle = www.assetBundle;
            if (bundle == null)
            {
                m_DownloadingErrors[download.Key] = string.Format("{0} is not a valid asset bundle.", download.Key);
                continue;
            }
            m_LoadedAssetBundles[download.Key] = new LoadedAssetBundle(bundle);
        }
        foreach (string key in finished)
        {
            m_DownloadingWWWs.Remove(key);
        }

        // The index advances only when an operation is kept, so a removal does not skip the next
        // one.
        for (int i = 0; i < m_InProgressOperations.Count;)
        {
            if (!m_InProgressOperations[i].Update())
            {
                m_InProgressOperations.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
    {
        // The scene bundle is recorded and its progress reset to 0 before the download starts, so
        // the loading screens start from zero.
        m_SceneBundleName = assetBundleName;
        LRCommon.LR_DOWNLOAD_PROGRESS = 0.0f;
        LoadAssetBundle(assetBundleName);
        AssetBundleLoadOperation operation = new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);
        m_InProgressOperations.Add(operation);
        return operation;
    }
}
