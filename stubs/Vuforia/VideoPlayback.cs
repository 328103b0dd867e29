// Stand-in for the AR SDK's (Vuforia) video playback sample classes (global namespace). It is a
// plain stand-in written from the app's callers: no video is decoded, the player is a state
// machine that a test can read.
using UnityEngine;

public class VideoPlayerHelper
{
	public enum MediaState { REACHED_END, PAUSED, STOPPED, PLAYING, READY, NOT_READY, ERROR }

	private MediaState mState = MediaState.NOT_READY;
	private float mPosition;
	private bool mPlayWhenReady;

	public MediaState GetStatus()
	{
		return mState;
	}

	public bool IsPlayableOnTexture()
	{
		return true;
	}

	// A play request made before the video is ready is kept and carried out once it is.
	public bool Play(bool fullScreen, float seekPosition)
	{
		if (mState == MediaState.NOT_READY || mState == MediaState.ERROR) {
			mPlayWhenReady = true;
			mPosition = seekPosition;
			return false;
		}
		mPosition = seekPosition;
		mState = MediaState.PLAYING;
		return true;
	}

	public bool Pause()
	{
		if (mState != MediaState.PLAYING)
			return false;
		mState = MediaState.PAUSED;
		return true;
	}

	public bool Stop()
	{
		if (mState == MediaState.NOT_READY || mState == MediaState.ERROR)
			return false;
		mState = MediaState.STOPPED;
		mPosition = 0;
		return true;
	}

	public float GetCurrentPosition()
	{
		return mPosition;
	}

	// Called by VideoPlaybackBehaviour once it has a path and is enabled.
	public void Load()
	{
		if (mState != MediaState.NOT_READY)
			return;
		mState = mPlayWhenReady ? MediaState.PLAYING : MediaState.READY;
		mPlayWhenReady = false;
	}
}

public class VideoPlaybackBehaviour : MonoBehaviour
{
	public string m_path = "";
	public bool AutoPlay = true;
	public Texture KeyframeTexture;

	private VideoPlayerHelper mVideoPlayer = new VideoPlayerHelper();

	public VideoPlayerHelper VideoPlayer { get { return mVideoPlayer; } }

	public VideoPlayerHelper.MediaState CurrentState { get { return mVideoPlayer.GetStatus(); } }

	private void OnEnable()
	{
		LoadIfPossible();
	}

	private void Update()
	{
		LoadIfPossible();
	}

	private void LoadIfPossible()
	{
		if (!string.IsNullOrEmpty(m_path))
			mVideoPlayer.Load();
	}
}

public class VideoPlaybackUIEventHandler : MonoBehaviour
{
}
