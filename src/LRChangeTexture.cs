/*
 * Swaps a shared material's main texture for one chosen by index from mTextures.
 */
using UnityEngine;

public class LRChangeTexture : MonoBehaviour
{
    public Material mMaterial;
    public Texture[] mTextures;

    public void ChangeTexture(int tex_id)
    {
        mMaterial.mainTexture = mTextures[tex_id];
    }
}
