/*
 * Drives the client's startup sequence as a small queue state machine, then hands off to the Login
 * game state. InitModule builds a QueueDataSystem with two steps. UPDATING loads the config
 * database, creates the network client and shows the main scene. PRELOADRESOURCE calls StartGame.
 * OnUpdateModule ticks whichever queue is current, and the last UPDATING entry calls PreEnter,
 * which sets the static m_entered flag and switches to PRELOADRESOURCE through the static
 * ChangeStateStep lookup of the active module. Once m_entered is set, later InitModule calls go
 * straight to StartGame unless a resource update is pending or a boxed true argument is passed.
 */
using Common;
using Common.GameManager;
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public class GameUpdateModule : LoginModule { 

    public QueueDataSystem<UpdateStep, QueueDelegateSystem> allQueue;

    /// <summary>
    /// Keys of the two queues held in allQueue; ChangeTickQueue selects which one OnUpdateModule
    /// ticks.
    /// </summary>
    public enum UpdateStep { 
        UPDATING,
        PRELOADRESOURCE,
    }
    static int ms_connCount = 0;
    static int ms_connCountMax = 3;

    /// <summary>
    /// Static, so it outlives module instances; FirstEnter sets it and InitModule checks it to
    /// decide whether the UPDATING queue must run again.
    /// </summary>
    public static bool m_entered = false;
    public override void InitModule(IGameScene gamescene, object arg)
    {
        base.InitModule(gamescene, arg);
        InitGameUpdateQueueSystem();
        // Runs UPDATING on the first entry or when ResourcePatch flags a move to a new resource
        // level; with m_entered false, UPDATING runs whatever arg is.
        if (!m_entered || ResourcePatch.g_updateToNewResLeve)
        {
            ChangeTickQueue(UpdateStep.UPDATING);
        }
        else if (arg != null && arg is bool && (bool)arg == true)
        {
            // A boxed bool true forces the update queue again; any other arg, including null or a
            // boxed false, falls through to StartGame.
            ChangeTickQueue(UpdateStep.UPDATING);
        }
        else
        {
            StartGame(null);
        }
    }


    /// <summary>
    /// Ends the active queue first, then closes the loading UI and uninitializes the GameLauncher
    /// singleton.
    /// </summary>
    public override void UnLoadModule()
    {
        base.UnLoadModule();
        StopQueue();
        UnLoadStatedUIPanel();
        Singleton<GameLauncher>.Instance.Uninitialize();
    }

    /// <summary>
    /// Within this class this is the only place the queue is ticked, so steps advance only while
    /// the module receives updates.
    /// </summary>
    public override void OnUpdateModule(float deltaTime)
    {
        base.OnUpdateModule(deltaTime);

        if (allQueue != null)
        {
            allQueue.TickCurrentQueue();
        }
    }

    void ShowMainScene()
    {
        LoginModule.AutoCrossFadeMainSceneAnime();
    }

    public void PreEnter()
    {
        UnLoadStatedUIPanel();
        FirstEnter();
    }

    /// <summary>
    /// Sets m_entered before switching steps, so a later InitModule goes straight to StartGame.
    /// </summary>
    void FirstEnter()
    {
        m_entered = true;
        // Goes through the static lookup rather than this instance, so the switch happens only if
        // the current scene's state module is a GameUpdateModule; otherwise a failure line is
        // logged.
        ChangeTickQueue_PreLoadResource();
    }

    /// <summary>
    /// Shared end of the PRELOADRESOURCE step and the InitModule shortcut: starts the main scene
    /// cross-fade, then moves to the Login state.
    /// </summary>
    void StartGame(UnityEngine.Object obj)
    {
        LoginModule.AutoCrossFadeMainSceneAnime();

        ChangeToLoginModule(null);
    }
    /// <summary>
    /// m_isInLuaPreLoading ends true only on the first call in the process. On the first call,
    /// m_isLoaded is false, so both flags are set true. A second call resets m_isInLuaPreLoading to
    /// false and leaves it there. The queue is ended before the state change.
    /// </summary>
    void ChangeToLoginModule(GameObject go)
    {
        PreloadFlag.m_loadTrimmedAnims = true;
        PreloadFlag.m_isInLuaPreLoading = false;
        if (PreloadFlag.m_isLoaded == false)
        {
            PreloadFlag.m_isInLuaPreLoading = true;
            PreloadFlag.m_isLoaded = true;
        }
        if (allQueue != null)
        {
            allQueue.EndTickQueueDelegateSystem();
        }
        GameSceneManager.sharedInstance.GetCurrentTickScene().ChangeToState<GameStateId>(GameStateId.Login, null);
    }

    void InitGameUpdateQueueSystem()
    {
        // Built once per instance; a repeated InitModule keeps the existing queues and only
        // changes which one ticks.
        if (allQueue == null)
        { 
            allQueue = new QueueDataSystem<UpdateStep, QueueDelegateSystem>();

            {
                UpdateStep state = UpdateStep.UPDATING;
                QueueDelegateSystem system = new QueueDelegateSystem();
                // Loads the config database from the asset root; on iPhone it falls back to the
                // streaming assets copy when the file is not at the asset root path.
                system.AddFuncToLoop(
                    delegate()
                    {
                        string dataBaseFile = FileUtils.GetAssetRoot() + FileUtils.DataBaseFolder + "/config.bt";

                        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
                        {
                            if (!File.Exists(dataBaseFile))
                            {
                                dataBaseFile = Application.streamingAssetsPath + FileUtils.DataBaseFolder + "/config.bt";
                            }
                        }

                        Database.ConfigManager.GetInstance().Initialize(dataBaseFile);
                    });

                system.AddFuncToLoop(
                    delegate()
                    {
                        Client.CreateClient();
                    });
 


                // Last entry registered for UPDATING; its PreEnter call switches the current queue
                // to PRELOADRESOURCE.
                system.AddFuncToLoop(
                    delegate()
                    {
                        ShowMainScene();

                        PreEnter();
                    });

                if (allQueue != null)
                {
                    allQueue.PushQueue(state, system);
                }
            }
            {
                UpdateStep state = UpdateStep.PRELOADRESOURCE;
                QueueDelegateSystem system = new QueueDelegateSystem();

                // PRELOADRESOURCE has a single entry, which hands off to StartGame and so to the
                // Login state.
                system.AddFuncToLoop(
                    delegate()
                    {
                        StartGame(null);
                    });

                if (allQueue != null)
                {
                    allQueue.PushQueue(state, system);
                }
            }
        }
    }

    /// <summary>
    /// Null-guarded because allQueue exists only after InitGameUpdateQueueSystem has run.
    /// </summary>
    void ChangeTickQueue(UpdateStep step)
    {
        if (allQueue != null)
        {
            allQueue.ChangeTickQueue(step);
        }
    }

    /// <summary>
    /// Static entry point for callers without a module reference. It walks from the current scene
    /// to its GameStateBase state and then to that state's module, and switches the step only when
    /// the module is a GameUpdateModule. Any missing link leaves sucessed false and writes a
    /// failure line to the running log instead of throwing.
    /// </summary>
    public static void ChangeStateStep(UpdateStep step)
    {
        bool sucessed = false;
        IGameScene fsme = GameSceneManager.sharedInstance.GetCurrentTickScene();
        if (fsme != null)
        {
            GameStateBase gsb = fsme.GetCurrentState() as GameStateBase;
            if (gsb != null)
            {
                LoginModule lb = gsb.m_module;
                if (lb is GameUpdateModule)
                {
                    GameUpdateModule gm = lb as GameUpdateModule;
                    if (gm != null)
                    {
                        sucessed = true;
                        gm.ChangeTickQueue(step);
                    }
                }
            }
        }

        if (!sucessed)
        {
            LogToFile(string.Format("UpdateModule : Change State [{0}] Failed : ", step.ToString()));
        }
    }

    public static void ChangeTickQueue_PreLoadResource()
    {
        ChangeStateStep(UpdateStep.PRELOADRESOURCE);
    }

    void StopQueue()
    {
        if (allQueue != null)
        {
            allQueue.EndTickQueueDelegateSystem();
        }
    }

    /// <summary>
    /// Removes the panel mask and closes any open LoadingPanel; called both on entering and on
    /// unload.
    /// </summary>
    public void UnLoadStatedUIPanel()
    {
        PanelTool.UN_MaskPanel();
        Common.CommonHelper.UIHelps.CloseOpenedUIPanel<LoadingPanel>();
    }

    #region Log && MessageBox
    /// <summary>
    /// All three log helpers write to the RunningLog channel with a "GameUpdateMod. " prefix; the
    /// warning and error variants also pass the unprefixed message to LeveledMessageBox.
    /// </summary>
    static public void LogToFile(string msg)
    { 
        ULogFile logFile = ULogFile.sharedInstance;
        logFile.LogEx("RunningLog", string.Format("GameUpdateMod. {0}", msg));
    }

    static public void LogWarningToFile(string msg)
    {
        ULogFile logFile = ULogFile.sharedInstance;
        logFile.LogWarningEx("RunningLog", string.Format("GameUpdateMod. {0}", msg));
        LeveledMessageBox.LogMessageBox(msg);
    }

    static public void LogErrorToFile(string msg)
    {
        ULogFile logFile = ULogFile.sharedInstance;
        logFile.LogErrorEx("RunningLog", string.Format("GameUpdateMod. {0}", msg));
        LeveledMessageBox.LogMessageBox(msg);
    }

    #endregion
}
