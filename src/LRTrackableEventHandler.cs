/*
 * Shows, hides and plays the content of a loaded scene object as Vuforia reports targets found or
 * lost. InitTrackableBehavior registers this handler with every trackable, and
 * OnTrackableStateChanged then routes each status change to OnTrackingFound or OnTrackingEnded.
 * These set the shared LRCommon.LR_CURRENTLY_TRACKING flag, raise EventManager events, toggle
 * renderers and canvases, and start the video coroutines. DestroyTrackableBehavior undoes the
 * registration and destroys the scene object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;  // For IEnumerable  
using Vuforia;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// 
/// Changes made to this file could be overwritten when upgrading the Vuforia version.
/// </summary>
public class LRTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
	#region PRIVATE_MEMBER_VARIABLES
	private LRDebug mDebug;
	/// <summary>
	/// Set only by InitTrackableBehavior; DestroyTrackableBehavior and StopExtendedTrackingInMarker
	/// iterate it, so Init must run first.
	/// </summary>
	private IEnumerable<TrackableBehaviour> mTrackableBehaviour;
    private GameObject mLoadedGameObject;
    /// <summary>
    /// Both video coroutines do nothing while this is null.
    /// </summary>
    private VideoPlaybackBehaviour mVideo = null;
    private GameObject mScriptHolder;
    #endregion // PRIVATE_MEMBER_VARIABLES
    

    #region UNTIY_METHODS

    // Use this for initialization
    void Start()
	{
        // Start requires a GameObject named ScriptHolder carrying LRDebug; the tracking callbacks
        // fetch its EventManager on every call.
        mScriptHolder = GameObject.Find("ScriptHolder");
        mDebug = mScriptHolder.GetComponent<LRDebug>();
    }
	
	// Update is called once per frame
	void Update()
    {
        // The loaded scene is found by name. This polls every frame until an object called
        // "SybeTec" exists, then looks once for its video component and starts PlayVideo as soon
        // as it is found.
        if (mLoadedGameObject == null)
            mLoadedGameObject = GameObject.Find("SybeTec");
        else
        {
            // Once mVideo is set, this branch is skipped, so automatic playback starts only on the
            // frame the video is first found.
            if (mVideo == null)
            {
                mVideo = mLoadedGameObject.GetComponentInChildren<VideoPlaybackBehaviour>();
                // The video component is initialized
                if (mVideo != null)
                {
                    StartCoroutine(PlayVideo());
                }
            }
        }
    }

    void OnEnable()
    {
        EventManager.OnLiveViewStarted += HideLoadedScene;
    }
    void OnDisable()
    {
        EventManager.OnLiveViewStarted -= HideLoadedScene;
    }

    #endregion // UNTIY_METHODS

    #region PUBLIC_MEMBER_FUNCTIONS
    public IEnumerator InitTrackableBehavior()
    {
        mDebug.Log("Initializing Trackable Behavior");
        // Every trackable known to the state manager is registered, so this handler receives
        // changes from all targets, not just one.
        mTrackableBehaviour = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
        foreach (TrackableBehaviour tb in mTrackableBehaviour)
        {
            tb.RegisterTrackableEventHandler(this);
            // When extended tracking is on, the cast requires each trackable to be an
            // ObjectTarget.
            if (LRCommon.LR_USE_EXTENDED_TRACKING)
            {
                ((ObjectTarget)tb.Trackable).StartExtendedTracking();
            }
        }
        yield return new WaitForEndOfFrame();
    }
    
    public IEnumerator DestroyTrackableBehavior()
    {
        mDebug.Log("Destroy Trackable Behavior");
        foreach (TrackableBehaviour tb in mTrackableBehaviour)
        {
            tb.UnregisterTrackableEventHandler(this);
        }
        // Comparing with true uses Unity's object-to-bool conversion, which is false for a null or
        // already destroyed object.
        if (mLoadedGameObject == true)
        {
            Destroy(mLoadedGameObject);
        }
        LRCommon.LR_CURRENTLY_TRACKING = false;
        yield return new WaitForEndOfFrame();
    }
    #endregion // PUBLIC_MEMBER_FUNCTIONS

    #region PRIVATE_MEMBER_FUNCTIONS

    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // previousStatus is not used; any status other than these three is handled as lost.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingEnded();
        }
    }


    private void OnTrackingFound()
    {
        LRCommon.LR_CURRENTLY_TRACKING = true;
        // The found event is raised before rendering is turned on, and even when no scene object
        // has been found yet.
        mScriptHolder.GetComponent<EventManager>().TriggerTrackingFoundEvent();
        
        if (mDebug != null) 
            mDebug.Log("Tracking Found");

        // Enable rendering:
        if (mLoadedGameObject == true)
        {
            Renderer[] rendererComponents = mLoadedGameObject.GetComponentsInChildren<Renderer>();
            foreach (var component in rendererComponents)
                component.enabled = true;
            
            Canvas[] canvasComponents = mLoadedGameObject.GetComponentsInChildren<Canvas>();
            foreach (var component in canvasComponents)
                component.enabled = true;
            // Playback resumes each time the target is found again; PlayVideo does nothing until
            // Update has located the video component.
            StartCoroutine(PlayVideo());
        }
    }

    private void OnTrackingEnded()
    {
        LRCommon.LR_CURRENTLY_TRACKING = false;
        mScriptHolder.GetComponent<EventManager>().TriggerTrackingLostEvent();
        if (mDebug != null) 
            mDebug.Log("Tracking Lost");
        if (mLoadedGameObject == true)
        {
            // Disable rendering:
            Renderer[] rendererComponents = mLoadedGameObject.GetComponentsInChildren<Renderer>();
            foreach (var component in rendererComponents)
                component.enabled = false;

            Canvas[] canvasComponents = mLoadedGameObject.GetComponentsInChildren<Canvas>();
            foreach (var component in canvasComponents)
                component.enabled = false;

            StartCoroutine(PauseVideo());
        }
    }

    /// <summary>
    /// Runs when the live view starts; if no target is tracked at that moment, the content is
    /// hidden, its video paused and a lost event raised.
    /// </summary>
    private void HideLoadedScene()
    {
        if (!LRCommon.LR_CURRENTLY_TRACKING)
            OnTrackingEnded();
    }

    private IEnumerator PlayVideo()
    {
        mDebug.Log("Called Play Video");
        if (mVideo != null)
        {
            if (mVideo.VideoPlayer.IsPlayableOnTexture())
            {
                VideoPlayerHelper.MediaState state = mVideo.VideoPlayer.GetStatus();

                // Each pass reads the status and then waits half a second, so up to half a second
                // can pass after the player becomes ready before playback starts.
                while (state == VideoPlayerHelper.MediaState.NOT_READY)
                {
                    state = mVideo.VideoPlayer.GetStatus();
                    yield return new WaitForSeconds(0.5f);

                }
                if (state == VideoPlayerHelper.MediaState.PAUSED ||
                    state == VideoPlayerHelper.MediaState.READY ||
                    state == VideoPlayerHelper.MediaState.STOPPED)
                {
                    // A paused, ready or stopped video resumes from its current position instead
                    // of restarting.
                    mVideo.VideoPlayer.Play(false, mVideo.VideoPlayer.GetCurrentPosition());
                    mDebug.Log("Playing Video");
                }

                // Reaching the end restarts from zero; any other state, such as PLAYING, leaves
                // the player as it is.
                if (state == VideoPlayerHelper.MediaState.REACHED_END)
                {
                    // restart video
                    mVideo.VideoPlayer.Play(false, 0);
                }
            }
            else
            {
                mDebug.Log("Not playable on texture");
            }
        }
    }

    private IEnumerator PauseVideo()
    {
        mDebug.Log("Called Pause Video");
        if (mVideo != null)
        {
            if (mVideo.VideoPlayer.IsPlayableOnTexture())
            {
                VideoPlayerHelper.MediaState state = mVideo.VideoPlayer.GetStatus();
                // Only a playing video is paused, so in any other state this only writes the log
                // line.
                if (state == VideoPlayerHelper.MediaState.PLAYING)
                {
                    mVideo.VideoPlayer.Pause();
                    mDebug.Log("Pause Video");
                }

            }
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Stops extended tracking on the trackables InitTrackableBehavior collected, and only while
    /// LR_USE_EXTENDED_TRACKING is set.
    /// </summary>
    public IEnumerator StopExtendedTrackingInMarker()
    {
        foreach (TrackableBehaviour tb in mTrackableBehaviour)
        {
            if (LRCommon.LR_USE_EXTENDED_TRACKING)
            {
                ((ObjectTarget)tb.Trackable).StopExtendedTracking();
            }
        }
        yield return new WaitForEndOfFrame();
    }
    #endregion // PRIVATE_MEMBER_FUNCTIONS
}
