// Stand-in for the video-on-a-target sample (VideoPlaybackBehaviour, VideoPlayerHelper): the
// player's state machine and position only; nothing is decoded or drawn.
using UnityEngine;

public class VideoPlayerHelper
{
    public enum MediaState { REACHED_END, PAUSED, STOPPED, PLAYING, READY, NOT_READY, ERROR }
    public enum MediaType { ON_TEXTURE, FULLSCREEN, ON_TEXTURE_FULLSCREEN }

    MediaState mState = MediaState.NOT_READY;
    float mPosition;
    public float Duration = 30f;
    public string FileName { get; private set; }
    public float Volume { get; private set; } = 1f;

    public bool Load(string filename, MediaType requestedType, bool playOnTextureImmediately, float seekPosition)
    {
        FileName = filename;
        mPosition = seekPosition;
        mState = playOnTextureImmediately ? MediaState.PLAYING : MediaState.READY;
        return true;
    }

    public bool Unload()
    {
        mState = MediaState.NOT_READY;
        FileName = null;
        return true;
    }

    public bool IsPlayableOnTexture() { return true; }
    public MediaState GetStatus() { return mState; }
    public float GetCurrentPosition() { return mPosition; }
    public bool SetVolume(float value) { Volume = value; return true; }

    public bool Play(bool fullScreen, float seekPosition)
    {
        if (mState == MediaState.NOT_READY) return false;
        mPosition = seekPosition;
        mState = MediaState.PLAYING;
        return true;
    }

    public bool Pause()
    {
        if (mState != MediaState.PLAYING) return false;
        mState = MediaState.PAUSED;
        return true;
    }

    /// <summary>Time passes for a playing video until it reaches its end.</summary>
    internal void Advance(float seconds)
    {
        if (mState != MediaState.PLAYING) return;
        mPosition += seconds;
        if (mPosition >= Duration) { mPosition = Duration; mState = MediaState.REACHED_END; }
    }
}

public class VideoPlaybackBehaviour : MonoBehaviour
{
    public string m_path;
    public bool AutoPlay = true;
    public VideoPlayerHelper VideoPlayer { get; private set; } = new VideoPlayerHelper();

    void Start()
    {
        VideoPlayer.Load(m_path, VideoPlayerHelper.MediaType.ON_TEXTURE, false, 0);
    }

    void Update()
    {
        VideoPlayer.Advance(Time.deltaTime);
    }
}
