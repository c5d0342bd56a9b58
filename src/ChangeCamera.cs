/*
 * Switches the Vuforia camera between front and back. SwapCamera stops and deinitialises the
 * camera, initialises it with the opposite direction, then starts it again.
 */
using UnityEngine;
using Vuforia;

public class ChangeCamera : MonoBehaviour {
	private LRDebug mDebug;
	// Use this for initialization
	void Start () {
        mDebug = GameObject.Find("ScriptHolder").GetComponent<LRDebug>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SwapCamera()
    {
        // The && short-circuits, so Deinit runs only if Stop succeeded. If either returns false,
        // no direction change is tried and only a log line is written.
        if (CameraDevice.Instance.Stop() && CameraDevice.Instance.Deinit())
        {
            CameraDevice.CameraDirection lastCamera = CameraDevice.Instance.GetCameraDirection();

            if (lastCamera == CameraDevice.CameraDirection.CAMERA_BACK)
            {
                CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_FRONT);
            }
            else if (lastCamera == CameraDevice.CameraDirection.CAMERA_FRONT)
            {
                CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_BACK);
            }
            CameraDevice.Instance.Start();
        }
        else
        {
            mDebug.Log("Cannot Stop the Camera");
        }

    }
}
