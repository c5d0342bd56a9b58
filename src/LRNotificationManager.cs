/*
 * Shows status text in one UI Text element with half-second fades, coordinated through the shared
 * mOnDisplay flag. DisplayAndHold keeps a message up until that flag is cleared.
 * DisplayAndFadeAway either waits a fixed lifetime or reports download progress read from
 * LRCommon, then clears the flag, which also releases any waiting hold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LRNotificationManager : MonoBehaviour {

    LRDebug                 mDebug;

    public  Text            mMessage;

    Queue<int>              mNotifications;

    float                   mLifeTime;
    bool                    mOnDisplay = false;

    // Use this for initialization
    void Start () {
        mDebug = GameObject.Find("ScriptHolder").GetComponent<LRDebug>();
        // The text starts invisible so the first fade-in begins from zero.
        mMessage.canvasRenderer.SetAlpha(0.0f);
        mLifeTime = 5f;
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    public IEnumerator DisplayAndHold(string message)
    {
        mOnDisplay = true;
        mMessage.text = message;
        mMessage.CrossFadeAlpha(1.0f, 0.5f, false);

        // Polls every 0.1 s. The loop ends only when another coroutine sets mOnDisplay to false,
        // such as DisplayAndFadeAway when it finishes.
        while (mOnDisplay == true)
        {
            yield return new WaitForSeconds(0.1f);
        }

        mMessage.CrossFadeAlpha(0.0f, 0.5f, false);
        mOnDisplay = false;
        yield return new WaitForSeconds(0.5f);
    }

    IEnumerator DisplayAndFadeAway(string message, bool downloading)
    {
        mOnDisplay = true;
        mMessage.text = message;
        mMessage.CrossFadeAlpha(1.0f, 0.5f, false);
       
        if (downloading == true)
        {
            mDebug.Log(string.Empty + LRCommon.LR_DOWNLOAD_PROGRESS);

            int download_count = 0;

            // Progress is a 0 to 1 fraction read every 0.7 s, e.g. 0.456 shows as 45%. The loop
            // also stops early if mOnDisplay is cleared elsewhere.
            while ((LRCommon.LR_DOWNLOAD_PROGRESS <= 0.9999f) && (mOnDisplay == true))
            {
                mDebug.Log(message + ": " + LRCommon.LR_DOWNLOAD_PROGRESS);

                mMessage.text = message + ": " + (int)(LRCommon.LR_DOWNLOAD_PROGRESS * 100.0f) + "%";
                yield return new WaitForSeconds(0.7f);
                ++download_count;
            }

            mMessage.text = "Download Completed";
            // Resets the shared progress so the next download starts from zero.
            LRCommon.LR_DOWNLOAD_PROGRESS = 0f;
        }
        else
        {
            yield return new WaitForSeconds(mLifeTime);
        }

        mMessage.CrossFadeAlpha(0.0f, 0.5f, false);
        mOnDisplay = false;
        yield return new WaitForSeconds(0.5f);       
    }


}
