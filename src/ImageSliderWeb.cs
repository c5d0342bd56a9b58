using UnityEngine;

public class ImageSliderWeb : MonoBehaviour
{

    /// <summary>
    /// The URLs are only stored here. Nothing in this class loads them.
    /// </summary>
    public string[] mImageUrls;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
