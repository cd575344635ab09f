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
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawIcon(Vector3 center, string name) { }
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
		public static int graphicsMemorySize { get { return 1024; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string deviceUniqueIdentifier { get { return EngineLoop.Setting("deviceId", Environment.MachineName); } }
		public static string deviceModel { get { return EngineLoop.Setting("deviceModel", "PC"); } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static bool supportsImageEffects { get { return false; } }
	}

	public static class Caching
	{
		public static bool CleanCache() { return true; }
		public static bool ready { get { return true; } }
		public static bool enabled { get; set; } = true;
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapLight { get; set; }
		public Texture2D lightmapDir { get; set; }
		public Texture2D lightmapColor { get { return lightmapLight; } set { lightmapLight = value; } }
		public Texture2D shadowMask { get; set; }
	}

	public sealed class LightProbes : Object
	{
		public Vector3[] positions { get; set; } = new Vector3[0];
		public int count { get { return positions.Length; } }
	}

	public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1 }

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightProbes lightProbes { get; set; }
		public static LightmapsMode lightmapsMode { get; set; }
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	/// <summary>No particles are simulated: the system keeps its settings and playing state.</summary>
	public class ParticleSystem : Component
	{
		bool m_playing, m_paused;
		float m_startTime;
		public int maxParticles { get; set; } = 1000;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public float startRotation { get; set; }
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public int particleCount { get { return 0; } }

		public float time
		{
			get { return m_playing ? (Time.time - m_startTime) * playbackSpeed : 0f; }
			set { m_startTime = Time.time - value; }
		}

		public bool isPlaying { get { return m_playing && !m_paused && (loop || time < duration + startDelay); } }
		public bool isPaused { get { return m_paused; } }
		public bool isStopped { get { return !isPlaying && !m_paused; } }
		public bool isEmitting { get { return isPlaying; } }

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren) return new[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { if (!p.m_paused) p.m_startTime = Time.time; p.m_playing = true; p.m_paused = false; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.m_playing = false; p.m_paused = false; } }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { Stop(withChildren); }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) if (p.m_playing) p.m_paused = true; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem p in Systems(withChildren)) { p.m_playing = true; p.m_paused = true; p.m_startTime = Time.time - t; }
		}
		public void Emit(int count) { }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) if (p.isPlaying) return true; return false; }
	}

	public class ParticleSystemRenderer : Renderer { }

	public struct AnimatorStateInfo
	{
		internal int m_name;
		internal float m_normalizedTime, m_length;
		public float normalizedTime { get { return m_normalizedTime; } }
		public float length { get { return m_length; } }
		public int shortNameHash { get { return m_name; } }
		public int fullPathHash { get { return m_name; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == m_name; }
	}

	/// <summary>No state machine: Play records the state, parameters are kept by name.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		int m_state;
		float m_stateStart;
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }

		/// <summary>The name of the state last played (for the launcher and tests).</summary>
		public string LastPlayed { get; private set; }

		public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { LastPlayed = stateName; Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { m_state = stateNameHash; m_stateStart = Time.time; }
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }

		public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
		public bool GetBool(string name) { object v; return m_params.TryGetValue(StringToHash(name), out v) && v is bool && (bool)v; }
		public void SetFloat(string name, float value) { m_params[StringToHash(name)] = value; }
		public float GetFloat(string name) { object v; return m_params.TryGetValue(StringToHash(name), out v) && v is float ? (float)v : 0f; }
		public void SetInteger(string name, int value) { m_params[StringToHash(name)] = value; }
		public int GetInteger(string name) { object v; return m_params.TryGetValue(StringToHash(name), out v) && v is int ? (int)v : 0; }
		public void SetTrigger(string name) { m_params[StringToHash(name)] = true; }
		public void ResetTrigger(string name) { m_params.Remove(StringToHash(name)); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_name = m_state, m_length = 1f, m_normalizedTime = (Time.time - m_stateStart) * speed };
		}

		public void Rebind() { }
		public void Update(float deltaTime) { }
	}

	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

	public class RuntimeAnimatorController : Object { }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>No input device: the launcher drives the game through clicks and typing on named
	/// objects, so the mouse, keys and touches read as idle (the launcher may set mousePosition).</summary>
	public static class Input
	{
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static bool multiTouchEnabled { get; set; }
		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool touchSupported { get { return false; } }
		public static bool mousePresent { get { return true; } }
		public static bool anyKey { get { return false; } }
		public static bool anyKeyDown { get { return false; } }
		public static string inputString { get { return ""; } }
		public static string compositionString { get { return ""; } }
		public static Vector2 compositionCursorPos { get; set; }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(string name) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
	}
}

// Namespaces that the game's files import without using a type of them: each needs to exist.
namespace UnityEngine.Events { internal static class NamespaceAnchor { } }
namespace UnityEngine.Rendering { internal static class NamespaceAnchor { } }
namespace UnityEngine.Profiling { internal static class NamespaceAnchor { } }
namespace UnityEngine.UI { internal static class NamespaceAnchor { } }
namespace UnityEngine.Audio { internal static class NamespaceAnchor { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceAnchor { } }
