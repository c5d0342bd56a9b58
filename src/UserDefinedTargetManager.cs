using UnityEngine;
using Vuforia;

/// <summary>
/// Builds a target from the current camera picture when mBuildTartget is set, and gives it to a
/// copy of mTargetTemplate, whose UserDefinedTrackableEventHandler then shows and hides the loaded
/// scene with it. A new build replaces the previous target.
/// </summary>
public class UserDefinedTargetManager : MonoBehaviour {
    public static bool mBuildTartget = false;
    public GameObject mTargetTemplate;

    private DataSet mDataSet;
    private GameObject mLastTarget;

    void Update () {
        if (mBuildTartget)
        {
            mBuildTartget = false;
            BuildTarget();
        }
    }

    void BuildTarget()
    {
        ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (!tracker.ImageTargetBuilder.Build("UserDefinedTarget", 320.0f))
        {
            QRCodeScanner.mDebug.Log("No camera picture to build a target from");
            return;
        }
        if (mDataSet == null)
        {
            mDataSet = tracker.CreateDataSet();
            tracker.ActivateDataSet(mDataSet);
        }
        if (mLastTarget != null)
        {
            Destroy(mLastTarget);
        }
        mLastTarget = Instantiate(mTargetTemplate);
        mDataSet.CreateTrackable(tracker.ImageTargetBuilder.GetTrackableSource(), mLastTarget);
        mLastTarget.SetActive(true);
        tracker.Start();
        QRCodeScanner.mDebug.Log("Built user defined target");
    }
}
