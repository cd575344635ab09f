/*
 * Runs the login front end as five named step queues, one per LoginStates value. InitModule builds
 * the queues into allQueue, and OnUpdateModule ticks whichever queue ChangeState last selected.
 * The flow runs from the start screen with its notice retries, through platform login and the
 * download, retry and parse of the server list, to picking the saved server or opening the server
 * list, and then switches the game scene to character creation or selection. The static Do* entry
 * points and StopTick reach the instance through the current scene state, so they act only while
 * that state's module is a GameLoginModule. The TargetServerAvailable overloads decide from server
 * status and whitelist whether the current user may enter a server.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JsonFx.Json;

using Common;
using Common.CommonHelper;
using Common.SimpleConfig;
using Locale;

using Network;
using Network.Messages;

using CSProtocol;
using Object = UnityEngine.Object;
using LSInfo = GameLauncher.ServerListLauncher.LSInfo;

using Selrifen.Code.Logic;

public class GameLoginModule : LoginModule
{
	/// <summary>
	/// Retry counter shared by the notice queue and the server-list queue. Each of those queues
	/// resets it to zero in its first step, so counts do not carry over from one flow to the next.
	/// </summary>
	private static int ms_connCount = 0;
	/// <summary>
	/// Retry ceiling checked with a strict less-than against ms_connCount in both retry callbacks.
	/// </summary>
	private static int ms_connCountMax = 5;
	/// <summary>
	/// Static, so the third-party SDK is initialised at most once per process. It is set only after
	/// initThirdSdk returns, so a throw leaves it false and the next InitModule tries again.
	/// </summary>
	private static bool ms_initThirdSdk = false;
	/// <summary>
	/// Keys of allQueue; each value selects one queue of steps built in InitLoginQueueSystem.
	/// </summary>
	public enum LoginStates
	{
		STARTGAME = 0,
		PlatFormLogin = 1,
		LoadLoginServerList = 2,
		ShowServerList = 3,
		ChangeToPlayerState = 4
	}
	/// <summary>
	/// Holds one QueueDelegateSystem per LoginStates value. Only the queue chosen through
	/// ChangeTickQueue is advanced, once per OnUpdateModule call.
	/// </summary>
	public QueueDataSystem<LoginStates, QueueDelegateSystem> allQueue;
	private int timerId;
	private WWW www;

	public override void InitModule(GameManager.IGameScene gamescene, object arg)
	{
		// The queues are built before anything below calls ChangeState, because ChangeState does
		// nothing while allQueue is null.
		base.InitModule(gamescene, arg);
		InitLoginQueueSystem();
		if (!ms_initThirdSdk)
		{
			try
			{
				PlatformInterface.initThirdSdk();
				ms_initThirdSdk = true;
			}
			catch (Exception e)
			{
				LogErrorToFile("PlatformInterface.initThirdSdk Exception : " + e);
			}
		}

		if (m_mainCamera != null && m_uiCamer != null)
		{
			m_mainCamera.SetActive(true);
			m_uiCamer.enabled = true;
		}
		// A reconnect with a known login server skips the start screen and goes straight to
		// downloading the server list. The ShowServerList step then tries to log back into the
		// saved server.
		if (Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
		{
			if (Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo != null)
			{
				DoLoadLoginServerList();
				Singleton<LoginLogic>.Instance.MaskConstReconnectTipsPanel(false, false, true);
				return;
			}
		}
		// The shared UI bundle is loaded only outside LOCAL load mode and only once, because
		// UIScene keeps it in a static. Both branches end in StartShowStartGamePanel, directly or
		// through LoadUISkin.
		if (Common.Global.LoadMode != AresResources.GAMELOADMODE.LOCAL && UIScene.atlasAndFontBundle == null)
		{
			LoadAtlasAndFont();
        }
		else
		{
                StartShowStartGamePanel();
        }
    }

	private void LoadAtlasAndFont()
	{
		// Loads synchronously from persistentDataPath, so the start panel opened afterwards
		// through LoadUISkin can use the bundle in the same frame.
		UIScene.atlasAndFontBundle = AssetBundle.LoadFromFile(Application.persistentDataPath + "/StreamingAssets/ab/resources/ui/atlasandfont.upg");
		LoadUISkin();
	}

	private void CheckLoadAtlasAndFontTimer()
    {
        if (www != null && www.isDone)
        {
            TimerUtil.RemoveTimeOut(timerId);

            if (!string.IsNullOrEmpty(www.error))
            {
                ScreenLog.LogError(www.error, new object[0]);
                LogToFile("CheckLoadAtlasAndFont:" + www.error);
                StartShowStartGamePanel();
                www = null;
                return;
            }
            else
            {
                UIScene.atlasAndFontBundle = www.assetBundle;
                LoadUISkin();
            }
        }
    }

    private void LoadUISkin()
	{
		// The skin bundle is cached in a static like the atlas bundle, so repeated calls skip the
		// file load.
		if (UIScene.uiSkin == null)
		{
			UIScene.uiSkin = AssetBundle.LoadFromFile(Application.persistentDataPath + "/StreamingAssets/ab/resources/ui/uiskin.upg");
		}

		StartShowStartGamePanel();
	}

    private void CheckLoadUISkinTimer()
    {
        if (www != null && www.isDone)
        {
            TimerUtil.RemoveTimeOut(timerId);

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(www.error);
                LogToFile("CheckLoadUISkin:" + www.error);
            }
            else
            {
                UIScene.uiSkin = www.assetBundle;
            }
            Debug.LogError("加载skin完成：" + www.error);
            StartShowStartGamePanel();
        }
    }

    public override void UnLoadModule()
    {
        base.UnLoadModule();

        // The queue is stopped before the panels are torn down, so no tick can reopen UI on the
        // way out.
        StopQueue();
        UnLoadStatedUIPanel();
        if(m_mainCamera != null)
        {
            m_mainCamera.SetActive(false);
        }
        GameLauncher.Instance.serverListLauncher.UnLoadServerList();
    }

    public override void OnUpdateModule(float deltaTime)
    {
        base.OnUpdateModule(deltaTime);
        if (allQueue != null)
        {
            // Each frame this is the only shown driver of the queued steps: actions, timeout
            // clocks and completion checks all advance from here.
            allQueue.TickCurrentQueue();
        }
    }

    #region 启动游戏队列系统
    void InitLoginQueueSystem()
    {
        #region 开始界面逻辑序列
        // Built once per instance; later InitModule calls on the same module reuse the existing
        // queues.
        if (allQueue == null)
        {
            allQueue = new QueueDataSystem<LoginStates, QueueDelegateSystem>();

            {//登陆状态流
                LoginStates tLoginState = LoginStates.STARTGAME;
                QueueDelegateSystem queueSystemLogic = new QueueDelegateSystem();

                // Each AddFuncToLoop registers an action, an optional TimeOveredClock whose
                // callback runs on timeout under the given TimeOverCallBack mode, and an optional
                // completion predicate. Here the predicate is constant false, so this step never
                // reports done on its own.
                queueSystemLogic.AddFuncToLoop(new QueueDelegateSystem.QueueDelegate_Void(() =>
                    {
                        // Resets the shared counter and forces a fresh notice request (clearData
                        // true) every time the start flow begins.
                        ms_connCount = 0;
                        DownLoadLoginNotice(true);
                    })
                    , new QueueDelegateSystem.TimeOveredClock(new CommonHelper.Clocks(0f, true, null, () =>
                    {
                        PlatformInterface.LogMark((int)CSProtocol.DemonMark.ENTERGAME);
                        ShowStartGamePanel();
                    }), QueueDelegateSystem.TimeOverCallBack.DONEXT)
                    , () => false);

                // Shows the notice as soon as its text is present and stops this queue. Otherwise
                // the 1-second timer below polls and re-requests.
                queueSystemLogic.AddFuncToLoop(() =>
                {
                    if (AddNoticePanel())
                    {
                        queueSystemLogic.EndTickQueueDelegateSystem();
                    }
                }, new QueueDelegateSystem.TimeOveredClock(new CommonHelper.Clocks(1f, true, null, () =>
                {
                    // Worked trace with max 5: after the reset, ticks 1 to 4 raise the count to
                    // 1–4 and re-request the notice while no text has arrived. Tick 5 raises it to
                    // 5, fails the 5 < 5 test and ends the queue. That gives at most four
                    // re-requests after the first one.
                    ms_connCount++; if (AddNoticePanel())
                    {
                        queueSystemLogic.EndTickQueueDelegateSystem();
                    }
                    else if (ms_connCount < ms_connCountMax)
                    {
                        DownLoadLoginNotice();
                    }
                    else
                    {
                        queueSystemLogic.EndTickQueueDelegateSystem();
                    }
                }), QueueDelegateSystem.TimeOverCallBack.DOTIMER), () => false);

                if (allQueue != null) allQueue.PushQueue(tLoginState, queueSystemLogic);
            }

            {//第三方sdk 登陆 状态流
                QueueDelegateSystem queueSystemLogic = new QueueDelegateSystem();

                // This queue has a single step with no clock or predicate. A throw from the
                // platform panel is logged instead of propagating out of the tick.
                queueSystemLogic.AddFuncToLoop(() =>
                {
                    try
                    {
                        Singleton<LoginLogic>.Instance.PlatformLoginPanel();
                    }
                    catch (Exception e)
                    {
                        LogErrorToFile("GameLoginModule PlatformLogin Exception : " + e.ToString());
                    }
                }, null, null);
                if (allQueue != null) allQueue.PushQueue(LoginStates.PlatFormLogin, queueSystemLogic);
            }

            {//登录前 服务器列表申请 及 缓存流
                LoginStates tLoginState = LoginStates.LoadLoginServerList;
                QueueDelegateSystem queueSystemLogic = new QueueDelegateSystem();

                // Clears the start and notice panels and resets the retry counter before the
                // download attempts below.
                queueSystemLogic.AddFuncToLoop(() =>
                                                    {
                                                        ms_connCount = 0;
                                                        DeleteStartGameAndNoticePanel();
                                                    }
                                                    , null
                                                    , null
                                                );

                queueSystemLogic.AddFuncToLoop(() =>
                                                    {
                                                        // The step-box is cleared and the "getting login
                                                        // servers" tip is shown through a coroutine helper,
                                                        // with the argument 2 passed to it.
                                                        Root.coro.StartCoroutine(CommonHelper.UIHelps.DoFuncAfterFunc(LoginLogic.ClearStopLoginStepBox, 2, () =>
                                                        {
                                                            LoginLogic.SetShowTips(Locale.TextManager.GetText_S(Locale.TextDef.login_getLSOnline));
                                                        }));
                                                        // The previous list is unloaded first, so the
                                                        // completion predicate below reflects only this
                                                        // request.
                                                        GameLauncher.Instance.serverListLauncher.UnLoadServerList();
                                                        string newVersion = string.Empty;
                                                        PlatformInterface.GetServerList(newVersion);
                                                        PlatformInterface.LogMark((int)CSProtocol.DemonMark.CONN_LOGINSERVER);
                                                    }
                                                    , new QueueDelegateSystem.TimeOveredClock(new CommonHelper.Clocks(5f, true, null, () =>
                                                    {
                                                        if (GameLauncher.Instance.serverListLauncher.downloadServerListTextSuccessed)
                                                        {
                                                            UnityEngine.Debug.LogError("queueSystemLogic.DoNextFunc(); 377");
                                                            // The download may finish right at the timeout, so
                                                            // the flag is checked again here before moving to
                                                            // the parse step.
                                                            queueSystemLogic.DoNextFunc();
                                                        }
                                                        else if (ms_connCount < ms_connCountMax)
                                                        {
                                                            ms_connCount++;
                                                            queueSystemLogic.DoFuncAgain();
                                                        }
                                                        else
                                                        {
                                                            LogWarningToFile("Server List DownLoad Over Time!");
                                                            // Developer builds also log the alternate
                                                            // server-list address and post key to help diagnose
                                                            // the failure.
                                                            if (Singleton<LocalVersion>.Instance.developer)
                                                            {
                                                                string tMsg = string.Format("Server List DownLoad Over Time, Alternate Address Info [{0}?{1}={2}]", GameLauncher.ServerListLauncher.gameServerListURL_Test, GameLauncher.ServerListLauncher.serverListPostKey, GameLauncher.getClientId_PC);
                                                                LogWarningToFile(tMsg);
                                                            }
                                                            // The retry target is computed before the queue is
                                                            // ended. The first button jumps back to that step to
                                                            // restart the download, and the second returns to
                                                            // the start game screen.
                                                            int targetIndex = queueSystemLogic.nextLoopExecutedPosition - 2;
                                                            LoginLogic.TwoWaySelectBox(TextManager.GetText_S(TextDef.login_serverListLSDownLoadFailedMsg), TextManager.GetText_S(TextDef.login_getLSOnlineFailedMsg), _btn1 => { queueSystemLogic.DoTargetFunc(targetIndex); }, TextManager.GetText_S(TextDef.D_4), _btn2 => { LoginLogic.QuitToStartGame(null, true, true); });
                                                            queueSystemLogic.EndTickQueueDelegateSystem();
                                                        }
                                                    }), QueueDelegateSystem.TimeOverCallBack.DEFAULT)
                                                    , () => GameLauncher.Instance.serverListLauncher.downloadServerListTextSuccessed
                                                );

                queueSystemLogic.AddFuncToLoop(() =>
                                                    {
                                                        try
                                                        {
                                                            // Parses the main list text and then the test list,
                                                            // but the test list only when its text is non-empty.
                                                            // Any exception shows an error box and ends the
                                                            // queue, so the timeout dialog is not the only
                                                            // failure path.
                                                            GameLauncher.Instance.serverListLauncher.ReadDownLoadedServerListText(GameLauncher.Instance.serverListLauncher.serverListText);
                                                            if (!string.IsNullOrEmpty(GameLauncher.Instance.serverListLauncher.serverListText_Test))
                                                            {
                                                                GameLauncher.Instance.serverListLauncher.ReadDownLoadedServerListText_Test(GameLauncher.Instance.serverListLauncher.serverListText_Test);
                                                            }
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            LogErrorToFile("Server List Parse Failed, Exception : " + e);
                                                            StopStepTipsMsgBox(TextManager.GetText_S(TextDef.C_4), TextManager.GetText_S(TextDef.login_getLSOnlineFailed));
                                                            queueSystemLogic.EndTickQueueDelegateSystem();
                                                        }
                                                    }
                                                    , new QueueDelegateSystem.TimeOveredClock(new CommonHelper.Clocks(20f, true, null, () =>
                                                    {
                                                        LoginLogic.TwoWaySelectBox(TextManager.GetText_S(TextDef.login_serverListLSDownLoadFailedMsg), TextManager.GetText_S(TextDef.login_getLSOnlineFailedMsg), _btn1 => { queueSystemLogic.DoTargetFunc(queueSystemLogic.nextLoopExecutedPosition - 3); }, TextManager.GetText_S(TextDef.D_4), _btn2 => { LoginLogic.QuitToStartGame(null, true, true); });
                                                    }), QueueDelegateSystem.TimeOverCallBack.DEFAULT)
                                                    , () => GameLauncher.Instance.serverListLauncher.serverListReaded
                                                );

                queueSystemLogic.AddFuncToLoop(() =>
                {
                    LoginLogic.ClearStopLoginStepBox();
                    // The final step moves to the ShowServerList queue, so selection runs in its
                    // own state and can also be entered on its own through DoShowServerList.
                    ChangeState(LoginStates.ShowServerList);
                }, null, null);

                if (allQueue != null) allQueue.PushQueue(tLoginState, queueSystemLogic);
            }

            {//显示服务器列表状态流
                LoginStates tLoginState = LoginStates.ShowServerList;
                QueueDelegateSystem queueSystemLogic = new QueueDelegateSystem();

                // An empty first step placed ahead of the selection logic in this queue.
                queueSystemLogic.AddFuncToLoop(() => { }, null, null);

                queueSystemLogic.AddFuncToLoop(() =>
                {
                    List<LSInfo> LSInfos = GameLauncher.Instance.serverListLauncher.GetLSInfos();
                    // An empty or missing list shows the failure message after 0.1 seconds and
                    // returns to the start game screen.
                    if (LSInfos == null || LSInfos.Count == 0)
                    {
                        LogWarningToFile("Server List is NULL!!!");
                        Root.coro.StartCoroutine(CommonHelper.UIHelps.ShowMessageAfterSeconds(0.1f, Locale.TextManager.GetText_S(Locale.TextDef.login_getLSOnlineFailedMsg), Locale.TextManager.GetText_S(Locale.TextDef.login_getLSOnlineFailed), () =>
                        {
                            LoginLogic.QuitToStartGame(null, true, true);
                        }));
                    }
                    else
                    {
                        // Despite its name, this flag means a server still has to be chosen. It
                        // becomes false only when the reconnect/auto-login path below has already
                        // called LoginLS.
                        bool autoLogin = true;
						string serverid = PlayerSetting.GetPlayerSettings_str(GamePlayerSettings.LASTLOGINEDLS);

						// The saved-server path runs for auto-login or reconnect, and only when
						// both a saved IP and a saved server id exist. An entry must match on both
						// values.
						if (Singleton<LoginLogic>.Instance.loginInfo.autoLogin || Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
						{
							string ip = PlayerSetting.GetPlayerSettings_str(GamePlayerSettings.IP);
							if (!string.IsNullOrEmpty(ip) && !string.IsNullOrEmpty(serverid))
							{
								for (int i = 0; i < LSInfos.Count; i++)
								{
									LSInfo tlsi = LSInfos[i];
									if (tlsi != null)
									{
										if (tlsi.ip == ip && tlsi.serverid == serverid)
										{
											// Availability is checked with tips off, so no
											// maintenance box appears here. An unavailable saved
											// server closes any reconnect tips panel and falls
											// through to the default/list path.
											if (TargetServerAvailable(tlsi, false))
											{
												Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo = tlsi;
												Singleton<LoginLogic>.Instance.LoginLS();
												autoLogin = false;
											}
											else
											{
												ReconnectTipsPanel tReconnectTipsPanel = UIManager.Instance.FindUISceneByType<ReconnectTipsPanel>(false);
												if (tReconnectTipsPanel != null)
												{
													UIManager.Instance.CloseScene(tReconnectTipsPanel);
												}
											}
											// The loop stops at the first entry matching IP and
											// server id, whether or not that server was available.
											break;
										}
									}
								}
							}
						}
						if (autoLogin)
						{
							LSInfo lsInfo = null;
							// The default-server path matches on server id alone and stops at the
							// first match. If that server is unavailable, lsInfo stays null and
							// the list panel is opened.
							if (Singleton<LoginLogic>.Instance.loginInfo.useDefaultServer && !string.IsNullOrEmpty(serverid))
							{
								for (int i = 0; i < LSInfos.Count; i++)
								{
									if (LSInfos[i].serverid == serverid)
									{
										if (TargetServerAvailable(LSInfos[i], false))
										{
											lsInfo = LSInfos[i];
										}
										break;
									}
								}
							}
							if (lsInfo != null)
							{
								Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo = lsInfo;
								Singleton<LoginLogic>.Instance.LoginLS();
							}
							else
							{
								// Clears the tip text before showing the list, so the user picks a
								// server by hand.
								LoginLogic.SetShowTips("");
								ServerListPanel.Open(LoginModuleEx.servers);
							}
						}
					}
				}, null, null);
                if (allQueue != null) allQueue.PushQueue(tLoginState, queueSystemLogic);
            }
            #endregion

            // 进入游戏流
            {
                LoginStates tLoginState = LoginStates.ChangeToPlayerState;
                QueueDelegateSystem queueSystemLogic = new QueueDelegateSystem();

                // An empty first step whose predicate is always true, so it reports done at once.
                queueSystemLogic.AddFuncToLoop(() => { }
                                                    , null
                                                    , () => { return true; }
                                                );
                queueSystemLogic.AddFuncToLoop(() =>
                                                    {
                                                        // Walks from the ticking scene to its current
                                                        // GameStateBase and then to that state's gameScene.
                                                        // A null at any link skips the state change.
                                                        GameManager.IGameScene mGameScene = GameSceneManager.sharedInstance.GetCurrentTickScene();
                                                        if (mGameScene != null)
                                                        {
                                                            GameStateBase mGameStateBase = mGameScene.GetCurrentState() as GameStateBase;
                                                            if (mGameStateBase != null)
                                                            {
                                                                GameManager.IGameScene tgameLogicScene = mGameStateBase.gameScene;
                                                                if (tgameLogicScene != null)
                                                                {
                                                                    var uus = Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList;
                                                                    // With no characters in the temporary player list
                                                                    // the game goes to CreatePlayer; otherwise it goes
                                                                    // to SelectPlayer with the list passed as the
                                                                    // argument.
                                                                    if (uus == null || uus.m_info == null || uus.m_info.Count == 0)
                                                                    {
                                                                        tgameLogicScene.ChangeToState<GameStateId>(GameStateId.CreatePlayer);
                                                                    }
                                                                    else
                                                                    {
                                                                        tgameLogicScene.ChangeToState<GameStateId>(GameStateId.SelectPlayer, uus.m_info);
                                                                    }
                                                                }
                                                                // The login event is sent whenever a GameStateBase
                                                                // was found, even if its gameScene was null.
                                                                PlatformInterface.LoginEvent(Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.serverid);
                                                            }
                                                        }
                                                    }
                                                    , null
                                                    , null
                                                );

                if (allQueue != null) allQueue.PushQueue(tLoginState, queueSystemLogic);
            }
        }
    }
    #endregion

    public void StartShowStartGamePanel()
    {
        // Tears down login and server-list UI and callbacks first, so the start panel opens on a
        // clean screen. The STARTGAME queue is then selected, which requests the notice and later
        // reopens the start panel through its clock callback.
        UnLoadStatedUIPanel();
        CloseMaskPanel();
        ChangeState(LoginStates.STARTGAME);

        StartBgPanel tStartBgPanel = StartBgPanel.Open();

        StartGamePanel sgp = StartGamePanel.Open();

        if (sgp == null)
        {
            UnityEngine.Debug.LogError("Start game panel not opened");
        }

        // Background downloading starts after the start panel is opened, on both the first-load
        // and the cached-bundle paths.
        UpdateSystem.Instance.InitialBackDownload();
    }

    #region 如果需要,停止游戏逻辑运行
    /// <summary>
    /// 修改当前状态
    /// </summary>
    /// <param name="targetState"></param>
    static void ChangeToTargetLoginState(LoginStates targetState)
    {
        // Stays false unless the current state's module is a GameLoginModule. Otherwise the switch
        // is only logged as a warning, which also raises a message box.
        bool succCastChanged = false;
        GameManager.IGameScene mGameScene = GameSceneManager.sharedInstance.GetCurrentTickScene();
        if (mGameScene != null)
        {
            GameStateBase mGameStateBase = mGameScene.GetCurrentState() as GameStateBase;
            if (mGameStateBase != null)
            {
                LoginModule tLoginModule = mGameStateBase.m_module;
                if (tLoginModule is GameLoginModule)
                {
                    GameLoginModule mGameLoginModule = tLoginModule as GameLoginModule;
                    if (mGameLoginModule != null)
                    {
                        succCastChanged = true;
                        mGameLoginModule.ChangeState(targetState);
                    }
                }
            }
        }
        if (!succCastChanged)
        {
            LogWarningToFile(string.Format("Change To Target State [{0}] Failed!", targetState.ToString()));
        }
    }

    public void ChangeState(LoginStates targetState)
    {
        // Only selects which queue TickCurrentQueue advances. The steps themselves run on later
        // OnUpdateModule calls.
        if (allQueue != null) allQueue.ChangeTickQueue(targetState);
    }
    #endregion

    #region 登录按钮请求状态
    /// <summary>
    /// Static entry points, each switching the active login module to one queue. They go through
    /// ChangeToTargetLoginState and share its silent-warning behaviour when no such module is
    /// current.
    /// </summary>
    public static void DoPlatFormLogin(GameObject go = null)
	{
		ChangeToTargetLoginState(LoginStates.PlatFormLogin);
	}

    public static void DoLoadLoginServerList()
    {
        ChangeToTargetLoginState(LoginStates.LoadLoginServerList);
    }

    public static void DoShowServerList()
    {
        ChangeToTargetLoginState(LoginStates.ShowServerList);
    }

    public static void ChangeCharacterSelectList()
    {
        ChangeToTargetLoginState(LoginStates.ChangeToPlayerState);
    }
    #endregion

    #region 退回流程修改
    /// <summary>
    /// Uses the same lookup as ChangeToTargetLoginState, but does nothing and logs nothing when the
    /// current module is not a GameLoginModule.
    /// </summary>
    public static void StopTick()
    {
        GameManager.IGameScene mGameScene = GameSceneManager.sharedInstance.GetCurrentTickScene();
        if (mGameScene != null)
        {
            GameStateBase mGameStateBase = mGameScene.GetCurrentState() as GameStateBase;
            if (mGameStateBase != null)
            {
                LoginModule tLoginModule = mGameStateBase.m_module;
                if (tLoginModule != null)
                {
                    if (tLoginModule is GameLoginModule)
                    {
                        GameLoginModule mGameLoginModule = tLoginModule as GameLoginModule;
                        if (mGameLoginModule != null)
                        {
                            mGameLoginModule.StopQueue();
                        }
                    }
                }
            }
        }
    }

    public void StopQueue()
    {
        // Stops ticking the queues; a later ChangeState selects a queue to tick again.
        if (allQueue != null) allQueue.EndTickQueueDelegateSystem();
    }

    void CloseMaskPanel()
    {
        // Besides the base masks, this closes the start and loading panels and hides the updating
        // mask.
        base.CloseMaskPanel();
        Common.CommonHelper.UIHelps.CloseOpenedUIPanel<StartGamePanel>();
        Common.CommonHelper.UIHelps.CloseOpenedUIPanel<LoadingPanel>();
        PanelTool.MaskUpdatingPanel(false);
    }

    void UnLoadStatedUIPanel()
    {
        // Closes the login-related panels and unregisters the LoginLogic panel callbacks, so stale
        // handlers do not fire after the UI is gone.
        PanelTool.UN_MaskPanel();
        Common.CommonHelper.UIHelps.CloseOpenedUIPanel<StartGamePanel>();
        Common.CommonHelper.UIHelps.CloseOpenedUIPanel<LoginPanel>();
        ServerListPanel.Close();
        Singleton<LoginLogic>.Instance.UnIntiLoginPanelInvolveFuncs();
        Singleton<LoginLogic>.Instance.UnIntiPlatformLoginPanelInvolveFuncs();
    }

    /// <summary>
    /// Returns true once the notice is handled: the panel is already open, or text exists and
    /// opening was attempted. A failed panel load still returns true, so the retry loop ends. It
    /// returns false only while no panel and no text exist.
    /// </summary>
    bool AddNoticePanel()
    {
        StartGameNoticePanel tStartGameNoticePanel = UIManager.Instance.FindUISceneByType<StartGameNoticePanel>(false);
        if (tStartGameNoticePanel != null)
        {
            return true;
        }
        if (!string.IsNullOrEmpty(GameNoticeData.startGameNoticeMessage))
        {
            tStartGameNoticePanel = StartGameNoticePanel.Open(true);
            if (tStartGameNoticePanel == null)
            {
                LogWarningToFile("StartGameNoticePanel Load Failed, Plz Check resources[StartGameNoticePanel]");
            }
            else
            {
                tStartGameNoticePanel.ShowContent(GameNoticeData.startGameNoticeMessage);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Runs as the first step of the server-list download to clear the start-screen UI.
    /// </summary>
    void DeleteStartGameAndNoticePanel()
    {
        Common.CommonHelper.UIHelps.CloseOpenedUIPanel<StartGamePanel>();
        Common.CommonHelper.UIHelps.CloseOpenedUIPanel<StartGameNoticePanel>();
    }

    /// <summary>
    /// Called from the STARTGAME clock callback. Unlike StartShowStartGamePanel, it reopens the
    /// background and start panels without tearing down UI or changing state.
    /// </summary>
    void ShowStartGamePanel()
    {
        StartBgPanel tStartBgPanel = StartBgPanel.Open();
        PanelTool.MaskUpdatingPanel(false);
        StartGamePanel sgp = StartGamePanel.Open();
    }

    void DownLoadLoginNotice(bool clearData = false)
    {
        // Without clearData, an already-received notice is not requested again. The STARTGAME
        // queue passes true on entry to force a refresh.
        if (!clearData && !string.IsNullOrEmpty(GameNoticeData.startGameNoticeMessage)) return;

        PlatformInterface.ReqNotice("login");
    }

    #endregion

    #region 本地log记录

    static void LogToFile(string msg)
    {
        // Writes to the RunningLog channel with the class name as prefix: LogToFile("x") records
        // "GameLoginModule. x".
        ULogFile.sharedInstance.LogEx("RunningLog", string.Format("{0}. {1}", "GameLoginModule", msg));
    }

    static void LogWarningToFile(string msg)
    {
        // The warning and error variants also pass the message to LeveledMessageBox, so these
        // messages reach the message box as well as the log.
        ULogFile.sharedInstance.LogWarningEx("RunningLog", string.Format("{0}. {1}", "GameLoginModule", msg));
        LeveledMessageBox.LogMessageBox(msg);
    }

    static void LogErrorToFile(string msg)
    {
        ULogFile.sharedInstance.LogErrorEx("RunningLog", string.Format("{0}. {1}", "GameLoginModule", msg));
        LeveledMessageBox.LogMessageBox(msg);
    }
    #endregion

    #region 服务器状态检查
    public static bool TargetServerAvailable(GameLauncher.ServerListLauncher.LSInfo info, bool tips = true)
    {
        if (info == null) return false;
        // Converts the raw list entry into a parsed status and a whitelist split on commas, then
        // applies the shared rules below.
        TServerState status = LoginModuleEx.ParseState(info.status_original);
        List<string> white_key = LoginModuleEx.ParseWhiteKey(info.white_key, new char[] { ',' });
        return TargetServerAvailable(status, white_key, tips);
    }

    public static bool TargetServerAvailable(ServerInfo info, bool tips = true)
    {
        if (info == null) return false;
        // Uses the status and whitelist already parsed on the ServerInfo; a null info counts as
        // unavailable.
        return TargetServerAvailable(info.status, info.white_key, tips);
    }

    public static bool TargetServerAvailable(TServerState status, List<string> white_key, bool tips = true)
    {
        // The current user's id is the value looked up in the whitelist.
        string userid = Singleton<LoginLogic>.Instance.loginInfo.userID;
        switch(status)
        {
            case TServerState.close:
                return false;
            // Hidden servers are open only to whitelisted users, and no tip is shown for them.
            case TServerState.hide:
                return white_key.Contains(userid);
            case TServerState.debug:
            case TServerState.test:
                // Debug and test servers admit whitelisted users. For example, with white_key
                // ["7","42"], user "42" gets true and user "9" gets false, plus a maintenance
                // message when tips is true.
                if (white_key.Contains(userid))
                {
                    return true;
                }
                else
                {
                    if (tips)
                    {
                        ButtonInformation tButtonInformation = new ButtonInformation();
                        tButtonInformation.buttonName = TextManager.GetText_S(TextDef.C_4);
                        // The only button closes the message and does nothing else.
                        tButtonInformation.buttonDelegate = _go => { };
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.login_serverAccessUnavailable_Maintenance)
                            , tButtonInformation
                            , null
                            , 0
                            , MsgPriority.Low
                            , true
                            , true
                            );
                    }
                    return false;
                }
            case TServerState.open:
                return true;
            // Any status not listed above is treated as unavailable.
            default:
                return false;
        }
    }
    #endregion
}
