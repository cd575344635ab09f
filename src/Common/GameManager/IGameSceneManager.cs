namespace Common.GameManager
{
    /// <summary>
    /// Runs one game scene at a time: LaunchGameScene exits the current scene and enters the new
    /// one; Update ticks the current scene every frame.
    /// </summary>
    public abstract class IGameSceneManager
    {
        private IGameScene m_currentScene;

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Exits the current scene.
        /// </summary>
        public virtual void Uninitialize()
        {
            if (m_currentScene != null)
            {
                IGameScene scene = m_currentScene;
                m_currentScene = null;
                scene.PopAllStates();
                scene.OnExitScene();
            }
        }

        /// <summary>
        /// The scene being ticked, or null.
        /// </summary>
        public IGameScene GetCurrentTickScene()
        {
            return m_currentScene;
        }

        public bool LaunchGameScene(IGameScene scene)
        {
            if (scene == null)
            {
                return false;
            }
            if (m_currentScene == scene)
            {
                return true;
            }
            if (m_currentScene != null)
            {
                IGameScene old = m_currentScene;
                m_currentScene = null;
                old.PopAllStates();
                old.OnExitScene();
            }
            m_currentScene = scene;
            scene.OnEnterScene();
            return true;
        }

        public virtual bool Update(float deltaTime)
        {
            if (m_currentScene != null)
            {
                return m_currentScene.Update(deltaTime);
            }
            return false;
        }

        /// <summary>
        /// Passes the application's return to the foreground to the current state.
        /// </summary>
        public void OnAppResume(float deltaTime)
        {
            if (m_currentScene != null)
            {
                m_currentScene.OnAppResume(deltaTime);
            }
        }
    }
}
