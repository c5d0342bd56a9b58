/*
 * Turns the rendering of a scene object on and off as the trackable on this same GameObject is
 * found or lost. Start registers with that TrackableBehaviour, and Update looks up the scene
 * object by name. OnTrackableStateChanged sends each status change to OnTrackingFound or
 * OnTrackingLost. These set the shared LRCommon.LR_CURRENTLY_TRACKING flag, raise events on the
 * EventManager of mScriptHolder, and toggle the renderers and canvases under the scene object; no
 * video is played or paused.
 */
using UnityEngine;
using Vuforia;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// 
/// Changes made to this file could be overwritten when upgrading the Vuforia version.
/// When implementing custom event handler behavior, consider inheriting from
/// DefaultTrackableEventHandler instead.
/// </summary>
public class UserDefinedTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    #region PUBLIC_VARIABLES
    /// <summary>
    /// Assigned in the Inspector; it must carry an EventManager, since both tracking callbacks
    /// fetch it without a null check.
    /// </summary>
    public GameObject mScriptHolder;
    #endregion // PUBLIC_VARIABLES

    #region PRIVATE_VARIABLES
    private TrackableBehaviour mTrackableBehaviour;
    private GameObject mLoadedGameObject;
    #endregion // PRIVATE_VARIABLES

    #region UNTIY_METHODS
    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        // Only the TrackableBehaviour on this same object is registered; without one, this handler
        // never receives state changes.
        if (mTrackableBehaviour)
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
    }

    // Update is called once per frame
    void Update()
    {
        // The scene is looked up by name every frame until an object called "SybeTec" exists.
        if (mLoadedGameObject == null)
            mLoadedGameObject = GameObject.Find("SybeTec");
    }
    #endregion // UNTIY_METHODS

    #region PUBLIC_METHODS
    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // previousStatus is ignored; anything other than these three statuses is handled as lost.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }
    #endregion PUBLIC_METHODS

    #region PRIVATE_METHODS
    private void OnTrackingFound()
    {
        LRCommon.LR_CURRENTLY_TRACKING = true;
        // The event is raised even before the scene object has been found, so listeners learn of
        // tracking whether or not content is loaded.
        mScriptHolder.GetComponent<EventManager>().TriggerTrackingFoundEvent();

        // Logging goes through the static QRCodeScanner.mDebug and is skipped while it is null.
        if (QRCodeScanner.mDebug != null)
            QRCodeScanner.mDebug.Log("Tracking Found");

        // Enable rendering:
        if (mLoadedGameObject == true)
        {
            Renderer[] rendererComponents = mLoadedGameObject.GetComponentsInChildren<Renderer>();
            foreach (var component in rendererComponents)
                component.enabled = true;

            Canvas[] canvasComponents = mLoadedGameObject.GetComponentsInChildren<Canvas>();
            foreach (var component in canvasComponents)
                component.enabled = true;
        }
    }

    private void OnTrackingLost()
    {
        LRCommon.LR_CURRENTLY_TRACKING = false;
        mScriptHolder.GetComponent<EventManager>().TriggerTrackingLostEvent();
        if (QRCodeScanner.mDebug != null)
            QRCodeScanner.mDebug.Log("Tracking Lost");
        if (mLoadedGameObject == true)
        {
            // Disable rendering:
            Renderer[] rendererComponents = mLoadedGameObject.GetComponentsInChildren<Renderer>();
            foreach (var component in rendererComponents)
                component.enabled = false;

            Canvas[] canvasComponents = mLoadedGameObject.GetComponentsInChildren<Canvas>();
            foreach (var component in canvasComponents)
                component.enabled = false;

        }
    }

    private void DisableCanvas()
    {
        // Passing true includes canvases on inactive children, and the search runs under this
        // object rather than under the scene object the tracking callbacks use.
        Canvas[] canvasComponents = this.GetComponentsInChildren<Canvas>(true);

        foreach (var component in canvasComponents)
            component.enabled = false;
        QRCodeScanner.mDebug.Log("Tracking Lost" + mTrackableBehaviour.TrackableName);
    }

    private void EnableCanvas()
    {
        Canvas[] canvasComponents = this.GetComponentsInChildren<Canvas>(true);

        foreach (var component in canvasComponents)
            component.enabled = true;
        QRCodeScanner.mDebug.Log("Tracking Found" + mTrackableBehaviour.TrackableName);
    }
    #endregion PRIVATE_METHODS
}
