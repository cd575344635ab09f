// Stand-in for assorted Unity engine classes: Gizmos, GeometryUtility, StackTraceUtility,
// SystemInfo, Caching, lightmaps and light probes, ParticleSystem, Animator, Input. No renderer,
// particles or input device: they keep their settings and answer plainly.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class GeometryUtility
	{
		/// <summary>The six planes (left, right, bottom, top, near, far) of the camera's frustum.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
		}

		public static Plane[] CalculateFrustumPlanes(Matrix4x4 m)
		{
			Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
			Vector4[] v = { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 };
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 6; i++)
			{
				Vector3 n = new Vector3(v[i].x, v[i].y, v[i].z);
				float len = n.magnitude;
				planes[i] = len > 0f ? new Plane(n / len, v[i].w / len) : new Plane(Vector3.up, 0f);
			}
			return planes;
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal, c = bounds.center, e = bounds.extents;
				float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				if (p.GetDistanceToPoint(c) < -r) return false;
			}
			return true;
		}
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() { return new StackTrace(1, true).ToString(); }

		public static string ExtractStringFromException(object exception)
		{
			Exception e = exception as Exception;
			if (e == null) return exception == null ? "" : exception.ToString();
			return e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
		}
	}

	public static class SystemInfo
	{
		public static int systemMemorySize { get { int v; return int.TryParse(EngineLoop.Setting("systemMemorySize", "4096"), out v) ? v : 4096; } }
	}

	public static class Caching
	{
		/// <summary>No download cache here: nothing to clean.</summary>
		public static bool CleanCache() { return true; }
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapLight { get; set; }
	}

	public sealed class LightProbes : Object
	{
		public Vector3[] positions { get; set; } = new Vector3[0];
		public int count { get { return positions.Length; } }
	}


	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightProbes lightProbes { get; set; }
	}

	/// <summary>No particles are simulated: the system keeps its settings and playing state.</summary>
	public class ParticleSystem : Component
	{
		bool m_playing;
		float m_startTime;
		public int maxParticles { get; set; } = 1000;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool isPlaying { get { return m_playing && (loop || Time.time - m_startTime < duration); } }

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren) return new[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.m_startTime = Time.time; p.m_playing = true; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.m_playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
	}

	/// <summary>No state machine: Play records the state played.</summary>
	public class Animator : Behaviour
	{
		/// <summary>The name of the state last played (for the launcher and tests).</summary>
		public string LastPlayed { get; private set; }

		public void Play(string stateName) { LastPlayed = stateName; }
		public void Play(string stateName, int layer) { LastPlayed = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { LastPlayed = stateName; }
	}

	/// <summary>No input device: the launcher drives the game through clicks and typing on named objects.</summary>
	public static class Input
	{
		public static bool simulateMouseWithTouches { get; set; } = true;
	}
}

// Namespaces that the game's files import without using a type of them: each needs to exist.
namespace UnityEngine.Events { internal static class NamespaceAnchor { } }
namespace UnityEngine.Rendering { internal static class NamespaceAnchor { } }
namespace UnityEngine.Profiling { internal static class NamespaceAnchor { } }
namespace UnityEngine.UI { internal static class NamespaceAnchor { } }
namespace UnityEngine.Audio { internal static class NamespaceAnchor { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceAnchor { } }
