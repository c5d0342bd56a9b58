/*
 * Starts, configures and stops the Vuforia camera, and tracks readiness in one flag that others
 * read through IsInitialized. InitializeCamera is a coroutine that waits until the device reports
 * active before it sets grayscale frames and focus.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour {

    private bool mCameraInitialized;

	// Use this for initialization
	void Start () {
        mCameraInitialized = false;
	}
	
	// Update is called once per frame
	void Update () {

    }

    void OnApplicationPause(bool pause)
    {
        // On resume, the camera is stopped again unless initialization had finished, so it stays
        // off until it is started explicitly.
        if (!pause)
        {
            if (!mCameraInitialized)
            {
                DisableCamera();
            }
        }
    }

    public IEnumerator InitializeCamera()
    {
        Vuforia.CameraDevice.Instance.Start();
        yield return new WaitUntil(() => (Vuforia.CameraDevice.Instance.IsActive() == true));

        Vuforia.CameraDevice.Instance.SetFrameFormat(Vuforia.Image.PIXEL_FORMAT.GRAYSCALE, true);
        bool isAutoFocus = Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
        // Falls back to normal focus when continuous autofocus is not accepted.
        if (!isAutoFocus)
        {
            Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_NORMAL);
        }
        mCameraInitialized = true;
    }

    public void DisableCamera()
    {
        Vuforia.CameraDevice.Instance.Stop();
        mCameraInitialized = false;
    }

    public bool IsInitialized()
    {
        return mCameraInitialized;
    }

    IEnumerator WaitAndDisable()
    {
        yield return new WaitUntil(() => (Vuforia.CameraDevice.Instance.IsActive() == true));
        DisableCamera();
    }
}
