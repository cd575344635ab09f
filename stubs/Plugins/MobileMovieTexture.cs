// Stand-in for Mobile Movie Texture (namespace MMT): a movie player. Movies are art and there is
// no decoder here: a movie that is played ends at the next frame (after its loops), raising
// onFinished as the real player does at the end.
using UnityEngine;

namespace MMT
{
	public class MobileMovieTexture : MonoBehaviour
	{
		public delegate void OnFinished(MobileMovieTexture sender);

		public event OnFinished onFinished;

		public string Path;
		public Material[] MovieMaterial;
		/// <summary>Times to play the movie; -1 for ever.</summary>
		public int LoopCount = -1;
		public bool PlayAutomatically = false;

		bool mPlaying = false;
		int mLoopsLeft = 0;

		public bool IsPlaying { get { return mPlaying; } }

		protected virtual void Start()
		{
			if (PlayAutomatically) Play();
		}

		public void Play()
		{
			mPlaying = true;
			mLoopsLeft = LoopCount;
		}

		public void Pause() { mPlaying = false; }

		public void Stop() { mPlaying = false; }

		protected virtual void Update()
		{
			if (!mPlaying) return;
			if (mLoopsLeft < 0) return;
			if (mLoopsLeft > 1)
			{
				--mLoopsLeft;
				return;
			}
			mPlaying = false;
			if (onFinished != null) onFinished(this);
		}
	}
}
