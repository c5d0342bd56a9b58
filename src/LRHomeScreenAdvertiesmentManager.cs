/*
 * Fetches a JSON array of banner image URLs, downloads each image into a sprite and shows them in
 * one UI Image that rotates on a timer and can be swiped. Start begins the URL request, and
 * ProcessUrlJson fills mUrls and starts GetAdvertiesmentImages. That loader shows the first banner
 * as soon as it loads and starts rotation five seconds after the last one. Rotation runs as a
 * relay: ChangeImageAutomatically clears mChanging when it finishes and Update starts the next
 * round. A failed download sets mIsError, which Update turns into a delayed refetch of the whole
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class LRHomeScreenAdvertiesmentManager : MonoBehaviour {
    
    public Image            mCurrentAdvertiesment;
    public GameObject       mAdveriesmentHolder;

    private int             mImageCount;
    private int             mCurrentImageIndex;

    private Sprite[]        mAdvertiesments;
    private JsonData        jsonUrls;
    private string[]        mUrls;

    public  Sprite          mNoInternet;

    private bool            mIsError;

    /// <summary>
    /// Minimum horizontal travel, in pixels, for a touch to count as a swipe. Start sets it as a
    /// fraction of screen width, e.g. 1080 * 0.1 = 108.
    /// </summary>
    private float           mMinSwipeDistX;
    private Vector2         mStartPos;
    public float            mSwipeSpeed = 0.1f;

    /// <summary>
    /// While true, Update will not start a rotation round. The rotation coroutine clears it when it
    /// finishes, and errors set it to keep rotation stopped. It starts true so nothing rotates
    /// before the banners load.
    /// </summary>
    bool mChanging = true;

    // Use this for initialization
    void Start () {
        mMinSwipeDistX = Screen.width * mSwipeSpeed;
        StartCoroutine(GetAdvertiesmentUrls());
    }

    /// <summary>
    /// Disabling stops every coroutine, the rotation too; it starts again here once every banner
    /// has loaded.
    /// </summary>
    void OnEnable()
    {
        // On the first enable this runs before Start, while mAdvertiesments is null, so the flag
        // stays true and GetAdvertiesmentImages starts the first round instead.
        mChanging = mAdvertiesments == null || System.Array.IndexOf(mAdvertiesments, null) >= 0;
    }

    // Update is called once per frame
    void Update () {

        // The error flag is cleared before the reload is started, so each failure queues one
        // ReloadIfNotLoaded. Swipes and rotation are skipped on that frame.
        if (mIsError == true)
        {
            mIsError = false;
            StartCoroutine(ReloadIfNotLoaded());
        }
        else
        {
            CheckForImageSliding();

            if (mChanging == false)
            {
                mChanging = true;
                StartCoroutine(ChangeImageAutomatically());
            }
        }
    }

    IEnumerator GetAdvertiesmentUrls()
    {
        string url = "https://www.arcatalog.example/get/0/promotions";

        WWW www = new WWW(url);
        yield return www;

        if (www.error == null)
        {
            ProcessUrlJson(www.data);
            mIsError = false;
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
            mIsError = true;
            mChanging = true;
            mCurrentAdvertiesment.sprite = mNoInternet;
        }
    }

    void ProcessUrlJson(string jsonString)
    {

        // The response must be a top-level JSON array, and each element's ToString becomes one
        // image URL. They stay in order, so index i of mUrls matches index i of mAdvertiesments.
        jsonUrls = JsonMapper.ToObject(jsonString);
        mImageCount = jsonUrls.Count;

        Debug.Log(jsonString);

        mUrls = new string[mImageCount];

        for (int i = 0; i < mImageCount; ++i)
        {
            string url = jsonUrls[i].ToString();

            mUrls[i] = url;
        }

        StartCoroutine(GetAdvertiesmentImages());
    }

    IEnumerator GetAdvertiesmentImages()
    {
        // Images load one after another, and slots not yet loaded stay null.
        mAdvertiesments = new Sprite[mImageCount];

        for (int i = 0; i < mImageCount; ++i)
        {
            WWW www = new WWW(mUrls[i]);
            yield return www;

            if (www.error == null)
            {
                // Each read of www.texture makes a new texture, so it is read once.
                Texture2D texture = www.texture;
                mAdvertiesments[i] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                mIsError = false;

                // The first banner is shown as soon as it arrives rather than after the rest.
                if (i == 0)
                {
                    SetFirstImage();
                }
            }
            else
            {
                mCurrentAdvertiesment.sprite = mNoInternet;
                mIsError = true;
                mChanging = true;
                // Update starts the reload, so this loader ends here.
                yield break;
            }
        }

        // This point is reached only after every download succeeded, since a failure leaves
        // through yield break. The first automatic change comes five seconds later.
        yield return new WaitForSeconds(5.0f);

        if (mIsError == true)
        {
            mCurrentAdvertiesment.sprite = mNoInternet;
        }
        else
        {
            StartCoroutine(ChangeImageAutomatically());
        }
    }

    /// <summary>
    /// Waits ten seconds, then repeats the whole sequence from the URL request. Another failure
    /// sets mIsError again, so retries continue every ten seconds until one succeeds.
    /// </summary>
    IEnumerator ReloadIfNotLoaded()
    {
        yield return new WaitForSeconds(10);
        StartCoroutine(GetAdvertiesmentUrls());
    }

    /// <summary>
    /// Compares only the horizontal positions at touch start and end. Y and z are zeroed before
    /// taking the length, so vertical movement is ignored.
    /// </summary>
    void CheckForImageSliding()
    {
        // Swipes wait until the banner list has been fetched.
        if (Input.touchCount == 1 && mAdvertiesments != null)
        {
            Touch touch = Input.touches[0];

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    mStartPos = touch.position;
                    break;

                    
                case TouchPhase.Ended:
                    Vector3 new_pos = new Vector3(touch.position.x, 0, 0);
                    Vector3 start_pos = new Vector3(mStartPos.x, 0, 0);

                    float swipeDistX = (new_pos - start_pos).magnitude;

                    if (swipeDistX > mMinSwipeDistX)
                    {
                        float swipeDirX = Mathf.Sign(touch.position.x - mStartPos.x);

                        // A swipe to the right shows the previous banner, wrapping from the first
                        // to the last. A swipe to the left shows the next one, wrapping from last
                        // to first. E.g. with 4 banners at index 0, a right swipe shows index 3.
                        if (swipeDirX > 0.0f)
                        {
                            if (mCurrentImageIndex > 0)
                            {
                                mCurrentAdvertiesment.sprite = mAdvertiesments[mCurrentImageIndex - 1];
                                --mCurrentImageIndex;
                            }
                            else if (mCurrentImageIndex == 0)
                            {
                                mCurrentAdvertiesment.sprite = mAdvertiesments[mImageCount - 1];
                                mCurrentImageIndex = mImageCount - 1;
                            }
                        }
                        else if (swipeDirX < 0.0f)
                        {
                            if (mCurrentImageIndex < mAdvertiesments.Length - 1)
                            {
                                mCurrentAdvertiesment.sprite = mAdvertiesments[mCurrentImageIndex + 1];
                                ++mCurrentImageIndex;
                            }
                            else
                            {
                                mCurrentAdvertiesment.sprite = mAdvertiesments[0];
                                mCurrentImageIndex = 0;
                            }
                        }
                    }
                    break;
            }
        }
    }

    void SetFirstImage()
    {
        mCurrentImageIndex = 0;
        mCurrentAdvertiesment.sprite = mAdvertiesments[0];
    }

    /// <summary>
    /// One rotation round: fade out for a second, advance the index with wrap-around, fade in and
    /// hold for six seconds. It then clears mChanging so Update starts the next round. E.g. with 3
    /// banners at index 2, the next one shown is index 0.
    /// </summary>
    IEnumerator ChangeImageAutomatically()
    {
        //Fade off first.
        mCurrentAdvertiesment.CrossFadeAlpha(0.0f, 1.0f, false);
        yield return new WaitForSeconds(1.0f);

        if (mCurrentImageIndex < mImageCount - 1)
        {
            mCurrentAdvertiesment.sprite = mAdvertiesments[mCurrentImageIndex + 1];
            ++mCurrentImageIndex;
        }
        else
        {
            mCurrentAdvertiesment.sprite = mAdvertiesments[0];
            mCurrentImageIndex = 0;
        }

        //Fade on.
        mCurrentAdvertiesment.CrossFadeAlpha(1.0f, 1.0f, false);

        yield return new WaitForSeconds(6.0f);

        mChanging = false;
    }
}
