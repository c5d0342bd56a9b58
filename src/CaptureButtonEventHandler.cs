/*
 * Tells a short tap on the capture button from a long press. Pressing starts a timer that Update
 * adds to each frame. Releasing before mHoldingTime captures the screen through CaptureScreen on
 * mScriptHolder. Holding past it sets the static build-target flag on UserDefinedTargetManager.
 */
using UnityEngine;

public class CaptureButtonEventHandler : MonoBehaviour {

    public float mHoldingTime = 2.0f;
    private float mTimeDown = 0.0f;
    private bool mCountTime = false;
    public GameObject mScriptHolder;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
        if (mCountTime)
        {
            mTimeDown += Time.deltaTime;
        }
        // While the button is held past the threshold, this sets the flag again every frame until
        // release resets the timer.
        if (mTimeDown > mHoldingTime)
        {
            UserDefinedTargetManager.mBuildTartget = true;
		}
    }
    public void ButtonPressed()
    {
        QRCodeScanner.mDebug.Log("Button pressed");
        mCountTime = true;
    }


    public void ButtonReleased()
    {
        QRCodeScanner.mDebug.Log("Button released. Time = " + mTimeDown);
        if (mTimeDown < mHoldingTime)
        {
            mScriptHolder.GetComponent<CaptureScreen>().CaptureCurrentScreen();
        }
        mCountTime = false;
        // Zeroing here makes the next press time from scratch.
        mTimeDown = 0.0f;
    }
}
