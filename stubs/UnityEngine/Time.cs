// Stand-in for UnityEngine.Time (Unity engine): game time advanced by EngineLoop.RunFrame.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		internal static int s_frameCount;
		static float s_time, s_unscaledTime, s_deltaTime, s_unscaledDeltaTime, s_timeScale = 1f;

		internal static void Advance(float step)
		{
			s_frameCount++;
			s_unscaledDeltaTime = step;
			s_deltaTime = step * s_timeScale;
			s_unscaledTime += step;
			s_time += s_deltaTime;
		}

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		/// <summary>
		/// This returns the raw deltaTime with no smoothing, unlike Unity, which smooths it over
		/// recent frames. fixedTime below likewise just returns time.
		/// </summary>
		public static float smoothDeltaTime { get { return s_deltaTime; } }
		public static float unscaledTime { get { return s_unscaledTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float fixedTime { get { return s_time; } }
		public static float fixedDeltaTime { get { return EngineLoop.FixedStep; } set { if (value > 0f) EngineLoop.FixedStep = value; } }
		public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
		public static int frameCount { get { return s_frameCount; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}
	}
}
