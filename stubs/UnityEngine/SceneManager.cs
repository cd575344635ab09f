// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): scenes have no content of
// their own here, so LoadScene clears the objects not kept by DontDestroyOnLoad at the end of the frame.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { EngineLoop.RequestSceneLoad(sceneName); }

		internal static void FinishLoad(string sceneName)
		{
			Debug.Log("SceneManager.LoadScene: " + sceneName);
			EngineLoop.ClearScene();
		}
	}
}
