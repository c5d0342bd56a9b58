using UnityEngine;
using System.Collections;

public class BaseLoader : MonoBehaviour {

    /// <summary>
    /// Sets up AssetBundleManager for baseUrl and waits until its manifest is loaded.
    /// </summary>
    protected IEnumerator Initialize(string baseUrl)
    {
        AssetBundleManager.SetSourceAssetBundleURL(baseUrl);
        AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize();
        if (request != null)
        {
            yield return StartCoroutine(request);
        }
    }

    /// <summary>
    /// Waits until the level is loaded from its bundle.
    /// </summary>
    protected IEnumerator LoadLevel(string assetBundleName, string levelName, bool isAdditive)
    {
        AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(assetBundleName, levelName, isAdditive);
        if (request == null)
        {
            yield break;
        }
        yield return StartCoroutine(request);
    }
}
