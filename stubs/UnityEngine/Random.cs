// Stand-in for UnityEngine.Random (Unity engine): pseudo-random numbers.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_rng = new System.Random();

		public static void InitState(int seed) { s_rng = new System.Random(seed); }

		[Obsolete("use InitState")]
		public static int seed { get { return 0; } set { InitState(value); } }

		/// <summary>
		/// NextDouble stays below 1, so value never gives 1 and the float Range never gives max,
		/// whereas Unity includes both ends in these.
		/// </summary>
		public static float value { get { return (float)s_rng.NextDouble(); } }

		/// <summary>Min inclusive, max inclusive.</summary>
		public static float Range(float min, float max) { return min + (float)s_rng.NextDouble() * (max - min); }

		/// <summary>Min inclusive, max exclusive (returns min when max &lt;= min).</summary>
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return s_rng.Next(min, max);
		}

		internal static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do { v = insideUnitSphere; } while (v.sqrMagnitude < 1e-6f);
				return v.normalized;
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do { v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude > 1f);
				return v;
			}
		}

	}
}
