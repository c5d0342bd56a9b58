/*
 * The base load operation is also an IEnumerator, so a coroutine can yield on it. MoveNext
 * continues until IsDone is true, and Current is always null. The level simulation finishes at
 * once.
 */
using System.Collections;
using UnityEngine;

public abstract class AssetBundleLoadOperation : IEnumerator
{
    public abstract bool Update();

    public abstract bool IsDone();

    protected AssetBundleLoadOperation() { }

    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        return !IsDone();
    }

    public void Reset()
    {
    }
}

public class AssetBundleLoadLevelSimulationOperation : AssetBundleLoadOperation
{
    public AssetBundleLoadLevelSimulationOperation()
    {
    }
    public override bool Update()
    {
        return false;
    }

    public override bool IsDone()
    {
        return true;
    }
}
