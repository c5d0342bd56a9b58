/*
 * Draws a scanning animation over the camera view: a line that sweeps up and down the screen, plus
 * short-lived dots at edge-like points found in a camera frame. EventManager's scan start and
 * finish events drive StartScanLine and StopScanLine through the handlers subscribed in OnEnable.
 * FindFeaturePoints samples the frame, keeps pixels whose gradient exceeds a threshold, maps them
 * to screen coordinates and hands them to SpawnFeaturePoints. That method animates only the points
 * in a band just behind the moving line. mDirection, set in Update, is shared with that band test.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LRScanEffect : MonoBehaviour {

    LRDebug             mDebug;

    public Image        mScanLine;
    public Image        mDot;

    public RectTransform mCanvasTransform;

    /// <summary>
    /// Signed vertical speed in pixels per second: +mSpeed moving up, -mSpeed moving down. It is
    /// zero until the line first reaches an edge.
    /// </summary>
    float               mDirection;
    float               mSpeed;
    float               mLifeTime;

    bool                mScanning;
    bool                mUpdatingFeatures;

    /// <summary>
    /// Height in pixels of the band trailing the line in which sampled points get a dot.
    /// </summary>
    int                 mScanDistanceFromLine;
    int                 mNumberOfPoints;
    int                 mGridSize;

    float               mEdgeThreshold;
    bool                mBlinking;

    void OnEnable()
    {
        EventManager.OnScanningStarted += StartScanEffect;
        EventManager.OnScanningFinished += StopScanEffect;
    }

    void OnDisable()
    {
        EventManager.OnScanningStarted -= StartScanEffect;
        EventManager.OnScanningFinished -= StopScanEffect;
    }

    // Use this for initialization
    void Start () {
        mSpeed = 200f;
        mLifeTime = 0.5f;
        mScanDistanceFromLine = 50;
        mNumberOfPoints = 300;
        mGridSize = 4;
        mScanning = false;
        mUpdatingFeatures = false;
        mBlinking = false;
        mEdgeThreshold = 150f;

        mDebug = GameObject.Find("ScriptHolder").GetComponent<LRDebug>();
    }
	
	//Move the scan line based on direction
	void Update () {
        if (mScanning)
        {
            // Direction only flips at the edges, at y 0 or below and at Screen.height or above.
            // StopScanLine parks the line at y 0, so the next scan starts upward at 200 px/s.
            if (mScanLine.rectTransform.position.y <= 0) {
                mDirection = 1.0f * mSpeed;
            }
            if (mScanLine.rectTransform.position.y >= Screen.height){
                mDirection = -1.0f * mSpeed;
            }
            mScanLine.rectTransform.Translate(Vector3.up * mDirection * Time.deltaTime);
        }
    }

    void StartScanEffect()
    {
        StartCoroutine(StartScanLine());
    }

    void StopScanEffect()
    {
        StartCoroutine(StopScanLine());
    }
    
    /// <summary>
    /// pixels is read as one byte per pixel in row-major order, index x + width * y, so it needs at
    /// least width * height entries. Sampling runs within one frame, then the coroutine waits for
    /// SpawnFeaturePoints.
    /// </summary>
    public IEnumerator FindFeaturePoints(byte[] pixels, int width, int height)
    {
        float width_scale = 0;
        float height_scale = 0;

        // In landscape-right the frame's width and height are swapped against the screen, so each
        // screen axis is divided by the other frame dimension.
        if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            // Float division, so a 1080-wide screen over a 720-pixel dimension gives 1.5.
            width_scale = (float)Screen.width / height;
            height_scale = (float)Screen.height / width;
        }
        else
        {
            width_scale = (float)Screen.width / width;
            height_scale = (float)Screen.height / height;
        }
     

        ArrayList points = new ArrayList();

        for(int idx = 0; idx < mNumberOfPoints; ++idx)
        {
            // Samples 300 random pixel positions instead of scanning the whole frame. Positions on
            // the outer border are skipped because their 3x3 neighbourhood would fall outside the
            // buffer, so fewer than 300 may be tested.
            int rand_x = (int)(Random.value * 1000000) % width;
            int rand_y = (int)(Random.value * 1000000) % height;
            
            if ((rand_x - 1 >= 0) && 
                (rand_x + 1 < width) && 
                (rand_y - 1 >= 0) && 
                (rand_y + 1 < height))
            {
                // Sum of absolute Sobel responses: top row minus bottom row, plus right column
                // minus left column, each with the middle pixel weighted 2. A flat area gives 0. A
                // row of 255 above a row of 0 gives |1020 - 0| = 1020, well over the 150
                // threshold.
                float G =   Mathf.Abs((pixels[rand_x - 1 + width * (rand_y - 1)] +
                                    2 * pixels[rand_x + width * (rand_y - 1)] +
                                        pixels[rand_x + 1 + width * (rand_y - 1)]) -
                                        (pixels[rand_x - 1 + width * (rand_y + 1)] +
                                    2 * pixels[rand_x + width * (rand_y + 1)] +
                                        pixels[rand_x + 1 + width * (rand_y + 1)])) +

                            Mathf.Abs((pixels[rand_x + 1 + width * (rand_y - 1)] +
                                    2 * pixels[rand_x + 1 + width * rand_y] +
                                        pixels[rand_x + 1 + width * (rand_y + 1)]) -
                                        (pixels[rand_x - 1 + width * (rand_y - 1)] +
                                    2 * pixels[rand_x - 1 + width * rand_y] +
                                        pixels[rand_x - 1 + width * (rand_y + 1)]));

                if (G > mEdgeThreshold){
                    points.Add(new Vector3(rand_x * width_scale, rand_y * height_scale, 0));
                }
            }           
        }

        yield return StartCoroutine(SpawnFeaturePoints(points));
    }

    /// <summary>
    /// Each point is tested against the line's position at this moment. Moving up, the band is the
    /// 50 px below the line; moving down, it is the 50 px above. E.g. with the line at y 400 moving
    /// up, points with 350 &lt; y &lt; 400 get a dot.
    /// </summary>
    IEnumerator SpawnFeaturePoints(ArrayList transforms)
    {      
        for (int idx = 0; idx < transforms.Count; ++idx)
        {           
            Vector3 dot_transform = (Vector3)transforms[idx];
            int line_pos_y = (int)(mScanLine.rectTransform.position.y);

            if (mDirection > 0)
            {
                int scan_height = line_pos_y - mScanDistanceFromLine;

                if ((dot_transform.y < line_pos_y) &&
                    (dot_transform.y > scan_height))
                {
                    StartCoroutine(AnimateFeaturePoint(dot_transform));
                }
            }
            else
            {
                int scan_height = line_pos_y + mScanDistanceFromLine;

                if ((dot_transform.y > line_pos_y) &&
                    (dot_transform.y < scan_height))
                {
                    StartCoroutine(AnimateFeaturePoint(dot_transform));
                }

            }
        }
        
        yield return new WaitForEndOfFrame();
    }
    
    /// <summary>
    /// A dot's lifetime with mLifeTime 0.5: it fades in over 0.5 s, turns orange after 0.25 s and
    /// starts fading out after 0.5 s. It is destroyed 0.5 s later, about one second in all.
    /// </summary>
    IEnumerator AnimateFeaturePoint(Vector3 position)
    {
        Image dot = Instantiate(mDot);
        dot.rectTransform.SetParent(mCanvasTransform);
        dot.rectTransform.position = position;
        dot.rectTransform.localScale *= 1.5f;
        dot.tag = "FeaturePoint";
        // Made the first sibling so the dot draws behind the canvas's other children.
        dot.rectTransform.SetAsFirstSibling();

        //Fade on.
        dot.canvasRenderer.SetAlpha(0.0f);
        dot.CrossFadeAlpha(1.0f, mLifeTime, false);
        yield return new WaitForSeconds(mLifeTime / 2);

        //Bright Spot
        dot.CrossFadeColor(new Color(1.0f, 0.5f, 0.0f), mLifeTime, false, true);
        yield return new WaitForSeconds(mLifeTime / 2);

        //Fade out.
        dot.CrossFadeAlpha(0.0f, mLifeTime, false);
        yield return new WaitForSeconds(mLifeTime);

        Destroy(dot.gameObject);
    }
    
    /// <summary>
    /// Alternates orange and white with one-second holds. After mBlinking is cleared, the loop ends
    /// at its next check, up to two seconds later.
    /// </summary>
    IEnumerator BlinkScanLine()
    {
        while(mBlinking == true)
        {
            mScanLine.CrossFadeColor(new Color(1.0f, 0.5f, 0.0f), mLifeTime, false, true);
            yield return new WaitForSeconds(mLifeTime * 2);
            mScanLine.CrossFadeColor(new Color(1.0f, 1.0f, 1.0f), mLifeTime, false, true);
            yield return new WaitForSeconds(mLifeTime * 2);
        }
    }

    IEnumerator StartScanLine()
    {
        mScanning = true;

        mScanLine.canvasRenderer.SetAlpha(0.0f);
        mScanLine.CrossFadeAlpha(1.0f, mLifeTime, false);

        mBlinking = true;
        StartCoroutine(BlinkScanLine());

        yield return new WaitForEndOfFrame();
    }

    IEnumerator StopScanLine()
    {
        mScanLine.CrossFadeAlpha(0.0f, mLifeTime , false);
        yield return new WaitForSeconds(mLifeTime);
        mBlinking = false;
        mScanning = false;
        // Translating by minus the current y puts the line back at y 0, the edge where Update
        // sends it upward.
        mScanLine.rectTransform.Translate(Vector3.up * (-1.0f) * mScanLine.rectTransform.position.y);
    }
}
