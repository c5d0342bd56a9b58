/*
 * Scans camera frames for QR codes and loads the scene named by the decoded text. Each Update,
 * once the camera is initialized, a grayscale frame goes to a decode coroutine and a feature-point
 * effect, unless a decode is running or the live view has started. EventManager events set the
 * loaded flag or call Restart, which clears state and stops the camera.
 */
using UnityEngine;
using System.Collections;

public class QRCodeScanner : MonoBehaviour {

    public static LRDebug mDebug = null;
    public GameObject mScreenManager;

    private bool mDecodingQR;
    private bool mSceneLoaded;

    private ZXing.BarcodeReader mBarCodeReader = null;
    public LiveViewLoading mLoading;

    GameObject mScriptHolder;
    CameraController mCameraController;

    void OnEnable()
    {
        EventManager.OnLiveViewStarted += OnSceneLoaded;
        EventManager.OnIncompatibleVersionFound += Restart;
    }

    void OnDisable()
    {
        EventManager.OnLiveViewStarted -= OnSceneLoaded;
        EventManager.OnIncompatibleVersionFound  -= Restart;
    }

    void Start () {
        mScriptHolder = GameObject.Find("ScriptHolder");
        mDebug = mScriptHolder.GetComponent<LRDebug>();

        mBarCodeReader = new ZXing.BarcodeReader();
        mCameraController = GetComponent<CameraController>();        

        mDecodingQR = false;
	}

    void Update ()
    {
        if(mCameraController.IsInitialized())
        {
            try
            {
                Vuforia.Image currentFrame = Vuforia.CameraDevice.Instance.GetCameraImage(Vuforia.Image.PIXEL_FORMAT.GRAYSCALE);
                if (currentFrame != null)
                {
                    // mDecodingQR blocks overlapping decodes, and mSceneLoaded stops scanning once
                    // the live view has started.
                    if (!mSceneLoaded && !mDecodingQR)
                    {
                        StartCoroutine(DecodeQR(currentFrame));
                       StartCoroutine(mScriptHolder.GetComponent<LRScanEffect>().FindFeaturePoints(currentFrame.Pixels, currentFrame.Width, currentFrame.Height));
                    }
                }
            }
            catch (System.Exception e)
            {
                // Errors from fetching the frame or starting coroutines are only logged, and the
                // next Update tries again.
                mDebug.Log("Error = " + e.Message);
            }
        }
    }

    IEnumerator DecodeQR(Vuforia.Image currentFrame)
    {
        mDecodingQR = true;
        byte[] pixels = currentFrame.Pixels;

        // Decoding runs synchronously within this frame. A null result means no code was found,
        // and the flag is cleared at once.
        ZXing.Result data = mBarCodeReader.Decode(pixels, currentFrame.BufferWidth, currentFrame.BufferHeight, ZXing.RGBLuminanceSource.BitmapFormat.Gray8);

        if (data != null)
        {
            // mDecodingQR stays true until the scene load finishes, so no second code is read in
            // the meantime.
            yield return StartCoroutine(LoadSceneFromUrl(data.Text, true));
        }

        mDecodingQR = false;
    }

    void OnSceneLoaded()
    {
        mSceneLoaded = true;
    }

    System.Collections.IEnumerator LoadSceneFromUrl(string url, bool from_qr)
    {
        mLoading.StartLoading();
        LRCommon.LR_DOWNLOADING_CANCEL = true;
        LRCommon.SetCurrentScenData(url);
        mScriptHolder.GetComponent<EventManager>().TriggerOnQRDetected();
        // Only loads triggered by a QR code switch the screen to the live view; catalog loads skip
        // this step.
        if(from_qr)
        { 
            mScreenManager.GetComponent<LRScreenHandler>().LoadLiveView();
        }
        yield return StartCoroutine(GetComponent<SceneLoader>().Communicate(url));
        mLoading.LoadingCompleted();
    }
    
    public void Restart()
	{
        StartCoroutine(mScriptHolder.GetComponent<LRTrackableEventHandler>().DestroyTrackableBehavior());
        Destroy(GameObject.Find("SybeTecUI"));
        Destroy(GameObject.Find("AssetBundleManager"));
        LRCommon.ResetData();
        mScriptHolder.GetComponent<EventManager>().TriggerUserCancelled();

        // With both flags cleared, scanning resumes after StartScanning reinitializes the camera.
        mSceneLoaded = false;
        mDecodingQR = false;
        mCameraController.DisableCamera();
    }

    public void StartScanning()
    {
        StartCoroutine(mCameraController.InitializeCamera());
    }

    public void LoadSceneFromCatalogItem(string url)
    {
        // Both coroutines run side by side, so the load does not wait for the camera to become
        // active.
        StartCoroutine(mCameraController.InitializeCamera());
        StartCoroutine(LoadSceneFromUrl(url, false));
    }
}
