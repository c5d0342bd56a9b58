/*
 * Two load operations that AssetBundleManager polls each frame. Update returns true while the
 * bundle is not ready. Once GetLoadedAssetBundle hands back the bundle, Update starts the asset or
 * level request and returns false, and the manager then drops the operation from its list. After
 * that, IsDone reports the request's progress. A download error recorded before any request
 * started makes IsDone true with nothing loaded.
 */
using UnityEngine;

/// <summary>
/// Loads an asset once its bundle is loaded.
/// </summary>
public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
{
    protected string m_AssetBundleName;
    protected string m_AssetName;
    protected string m_DownloadingError;
    protected System.Type m_Type;
    protected AssetBundleRequest m_Request = null;

    public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
    {
        m_AssetBundleName = bundleName;
        m_AssetName = assetName;
        m_Type = type;
    }

    public override T GetAsset<T>()
    {
        // Null until the request has finished. The as-cast also gives null when the loaded asset
        // is not a T.
        if (m_Request != null && m_Request.isDone)
        {
            return m_Request.asset as T;
        }
        return null;
    }

    /// <summary>
    /// Returns true while the bundle is still on its way.
    /// </summary>
    public override bool Update()
    {
        // Once the request exists, false tells the manager to stop polling this operation.
        if (m_Request != null)
        {
            return false;
        }

        // The error is refreshed on every poll, and IsDone reads it.
        LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
        if (bundle != null)
        {
            // The request starts here, at most once, because later polls return early.
            m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
            return false;
        }
        return true;
    }

    public override bool IsDone()
    {
        // A failed download ends the operation with no asset.
        if (m_Request == null && m_DownloadingError != null)
        {
            Debug.LogError(m_DownloadingError);
            return true;
        }
        // With no error and no request yet, the operation is not done.
        return m_Request != null && m_Request.isDone;
    }
}

/// <summary>
/// Loads the level with Application.LoadLevel(Additive)Async once its bundle is loaded.
/// </summary>
public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
{
    protected string m_AssetBundleName;
    protected string m_LevelName;
    protected bool m_IsAdditive;
    protected string m_DownloadingError;
    protected AsyncOperation m_Request;

    public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool isAdditive)
    {
        m_AssetBundleName = assetbundleName;
        m_LevelName = levelName;
        m_IsAdditive = isAdditive;
    }

    public override bool Update()
    {
        if (m_Request != null)
        {
            return false;
        }

        LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
        if (bundle != null)
        {
            // A null result from the level load is turned into an error message, and IsDone then
            // ends the operation.
            m_Request = m_IsAdditive ? Application.LoadLevelAdditiveAsync(m_LevelName) : Application.LoadLevelAsync(m_LevelName);
            if (m_Request == null)
            {
                m_DownloadingError = "Level " + m_LevelName + " is not in " + m_AssetBundleName;
            }
            return false;
        }
        return true;
    }

    public override bool IsDone()
    {
        if (m_Request == null && m_DownloadingError != null)
        {
            Debug.LogError(m_DownloadingError);
            return true;
        }
        return m_Request != null && m_Request.isDone;
    }
}
