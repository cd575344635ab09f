/*
 * Handles the game's switch from one map to another as a game state. Enter takes the LoadingArgs
 * from the state cue, pauses net message handling and heartbeats, clears cached effects, sounds,
 * textures and animation clips, shows the loading panel and starts the scene load. The bundle
 * callback in LoadScene starts LoadWorldAsync, which loads the Unity scene and builds a
 * PelnoTra.Scene. It then reloads or prepares the player, waits on light maps and any camera
 * animation, and hands the scene to the World state. Static fields keep the loading phase, the
 * light-map flags, first-visit info and the last map id between instances, so StopStep can abort a
 * load from outside and Leave can record which map was left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ACTNetwork.Message;
using Common;
using Common.GameManager;
using Common.ResMgr;
using Common.ServerConfig;
using Common.UI;
using Database;
using DayNightSwitch;
using GuideSys;
using Locale;
using Network;
using Network.Messages;
using Res;
using UI;
using UI.MainCityGuide;
using UI.SceneBuildings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Util;
using UniScene;
using UnityEngine.Rendering;
using static Utils;
using HUDSys;
using UI.ArtCraft;
using Selrifen.Code.Logic;
using TaskSys;
using PlatformDataConfig;

public class SceneLoadingState : GameStateBase
{
    /// <summary>
    /// Shared loading panel, taken in LoadUI. Every use checks it for null, because the singleton
    /// may not supply one.
    /// </summary>
    private LoadingPanel m_loadingPanel;
    private const float m_changeDeltaTime = 15f;                //地图切换频率
    /// <summary>
    /// Time limit in seconds for the light-map waits in LoadWorldAsync. One budget is shared by all
    /// three waits, so time spent in an earlier wait shortens the later ones.
    /// </summary>
    private const float m_lightMapLoadingLimitTime = 3f;        //等待灯光贴图和灯光探测器贴图加载完成时间
    /// <summary>
    /// Set just before CinemaManager.EnterScene and cleared by CameraAnimationEnd. LoadWorldAsync
    /// checks it once per frame until it is false.
    /// </summary>
    private bool m_inCameraAnimation;
    /// <summary>
    /// Enter sets PreLoading, LoadWorldAsync sets Loading, its finally block sets EndLoading, and
    /// Leave or StopStep set DEFAULT. StopStep aborts only while the phase is Loading.
    /// </summary>
    private enum LoadingState
    {
        DEFAULT = -1,
        PreLoading = 0,
        Loading = 1,
        EndLoading = 2,
    }
    /// <summary>
    /// -1 means no map has been loaded since the select screen, because SelectPlayerState.Enter
    /// resets it. Leave stores the finished map's id so the next Enter and Leave can match a
    /// from→to pair.
    /// </summary>
    public static int lastMapId = -1;
    /// <summary>
    /// Both flags must be true for CheckLightMapLoadingDone to return true.
    /// </summary>
    private static bool m_lightLoadDone = false;
    private static bool m_probsLoadDone = false;
    /// <summary>
    /// Filled by SetfirstTimeToMap before a load, then read and cleared in LoadWorldAsync.
    /// </summary>
    private static FirstTimeToMap m_firstTimeToMapInfo = new FirstTimeToMap();
    private static LoadingState m_loadingState = LoadingState.DEFAULT;
    /// <summary>
    /// Enter sets this true and StopStep clears it. The bundle callback checks it and unloads the
    /// bundle instead of starting the world load.
    /// </summary>
    private static bool m_loadingCtrl = true;

    /// <summary>
    /// Set in Enter and cleared at the end of Leave, after its map id has been copied to lastMapId.
    /// </summary>
    private LoadingArgs m_loadingArgs = null;
    /// <summary>
    /// Built in LoadWorldAsync. It is handed to the World state (after which the reference is
    /// dropped) or unloaded by ReleaseData on logout.
    /// </summary>
    private PelnoTra.Scene m_scene = null;
    public PelnoTra.Scene scene
    {
        get { return m_scene; }
    } 

    /// <summary>
    /// Bundle delivered by the load callback. It is unloaded with Unload(false) only after
    /// SceneManager.LoadScene has run, so the objects already loaded from it remain.
    /// </summary>
    public AssetBundle currSceneBundle;
    public SceneLoadingState(Common.GameManager.IGameScene mgr)
        : base(mgr, GameStateId.SceneLoading)
    {

    }

    /// <summary>
    /// The camera is turned off first so nothing renders while caches are cleared. It comes back on
    /// only at the end of LoadWorldAsync.
    /// </summary>
    public override void Enter(Common.GameManager.StateCue cue)
    {
        if (CameraControl.Instance != null && CameraControl.Instance.mainCamera != null)
        {
            CameraControl.Instance.mainCamera.enabled = false;
        }

        Network.Heartbeater.Clear();
        StartBgPanel.Close();

        object param = cue.stateEnterArg;
        m_loadingArgs = param as LoadingArgs;

        // A cue without LoadingArgs pops this state at once. Message handling is not paused in
        // that case, because the stop calls come after this check.
        if (m_loadingArgs == null)
        {
            gameScene.PopState(this);
            return;
        }
        // Message handling and the heartbeat stay paused until the finally block of LoadWorldAsync
        // or Leave resumes them.
        LoginLogic.StopHandleNetMsg();
        LoginLogic.StopHeartBeater();

        // High priority speeds up Unity's background loading during the switch; Leave sets it back
        // to Low.
        Application.backgroundLoadingPriority = ThreadPriority.High;
        m_loadingCtrl = true;

        m_loadingState = LoadingState.PreLoading;

        //清理之前的黄图资源
        Singleton<UniScene.VFXManager>.Instance.Sweep(false);
        GameAssetsLoader.Sweep(false);

        UniSound.UniSoundBufferEx.SetGCEnabled(true);
        UniSound.SoundBank.CheckAndUnloadBufferClip();

        TextureLoader.Sweep();
        //动画资源
        Singleton<AnimationClipManager>.Instance.Clear();

        // LoadUI must run before LoadScene. In package mode the callback and the coroutine's first
        // steps run synchronously inside LoadScene, and they already use m_loadingPanel.
        LoadUI();

        LoadScene();

        MainPanel mainPanelComp = UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanelComp != null && mainPanelComp.m_controlInput != null)
        {
            mainPanelComp.m_controlInput.OnFirstDrop();
        }

        // Only panels of the listed types stay open; every other open scene panel is closed.
        List<string> m_closePanelNameList = new List<string>();
        m_closePanelNameList.Add(typeof(MainPanel).Name);
        m_closePanelNameList.Add(typeof(GuideSysPanel).Name);
        m_closePanelNameList.Add(typeof(HUDPanel).Name);
        m_closePanelNameList.Add(typeof(LoadingPanel).Name);
        m_closePanelNameList.Add(typeof(TaskTipsPanel).Name);
        m_closePanelNameList.Add(typeof(ForceChangePanel).Name);
        m_closePanelNameList.Add(typeof(TeamFasterPanel).Name);
        m_closePanelNameList.Add(typeof(CopyHintPanel).Name);
        UIManager.Instance.CloseAllSceneButTypeOf(m_closePanelNameList);

        // lastMapId is -1 only for the first load after character selection, so this mark is sent
        // once per selection.
        if (lastMapId == -1)
        {
            PlatformInterface.LogMark(20);
        }

        if (m_loadingArgs == null)
        {
            return;
        }

        // Players above level 15 return here and skip the transition marks. For each from→to pair
        // of map ids below, Enter sends one mark and Leave sends the next-higher mark.
        if (PelnoTra.LPersistentData.localPlayer != null)
        {
            PelnoTra.LocalPlayer localplayer = PelnoTra.LPersistentData.localPlayer;
            if (localplayer != null && localplayer.props != null)
            {
                if (localplayer.props.GetBaseProp<int>(RolebaseAttribute.Level) > 15)
                {
                    return;
                }
            }
        }
        //登录->转职
        if (lastMapId == 2 && m_loadingArgs.mapSetting.id == 305)
        {
            PlatformInterface.LogMark(500);
        }
        //转职->矮人城
        else if (lastMapId == 305 && m_loadingArgs.mapSetting.id == 10)
        {
            PlatformInterface.LogMark(502);
        }
        //矮人城->蜘蛛谷
        else if (lastMapId == 10 && m_loadingArgs.mapSetting.id == 1500)
        {
            PlatformInterface.LogMark(504);
        }
        //蜘蛛谷->矮人城
        else if (lastMapId == 1500 && m_loadingArgs.mapSetting.id == 10)
        {
            PlatformInterface.LogMark(506);
        }
        //矮人城->精灵森林
        else if (lastMapId == 10 && m_loadingArgs.mapSetting.id == 6)
        {
            PlatformInterface.LogMark(508);
        }
        //精灵森林->精灵村落
        else if (lastMapId == 6 && m_loadingArgs.mapSetting.id == 3)
        {
            PlatformInterface.LogMark(510);
        }
    }

    /// <summary>
    /// The from→to checks must run before lastMapId is overwritten at the end. A next state of
    /// Login, or one whose id value is 0, counts as a logout and triggers OnLogout.
    /// </summary>
    public override void Leave(Common.GameManager.StateCue cue)
    {
        m_loadingState = LoadingState.DEFAULT;
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        if (cue.nextState != null)
        {
            GameStateBase theNextState = cue.nextState as GameStateBase;
           
            if (theNextState != null && cue.state != null)
            {
                if (theNextState.GetStateId() == GameStateId.Login ||
                   (int)theNextState.GetStateId() == 0)
                {
                    OnLogout();
                }              
            }           
        }

        // Resumes message handling on every exit, including when the coroutine never reached its
        // own finally block.
        LoginLogic.ReHandleNetMsg();
        if (lastMapId == -1)
        {
            PlatformInterface.LogMark(21);
        }

        if (m_loadingArgs == null)
        {
            return;
        }

        if (PelnoTra.LPersistentData.localPlayer != null)
        {
            PelnoTra.LocalPlayer localplayer = PelnoTra.LPersistentData.localPlayer;
            if (localplayer != null && localplayer.props != null)
            {
                if (localplayer.props.GetBaseProp<int>(RolebaseAttribute.Level) > 15)
                {
                    // Above level 15 the marks are skipped, but lastMapId is still updated so
                    // later comparisons start from the current map.
                    lastMapId = m_loadingArgs.mapSetting.id;
                    m_loadingArgs = null;
                    return;
                }
            }
        }
        //登录->转职
        if (lastMapId == 2 && m_loadingArgs.mapSetting.id == 305)
        {
            PlatformInterface.LogMark(501);
        }
        //转职->矮人城
        else if (lastMapId == 305 && m_loadingArgs.mapSetting.id == 10)
        {
            PlatformInterface.LogMark(503);
        }
        //矮人城->蜘蛛谷
        else if (lastMapId == 10 && m_loadingArgs.mapSetting.id == 1500)
        {
            PlatformInterface.LogMark(505);
        }
        //蜘蛛谷->矮人城
        else if (lastMapId == 1500 && m_loadingArgs.mapSetting.id == 10)
        {
            PlatformInterface.LogMark(507);
        }
        //矮人城->精灵森林
        else if (lastMapId == 10 && m_loadingArgs.mapSetting.id == 6)
        {
            PlatformInterface.LogMark(509);
        }
        //精灵森林->精灵村落
        else if (lastMapId == 6 && m_loadingArgs.mapSetting.id == 3)
        {
            PlatformInterface.LogMark(511);
        }
        lastMapId = m_loadingArgs.mapSetting.id;
        m_loadingArgs = null;
    }

    public override bool OnUpdate(float deltaTime)
    {
        // Does no per-frame work; the coroutine and callbacks drive progress.
        return true;
    }

    private void OnLogout()
    {
        //切岛时有需要循环播放的音效需要手动停止播放
        SoundSystem.Instance.Stop(UniSound.ChannelPlayType.Once);

        // Closes everything except the panels named by LoginLogic.SelectMaskPanel, emits the
        // exit-game signal, and only then releases scene and player data.
        UIManager.Instance.CloseAllSceneButTypeOf(LoginLogic.SelectMaskPanel());

        Game.Sig.scene.emit_ExitGame();

        ReleaseData();
    }

    private void LoadScene()
    {
        if (m_loadingArgs != null)
        {
            LoadingArgs arg = m_loadingArgs; // save it to local, as the param will be changed

            Action<UnityEngine.Object, string, object[]> callback = (obj, path, arr) =>
                {
                    currSceneBundle = obj as AssetBundle;

                    // StopStep ran before the bundle arrived: the bundle is freed and no world
                    // load starts.
                    if (!m_loadingCtrl)
                    {
                        if (currSceneBundle != null)
                        {
                            currSceneBundle.Unload(false);
                            currSceneBundle = null;
                        }
                        return;
                    }

                    // The coroutine runs on Common.Root.coro, so StopStep's StopAllCoroutines call
                    // on that host ends it.
                    Common.Root.coro.StartCoroutine(LoadWorldAsync(arg.mapSetting.id, arg.mapSetting.name, arg.mapSetting.GetLevelName(), arg.mapSetting.GetPathGridSuffix(), arg.mapSetting.GetMapInfoSuffix()));
                };

            // In BYPACKAGE mode no bundle is fetched. The callback runs at once with a null
            // object, so currSceneBundle stays null.
            if (Common.Global.LoadMode == AresResources.GAMELOADMODE.BYPACKAGE)
            {
                callback(null, "", null);
            }
            else
            {
                Res.ResManager.Instance.LoadBundle("scenes/output/" + arg.mapSetting.GetLevelName(), callback);
            }
            //双端资源下载通知，跳转到下一场景后，检测下一场景的资源，并下载
            UpdateSystem.Instance.DownloadNextSceneRes(m_loadingArgs.mapSetting.id);
        }
    }

    private void LoadUI()
    {
        // Progress begins at 0.1. LoadWorldAsync then raises it in steps up to 0.99.
        m_loadingPanel = Singleton<SinglePanelMgr>.Instance.loadingPanel;
        if (m_loadingPanel != null)
        {
            m_loadingPanel.ShowProgressBar(true);
            m_loadingPanel.SetProgressInfoAutoMatically();
            m_loadingPanel.SetProgressStepToPercentage(0.1f);
        }
    }

    /// <summary>
    /// Spreads the load over many frames with end-of-frame yields. The try/finally means that if
    /// any step throws, message handling and the heartbeat still resume, U2GS_EnteredMap is still
    /// sent and the camera is turned back on. changeMap decides whether this coroutine itself
    /// switches to the World state. changeState records that it did, so the finally block can drop
    /// m_scene.
    /// </summary>
    private IEnumerator LoadWorldAsync(int id, string name, string levelName, string pathSuffix, string mapInfoSuffix)
    {
        //开始切场景时，设定切场景结束标志为否
        WorldState.m_isEnterdMap = false;
        //是否需要执行切换大场景
        bool changeMap = false;
        //是否执行了切换大场景状态
        bool changeState = false;
        //等待动画
        var waitForEndOfFrame = new WaitForEndOfFrame();
        try
        {
            // Loading is the only phase in which StopStep stops coroutines and quits to the start
            // screen.
            m_loadingState = LoadingState.Loading;

            m_scene = new PelnoTra.Scene();
            if (m_loadingPanel != null)
            {
                m_loadingPanel.SetProgressStepToPercentage(0.2f);
            }

            yield return waitForEndOfFrame;
            ResourcesUtils.LoadOffScene();
            //卸载场景bundle
            if (Launcher.mainSceneBundle != null)
            {
                // The launcher's scene bundle is released and the field nulled before the new
                // level replaces the current scene.
                Launcher.mainSceneBundle.Unload(false);
            }
            Launcher.mainSceneBundle = null;

            Singleton<GameSettingData>.Instance.ResetQualityLevel();

            yield return waitForEndOfFrame;
            // Unity completes LoadScene on the next frame. This is why the search for "SceneRoot"
            // waits for a yield.
            SceneManager.LoadScene(levelName);

            if (m_loadingPanel != null)
            {
                m_loadingPanel.SetProgressStepToPercentage(0.3f);
            }

            //载入灯光贴图 （Global Illumination all day）
            LoadLightMap(id, levelName);
            //计算等待灯光贴图和灯光探针是否该超时的
            float lightMapTimeLimit = m_lightMapLoadingLimitTime;
            yield return waitForEndOfFrame;

            //公共场景动静态合批
            GameObject rootGo = GameObject.Find("SceneRoot");
            // Static batching runs only when a SceneRoot with a SceneInfoCache exists, and is
            // skipped for the level named "map409".
            if(rootGo != null && levelName != "map409")
            {
                SceneInfoCache sceneInfo = rootGo.GetComponent<SceneInfoCache>();
                if(sceneInfo != null)
                {
                    sceneInfo.DoStaticBatching();
                }
            }
            
            //卸载场景
            if (currSceneBundle != null)
            {
                // Unload(false) releases the bundle but keeps objects already loaded from it, so
                // the loaded scene is unaffected.
                currSceneBundle.Unload(false);
                currSceneBundle = null;
            }
            Singleton<DayNightManager>.Instance.CurrMapName = levelName;
            if (m_loadingPanel != null)
            {
                m_loadingPanel.SetProgressStepToPercentage(0.4f);
            }

            yield return waitForEndOfFrame;
            // The id, name, level name, path grid suffix and map info suffix come from the
            // caller's mapSetting.
            m_scene.Load(id, name, levelName, pathSuffix, mapInfoSuffix);
            yield return waitForEndOfFrame;

            if (CameraControl.Instance != null && CameraControl.Instance.mainCamera != null)
            {
                // The camera is kept off after the scene loads; the finally block is what enables
                // it.
                CameraControl.Instance.mainCamera.enabled = false;
            }
            TaskUtil tu = TaskSys.TaskUtil.Instance;
            yield return waitForEndOfFrame;
            MainPanel panel = Game.GlobalUI.sharedInstance.Get<MainPanel>();
            yield return waitForEndOfFrame;

            HUDSys.HUDPanel.Instance();
            yield return waitForEndOfFrame;
            TaskTipsPanel.Open();
            yield return waitForEndOfFrame;
            ForceChangePanel.Open();
            yield return waitForEndOfFrame;

            if (m_loadingPanel != null)
            {
                m_loadingPanel.SetProgressStepToPercentage(0.5f);
            }

            // An existing local player means a map change: the player is moved to x/z and pets are
            // reloaded. If the login info marks a line change, the player is deleted and changeMap
            // stays false, so no World switch happens here. With no local player, this is the
            // first entry.
            var lPlayer = PelnoTra.LocalPlayerRoot.player;
            if(lPlayer != null)
            {
                m_scene.ReloadPlayer(m_loadingArgs.x, m_loadingArgs.z);
                m_scene.ReLoadPets();
                if(Singleton<LoginLogic>.Instance.loginInfo.isChangeGSLine)
                {
                    changeMap = false;
                    Singleton<LoginLogic>.Instance.DeleteLocalPLayer(m_scene);
                }
                else
                {
                    changeMap = true;
                }
            }
            else
            {
                // SetFirstEnterScene removes itself from the signal, so it runs once per
                // subscription.
                Game.Sig.scene.slot_EnterScene += SetFirstEnterScene;

                yield return waitForEndOfFrame;
                Copy.InitCopyConfig();
                Cfgskill.CacheAll();
                ShowEffectUIController.Instance.Init();

                Singleton<RedPointManager>.Instance.SetAllRedPointIsUpdate();
            }

            yield return waitForEndOfFrame;
            if (m_loadingPanel != null)
            {
                m_loadingPanel.SetProgressStepToPercentage(0.6f);
            }

            PelnoTra.LocalPlayer localPlayer = null;
            BaseScene.PreLoadCamera();

            Cfgmapsetting mapSetting = Cfgmapsetting.Get(id);

            if (m_loadingPanel != null)
            {
                m_loadingPanel.SetProgressStepToPercentage(0.65f);
            }

            if (changeMap == true)
            {
                // The waypoint name is used only when this coroutine itself changes the map.
                m_scene.InitPlayerPose(m_loadingArgs.wayPointName);
            }

            if (mapSetting != null)
            {
                localPlayer = CommonHelper.EntityHelps.GetLP();
                if (localPlayer != null)
                {
                    localPlayer.ResetDirection(mapSetting.role_direction);
                }
            }

            //判断是否第一次进入当前切换场景
            if (m_firstTimeToMapInfo != null && m_firstTimeToMapInfo.firstTimeToMap)
            {
                // Each frame takes Time.deltaTime off the budget. At 60 fps the 3-second budget
                // ends the wait after about 180 frames if the flags never become true.
                while (!CheckLightMapLoadingDone() && lightMapTimeLimit > 0f)
                {
                    lightMapTimeLimit -= Time.deltaTime;
                    yield return waitForEndOfFrame;
                }

                // Cleared so the next load does not treat this map as new, and the visit is saved
                // to the server.
                m_firstTimeToMapInfo.firstTimeToMap = false;

                if (m_loadingPanel != null)
                {
                    m_loadingPanel.SetProgressStepToPercentage(0.7f);
                }

                Singleton<GameSettingData>.Instance.SaveFirstEnterMapInfoToServer(id);
            }

            // A camera animation plays only when the map setting gives one (animation > 0) and
            // CinemaManager does not report a first map entry. The lights are waited on first.
            if (mapSetting.animation > 0 && !Singleton<CinemaManager>.Instance.IsFirstEnterMap)
            {
                while (!CheckLightMapLoadingDone() && lightMapTimeLimit > 0f)
                {
                    lightMapTimeLimit -= Time.deltaTime;
                    yield return waitForEndOfFrame;
                }
                if (m_loadingPanel != null)
                {
                    m_loadingPanel.SetProgressStepToPercentage(0.75f);
                }

                // The flag is set before EnterScene. If CameraAnimationEnd is called
                // synchronously, it clears the flag before the loop starts, and the loop does not
                // wait forever.
                m_inCameraAnimation = true;
	            Singleton<CinemaManager>.Instance.EnterScene(mapSetting.animation, CameraAnimationEnd);
				
                while (m_inCameraAnimation)// animation not over
                {
                    yield return waitForEndOfFrame;
                }
			}

			var cc = CameraControl.Instance;
			if (cc != null)
			{
				cc.SearchNotHitYaw();
			}

			if (m_loadingPanel != null)
            {
                m_loadingPanel.SetClosePanelByEnterWorld();
                m_loadingPanel.SetProgressStepToPercentage(0.8f);
            }

            yield return waitForEndOfFrame;

            //判断是切换大场景则执行切换场景
            if (changeMap == true)
            {
                // Uses whatever budget the earlier waits left. If 2 s were spent already, at most
                // 1 s remains.
                while (!CheckLightMapLoadingDone() && lightMapTimeLimit > 0f)
                {
                    lightMapTimeLimit -= Time.deltaTime;
                    yield return waitForEndOfFrame;
                }
                // The scene is passed to the World state, and changeState makes the finally block
                // drop this state's reference.
                gameScene.ChangeToState(GameStateId.World, m_scene, ReservedAction.PopAllForbidBack);
                changeState = true;
            }

            yield return waitForEndOfFrame;
            yield return waitForEndOfFrame;

        }
        finally
		{
            
            LoginLogic.ReHandleNetMsg();
            LoginLogic.ReStartHeartBeater();
            try
            {
                // Runs one network update right away, so the messages queued during the pause are
                // handled while markToHackLocalPlayerMove is set. The inner finally clears the
                // flag even if the update throws.
                m_scene.markToHackLocalPlayerMove = true;
                Network.Networker.Instance.Update(0);
            }
            finally
            {
                m_scene.markToHackLocalPlayerMove = false;
                if (changeState)
                {
                    // When this coroutine did not switch state, m_scene is kept for ChangeToWorld.
                    m_scene = null;
                }
            }

            // From here on, StopStep no longer aborts this load.
            m_loadingState = LoadingState.EndLoading;
            if (m_loadingPanel != null)
            {
                m_loadingPanel.SetProgressStepToPercentage(0.99f);
            }
            Cfgmapsetting mapSetting = Cfgmapsetting.Get(id);

            U2GS_EnteredMap msg = new U2GS_EnteredMap();
            Networker.Instance.SendMessage(msg);
            // Set to false at the start of this coroutine, and true only after the entered-map
            // message has been sent.
            WorldState.m_isEnterdMap = true;

            if (mapSetting != null)
            {
                //公共场景 安全区、 镖车场景、PK、
                if (mapSetting.type == 0 || mapSetting.type == 3)
                {
                    // The warning is shown only when the map type is 0 or 3 and pkflag is 2 or 3,
                    // both in chat and as a low-priority system prompt.
                    if (mapSetting.pkflag == 2 || mapSetting.pkflag == 3)
                    {
                        Singleton<ChatManager>.Instance.SystemMsg(TextManager.GetText_S(TextDef.mapPKwarn));
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.mapPKwarn), null, null, 0, MsgPriority.Low, true, true);
                    }
                }
            }

            if (CameraControl.Instance != null && CameraControl.Instance.mainCamera != null)
            {
                CameraControl.Instance.mainCamera.enabled = true;
            }
        }
    }

    private void CameraAnimationEnd(bool isPlayerAnimation)
    {
        // Clearing the flag releases the wait loop in LoadWorldAsync. The panel is closed only for
        // a player animation, using map id 0 if the scene has already been handed to the World
        // state.
        m_inCameraAnimation = false;

        if (m_loadingPanel != null)
        {
            if (isPlayerAnimation)
            {
                m_loadingPanel.ClosePanelByEnterScene(m_scene != null ? m_scene.mapId : 0);
            }
        }
    }

    private void ReleaseData()
    {
        try
        {
            // Player data, the local player root and panel logic are released before the scene
            // unloads and the caches are cleared. UnloadUnusedAssets runs last, after these
            // references are dropped.
            Singleton<PanelLogicManager>.Instance.BackToLoginClearData();

            PelnoTra.LocalPlayerRoot.Destroy();
            Singleton<PanelLogicManager>.Instance.Uninitialize();

            if (m_scene != null)
            {
                m_scene.Unload();
                m_scene = null;
            }

            //再次清理黄图资源
            Singleton<VFXManager>.Instance.Sweep(true);
            GameAssetsLoader.Sweep(true);
            //清理特效池
            Singleton<VFXManager>.Instance.TrimUnusedPrefabPools();
            //清理assetmanager池
            GameAssetsLoader.TrimUnusedPrefabPools();
            Resources.UnloadUnusedAssets();

            NGUIMonoBehaviour.ClearCache();
        }
        catch (Exception ex)
        {
            // Any failure is logged to the Unity console and to RunningLog, and is not rethrown,
            // so logout goes on.
            Debug.LogError("ReleaseData FAILED:" + ex);

            ULogFile.sharedInstance.LogWarningEx("RunningLog", "ReleaseData FAILED : " + ex.ToString());
        }
    }

    public static bool CheckLightMapLoadingDone()
    {
        return m_lightLoadDone && m_probsLoadDone;
    }

    private IEnumerator WaitForLightAndProbs(List<Texture2D> tex, List<LightProbes> c)
    {
        // Polls once per frame until both flags are set, then applies the textures with the first
        // probe, or with null when the probe list is empty.
        while (!CheckLightMapLoadingDone())
        {
            yield return new WaitForEndOfFrame();
        }

        LightProbes lProbes = null;
        if (c != null && c.Count > 0)
        {
            lProbes = c[0];
        }

        PelnoTra.Scene.ApplyLightMap(tex, lProbes);
    }

    private void LoadLightMap(int id, string name)
    {
        // Both flags are set at once, so every light-map wait in LoadWorldAsync ends on its first
        // check.
        m_lightLoadDone = true;
        m_probsLoadDone = true;
    }

    //加载灯光贴图
    private void LoadLightMap_bak(int id, string name)
    {
        // Both flags are cleared first, so waiters block until this load sets them again.
        m_lightLoadDone = false;
        m_probsLoadDone = false;

        Singleton<DayNightManager>.Instance.OnEnterScenePre(id);

        // Picks day or night from DayNightManager; a failed pass below flips this once.
        bool day = Singleton<DayNightManager>.Instance.IsDay();
        Singleton<DayNightManager>.Instance.IsDuringDay = day;

        int lightmapAmount = 0;
        List<Texture2D> lightmaps = null;
        List<LightProbes> probes = null;

        //在白天和晚上加载带客户端灯光信息的场景，如果带客户端灯光信息的场景获取不到相关的贴图，就尝试获取另一时段的贴图
        for (int trytimes = 0; ; ++trytimes) 
        {
            // 设置天空盒
            Common.ULogFile.sharedInstance.Log("find SceneRoot/sky");
            // The skybox follows the period being tried, including after a flip.
            Singleton<DayNightManager>.Instance.SetSkyBox(day);

            List<string> list = new List<string>(4);
            string lightProbeName = string.Empty;

            // 获得完整的资源名字
            if (day)
            {
                // Up to four slots. For each slot the first-cased name is checked, then the other
                // case. A missing slot is logged and skipped, so the list may hold fewer than four
                // names.
                for (int i = 0; i < 4; i++)
                {
                    string capitalLMName = string.Format("LightMaps/{0}/LightmapFar-{1}", name, i);
                    string samllNameLMName = string.Format("LightMaps/{0}/lightmapFar-{1}", name, i);
                    if (ResourcesUtils.ExistAsset(capitalLMName, AssetsUtils.m_extExr))
                    {
                        list.Add(capitalLMName);
                    }
                    else if (ResourcesUtils.ExistAsset(samllNameLMName, AssetsUtils.m_extExr))
                    {
                        list.Add(samllNameLMName);
                    }
                    else
                    {
                        Common.ULogFile.sharedInstance.Log("{0}: Lightmap does not exist:{1}", name, capitalLMName);
                    }
                }
                lightProbeName = "LightMaps/" + name + "/LightProbes";
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    string capitalLMName = string.Format("LightMaps/{0}/nightmapFar-{1}", name, i);
                    string samllNameLMName = string.Format("LightMaps/{0}/NightmapFar-{1}", name, i);
                    if (ResourcesUtils.ExistAsset(capitalLMName, AssetsUtils.m_extExr))
                    {
                        list.Add(capitalLMName);
                    }
                    else if (ResourcesUtils.ExistAsset(samllNameLMName, AssetsUtils.m_extExr))
                    {
                        list.Add(samllNameLMName);
                    }
                    else
                    {
                        Common.ULogFile.sharedInstance.Log("{0}: Nightmap does not exist:{1}", name, capitalLMName);
                    }
                }
                lightProbeName = "LightMaps/" + name + "/nightProbes";
            }

            lightmapAmount = list.Count;
            lightmaps = new List<Texture2D>(lightmapAmount);
            probes = new List<LightProbes>();

            // No probe asset is loaded here, so the probe flag is set at once and the probe list
            // stays empty.
            m_probsLoadDone = true;

            // 载入灯光贴图
            if (list.Count != 0)
            {
                int loadedCount = 0;

                for (int curIndex = 0; curIndex < lightmapAmount; ++curIndex)
                {
                    // A null placeholder keeps each slot's index fixed so that callbacks finishing
                    // out of order write to the right slot.
                    lightmaps.Add(null);

                    if (ResourcesUtils.ExistAsset(list[curIndex], AssetsUtils.m_extExr))
                    {
                        // The loop index is copied so each callback keeps its own slot rather than
                        // the loop's final value.
                        int index = curIndex;
                        Res.ResManager.Instance.LoadAsset(list[curIndex], delegate(UnityEngine.Object obj, string path, object[] arr)
                        {
                            lightmaps[index] = obj as Texture2D;

                            loadedCount += 1;
                            // Skipped names and finished loads share one counter. With 3 names of
                            // which 1 has no asset, the flag becomes true after the 2 callbacks
                            // have run.
                            if (loadedCount == lightmapAmount)
                            {
                                m_lightLoadDone = true;
                            }
                        });
                    }
                    else
                    {
                        loadedCount += 1;
                        if (loadedCount == lightmapAmount)
                        {
                            m_lightLoadDone = true;
                        }
                    }
                }
                // Leaves the retry loop after the first period that has any names; the loads may
                // still be running.
                break;
            }
            else
            {
                // The first empty pass flips day and night and tries again. A second empty pass
                // marks both flags done and returns without starting WaitForLightAndProbs.
                if (trytimes >= 1)
                {
                    m_lightLoadDone = true;
                    m_probsLoadDone = true;

                    return;
                }
                day = !day;
            }
        }

        Common.Root.coro.StartCoroutine(WaitForLightAndProbs(lightmaps, probes));
    }

    //给场景第一次进入做特殊处理使用
    public static void SetfirstTimeToMap(PelnoTra.Scene mainScene, int nextID)
    {
        // Does nothing without a scene. Level 0 is used when the player or its props are missing.
        if (mainScene != null)
        {
            int playerLevel = 0;
            PelnoTra.LocalPlayer localPlayer = mainScene.GetLocalPlayer();
            if (localPlayer != null && localPlayer.props != null)
            {
                playerLevel = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.Level);
            }
            SetfirstTimeToMap(Singleton<GameSettingData>.Instance.IsFirstEnterMapInfo(nextID), mainScene.mapId, nextID, playerLevel);
        }
    }

    public static void SetfirstTimeToMap(bool isFirstToMap, int lastID = 0, int nextID = 0, int playerLevel = 0)
    {
        // Recreated if null; all four fields are then overwritten.
        if (m_firstTimeToMapInfo == null)
        {
            m_firstTimeToMapInfo = new FirstTimeToMap();
        }

        if (m_firstTimeToMapInfo != null)
        {
            m_firstTimeToMapInfo.firstTimeToMap = isFirstToMap;
            m_firstTimeToMapInfo.lastMapID = lastID;
            m_firstTimeToMapInfo.nextMapID = nextID;
            m_firstTimeToMapInfo.playerCurrentLevel = playerLevel;
        }
    }

    private static void ShowUIAfterEnterWorld(int mapid)
    {
        // Removes itself from the signal before showing all UI, so it acts once per subscription.
        Game.Sig.scene.slot_EnterScene -= ShowUIAfterEnterWorld;
        Common.UIManager.Instance.ShowAll();
    }

    public void ChangeToWorld()
    {
        // The scene is handed to the World state and the reference dropped, so a later ReleaseData
        // does not unload it.
        gameScene.ChangeToState(GameStateId.World, m_scene, ReservedAction.PopAllForbidBack);
        m_scene = null;
    }

    public static void ChangeStateFromLoadingToWorld()
    {
        var scene = GameSceneManager.sharedInstance.GetCurrentTickScene();
        if (scene != null)
        {
            GameStateBase nowState = scene.GetCurrentState() as GameStateBase;
            // Acts only when the current state of the current tick scene is a SceneLoadingState.
            if (nowState != null && nowState.GetStateId() == GameStateId.SceneLoading && nowState is SceneLoadingState)
            {
                SceneLoadingState sls = nowState as SceneLoadingState;
                if (sls != null)
                {
                    sls.ChangeToWorld();
                }
            }                
        }
    }

    /// <summary>
    /// 结束loading
    /// </summary>
    public static void StopStep(object needUpdate = null)
    {
        // Cleared first so that a bundle callback still pending will not start a world load.
        m_loadingCtrl = false;

        if (m_loadingState == LoadingState.Loading)
        {
            m_loadingState = LoadingState.DEFAULT;
            // This stops every coroutine on Common.Root.coro, not just the load, and then quits to
            // the start screen with needUpdate passed through.
            Common.Root.coro.StopAllCoroutines();

            LoginLogic.QuitToStartGame(needUpdate, true,true);
        }
    }

    public static void SetFirstEnterScene(int mapid)
    {
        // Removes itself from the signal, so the daily-online check runs once per subscription.
        Game.Sig.scene.slot_EnterScene -= SetFirstEnterScene;
        Singleton<GameSettingData>.Instance.CheckDailyOnline(mapid);
    }

    /// <summary>
    /// 日志
    /// </summary>
    private static void LogToFile(string msg)
    {
        // Every entry is prefixed with "SceneLoading." in the RunningLog.
        Common.ULogFile.sharedInstance.LogEx("RunningLog", string.Format("SceneLoading. {0} ", msg));
    }
}
