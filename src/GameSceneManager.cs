/*
 * A lazily created singleton that owns a one-slot scene table. Initialize creates the GameScene,
 * stores it under GameSceneId.Default and launches it; Uninitialize drops the table.
 */
using Common.GameManager;
using UnityEngine;

public class GameSceneManager : IGameSceneManager
{
    private static GameSceneManager _sharedInstance;

    /// <summary>
    /// Going through sharedInstance, this creates the manager if needed. It returns null until
    /// Initialize has run.
    /// </summary>
    public static GameScene curScene
    {
        get { return sharedInstance.m_gameScene; }
    }
    /// <summary>
    /// Returns the instance without creating it, so it can be null.
    /// </summary>
    public static GameSceneManager sharedInstanceUnsafe
    {
        get { return _sharedInstance; }
    }
    public static GameSceneManager sharedInstance
    {
        get
        {
            if (null == _sharedInstance)
            {
                _sharedInstance = new GameSceneManager();
            }
            return _sharedInstance;
        }
    }

    public bool LaunchGameScene(GameSceneId id)
    {
        return base.LaunchGameScene(m_scene[(int)id]);
    }


    public override void Uninitialize()
    {
        base.Uninitialize();

        m_scene = null;

    }
    public override void Initialize()
    {
        base.Initialize();

        m_scene = new IGameScene[1];

        m_gameScene = new GameScene();
        m_scene[(int)GameSceneId.Default] = m_gameScene;

        LaunchGameScene(GameSceneId.Default);
    }
    public override bool Update(float deltaTime)
    {
        return base.Update(deltaTime);
    }

    IGameScene[] m_scene;
    GameScene m_gameScene;
}
