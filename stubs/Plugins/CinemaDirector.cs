// Stand-in for the Cinema Director cutscene library: a Cutscene plays over Time for its
// duration (its timeline, which is art, is not run here) and then raises CutsceneFinished; a
// CutsceneTrigger starts its cutscene.
using System;
using UnityEngine;

namespace CinemaDirector
{
	public enum CutsceneState { Inactive, Playing, Paused }

	public class CutsceneEventArgs : EventArgs
	{
		public CutsceneEventArgs() { }
	}

	public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);

	public class Cutscene : MonoBehaviour
	{
		/// <summary>Length in seconds.</summary>
		public float Duration = 0f;
		public bool isLooping = false;

		public event CutsceneHandler CutsceneStarted;
		public event CutsceneHandler CutsceneFinished;

		CutsceneState state = CutsceneState.Inactive;
		float runningTime = 0f;

		public CutsceneState State { get { return state; } }

		public float RunningTime { get { return runningTime; } set { runningTime = Mathf.Clamp(value, 0f, Duration); } }

		/// <summary>Starts (or resumes) playing.</summary>
		public void Play()
		{
			if (state == CutsceneState.Inactive)
			{
				runningTime = 0f;
				state = CutsceneState.Playing;
				if (CutsceneStarted != null) CutsceneStarted(this, new CutsceneEventArgs());
			}
			else if (state == CutsceneState.Paused)
			{
				state = CutsceneState.Playing;
			}
		}

		public void Pause()
		{
			if (state == CutsceneState.Playing) state = CutsceneState.Paused;
		}

		/// <summary>Stops and raises CutsceneFinished.</summary>
		public void Stop()
		{
			if (state == CutsceneState.Inactive) return;
			runningTime = 0f;
			state = CutsceneState.Inactive;
			if (CutsceneFinished != null) CutsceneFinished(this, new CutsceneEventArgs());
		}

		protected virtual void Update()
		{
			if (state != CutsceneState.Playing) return;
			runningTime += Time.deltaTime;
			if (runningTime >= Duration)
			{
				if (isLooping) runningTime = 0f;
				else Stop();
			}
		}
	}

	public class CutsceneTrigger : MonoBehaviour
	{
		public Cutscene Cutscene;

		/// <summary>Called with the cutscene just before it starts (this copy's addition).</summary>
		public Action<Cutscene> mStartAction;

		/// <summary>Starts the cutscene.</summary>
		public void TriggerPlay()
		{
			if (Cutscene == null) return;
			if (mStartAction != null) mStartAction(Cutscene);
			Cutscene.Play();
		}
	}
}
