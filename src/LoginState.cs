/*
 * Game states for the login screen and for loading a map that reuses resources, plus their
 * argument types. LoginState plays the start music and hands entering, updating and leaving to a
 * GameLoginModule. SameResSceneLoadingState pauses network message handling and the heartbeat,
 * sweeps cached assets, and runs LoadWorldAsync on the shared coroutine runner. That coroutine
 * builds the new Scene, places the player from LoadingArgs and switches to the World state. The
 * loading phase is kept in a static field so the static StopStep can cancel a running load.
 */
#region Using directives

using System;
using Common.GameManager;
using UniScene;
using Common.BitMsger;
using UnityEngine;
using Common.Utility;
using System.Collections;
using Network.Messages;
using Database;
using Game;
using PelnoTra;
using Network;
using Common;
using DayNightSwitch;
using GameLogic;
using GmCommands;
#endregion

public class LoginState : GameStateBase
{
    public LoginState(IGameScene mgr)
        : base(mgr, GameStateId.Login)
    {
        // The module is created once per state object and reused on every Enter.
        m_module = new GameLoginModule();
    }

    public override void Enter(StateCue cue)
    {
        object arg = cue.stateEnterArg;

        if(Singleton<GameSettingData>.Instance.GetMusicSwitchData() == true)
        {
            SoundSystem.Instance.PlayBGMusic("start");
        }

        if(m_module != null)
        {
            // The state's entry argument is passed through to the module.
            m_module.InitModule(gameScene,arg);
        }

        ForceChangePanel.forceOfLogin = 0;
    }

    public override void OnAppResume(float dt)
    {
        if (Singleton<GameSettingData>.Instance.GetMusicSwitchData())
        {
            SoundSystem.Instance.PlayBGMusic("start");
        }
    }

    public override void Leave(StateCue cue)
    {
        Singleton<Daily.DailyManager>.Instance.ClearDailyCount();
        if (m_module != null)
        {
            m_module.UnLoadModule();
        }

        StartBgPanel.Close(); //最后关闭
    }

    public override bool OnUpdate(float deltaTime)
    { 
		if (m_module != null)
		{
			m_module.OnUpdateModule(deltaTime);
		};
		
        return true;
    }
}

public class SameResSceneLoadingState : GameStateBase
{
    private enum LoadingState
    {
        DEFAULT = -1,
		
        Loading,
        EndLoading
    }
    /// <summary>
    /// Static so that the static StopStep can tell whether a load is running. Enter sets Loading,
    /// the end of LoadWorldAsync sets EndLoading, and Leave and StopStep reset it.
    /// </summary>
    private static LoadingState m_loadingState = LoadingState.DEFAULT;
    private const float m_changeDeltaTime = 15f;

    /// <summary>
    /// The current load request. LoadWorldAsync keeps its own copy and compares it after each wait,
    /// so a new Enter, or a Leave that sets this to null, stops it from changing state.
    /// </summary>
    private LoadingArgs m_loadingArgs = null;


    private Scene m_scene;

    public Scene scene
    {
        get { return m_scene; }
    }

    public SameResSceneLoadingState(IGameScene mgr)
        : base(mgr, GameStateId.SameResSceneLoading)
    {
    }

    public override void Enter(StateCue cue)
    {
        object stateEnterArg = cue.stateEnterArg;

        m_loadingArgs = stateEnterArg as LoadingArgs;
        // Without LoadingArgs the state pops itself and nothing is loaded.
        if (m_loadingArgs == null)
        {
            gameScene.PopState(this);
            return;
        }

        //  2016.07.21
        //  防止网络切换到这个场景时，断网了，然后不再发消息到服务器了。让玩家能退出切换的场景
        LoginLogic.StopHandleNetMsg();
        LoginLogic.StopHeartBeater();

        m_loadingState = LoadingState.Loading;

        // Cached effects, assets and textures are swept, and sound-buffer GC is enabled, before
        // loading starts.
        Singleton<VFXManager>.Instance.Sweep(false);
        GameAssetsLoader.Sweep(false);
        UniSound.UniSoundBufferEx.SetGCEnabled(true);
        TextureLoader.Sweep();

        if (m_loadingArgs != null)
        {
            Common.Root.coro.StartCoroutine(LoadWorldAsync(m_loadingArgs.mapSetting.id, m_loadingArgs.mapSetting.name, m_loadingArgs.mapSetting.GetLevelName(), m_loadingArgs.mapSetting.GetPathGridSuffix(), m_loadingArgs.mapSetting.GetMapInfoSuffix()));
        }
    }

