/*
 * Takes a screenshot of the AR view with the UI canvas hidden for the shot, and hands the image to
 * the device gallery. The capture button is shown only while the shared app state is LIVEVIEW.
 * CaptureCurrentScreen raises the screenshot event and then starts the coroutine for the running
 * platform; on any other platform nothing is captured. Each coroutine hides the canvas, waits for
 * the end of the frame, and asks Unity to write a PNG. It then polls once a second until the file
 * exists and shows the canvas again.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class CaptureScreen : MonoBehaviour {
	public Canvas mCanvas;
	public GameObject mCaptureButton;

	LRDebug mDebug;
	GameObject mScriptHolder;
	// Use this for initialization
	void Start () {
        // Both lookups run once here, and the capture methods use mScriptHolder and mDebug, so a
        // capture can only work after Start has run.
        mScriptHolder = GameObject.Find("ScriptHolder");
        mDebug = mScriptHolder.GetComponent<LRDebug>();
	}
	
	// Update is called once per frame
	void Update () {
		if (LRCommon.LR_CURRENT_STATE == LRCommon.LR_STATES.LIVEVIEW) {
			mCaptureButton.SetActive(true);
		} else {
			mCaptureButton.SetActive(false);
		}
	}

	public void CaptureCurrentScreen(){
        mScriptHolder.GetComponent<EventManager>().TriggerScreenShotEvent ();

        if (Application.platform==RuntimePlatform.Android) {
			StartCoroutine (TakeScreenshotAndroid());
		}else if(Application.platform == RuntimePlatform.IPhonePlayer){
			StartCoroutine(TakeScreenshotIOS());
		}

	}

	IEnumerator TakeScreenshotIOS(){
		mCanvas.enabled=false;
		// Random value in [0, 1) times 1e9 gives a name such as SybeTec_482913007.png. Names can
		// repeat.
		int ran_val = (int)(UnityEngine.Random.value * 1000000000);
		// Waiting for the end of the frame lets the canvas hide take effect before the capture.
		yield return new WaitForEndOfFrame();
		string myFilename="SybeTec_" + ran_val.ToString() + ".png";
		string myDefaultLocation = Application.persistentDataPath + "/" + myFilename;

		try {
			Application.CaptureScreenshot (myFilename);
		} catch (System.Exception e) {
			mDebug.Log("Capture: " + e.Message);
		}

		// CaptureScreenshot writes the file into persistentDataPath asynchronously. This loop
		// polls once per second and goes on only when the file exists.
		while (!File.Exists (myDefaultLocation)) {
			mDebug.Log ("Waiting");
			yield return new WaitForSeconds (1f);
		}
		mDebug.Log("Screenshot saved at: " + myDefaultLocation);
		mCanvas.enabled = true;
		try {
			SybeTecPlugin.SyncGallery(myDefaultLocation);
		} catch (System.Exception e) {
			mDebug.Log("Open: " + e.Message);
		}

	}

	IEnumerator TakeScreenshotAndroid(){
		mCanvas.enabled=false;
        int ran_val = (int)(UnityEngine.Random.value * 1000000000);
        yield return new WaitForEndOfFrame ();
		string myFilename="SybeTec_" + ran_val.ToString() + ".png";
		string myDefaultLocation = Application.persistentDataPath + "/" + myFilename;
        string myFolderLocation = "/storage/emulated/0/DCIM/SybeTec/";

        string myScreenshotLocation = myFolderLocation + myFilename;


		// The gallery folder is created before the move, so File.Move has a target directory.
		if (!System.IO.Directory.Exists (myFolderLocation)) {
			System.IO.Directory.CreateDirectory (myFolderLocation);
		}

		Application.CaptureScreenshot (myFilename);

		while (!File.Exists (myDefaultLocation)) {
			yield return new WaitForSeconds (1f);
		}

		mCanvas.enabled = true;
		try{
			// The capture always lands in persistent storage first and is then moved to the
			// gallery folder. If the move fails, the shot stays in persistent storage.
			System.IO.File.Move (myDefaultLocation, myScreenshotLocation);
		}catch(System.Exception e){
			mDebug.Log (e.Message);
			yield break;
		}
		// Polls again until the moved file is visible at the gallery path, and only then asks for
		// the gallery refresh.
		while(!File.Exists(myScreenshotLocation)){
			yield return new WaitForSeconds (1f);
		}
        try
        {
            // Calls refreshGallery on the current Android activity with the folder, file name and
            // album name. A failure is only logged, and the file is still opened afterwards.
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("refreshGallery", myFolderLocation, myFilename, "SybeTec");
        }
        catch (System.Exception e)
        {
            mDebug.Log(e.Message);
        }
        
        Application.OpenURL (myScreenshotLocation);

	}

}
