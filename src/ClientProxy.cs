using Common;
using Network;
using Network.Messages;
using UnityEngine;

/// <summary>
/// The component Start adds under the program root to run the client: on Awake it registers the
/// network message types and initializes GameSceneManager (which launches GameScene and enters
/// its first state); every frame it processes the network's received messages, ticks the game
/// scene and GameTime (which runs its timed actions and interval counters once the server time has
/// come, every waitTickTime seconds); when the application returns from the background it tells
/// the current state how long it was away.
/// </summary>
public class ClientProxy : MonoBehaviour
{
    private static ClientProxy s_sharedInstance;

    private float m_pauseTime;
    private bool m_paused;

    /// <summary>
    /// The running proxy, or null before Start creates it.
    /// </summary>
    public static ClientProxy sharedInstance
    {
        get { return s_sharedInstance; }
    }

    void Awake()
    {
        if (s_sharedInstance != null && s_sharedInstance != this)
        {
            Destroy(this);
            return;
        }
        s_sharedInstance = this;
        MessageFactory.Initialize();
        GameSceneManager.sharedInstance.Initialize();
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        Networker.Instance.Update(deltaTime);
        GameSceneManager.sharedInstance.Update(deltaTime);
        GameTime.Tick();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            m_paused = true;
            m_pauseTime = Time.realtimeSinceStartup;
        }
        else if (m_paused)
        {
            m_paused = false;
            GameSceneManager.sharedInstance.OnAppResume(Time.realtimeSinceStartup - m_pauseTime);
        }
    }

    void OnDestroy()
    {
        if (s_sharedInstance == this)
        {
            s_sharedInstance = null;
            GameSceneManager.sharedInstance.Uninitialize();
        }
    }
}
