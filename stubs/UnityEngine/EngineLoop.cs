// Stand-in for the Unity engine's player loop (not a Unity API): keeps the scene's objects, calls
// the MonoBehaviour messages in Unity's order, runs coroutines, Invokes and the destroy queue.
// The launcher sets AssetsRoot/DataFolder, creates the first GameObject and calls RunFrame in a loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static string s_assetsRoot;
		static string s_dataFolder;
		static Dictionary<string, string> s_settings;

		/// <summary>The repo's assets/ folder; Resources.Load reads under AssetsRoot/Resources.</summary>
		public static string AssetsRoot
		{
			get { return s_assetsRoot ?? Path.GetFullPath("assets"); }
			set { s_assetsRoot = value; s_settings = null; }
		}

		/// <summary>The folder under which Application's writable paths lie (persistentDataPath, ...).</summary>
		public static string DataFolder
		{
			get { return s_dataFolder ?? Path.Combine(Path.GetTempPath(), "game-data"); }
			set { s_dataFolder = value; }
		}

		/// <summary>Seconds of game time that one RunFrame advances (before Time.timeScale).</summary>
		public static float FixedStep = 1f / 30f;

		static string s_settingsFile;

		/// <summary>The settings file; AssetsRoot/settings.txt unless the launcher or a test sets another.</summary>
		public static string SettingsFile
		{
			get { return s_settingsFile ?? Path.Combine(AssetsRoot, "settings.txt"); }
			set { s_settingsFile = value; s_settings = null; }
		}

		/// <summary>Reads key=value lines of the settings file ('#' comments).</summary>
		public static string Setting(string key, string defaultValue)
		{
			if (s_settings == null)
			{
				Dictionary<string, string> d = new Dictionary<string, string>();
				string file = SettingsFile;
				if (File.Exists(file))
				{
					foreach (string raw in File.ReadAllLines(file))
					{
						string line = raw.Trim();
						if (line.Length == 0 || line.StartsWith("#")) continue;
						int eq = line.IndexOf('=');
						if (eq <= 0) continue;
						d[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
					}
				}
				s_settings = d;
			}
			string v;
			return s_settings.TryGetValue(key, out v) ? v : defaultValue;
		}

		/// <summary>Number of frames run so far.</summary>
		public static int FrameCount { get { return Time.s_frameCount; } }

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Every live root GameObject of the scene (the launcher prints from them).</summary>
		public static GameObject[] Roots()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in SceneGameObjects())
				if ((object)go.m_transform.m_parent == null) list.Add(go);
			return list.ToArray();
		}

		/// <summary>Sends a message (e.g. "OnApplicationPause", true) to every MonoBehaviour of the
		/// active scene that has it, as the player does for application events.</summary>
		public static void SendToAll(string methodName, object value)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && !mb.m_gameObject.m_isAsset && mb.m_gameObject.activeInHierarchy)
					MessageCalls.Send(mb, methodName, value, true);
		}

		/// <summary>Runs frames until cond() is true or maxFrames have run; returns cond().</summary>
		public static bool RunUntil(Func<bool> cond, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (cond()) return true;
				RunFrame();
			}
			return cond();
		}

		// ================= registry =================
		internal static int s_loadingAsset;
		[ThreadStatic] internal static GameObject s_constructingFor;
		static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static bool s_needCompact;

		internal static void Register(GameObject go) { s_gameObjects.Add(go); }

		internal static IEnumerable<GameObject> SceneGameObjects()
		{
			GameObject[] all = s_gameObjects.ToArray();
			foreach (GameObject go in all)
				if (!go.m_destroyed && !go.m_isAsset) yield return go;
		}

		internal static IEnumerable<Object> SceneObjectsOfType(Type type, bool includeInactive)
		{
			bool wantGo = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in SceneGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (wantGo) yield return go;
				if (!typeof(Component).IsAssignableFrom(type) && type != typeof(Object)) continue;
				foreach (Component c in go.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static Component CreateComponent(Type type, GameObject go)
		{
			s_constructingFor = go;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { s_constructingFor = null; throw e.InnerException ?? e; }
			s_constructingFor = null;
			c.m_gameObject = go;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) s_behaviours.Add(mb);
			return c;
		}

		static readonly Dictionary<string, Type> s_typesByName = new Dictionary<string, Type>();
		static int s_assemblyCount;

		/// <summary>Finds a Component type by (short or full) name among the loaded assemblies.</summary>
		public static Type FindComponentType(string name)
		{
			Type t;
			if (s_typesByName.TryGetValue(name, out t)) return t;
			Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
			if (asms.Length != s_assemblyCount)
			{
				s_assemblyCount = asms.Length;
				foreach (Assembly a in asms)
				{
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type ty in types)
					{
						if (ty == null || !typeof(Component).IsAssignableFrom(ty) || ty.IsAbstract || ty.IsGenericTypeDefinition) continue;
						if (!s_typesByName.ContainsKey(ty.Name) || ty.Assembly != typeof(Object).Assembly) s_typesByName[ty.Name] = ty;
						if (ty.FullName != null) s_typesByName[ty.FullName] = ty;
					}
				}
			}
			s_typesByName.TryGetValue(name, out t);
			return t;
		}

		internal static bool TypeMatchesName(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
				if (t.Name == name || t.FullName == name) return true;
			return false;
		}

		// ================= lifecycle =================
		static bool Live(GameObject go) { return !go.m_destroyed && !go.m_isAsset; }

		internal static void OnComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null || !Live(c.m_gameObject) || !c.m_gameObject.activeInHierarchy) return;
			Awake(mb);
			if (!mb.m_destroyed && mb.m_enabled && !mb.m_enableCalled && mb.m_gameObject.activeInHierarchy) Enable(mb);
		}

		internal static void OnEnabledChanged(MonoBehaviour mb)
		{
			if (!Live(mb.m_gameObject) || !mb.m_gameObject.activeInHierarchy || !mb.m_awoken) return;
			if (mb.m_enabled && !mb.m_enableCalled) Enable(mb);
			else if (!mb.m_enabled && mb.m_enableCalled) Disable(mb);
		}

		static void Awake(MonoBehaviour mb)
		{
			if (mb.m_awoken) return;
			mb.m_awoken = true;
			MessageCalls.Call(mb, "Awake");
		}

		static void Enable(MonoBehaviour mb)
		{
			mb.m_enableCalled = true;
			MessageCalls.Call(mb, "OnEnable");
		}

		static void Disable(MonoBehaviour mb)
		{
			mb.m_enableCalled = false;
			MessageCalls.Call(mb, "OnDisable");
		}

		// go has just become active in the hierarchy: Awake/OnEnable through its active subtree
		internal static void ActivateTree(GameObject go)
		{
			if (!Live(go)) return;
			foreach (Transform t in go.m_transform.DepthFirst(false))
			{
				foreach (Component c in t.m_gameObject.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.m_destroyed || !t.m_gameObject.activeInHierarchy) continue;
					if (!mb.m_awoken) Awake(mb);
					if (!mb.m_destroyed && mb.m_enabled && !mb.m_enableCalled && t.m_gameObject.activeInHierarchy) Enable(mb);
				}
			}
		}

		// go is about to become inactive in the hierarchy: OnDisable through its active subtree,
		// and its coroutines stop
		internal static void DeactivateTree(GameObject go)
		{
			if (!Live(go)) return;
			foreach (Transform t in go.m_transform.DepthFirst(false))
			{
				foreach (Component c in t.m_gameObject.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.m_destroyed) continue;
					if (mb.m_enableCalled) Disable(mb);
					StopCoroutines(mb, co => true);
				}
			}
		}

		// ================= destroy =================
		struct PendingDestroy { public Object obj; public float time; }
		static readonly List<PendingDestroy> s_destroyQueue = new List<PendingDestroy>();

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new PendingDestroy { obj = obj, time = Time.time + Math.Max(0f, delay) });
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null) { DestroyGameObject(go); return; }
			Component c = obj as Component;
			if ((object)c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				DestroyComponent(c, true);
				return;
			}
			obj.m_destroyed = true;
		}

		static void DestroyComponent(Component c, bool detach)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				if (mb.m_enableCalled) Disable(mb);
				if (mb.m_awoken && !mb.m_destroyed) MessageCalls.Call(mb, "OnDestroy");
				StopCoroutines(mb, co => true);
				CancelInvoke(mb, null);
				s_needCompact = true;
			}
			c.m_destroyed = true;
			if (detach && (object)c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_activeSelf && go.activeInHierarchy) DeactivateTree(go);
			List<Transform> all = new List<Transform>(go.m_transform.DepthFirst(true));
			foreach (Transform t in all)
				foreach (Component c in t.m_gameObject.m_components.ToArray())
					if (!(c is Transform) && !c.m_destroyed) DestroyComponent(c, false);
			Transform parent = go.m_transform.m_parent;
			if ((object)parent != null) parent.m_children.Remove(go.m_transform);
			go.m_transform.m_parent = null;
			foreach (Transform t in all)
			{
				t.m_destroyed = true;
				t.m_gameObject.m_destroyed = true;
			}
			s_needCompact = true;
		}

		// ================= coroutines =================
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine();
			co.m_owner = owner;
			co.m_routine = routine;
			co.m_methodName = methodName;
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
				if ((object)co.m_owner == (object)owner && !co.m_done && which(co)) Finish(co, false);
		}

		static void Finish(Coroutine co, bool resumeWaiters)
		{
			if (co.m_done) return;
			co.m_done = true;
			s_coroutines.Remove(co);
			if (!resumeWaiters || co.m_waiters == null) return;
			foreach (Coroutine w in co.m_waiters.ToArray())
				if (!w.m_done && w.m_waitCoroutine == co) { w.m_waitCoroutine = null; Step(w); }
		}

		// runs the routine up to its next yield and records what it waits for
		static void Step(Coroutine co)
		{
			for (int guard = 0; guard < 100000; guard++)
			{
				if (co.m_done) return;
				bool more;
				try { more = co.m_routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (co.m_done) return;
				if (!more) { Finish(co, true); return; }
				object y = co.m_routine.Current;
				co.m_waitFrame = Time.s_frameCount;
				co.m_kind = Coroutine.WaitKind.NextFrame;
				co.m_waitObject = null;
				if (y == null) return;
				if (y is WaitForSeconds)
				{
					co.m_kind = Coroutine.WaitKind.Seconds;
					co.m_until = Time.time + ((WaitForSeconds)y).m_Seconds;
					return;
				}
				if (y is WaitForEndOfFrame) { co.m_kind = Coroutine.WaitKind.EndOfFrame; return; }
				if (y is WaitForFixedUpdate) { co.m_kind = Coroutine.WaitKind.Fixed; return; }
				Coroutine other = y as Coroutine;
				if ((object)other != null)
				{
					if (other.m_done) continue;
					co.m_kind = Coroutine.WaitKind.Coroutine;
					co.m_waitCoroutine = other;
					if (other.m_waiters == null) other.m_waiters = new List<Coroutine>();
					other.m_waiters.Add(co);
					return;
				}
				if (y is CustomYieldInstruction || y is AsyncOperation)
				{
					if (!StillWaiting(y)) continue;
					co.m_kind = Coroutine.WaitKind.Custom;
					co.m_waitObject = y;
					return;
				}
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					Coroutine child = StartCoroutine(co.m_owner, nested, null);
					if (child.m_done) continue;
					co.m_kind = Coroutine.WaitKind.Coroutine;
					co.m_waitCoroutine = child;
					if (child.m_waiters == null) child.m_waiters = new List<Coroutine>();
					child.m_waiters.Add(co);
					return;
				}
				return; // any other value (true, false, a number): one frame
			}
		}

		static bool StillWaiting(object y)
		{
			try
			{
				CustomYieldInstruction cy = y as CustomYieldInstruction;
				if (cy != null) return cy.keepWaiting;
				AsyncOperation op = y as AsyncOperation;
				if (op != null) return !op.isDone;
			}
			catch (Exception e) { Debug.LogException(e); }
			return false;
		}

		static void RunCoroutines(Coroutine.WaitKind phase)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done) continue;
				bool ready = false;
				switch (co.m_kind)
				{
					case Coroutine.WaitKind.NextFrame:
						ready = phase == Coroutine.WaitKind.NextFrame && Time.s_frameCount > co.m_waitFrame; break;
					case Coroutine.WaitKind.Seconds:
						ready = phase == Coroutine.WaitKind.NextFrame && Time.s_frameCount > co.m_waitFrame && Time.time >= co.m_until; break;
					case Coroutine.WaitKind.Custom:
						ready = phase == Coroutine.WaitKind.NextFrame && !StillWaiting(co.m_waitObject); break;
					case Coroutine.WaitKind.EndOfFrame:
						ready = phase == Coroutine.WaitKind.EndOfFrame; break;
					case Coroutine.WaitKind.Fixed:
						ready = phase == Coroutine.WaitKind.Fixed && Time.s_frameCount > co.m_waitFrame; break;
				}
				if (!ready) continue;
				MonoBehaviour owner = co.m_owner;
				if ((object)owner != null && (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)) { Finish(co, false); continue; }
				Step(co);
			}
		}

		// ================= invoke =================
		class PendingInvoke { public MonoBehaviour owner; public string method; public float time; public float repeat; }
		static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			s_invokes.Add(new PendingInvoke { owner = owner, method = method, time = Time.time + Math.Max(0f, delay), repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_invokes.RemoveAll(i => (object)i.owner == (object)owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (PendingInvoke i in s_invokes)
				if ((object)i.owner == (object)owner && (method == null || i.method == method)) return true;
			return false;
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke i in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(i)) continue;
				if (i.owner.m_destroyed) { s_invokes.Remove(i); continue; }
				if (Time.time < i.time) continue;
				if (i.repeat > 0f) i.time += i.repeat;
				else s_invokes.Remove(i);
				if (!i.owner.m_gameObject.activeInHierarchy && i.repeat > 0f) continue;
				MessageCalls.Call(i.owner, i.method);
			}
		}

		// ================= the frame =================
		static string s_pendingScene;

		internal static void RequestSceneLoad(string name) { s_pendingScene = name; }

		static int s_mainThread = -1;

		// the thread that runs the frames (or, before the first frame, any thread)
		internal static bool OnMainThread
		{
			get { return s_mainThread < 0 || s_mainThread == System.Threading.Thread.CurrentThread.ManagedThreadId; }
		}

		/// <summary>Runs one frame: FixedUpdate, Start, Update, coroutines and Invokes, LateUpdate,
		/// end-of-frame coroutines, the destroy queue and a pending scene load.</summary>
		public static void RunFrame()
		{
			s_mainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
			// Game time moves on by FixedStep every frame however long the frame really took,
			// while in Unity Time.deltaTime follows the real time between frames.
			Time.Advance(FixedStep);

			// FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
			// per frame to keep pace with its fixed timestep; and since Start comes after this
			// phase, a behaviour's first FixedUpdate falls one frame after its Start, while Unity
			// calls Start before that frame's FixedUpdate.
			CallAll("FixedUpdate", true);
			Physics.SimulateTriggers();
			RunCoroutines(Coroutine.WaitKind.Fixed);

			// Start in DefaultExecutionOrder, then in creation order; behaviours made by a Start
			// start in the same frame.
			for (int from = 0; from < s_behaviours.Count; )
			{
				List<MonoBehaviour> due = new List<MonoBehaviour>();
				for (; from < s_behaviours.Count; from++)
					if (!s_behaviours[from].m_started) due.Add(s_behaviours[from]);
				foreach (MonoBehaviour mb in due.OrderBy(b => ExecutionOrder(b.GetType())))
				{
					if (mb.m_started || mb.m_destroyed || !mb.m_awoken || !mb.isActiveAndEnabled || mb.m_gameObject.m_isAsset) continue;
					mb.m_started = true;
					object r = MessageCalls.Call(mb, "Start");
					IEnumerator e = r as IEnumerator;
					if (e != null && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) StartCoroutine(mb, e, "Start");
				}
			}

			CallAll("Update", true);
			RunInvokes();
			RunCoroutines(Coroutine.WaitKind.NextFrame);
			CallAll("LateUpdate", true);
			RunCoroutines(Coroutine.WaitKind.EndOfFrame);

			// Queued destroys happen after the end-of-frame coroutines, so those coroutines still
			// see objects destroyed earlier in the frame, while Unity carries out such destroys
			// before rendering, ahead of WaitForEndOfFrame coroutines.
			RunDestroyQueue();
			if (s_pendingScene != null)
			{
				string scene = s_pendingScene;
				s_pendingScene = null;
				SceneManagement.SceneManager.FinishLoad(scene);
				RunDestroyQueue();
			}
			Compact();
		}

		static readonly Dictionary<Type, int> s_executionOrder = new Dictionary<Type, int>();

		/// <summary>
		/// The attribute's order is used here only to sort Start calls, and Awake, OnEnable, Update
		/// and the other messages follow creation order, while Unity applies it to those messages
		/// as well.
		/// </summary>
		static int ExecutionOrder(Type type)
		{
			int order;
			if (!s_executionOrder.TryGetValue(type, out order))
			{
				DefaultExecutionOrder a = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
				s_executionOrder[type] = order = a != null ? a.order : 0;
			}
			return order;
		}

		static void CallAll(string message, bool startedOnly)
		{
			MonoBehaviour[] all = s_behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
			{
				if (mb.m_destroyed || (startedOnly && !mb.m_started) || !mb.isActiveAndEnabled || mb.m_gameObject.m_isAsset) continue;
				MessageCalls.Call(mb, message);
			}
		}

		static void RunDestroyQueue()
		{
			if (s_destroyQueue.Count == 0) return;
			List<PendingDestroy> due = s_destroyQueue.FindAll(p => p.time <= Time.time);
			s_destroyQueue.RemoveAll(p => p.time <= Time.time);
			foreach (PendingDestroy p in due) DestroyNow(p.obj);
		}

		static void Compact()
		{
			if (!s_needCompact) return;
			s_needCompact = false;
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_gameObjects.RemoveAll(g => g.m_destroyed);
		}

		/// <summary>Destroys every object (DontDestroyOnLoad ones too), stops every coroutine and
		/// Invoke and drops pending destroys and scene loads: a fresh scene (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in Roots()) DestroyNow(go);
			foreach (Coroutine co in s_coroutines.ToArray()) co.m_done = true;
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_pendingScene = null;
			s_needCompact = true;
			Compact();
			QuitRequested = false;
		}

		// clears the scene (objects not kept by DontDestroyOnLoad) for a scene load
		internal static void ClearScene()
		{
			foreach (GameObject go in Roots())
				if (!go.m_dontDestroy) DestroyNow(go);
		}
	}
}
