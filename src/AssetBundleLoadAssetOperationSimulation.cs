/*
 * Defines the asset-load operation contract and a simulated version that holds an object given up
 * front. The simulated version reports done at once and returns false from Update, so nothing
 * polls it.
 */
using System;
using UnityEngine;

public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
{
    public abstract T GetAsset<T>() where T : UnityEngine.Object;

    protected AssetBundleLoadAssetOperation() { }
}

public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
{
    UnityEngine.Object m_SimulatedObject;

    public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
    {
        m_SimulatedObject = simulatedObject;
    }
    public override bool Update()
    {
        return false;
    }

    public override bool IsDone()
    {
        return true;
    }

    public override T GetAsset<T>()
    {
        // Uses 'as', so asking for a type that does not match returns null rather than throwing.
        return m_SimulatedObject as T;
    }
}
