/*
 * Drives a touch image viewer. A one-finger horizontal swipe steps through ImageSliderLocal's
 * images, a pinch scales the image between 1 and 6, a one-finger drag pans it while zoomed, and a
 * double tap restores it. All four handlers run every Update and share mZooming, which the pinch
 * sets and the reset handler clears whenever the scale is back to one. Swipes are ignored while
 * mZooming is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwipeImage : MonoBehaviour {

    public GameObject mImagesliderCanvas;
    public Image mImage;

    //Cyclic swipe speed
    public float mSwipeSpeed = 0.1f;

    //Zoom speed
    public float mMovingSpeed = 0.005f;

    float mMinSwipeDistY;
    /// <summary>
    /// Minimum horizontal travel for a swipe, set to screen width times mSwipeSpeed, e.g. 1080 ×
    /// 0.1 = 108 pixels.
    /// </summary>
    float mMinSwipeDistX;
    Vector2 mStartPos;

    int mImageindex;
    int mArraySize;
    ImageSliderLocal mImageSliderLocal;

    //Scaling data
    const float mMaxScale = 6.0f;
    const float mMinScale = 1.0f;
    /// <summary>
    /// Added or removed on each pinch frame, so going from 1 to the cap of 6 takes 72 moving
    /// frames, with the last step clamped.
    /// </summary>
    float mScale_factor = 0.07f;
    Vector3 mDeltaTouch1;
    Vector3 mDeltaTouch2;
    Vector3 mOriginalImagePosition;
    bool mZooming;

    //Panning data
    private Vector2 mScreenSize;
    /// <summary>
    /// Turns a touch delta into an offset change: 0.005 on a 1080-wide screen gives 5.4, so a
    /// 10-pixel drag moves the image 54 units.
    /// </summary>
    float mMoveFactor;
    static Vector3 mPrevPos = Vector3.zero;

    void Start () {
        //For Swiping Logic
        mMinSwipeDistY = 0;
        mMinSwipeDistX = Screen.width * mSwipeSpeed;

        mImageSliderLocal = GetComponentInChildren<ImageSliderLocal>();

        //For Zooming Logic
        mZooming = false;

        //For Panning Logic
        mScreenSize = new Vector2(Screen.width, Screen.height);
        mMoveFactor = Screen.width * mMovingSpeed;
    }

    void Update () {
        // The reset handler runs last, so a scale that reached one clears mZooming after this
        // frame's pan.
        ChangeImageOnTouch();
        ZoomImageOnPinch();
        PanImageOnZoom();
        ResetImageOnDoubleTap();
    }

    public void DisplayImageCanvas()
    {
        mImagesliderCanvas.SetActive(true);

        // Looked up again because the lookup in Start may have returned null.
        if (mImageSliderLocal == null)
        {
            mImageSliderLocal = GetComponentInChildren<ImageSliderLocal>();
        }

        mImageSliderLocal.SetImage(0 /* First Image Index */);
        mOriginalImagePosition = mImage.rectTransform.position;
    }

    public void SwipeImages(int imgIndex)
    {
        mImageSliderLocal.SetImage(imgIndex);
    }

    public void CloseImageSlider()
    {
        mImagesliderCanvas.SetActive(false);
    }

	public void ScaleFromPosition(Vector3 scale)
    {
        mImage.rectTransform.localScale = scale;
    }

    public void ChangeImageOnTouch()
    {
        if (Input.touchCount == 1 && mZooming == false)
        {
            Touch touch = Input.touches[0];

            // A swipe is judged only when the touch ends, from its horizontal distance to the
            // start; vertical movement is ignored.
            switch (touch.phase)
            {
                //When a touch has first been detected, 
                // change the message and record the starting position
                case TouchPhase.Began:
                    // Record initial touch position.
                    mStartPos = touch.position;
				break;

                // Determine if the touch is a moving touch or Static Touch
                case TouchPhase.Ended:
                    // For example, a start x of 500 and an end x of 350 give 150, which beats a
                    // threshold of 108. The negative sign then makes it a left swipe to the next
                    // image.
                    float distanceX = (new Vector3(touch.position.x, 0, 0) - new Vector3(mStartPos.x, 0, 0)).magnitude;

                    if (distanceX > mMinSwipeDistX)
                    {
                        float swipeValue = Mathf.Sign(touch.position.x - mStartPos.x);
                        if (swipeValue > 0)//right swipe
                        {
                            mImageindex = mImageSliderLocal.GetCurrentIndex();
                            // Stops at the first image, with no wrap-around.
                            if (mImageindex > 0)
                            {
                                mImageSliderLocal.SetImage(mImageindex - 1);
                            }
                        }
                        else if (swipeValue < 0)//left swipe
                        {
                            mImageindex = mImageSliderLocal.GetCurrentIndex();
                            mArraySize = mImageSliderLocal.GetArraySize();
                            // Stops at the last image, index mArraySize - 1.
                            if (mImageindex < (mArraySize - 1))
                            {
                                mImageSliderLocal.SetImage(mImageindex + 1);
                            }
                        }
                    }
				break;
            }
        }
    }

    public void ZoomImageOnPinch()
    {
        // Check input for multi-touch and background
        if (Input.touchCount == 2)
        {
            // Set as soon as two fingers are down, even without movement. If the scale is still
            // one, the reset handler clears it again in the same frame.
            mZooming = true;
            // Store both touches.
            Touch touchZero = Input.touches[0];
            Touch touchOne = Input.touches[1];

            Vector3 vectorZero = touchZero.position;
            Vector3 vectorOne = touchOne.position;

            Vector2 midpoint = new Vector2((vectorZero.x + vectorOne.x) / 2f, (vectorZero.y + vectorOne.y) / 2f);

            // Find the position in the previous frame of each touch.
            if ((touchZero.phase == TouchPhase.Moved) && (touchOne.phase == TouchPhase.Moved))
            {
                // Convert it to Game World coordinates.
                midpoint = Camera.main.ScreenToWorldPoint(midpoint);

                Vector2 newVector = touchZero.position - touchOne.position;
                // Previous finger positions are rebuilt by subtracting deltaPosition. The sign of
                // the change in distance then separates spreading (zoom in) from pinching (zoom
                // out).
                Vector2 oldVector = (touchZero.position - touchZero.deltaPosition) - (touchOne.position - touchOne.deltaPosition);

                // Find the magnitude of the vector (the distance) between the touches in each frame.
                float deltaMagnitudeDiff = newVector.magnitude - oldVector.magnitude;

                if (deltaMagnitudeDiff > 0)
                {
                    if (mImage.rectTransform.localScale.x < mMaxScale)
                    {
                        // Both axes must be under the cap. For example, 5.98 + 0.07 = 6.05 is
                        // clamped to 6.
                        if (mImage.rectTransform.localScale.y < mMaxScale)
                        {
                            //Zoom In
                            Vector3 scaleWithFactor = new Vector3(mImage.rectTransform.localScale.x + mScale_factor,
                                                  mImage.rectTransform.localScale.y + mScale_factor, 1);

                            // clamp the scale vector to avoid large values
                            scaleWithFactor.x = scaleWithFactor.x > mMaxScale ? mMaxScale : scaleWithFactor.x;
                            scaleWithFactor.y = scaleWithFactor.y > mMaxScale ? mMaxScale : scaleWithFactor.y;
                            ScaleFromPosition(scaleWithFactor);
                        }
                    }
                }
                else if (deltaMagnitudeDiff < 0)
                {
                    if (mImage.rectTransform.localScale.x > mMinScale)
                    {
                        // Each zoom-out step first zeroes both offsets, which drops any pan done
                        // while zoomed.
                        if (mImage.rectTransform.localScale.y > mMinScale)
                        {
                            // reset Image Position on Zoom-out
                            mImage.rectTransform.offsetMin = new Vector2(0, 0);
                            mImage.rectTransform.offsetMax = new Vector2(0, 0);
                            //Zoom Out
                           Vector3 scaleWithFactor = new Vector3(mImage.rectTransform.localScale.x + (mScale_factor * (-1)),
                                                  mImage.rectTransform.localScale.y + (mScale_factor * (-1)), 1);

                            // clamp the scale vector to avoid smaller values
                            scaleWithFactor.x = scaleWithFactor.x < mMinScale ? mMinScale : scaleWithFactor.x;
                            // For example, 1.05 - 0.07 = 0.98 is clamped to 1, and that exact one
                            // lets the reset handler end zoom mode.
                            scaleWithFactor.y = scaleWithFactor.y < mMinScale ? mMinScale : scaleWithFactor.y;

                            ScaleFromPosition(scaleWithFactor);
                        }
                    }
                }
            }
        }
    }

    public void PanImageOnZoom()
    {
        // Panning runs only while mZooming is set; swipes are off during that time, so a
        // one-finger drag pans instead.
        if (mZooming == true)
        {
            if(Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    Touch t = Input.GetTouch(0);
                    Vector3 deltaVector = t.deltaPosition * mMoveFactor;
                    Vector3 newVector = mImage.rectTransform.localPosition + deltaVector;
                    float currentScale = mImage.rectTransform.localScale.x;
                    // The limit per axis is half of how far the scaled image exceeds the screen.
                    // For example, width 1080 at scale 2 on a 1080 screen gives (2160 - 1080) / 2
                    // = 540.
                    float imageWidth = mImage.rectTransform.rect.width * currentScale;
                    float imageHeight = mImage.rectTransform.rect.height * currentScale;
                    float clampX = (imageWidth - mScreenSize.x) / 2f;
                    float clampY = (imageHeight - mScreenSize.y) / 2f;

                    // offsetMin and offsetMax shift together, so the rect moves without resizing.
                    mImage.rectTransform.offsetMin += new Vector2(deltaVector.x, deltaVector.y);
                    mImage.rectTransform.offsetMax += new Vector2(deltaVector.x, deltaVector.y);

                    // The move is applied first, then undone on an axis if offsetMin passes the
                    // limit, so a drag at the edge is dropped rather than clamped. When the scaled
                    // image is no wider than the screen, clampX is zero or below, and any
                    // horizontal move away from zero is undone.
                    if (Mathf.Abs(mImage.rectTransform.offsetMin.x) > clampX)
                    {
                        mImage.rectTransform.offsetMin -= new Vector2(deltaVector.x, 0);
                        mImage.rectTransform.offsetMax -= new Vector2(deltaVector.x, 0);
                    }

                    if (Mathf.Abs(mImage.rectTransform.offsetMin.y) > clampY)
                    {
                        mImage.rectTransform.offsetMin -= new Vector2(0, deltaVector.y);
                        mImage.rectTransform.offsetMax -= new Vector2(0, deltaVector.y);
                    }
                }
            }
        }
    }
    
    public void ResetImageOnDoubleTap()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // A tapCount of 2 when the touch ends counts as a double tap. It restores scale
                // one, a centred pivot and zero offsets.
                if (Input.GetTouch(0).tapCount == 2)
                {
                    mImage.rectTransform.localScale = Vector3.one;
                    mImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                    mImage.rectTransform.offsetMin = new Vector2(0, 0);
                    mImage.rectTransform.offsetMax = new Vector2(0, 0);
                }
            }
        }

        // Checked every frame, so zoom mode ends whether scale one came from a double tap or from
        // pinching down to the minimum.
        if (mImage.rectTransform.localScale == Vector3.one)
        {
            mZooming = false;
        }
    }
}
