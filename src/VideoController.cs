using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the SybeTec video from on-screen buttons. Every handler looks the player up by name, and
/// GameObject.Find only sees active objects, so SybeTec must be active.
/// </summary>
public class VideoController : MonoBehaviour {

    public Sprite mPlaySprite;
    public Sprite mPauseSprite;
    public Button mPlayButton;

    private float mVolume;
    private bool mPlaying;

    /// <summary>
    /// Paired with OnDisable so the static event never calls a disabled controller.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnLiveViewStarted += EnableVideoControllers;
    }

    void OnDisable()
    {
        EventManager.OnLiveViewStarted -= EnableVideoControllers;
    }

    // Use this for initialization
    void Start () {
        mVolume = 1.0f;
        mPlaying = true;
    }
	
	// Update is called once per frame
	void Update () {

	}

    private void EnableVideoControllers()
    {
        Camera c = GameObject.Find("ARCamera").GetComponentInChildren<Camera>();
        Canvas canvas = GameObject.Find("SybeTec").GetComponentInChildren<Canvas>();
        if (c != null && canvas != null)
        {
            // Lets the SybeTec canvas use the AR camera for rendering and pointer events.
            canvas.worldCamera = c;
        }
    }

    public void VolumeUp()
    {
        VideoPlaybackBehaviour vpb = GameObject.Find("SybeTec").GetComponentInChildren<VideoPlaybackBehaviour>();
        if (vpb != null)
        {
            if (mVolume < 1.0f)
            {
                // Steps of 0.1 in float drift, so the value is kept within 0 to 1.
                mVolume = Mathf.Clamp01(mVolume + 0.1f);
                vpb.VideoPlayer.SetVolume(mVolume);
            }
        }
    }
    public void VolumeDown()
    {
        VideoPlaybackBehaviour vpb = GameObject.Find("SybeTec").GetComponentInChildren<VideoPlaybackBehaviour>();
        if (vpb != null)
        {
            if (mVolume > 0.0f)
            {
                mVolume = Mathf.Clamp01(mVolume - 0.1f);
                vpb.VideoPlayer.SetVolume(mVolume);
            }
        }
    }
    public void ChannelUp()
    {
        VideoPlaybackBehaviour vpb = GameObject.Find("SybeTec").GetComponentInChildren<VideoPlaybackBehaviour>();
        if (vpb != null)
        {
            // Each channel button loads one fixed file, so the two buttons switch between two
            // videos rather than cycling.
            vpb.VideoPlayer.Unload();
            vpb.VideoPlayer.Load("Kung_Fu_Panda_3.mp4", VideoPlayerHelper.MediaType.ON_TEXTURE, true, 0);
        }
    }
    public void ChannelDown()
    {
        VideoPlaybackBehaviour vpb = GameObject.Find("SybeTec").GetComponentInChildren<VideoPlaybackBehaviour>();
        if (vpb != null)
        {
            vpb.VideoPlayer.Unload();
            vpb.VideoPlayer.Load("Despicable_Me_2.mp4", VideoPlayerHelper.MediaType.ON_TEXTURE, true, 0);
        }
    }
    public void PlayPause()
    {
        VideoPlaybackBehaviour vpb = GameObject.Find("SybeTec").GetComponentInChildren<VideoPlaybackBehaviour>();
        if (vpb != null)
        {
            VideoPlayerHelper.MediaState state = vpb.VideoPlayer.GetStatus();
            // Only PLAYING and PAUSED toggle; any other state ignores the tap and keeps the icon.
            // The icon shows what the next tap will do.
            if (state == VideoPlayerHelper.MediaState.PLAYING)
            {
                vpb.VideoPlayer.Pause();
                mPlayButton.image.overrideSprite = mPlaySprite;
            }
            else if (state == VideoPlayerHelper.MediaState.PAUSED)
            {
                vpb.VideoPlayer.Play(false, vpb.VideoPlayer.GetCurrentPosition());
                mPlayButton.image.overrideSprite = mPauseSprite;
            }
        }
    }

}
