/*
 * Connects this object's tracking callbacks to video playback. Start registers with the
 * TrackableBehaviour on the same GameObject, and the tracker then calls OnTrackableStateChanged. A
 * found status leads to OnTrackingFound, which looks up the video by object name. If autoplay is
 * on, it resumes a paused, ready or stopped video and restarts a finished one.
 */
using UnityEngine;
using Vuforia;
using UnityEngine.UI;


/// <summary>
/// Resumes the SybeTec video whenever this target becomes detected or tracked. Losing the target
/// changes nothing here.
/// </summary>
public class TrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{

    #region PRIVATE_MEMBER_VARIABLES

    private TrackableBehaviour mTrackableBehaviour;
    private bool mHasBeenFound;
    private bool mLostTracking;
    private float mSecondsSinceLost;
   
    public Text debug;
    #endregion // PRIVATE_MEMBER_VARIABLES



    #region UNTIY_MONOBEHAVIOUR_METHODS

    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        // Without a TrackableBehaviour on this GameObject nothing registers, so no tracking
        // callback ever reaches this handler.
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }      
    }
    #endregion // UNTIY_MONOBEHAVIOUR_METHODS

    #region PUBLIC_METHODS

    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // previousStatus is ignored, so a move between found states, for example TRACKED to
        // EXTENDED_TRACKED, also runs OnTrackingFound.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
    }


    #endregion // PUBLIC_METHODS



    #region PRIVATE_METHODS

    private void OnTrackingFound()
    {
        VideoPlaybackBehaviour vpb = GameObject.Find("SybeTec").GetComponentInChildren<VideoPlaybackBehaviour>();
        if (vpb != null)
        {
            if (vpb.AutoPlay)
            {
                if (vpb.VideoPlayer.IsPlayableOnTexture())
                {
                    VideoPlayerHelper.MediaState state = vpb.VideoPlayer.GetStatus();
                    if (state == VideoPlayerHelper.MediaState.PAUSED ||
                        state == VideoPlayerHelper.MediaState.READY ||
                        state == VideoPlayerHelper.MediaState.STOPPED)
                    {
                        // Resumes from the current position. PLAYING and any state not listed here
                        // are left as they are.
                        vpb.VideoPlayer.Play(false, vpb.VideoPlayer.GetCurrentPosition());
                    }
                    else if (state == VideoPlayerHelper.MediaState.REACHED_END)
                    {
                        // A finished video restarts from position 0.
                        vpb.VideoPlayer.Play(false, 0);
                    }
                }
            }
        }

        // The debug Text must be assigned for the case where SybeTec has no
        // VideoPlaybackBehaviour.
        if (vpb == null)
        {
            debug.text = "Null Video";
        }

        // These flags are set after playback handling, including when vpb is null.
        mHasBeenFound = true;
        mLostTracking = false;
    }

  
    #endregion // PRIVATE_METHODS
}
