/*
 * Loads an AR scene described by a server. Communicate asks the Communicator at url for the scene
 * name, scene file name, dataset name and base URL one after another, and goes on only if all four
 * came back. It then parses scene.xml, which sets the shared scene version. If that version is
 * newer than the app's, it raises the incompatible-version event and stops. Otherwise it downloads
 * the Vuforia dataset files into persistent storage, loads and activates them, sets up trackable
 * handling, and loads the scene bundle additively. Finally it sets the shared state to LIVEVIEW.
 */
using UnityEngine;
using System.Collections;
using Vuforia;

public class SceneLoader : BaseLoader {
	private LRDebug mDebug;
	private GameObject mScriptHolder;
	/// <summary>
	/// Static, so the tracker found by the last LoadDataSet call is shared across all SceneLoader
	/// instances.
	/// </summary>
	static ObjectTracker objectTracker;

	// Use this for initialization
	void Start () {
        mScriptHolder = GameObject.Find("ScriptHolder");
        mDebug = mScriptHolder.GetComponent<LRDebug>();
	}

    public IEnumerator Communicate(string url)
    {
        // Each result starts as null. Communicator calls the callback only on success, so null
        // afterwards means that request failed.
        string sceneName = null;
        string sceneFileName = null;
        string datasetName = null;
        string baseUrl = null;
        mScriptHolder.GetComponent<EventManager>().TriggerCommunicationEvent();

        // Each yield waits for its request to finish before the next one starts. The four requests
        // therefore run strictly in sequence, and a failed one does not stop the rest.
        yield return StartCoroutine(GetComponent<Communicator>().GetSceneName(url, result =>
        {
            sceneName = result;
        }));

        yield return StartCoroutine(GetComponent<Communicator>().GetSceneFileName(url, result =>
        {
            sceneFileName = result;
        }));

        yield return StartCoroutine(GetComponent<Communicator>().GetDatasetName(url, result =>
        {
            datasetName = result;
        }));

        yield return StartCoroutine(GetComponent<Communicator>().GetBaseUrl(url, result =>
        {
            baseUrl = result;
        }));

        if (sceneName != null && sceneFileName != null && datasetName != null && baseUrl != null)
        {
            mScriptHolder.GetComponent<EventManager>().TriggerScanningFinish();

            mDebug.Log("Scene Name = " + sceneName);
            mDebug.Log("File Name = " + sceneFileName);
            mDebug.Log("Dataset Name = " + datasetName);
            mDebug.Log("Base Url = " + baseUrl);


            // Parse the scene
            yield return StartCoroutine(mScriptHolder.GetComponent<SceneParser>().ParseScene(baseUrl + "scene.xml"));

            if (LRCommon.LR_SCENE_VERSION > LRCommon.LR_VERSION)
            {
                mScriptHolder.GetComponent<EventManager>().TriggerIncompatibleVersionFound();
            }
            else
            {
                mScriptHolder.GetComponent<EventManager>().TriggerDownloadingEvent();
                // Download assets if found.
                yield return StartCoroutine(DownloadStreamingAssets(baseUrl, datasetName));

                // This path matches where DownloadStreamingAssets wrote the .xml file. Absolute
                // storage is used because the file is outside the app bundle.
                string path = Application.persistentDataPath + "/" + datasetName + ".xml";
                LoadDataSet(path, VuforiaUnity.StorageType.STORAGE_ABSOLUTE);

                yield return StartCoroutine(mScriptHolder.GetComponent<LRTrackableEventHandler>().InitTrackableBehavior());

                yield return StartCoroutine(LoadScene(baseUrl, sceneFileName, sceneName, true));
                mScriptHolder.GetComponent<EventManager>().TriggerLiveViewEvent();
                // The cancel flag is cleared and the state set only after the scene has loaded.
                // CaptureScreen shows its button only in this state.
                LRCommon.LR_DOWNLOADING_CANCEL = false;
                LRCommon.LR_CURRENT_STATE = LRCommon.LR_STATES.LIVEVIEW;
            }

        }
        else
        {
            mDebug.Log("Error communicating with server");
            yield return null;
        }

    }

    private IEnumerator DownloadStreamingAssets(string baseUrl, string dataSetName)
    {

        // Both requests are created before either is awaited, so the .dat and .xml downloads run
        // at the same time.
        WWW dataRequest = new WWW(baseUrl + dataSetName + ".dat");
        WWW xmlRequest = new WWW(baseUrl + dataSetName + ".xml");

        yield return dataRequest;
        yield return xmlRequest;

        string dataPath = Application.persistentDataPath + "/" + dataSetName + ".dat";
        string xmlPath = Application.persistentDataPath + "/" + dataSetName + ".xml";

        if (dataRequest.error == null && xmlRequest.error == null)
        {
            mDebug.Log("No Error: " + dataPath);
            try
            {
                // dataSetName comes from the server, so both paths are resolved and must lie under
                // persistentDataPath. A name such as "../x" resolves outside that folder, and then
                // nothing is written.
                if (!IsInsideFolder(dataPath, Application.persistentDataPath) || !IsInsideFolder(xmlPath, Application.persistentDataPath))
                {
                    mDebug.Log("Invalid data set name: " + dataSetName);
                }
                else
                {
                    System.IO.File.WriteAllBytes(dataPath, dataRequest.bytes);
                    System.IO.File.WriteAllBytes(xmlPath, xmlRequest.bytes);
                }
            }
            catch (System.Exception e) {
                mDebug.Log(e.ToString());
            }
        }
        else
        {
            mDebug.Log(dataRequest.error + "\n" + xmlRequest.error);
        }
    }

    private static bool IsInsideFolder(string path, string folder)
    {
        // The folder gets exactly one trailing separator, so a sibling such as /data/files2 does
        // not match /data/files by prefix. The comparison is ordinal and case-sensitive.
        string fullFolder = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
        string fullPath = System.IO.Path.GetFullPath(path);
        return fullPath.StartsWith(fullFolder, System.StringComparison.Ordinal);
    }

    bool LoadDataSet(string dataSetPath, VuforiaUnity.StorageType storageType)
    {
        // Returns false without touching the tracker if the file is absent. Otherwise a new
        // dataset is created, loaded and activated, and the tracker is started.
        if (!DataSet.Exists(dataSetPath, storageType))
        {
            mDebug.Log("Data set " + dataSetPath + " does not exist.");
            return false;
        }

        objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        DataSet dataSet = objectTracker.CreateDataSet();

        if (!dataSet.Load(dataSetPath, storageType))
        {
            mDebug.Log("Failed to load data set " + dataSetPath + ".");
            return false;
        }

        objectTracker.ActivateDataSet(dataSet);
        objectTracker.Start();

        return true;
    }

    public IEnumerator LoadScene(string baseUrl, string sceneAssetBundle, string sceneName, bool loadLevelAdditive)
    {
        yield return StartCoroutine(Initialize(baseUrl));

        // Load level
        yield return StartCoroutine(LoadLevel(sceneAssetBundle, sceneName, loadLevelAdditive));

        // The scene bundle is unloaded once LoadLevel has finished.
        AssetBundleManager.UnloadAssetBundle(sceneAssetBundle);
    }
}
