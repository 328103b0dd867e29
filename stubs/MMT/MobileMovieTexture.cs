// Stand-in for the movie plug-in's (MMT) movie texture component. It is a plain stand-in written
// from the app's callers: no movie is decoded; it only keeps the state that a test can read.
using UnityEngine;

namespace MMT
{
	public class MobileMovieTexture : MonoBehaviour
	{
		public string Path = "";
		public bool AbsolutePath;
		public bool Pause;
		// Width over height of the movie; content that sets it to exactly 1 is left alone by the
		// tracking handlers.
		public float AspectRatio = 1.333f;

		public bool IsPlaying;

		// The texture starts playing once it is first enabled.
		void Start()
		{
			Play();
		}

		public void Play()
		{
			IsPlaying = true;
			Pause = false;
		}

		public void Stop()
		{
			IsPlaying = false;
		}
	}
}
