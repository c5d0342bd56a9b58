/*
 * Once the underlying request is done, the AssetBundleManifest is stored on AssetBundleManager and
 * Update returns false to end updating. Until then it returns true.
 */
using UnityEngine;

public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
{
    public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type)
    : base(bundleName, assetName, type)
    {
    }

    public override bool Update()
    {
        base.Update();

        if (m_Request != null && m_Request.isDone)
        {
            AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
            return false;
        }
        return true;
    }
}
