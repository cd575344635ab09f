// Stand-in for Unity's animation (Unity engine): Animation, AnimationState, AnimationClip,
// AnimationCurve, Keyframe. Nothing moves: Play records the clip that plays (a clip the art lacks
// plays as a blank one-second clip) and a clip stops playing once its length has passed (unless it loops).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each clip name gets one AnimationState whose time is worked out from Time.time, and no
	/// object is ever posed. Play of a name with no state makes that state, where Unity logs an
	/// error and returns false.
	/// </summary>
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public AnimationCurve() { }

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
			Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }

		/// <summary>Hermite interpolation between keys, as Unity evaluates curves.</summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			Keyframe last = keys[keys.Length - 1];
			if (time >= last.time) return last.value;
			for (int i = 0; i < keys.Length - 1; i++)
			{
				Keyframe a = keys[i], b = keys[i + 1];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt;
				float t2 = t * t, t3 = t2 * t;
				float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
				if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.value;
				return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * m0 + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * m1;
			}
			return last.value;
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;

		/// <summary>No pose to set: the clip has no curves here.</summary>
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class AnimationState
	{
		internal float m_startTime;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float speed { get; set; } = 1f;
		public int layer { get; set; }
		public float length { get { return (object)clip == null ? 0f : clip.length; } }

		public float time
		{
			get { return enabled ? (Time.time - m_startTime) * speed : 0f; }
			// Elapsed time is (Time.time - m_startTime) * speed, so changing speed rescales time
			// already played: after 2 s at speed 1, setting speed to 2 makes time read 4. In Unity
			// a change of speed only affects time from then on.
			set { m_startTime = Time.time - (speed == 0f ? 0f : value / speed); }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_states = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }

		/// <summary>The name of the clip last played (for the launcher and tests).</summary>
		public string LastPlayed { get; private set; }

		public AnimationState this[string name] { get { return State(name); } }

		AnimationState State(string name)
		{
			foreach (AnimationState s in m_states) if (s.name == name) return s;
			return null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if ((object)clip == null) return;
			AnimationState s = State(newName);
			if (s == null) { s = new AnimationState { name = newName }; m_states.Add(s); }
			s.clip = clip;
			s.wrapMode = clip.wrapMode;
		}

		public void RemoveClip(string clipName) { m_states.RemoveAll(s => s.name == clipName); }
		public void RemoveClip(AnimationClip clip) { m_states.RemoveAll(s => s.clip == clip); }

		public AnimationClip GetClip(string name)
		{
			AnimationState s = State(name);
			return s == null ? null : s.clip;
		}

		bool Running(AnimationState s)
		{
			if (!s.enabled) return false;
			WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
			if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
			return s.time < s.length;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_states) if (Running(s)) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = State(name);
			return s != null && Running(s);
		}

		public bool Play() { return (object)clip != null ? Play(clip.name) : false; }

		public bool Play(string animation)
		{
			if (animation == null) return false;
			AnimationState s = State(animation);
			if (s == null)
			{
				// the art is absent: a missing clip plays as a blank one-second clip
				AnimationClip c = (object)clip != null && clip.name == animation ? clip : new AnimationClip { name = animation };
				AddClip(c, animation);
				s = State(animation);
			}
			foreach (AnimationState o in m_states)
				if (o != s && o.layer == s.layer) o.enabled = false;
			s.enabled = true;
			// Play always rewinds to 0 here, while Unity leaves a clip that is already playing
			// where it is.
			s.time = 0f;
			LastPlayed = animation;
			return true;
		}

		/// <summary>Nothing blends here: the clip plays at once.</summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		/// <summary>Nothing blends here: the queued clip plays at once.</summary>
		public AnimationState CrossFadeQueued(string animation) { Play(animation); return State(animation); }

		public void Stop() { foreach (AnimationState s in m_states) s.enabled = false; }
		public void Stop(string name) { AnimationState s = State(name); if (s != null) s.enabled = false; }

		/// <summary>No pose to set: nothing moves.</summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
	}
}
