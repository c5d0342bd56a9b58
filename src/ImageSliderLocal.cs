/*
 * Shows one sprite from mImages on this object's Image and reports the shown index and the array
 * size, so a caller can step through the images.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ImageSliderLocal : MonoBehaviour
{
    public Sprite[] mImages;
    private int mCurrentIndex;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetImage(int imgIndex)
    {
        mCurrentIndex = imgIndex;
        // imgIndex must lie in 0..mImages.Length-1.
        gameObject.GetComponent<Image>().sprite = mImages[imgIndex];
    }

    public int GetCurrentIndex()
    {
        return mCurrentIndex;
    }

    public int GetArraySize()
    {
        return mImages.Length;
    }
}
