/*
 * Drives the game state that is active while the player is in a loaded map (WorldState), plus a
 * small Lua init hook. Enter runs first-session work once: pool preload, lottery and resource
 * requests, home info, the platform role event, the voice channel and the friend lists. On every
 * Enter it then takes the scene from the cue, sets up panels, schedules UIGameMode on a timer and
 * starts a coroutine that waits for the static m_isEnterdMap flag before announcing scene entry.
 * OnUpdate smooths frame time and ticks panels and the scene. Leave tears the scene down, sweeps
 * pooled assets and, when the next state is Login or Default, clears session data and re-arms the
 * first-enter work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using Common;
using Common.GameManager;

public class WorldState : GameStateBase
{
    /// <summary>
    /// Read, never written, by this class: WaitForEnterScene polls it once per frame until it
    /// becomes true.
    /// </summary>
    public static bool m_isEnterdMap=false;
    private PelnoTra.Scene m_scene;
    private ControlPadPanel m_controlPad;
    /// <summary>
    /// Leave sets this back to true when heading to Login or Default, so the one-time block in
    /// Enter runs again after a re-login. firstGetFriends below is never reset here.
    /// </summary>
    public static bool firstEnterGame = true;
    public static bool firstGetFriends = true;
    /// <summary>
    /// Set by Leave from the scene being left and read by OpenOtherPanel on the next Enter. It
    /// therefore holds the previous map only when this same instance is entered again.
    /// </summary>
    private int m_preMapID;
    /// <summary>
    /// Cleared on every Enter so that frame times from an earlier stay do not weigh on the first
    /// frames of the new scene.
    /// </summary>
    private Common.FrameTimeSmoother m_smoother = new Common.FrameTimeSmoother();

    public PelnoTra.Scene scene
    {
        get { return m_scene; }
    }

    public static PelnoTra.Scene activeScene
    {
        // Also resolves the scene while SceneLoading or SameResSceneLoading is current. It returns
        // null when there is no scene manager, no tick scene, or any other state.
        get
        {
            if (GameSceneManager.sharedInstanceUnsafe != null)
            {
                IGameScene tickScene = GameSceneManager.sharedInstanceUnsafe.GetCurrentTickScene();
                if (tickScene != null)
                {
                    IGameState state = tickScene.GetCurrentState();
                    WorldState worldState = state as WorldState;
                    if (worldState != null)
                    {
                        return worldState.scene;
                    }
                    SceneLoadingState loadingState = state as SceneLoadingState;
                    if (loadingState != null)
                    {
                        return loadingState.scene;
                    }
                    SameResSceneLoadingState sameResLoadingState = state as SameResSceneLoadingState;
                    if (sameResLoadingState != null)
                    {
                        return sameResLoadingState.scene;
                    }
                }
            }
            return null;
        }
    }

    public WorldState(IGameScene mgr)
        : base(mgr, GameStateId.World)
    {
    }

    public override void Enter(StateCue cue)
    {
        // Runs once per login session; the sends below are fire-and-forget requests.
        if (firstEnterGame)
        {
            firstEnterGame = false;
            UniScene.ActionCmdController.PreloadPools();
            //请求抽奖配置相关信息
            Network.Messages.U2GS_get_lottery_sys_info lottery_req = new Network.Messages.U2GS_get_lottery_sys_info();
            Network.Networker.Instance.SendMessage(lottery_req);
            //请求模型、贴图等信息
            Network.Messages.RefindResList refindResList = new Network.Messages.RefindResList();
            refindResList.m_resList = null;
            Network.Networker.Instance.SendMessage(refindResList);

            RolePropertyComponent roleProps = LPersistentData.props;
            if (roleProps != null)
            {
                Singleton<HomeManager>.Instance.RequestHomeInfo(roleProps.GetBaseProp<UInt64>(RolebaseAttribute.RoleID), false);
            }

            string serverId = PlayerSetting.GetPlayerSettings_str(GamePlayerSettings.LastEnteredServerID);
            // With no role properties, numeric fields fall back to "0" and text fields to "".
            // GuildId and DestoryMoney are always "0".
            string RoleLv = roleProps == null ? "0" : roleProps.GetBaseProp<int>(RolebaseAttribute.Level).ToString();
            string RoleID = roleProps == null ? "0" : roleProps.GetBaseProp<UInt64>(RolebaseAttribute.RoleID).ToString();
            string RoleName = roleProps == null ? "" : roleProps.GetBaseProp<string>(RolebaseAttribute.Name);
            string serverName = Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.name;
            string gamemoney = roleProps == null ? "0" : roleProps.GetBaseProp<int>(RolebaseAttribute.Gold).ToString();
            string guildName = roleProps == null ? "" : roleProps.GetBaseProp<string>(RolebaseAttribute.GuildName);
            string VipLv = roleProps == null ? "0" : roleProps.GetBaseProp<int>(RolebaseAttribute.Vip).ToString();
            string GuildId = "0";
            string DestoryMoney = "0";
            string Money = roleProps == null ? "0" : roleProps.GetBaseProp<int>(RolebaseAttribute.Diamond).ToString();
            PlatformInterface.Server_RoleEvent(serverId, RoleLv, RoleID, RoleName, serverName, gamemoney, guildName, VipLv, GuildId, DestoryMoney, Money);

            //初始化语音房间
            Singleton<PeopleAnswerManager>.Instance.InitVoiceChanel();
        }

        if (firstGetFriends)
        {
            // Cleared before the requests and never reset here, so list types 0, 1 and 2 are
            // requested only on the first Enter.
            firstGetFriends = false;
            //初始化好友黑名单信息
            Singleton<FriendsManager>.Instance.RequestAllListByType(0);
            Singleton<FriendsManager>.Instance.RequestAllListByType(1);
            Singleton<FriendsManager>.Instance.RequestAllListByType(2);
        }
        
        m_smoother.Clear();
        // The enter argument must be a PelnoTra.Scene; any other value leaves m_scene null and the
        // next line throws.
        object arg = cue.stateEnterArg;
        m_scene = arg as PelnoTra.Scene;
        m_scene.InitNpc();
        UniScene.ModelInfoCache.particleDensity = 1.0f;
        Singleton<PanelLogicManager>.Instance.Initialize();
        MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
        // The delay is 2 s when no MainPanel exists yet and 0.5 s otherwise. The id is kept so
        // that Leave can cancel the callback if the state is left first.
        timeID = TimerUtil.SetTimeOut(mainPanel == null ? 2f : 0.5f, UIGameMode);
        // Uses the map recorded by the previous Leave, not the new scene, so the arena panel opens
        // after returning from an arena map.
        OpenOtherPanel();
        // The coroutine runs on the shared Common.Root.coro host, not on this state. It can resume
        // after Leave has nulled m_scene, which the null check inside guards against.
        Common.Root.coro.StartCoroutine(WaitForEnterScene());
        PowerSaver.ExitPowerSaving();
    }

    private IEnumerator WaitForEnterScene()
    {
        while (!m_isEnterdMap)
        {
            yield return new WaitForEndOfFrame();
        }
        if (m_isEnterdMap)
        {
            if (m_scene != null)
            {
                Game.Sig.scene.emit_EnterScene(m_scene.mapId);
                if (LPersistentData.localPlayer != null)
                {
                    LPersistentData.localPlayer.CheckAutoAttack();
                }
            }
        }
    }

    private void OpenOtherPanel()
    {
        int mapID = m_preMapID;
        if (Database.MapUtil.MapIsArena(mapID))
        {
            ArenaPanel.Open();
        }
    }

    /// <summary>
    /// Timer callback scheduled by Enter. It shows the exp-map UI for the current scene and removes
    /// any Bloom component from the 3D UI camera.
    /// </summary>
    public void UIGameMode()
    {
        if (this == null)
        {
            return;
        }
        LoadExpMapPanel(true);
        UnityEngine.Camera mainCamrea = Common.UIManager.Instance.Camera3D;
        if (mainCamrea != null)
        {
            Bloom Blooms = mainCamrea.transform.GetComponent<Bloom>();
            if (Blooms != null)
            {
                GameObject.Destroy(Blooms);
            }
        }
    }

    /// <summary>
    /// Tri-state result for Leave. False means the next state is a scene-loading state (a map
    /// change), true means Login or Default (leaving the game), and null covers anything else or a
    /// cue without both states.
    /// </summary>
    private bool? IsLogout(StateCue cue)
    {
        if (cue.nextState != null)
        {
            GameStateBase nextGameState = cue.nextState as GameStateBase;
            if (nextGameState != null && cue.state != null)
            {
                if (nextGameState.GetStateId() == GameStateId.SceneLoading || nextGameState.GetStateId() == GameStateId.SameResSceneLoading)
                {
                    return false;
                }
                else
                {
                    if (nextGameState.GetStateId() == GameStateId.Login ||
                        nextGameState.GetStateId() == GameStateId.Default)//监测是否退出游戏  
                    {
                        return true;
                    }
                }
            }
        }
        return null;
    }

    private void UnLocalEntity()
    {
        // Only local pets are touched; CancelLocal runs before the scene is unloaded, and only on
        // logout.
        if (m_scene.entities != null)
        {
            m_scene.entities.ForEach((ulong code, UniScene.Entity o) =>
            {
                if (o.IsLocal() && o is PelnoTra.Pet)
                {
                    ((PelnoTra.Pet)o).CancelLocal();
                }
            });
        }
    }
    int timeID;

    /// <summary>
    /// Order matters here. The timer is cancelled first so UIGameMode cannot fire later, and the
    /// exp-map UI is hidden while m_scene is still set because LoadExpMapPanel needs its map id.
    /// The leave signal is emitted before Unload so listeners still see a live scene.
    /// </summary>
    public override void Leave(StateCue cue)
    {
        TimerUtil.RemoveTimeOut(timeID);
        LoadExpMapPanel(false);
        Singleton<PanelLogicManager>.Instance.Uninitialize();
        LoginLogic.StopHandleNetMsg();
        bool? _isLogout = IsLogout(cue);
        Game.Sig.scene.emit_LeaveWorldState(m_scene);
        if (m_scene != null)
        {
            m_preMapID = m_scene.mapId;

            if (_isLogout.HasValue && _isLogout.Value == true)
            {
                UnLocalEntity();
            }
            m_scene.Unload();
            m_scene = null;
        }
        if (Singleton<LoginLogic>.Instance.loginInfo.isChangeGSLine)
        {
            // Changing server line destroys the local player root even on a plain map change.
            LocalPlayerRoot.Destroy();
        }

        if (LPersistentData.props != null)
        {
            LPersistentData.props.ClearTopHatredObject();
        }

        // Both pool owners sweep first and then trim their prefab pools, so
        // Resources.UnloadUnusedAssets can then free what they released.
        Singleton<UniScene.VFXManager>.Instance.Sweep(false);
        UniScene.GameAssetsLoader.Sweep(false);
        Singleton<UniScene.VFXManager>.Instance.TrimUnusedPrefabPools();
        UniScene.GameAssetsLoader.TrimUnusedPrefabPools();
        Resources.UnloadUnusedAssets();
        if (m_controlPad != null)
        {
            Common.UIManager.Instance.DestroyScene(m_controlPad, false);
        }
        Path2dPool.sharedInstance.Sweep();

        //登出角色或返回登录  
        if (cue.nextState != null)
        {
            // On a map change the session data stays intact. A null result falls through, but
            // neither branch acts on it.
            if (_isLogout.HasValue && _isLogout.Value == false)
            {
                return;
            }
            
            if (_isLogout.HasValue && _isLogout.Value == true)
            {
                // Re-arms the one-time Enter work for the next login.
                firstEnterGame = true;
                ModelInfoCache.particleDensity = 1.0f;
                Singleton<PanelLogicManager>.Instance.BackToLoginClearData();
                LocalPlayerRoot.Destroy();
                Common.UIManager.Instance.CloseAllSceneButTypeOf(LoginLogic.SelectMaskPanel());
                Singleton<TeamManager>.Instance.ClearAllData();
                Game.Sig.scene.emit_ExitGame();
            }
        }
    }

    public override bool OnUpdate(float deltaTime)
    {
        m_smoother.Add(deltaTime);
        // The smoothed value replaces the raw delta for both the panels and the scene.
        deltaTime = m_smoother.Get();
        Singleton<PanelLogicManager>.Instance.Tick(deltaTime);
        if (m_scene != null)
        {
            m_scene.Update(deltaTime);
            // The return value reports whether a scene was ticked; before Enter or after Leave it
            // is false.
            return true;
        }
        return false;
    }

    public override void OnAppResume(float dt)
    {
        // Only when a scene is loaded: the networker is pumped twice with zero delta before the
        // scene is told how long the app was in the background.
        if (m_scene != null)
        {
            Network.Networker.sharedInstance.Update(0);
            Network.Networker.sharedInstance.Update(0);
            Common.ULogFile.sharedInstance.Log("MarkActiveFromBackground");
            m_scene.MarkActiveFromBackground(dt);
            m_scene.LoadMusicAndAmbient(true);
        }
    }

    private void LoadHomestead()
    {
        if (m_scene == null)
        {
            return;
        }
        Database.Cfgmapsetting info = Database.Cfgmapsetting.Get(m_scene.mapId);
        if (info.subtype == 31)
        {
            HomesteadPanel.Open();
            FurniturePanel.Open();
        }
    }

    private void LoadExpMapPanel(bool isShow)
    {
        // On leaving, the open main screen only: leaving for the login must not open it again.
        MainPanel mainPanel = isShow ? Singleton<SinglePanelMgr>.Instance.mainPanel : Singleton<SinglePanelMgr>.Instance.TryGetMainPanel();
        if (mainPanel != null && m_scene != null)
        {
            mainPanel.ShowExpMapUI(m_scene.mapId, isShow);
        }
    }
}

public class LuaInitHookImp
{
    public static void DoLuaInit(UniLua.ILuaState L)
    {
        NGUIExt.NGUIForLua.Initialize();
    }
}
