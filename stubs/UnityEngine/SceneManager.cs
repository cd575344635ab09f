// Stand-in for UnityEngine.SceneManagement (Unity engine): LoadScene clears the objects not kept by
// DontDestroyOnLoad at the end of the frame (scenes have no content of their own here).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal string m_name;
		internal int m_buildIndex;
		public string name { get { return m_name; } }
		public int buildIndex { get { return m_buildIndex; } }
		public bool isLoaded { get { return true; } }
		public bool IsValid() { return m_name != null; }
		public GameObject[] GetRootGameObjects() { return EngineLoop.Roots(); }
	}

	public static class SceneManager
	{
		static Scene s_active = new Scene { m_name = "Start", m_buildIndex = 0 };
		static readonly List<string> s_names = new List<string> { "Start" };

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		public static int sceneCount { get { return 1; } }
		public static Scene GetActiveScene() { return s_active; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex < s_names.Count ? s_names[sceneBuildIndex] : "Scene" + sceneBuildIndex); }

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			EngineLoop.RequestSceneLoad(mode == LoadSceneMode.Single ? sceneName : "+" + sceneName);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			s_pendingOps.Add(op);
			LoadScene(sceneName, mode);
			return op;
		}

		static readonly List<AsyncOperation> s_pendingOps = new List<AsyncOperation>();

		internal static void FinishLoad(string request)
		{
			bool additive = request.StartsWith("+");
			string name = additive ? request.Substring(1) : request;
			Scene old = s_active;
			if (!additive)
			{
				EngineLoop.ClearScene();
				if (sceneUnloaded != null) sceneUnloaded(old);
			}
			int index = s_names.IndexOf(name);
			if (index < 0) { s_names.Add(name); index = s_names.Count - 1; }
			Scene scene = new Scene { m_name = name, m_buildIndex = index };
			if (!additive) { s_active = scene; Time.LevelLoaded(); }
			foreach (GameObject root in EngineLoop.Roots())
				foreach (Component c in root.GetComponentsInChildren<MonoBehaviour>())
					Messages.CallWithArg(c, "OnLevelWasLoaded", index);
			if (sceneLoaded != null) sceneLoaded(scene, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
			foreach (AsyncOperation op in s_pendingOps.ToArray()) op.Complete();
			s_pendingOps.Clear();
		}
	}
}
