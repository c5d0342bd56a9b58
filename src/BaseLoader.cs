using UnityEngine;
using System.Collections;

public class BaseLoader : MonoBehaviour {

    /// <summary>
    /// Sets up AssetBundleManager for baseUrl and waits until its manifest is loaded.
    /// </summary>
    protected IEnumerator Initialize(string baseUrl)
    {
        AssetBundleManager.SetSourceAssetBundleURL(baseUrl);
        yield return StartCoroutine(AssetBundleManager.Initialize());
    }

    /// <summary>
    /// Waits until the level is loaded from its bundle.
    /// </summary>
    protected IEnumerator LoadLevel(string assetBundleName, string levelName, bool isAdditive)
    {
        yield return StartCoroutine(AssetBundleManager.LoadLevelAsync(assetBundleName, levelName, isAdditive));
    }
}