    public override void Leave(StateCue cue)
    {
        m_loadingArgs = null;
        m_loadingState = LoadingState.DEFAULT;
        // Only a move to the Login state or to state id 0 mutes sound, closes all panels except
        // the mask panel type, emits the exit-game signal and releases data.
        if (cue.nextState != null)
        {
            GameStateBase nextState = cue.nextState as GameStateBase;
            if (nextState != null && cue.state != null)
            {
                if (nextState.GetStateId() == GameStateId.Login ||
                    (int)nextState.GetStateId() == 0)
                {
                    SoundSystem.masterVolumeScale = 0f;
                    Common.UIManager.Instance.CloseAllSceneButTypeOf(LoginLogic.SelectMaskPanel());
                    Game.Sig.scene.emit_ExitGame();
                    ReleaseData();
                }
            }
        }

        // Net message handling is re-enabled on every Leave, matching the StopHandleNetMsg call in
        // Enter.
        LoginLogic.ReHandleNetMsg();
    }
    public override bool OnUpdate(float deltaTime)
    {
        return true;
    }
    private IEnumerator LoadWorldAsync(int id, string name, string levelName, string pathSuffix, string mapInfoSuffix)
    {
        // The request this coroutine serves, compared with m_loadingArgs to detect a newer Enter
        // or a Leave.
        LoadingArgs loadingArgs = m_loadingArgs;
        Scene scene = null;
        WorldState.m_isEnterdMap = false;
        SameResLoadingPanel.OpenWith(0f, 1f, 1f);
        yield return new WaitForSeconds(1f);

        bool changeMap = false, changeState = false;
        try
        {
            if (m_loadingArgs != loadingArgs)
            {
                // yield break still runs the finally block below, so handling, heartbeat and
                // EnteredMap are restored and sent even for a superseded load.
                yield break;
            }
            m_scene = scene = new Scene();
            Singleton<DayNightManager>.Instance.CurrMapName = levelName;
            m_scene.Load(id, name, levelName, pathSuffix, mapInfoSuffix);

            Transform playerBody = LocalPlayerRoot.player;
            // The player and pets are reloaded at (x, z) and posed at the waypoint only when the
            // local player body exists. Otherwise changeMap stays false and no switch to World
            // happens.
            if (playerBody != null)
            {
                m_scene.ReloadPlayer(m_loadingArgs.x, m_loadingArgs.z);
                m_scene.ReLoadPets();
                changeMap = true;
            }

            if (changeMap)
            {
                m_scene.InitPlayerPose(m_loadingArgs.wayPointName);
            }
            Cfgmapsetting cfgMapSetting = Cfgmapsetting.Get(id);
            if (cfgMapSetting != null)
            {
                LocalPlayer Player = CommonHelper.EntityHelps.GetLP();
                if(Player !=null)
                {
                    Player.ResetDirection(cfgMapSetting.role_direction);
                }
            }
            CameraControl cc = Scene.GetCameraControl();
            if (cc != null)
            {
                cc.EndTween();
                cc.SearchNotHitYaw();
            }
            UIManager.Instance.ShowAll();

            SameResLoadingPanel.OpenWith(1f, 0f, 1f);
            yield return new WaitForSeconds(1f);

            SameResLoadingPanel.Close();

            // The new scene is passed to the World state only if the request is still current.
            if (changeMap && m_loadingArgs == loadingArgs)
            {
                gameScene.ChangeToState(GameStateId.World, m_scene);
                changeState = true;
            }
        }
        finally
        {
            LoginLogic.ReHandleNetMsg();
            LoginLogic.ReStartHeartBeater();
            try
            {
                // The flag is raised only around one Networker.Update(0) call, made after handling
                // is re-enabled. The inner finally clears it even if Update throws.
                if (scene != null) scene.markToHackLocalPlayerMove = true;
                Networker.Instance.Update(0);
            }
            finally
            {
                if (scene != null) scene.markToHackLocalPlayerMove = false;
                // After a switch to World, this state drops its reference to the scene it passed
                // on.
                if (changeState)
                {
                    m_scene = null;
                }
            }
            U2GS_EnteredMap emsg = new U2GS_EnteredMap();
            Networker.Instance.SendMessage(emsg);
            WorldState.m_isEnterdMap = true;
            m_loadingState = LoadingState.EndLoading;
            Cfgmapsetting cfgMapSetting = Cfgmapsetting.Get(id);
            if (cfgMapSetting != null)
            {
                // Normal and daily maps with crowd or country-battle PK mode show the PK warning
                // both in chat and as a prompt.
                if (cfgMapSetting.type == (int)RoleState.NORMAL || cfgMapSetting.type == (int)RoleState.DAILY)
                {
                    if (cfgMapSetting.pkflag == (int)RolePK_Mode.PK_Mode_Crowd ||
                        cfgMapSetting.pkflag == (int)RolePK_Mode.PK_Mode_Country_Battle)
                    {
                        Singleton<ChatManager>.Instance.SystemMsg(Locale.TextManager.GetText_S(Locale.TextDef.mapPKwarn));
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.mapPKwarn));
                    }
                }
            }
        }
    }

    #region 为了使得游戏能从我的角色界面退出到登陆时，做数据的清除
    /// <summary>
    /// The steps run in order inside one try. If one throws, the exception is logged as a
    /// RunningLog warning and the remaining steps are skipped.
    /// </summary>
    private void ReleaseData()
    {
        try
        {
            Singleton<PanelLogicManager>.Instance.BackToLoginClearData();

            LocalPlayerRoot.Destroy();
            Singleton<PanelLogicManager>.Instance.Uninitialize();
            Singleton<VFXManager>.Instance.Sweep(false);
            GameAssetsLoader.Sweep(false);
            Singleton<VFXManager>.Instance.TrimUnusedPrefabPools();
            GameAssetsLoader.TrimUnusedPrefabPools();
            Debug.LogError("Resources.UnloadUnusedAssets();");
            Resources.UnloadUnusedAssets();
            NGUIMonoBehaviour.ClearCache();
            if (m_scene != null)
            {
                m_scene.Unload();
                m_scene = null;
            }
        }
        catch (Exception e)
        {
            ULogFile.sharedInstance.LogWarningEx("RunningLog", "ReleaseData FAILED : " + e.ToString());
        }
    }
    #endregion

    #region 进入地图的初步引导
    public static void SetfirstTimeToMap(Scene mainScene, int nextID)
    {
        // Saves nextID to the server with the not-complete first-map status.
        Singleton<GameSettingData>.Instance.SaveFirstEnterMapInfoToServer(nextID, (uint)GuideLogic.FIRSTMAPPROCESS.NOT_COMPELETE);
    }
    #endregion

    /// <summary>
    /// Acts only while a load is running. It resets the phase, stops every coroutine on the shared
    /// runner (LoadWorldAsync included), and returns to the start game with needUpdate passed
    /// through.
    /// </summary>
    public static void StopStep(object needUpdate = null)
    {
        if (m_loadingState == LoadingState.Loading)
        {
            m_loadingState = LoadingState.DEFAULT;
            Common.Root.coro.StopAllCoroutines();
            LoginLogic.QuitToStartGame(needUpdate, true);
        }
    }

    private static void LogToFile(string msg)
    {
        ULogFile.sharedInstance.LogEx("RunningLog", string.Format("SameResSceneLoading. {0} ", msg));
    }
}
/// <summary>
/// A request for a same-resource map load. mapSetting supplies the id, name, level and suffixes,
/// wayPointName the pose point, and x and z the player position.
/// </summary>
public class LoadingArgs
{
    public Cfgmapsetting mapSetting = null;
    public string wayPointName = string.Empty;

    public float x = 0;
    public float z = 0;

}
class FirstTimeToMap
{
    public bool firstTimeToMap = false;
    public int nextMapID = 0;
    public int playerCurrentLevel = 0;
    public int lastMapID = 0;
}
