// 登录 Ticker 系统
 
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameLogic;
using ProtoTable; 
using Database;
/// <summary>
/// Drives the login and connection flow as a set of named states, each backed by a queue of steps.
/// InitLoginTicker builds those queues, the public request methods switch between them, and Update
/// ticks whichever one is current every frame.
/// </summary>
public class LoginTicker : MonoBehaviour
{
    // Enum
    public enum LoginTickerStateControl
    {
        SOCKET_ERROR = -1, // 存在Socket连接问题

        DEFAULT = 0, //  默认状态.

        LOGIN_LS = 1, //  连接登录服务器状态.
        LOGIN_GS = 2, //  连接大厅服务器状态.
        CHANGELINE_GS = 3, //  线路切换状态. -- 请求切换 到 连接GS server
        CHANGELINE_GS_RollBack = 4, //  线路切换失败 回滚状态
        /// <summary>
        /// Entered from three places: AccessGameServer when a reconnect is pending,
        /// ReConnectGSState, and the LOGIN_GS follow-up step. While this state is current,
        /// CanChangeToSocketConnErrorState refuses to switch into SOCKET_ERROR.
        /// </summary>
        RECONNECT_GS_REQUESTING = 5,
    }

    // 尝试连接的新的Server列表
    public static List<Network.Messages.GameServerInfo> gameServerInfos = new List<Network.Messages.GameServerInfo>();

    // Constant
    public const int msr_connectRetryMaxTime = 5;
    // 连接次数
    static int ms_connectTimes = 0;
    // 用于处理重连延时
    public static float ms_timeIntervalShort = 5.0f;  // 5秒      重连 大厅
    /// <summary>
    /// Used as the timeout for the LOGIN_LS, LOGIN_GS, CHANGELINE_GS and rollback connect steps.
    /// The game-server reconnect uses the short interval instead.
    /// </summary>
    public static float ms_timeIntervalNormal = 8.0f; // 8秒    连接 登录/大厅
    public static float ms_timeIntervalLong = 10.0f;  // 10秒  

    /// <summary>
    /// 切换socket时的延迟时间
    /// </summary>
    public static float m_fChangeSocketDelayTime = 0.5f;        

    // Public members
    public Network.Messages.GameServerInfo curGameServerInfo
    {
        get { return m_curGameServerInfo; }
        set
        {
            m_curGameServerInfo = value;
            // A null value clears the stored info but leaves the Networker's ip and port as they
            // were. The next connect then still targets the previous address.
            if (m_curGameServerInfo != null)
            {
                // Every later SocketConnect_WithWaitFrames connects to whatever address is written
                // here. AccessGameServer therefore sets this before it switches state.
                Network.Networker.Instance.m_ip = m_curGameServerInfo.m_ip;
                Network.Networker.Instance.m_port = m_curGameServerInfo.m_port;
            }
        }
    }

    // Private members
    private bool m_isTicking = true;

    // 状态队列
    QueueDataSystem<LoginTickerStateControl, QueueDelegateSystem> allQueueDatas = null;

    // 当前游戏服务器信息
    private Network.Messages.GameServerInfo m_curGameServerInfo;

    /// <summary>
    /// Must run before the ticker does anything: until it runs, allQueueDatas stays null, and
    /// Update and every state change are no-ops. Each state gets its own freshly built step queue.
    /// DEFAULT registers null, so selecting it runs no steps.
    /// </summary>
    public void InitLoginTicker()
    {
        if (allQueueDatas == null)
        {
            allQueueDatas = new QueueDataSystem<LoginTickerStateControl, QueueDelegateSystem>();
        }

        // Socket 连接错误
        allQueueDatas.PushQueue(LoginTickerStateControl.SOCKET_ERROR, InitQueueSystemForLoginTicker(LoginTickerStateControl.SOCKET_ERROR));

        // 默认状态
        allQueueDatas.PushQueue(LoginTickerStateControl.DEFAULT, InitQueueSystemForLoginTicker(LoginTickerStateControl.DEFAULT));

        // 登录 登录服务器
        allQueueDatas.PushQueue(LoginTickerStateControl.LOGIN_LS, InitQueueSystemForLoginTicker(LoginTickerStateControl.LOGIN_LS));

        // 登录 游戏服务器
        allQueueDatas.PushQueue(LoginTickerStateControl.LOGIN_GS, InitQueueSystemForLoginTicker(LoginTickerStateControl.LOGIN_GS));

        // 请求切换线路
        allQueueDatas.PushQueue(LoginTickerStateControl.CHANGELINE_GS, InitQueueSystemForLoginTicker(LoginTickerStateControl.CHANGELINE_GS));

        // 切换线路失败回滚
        allQueueDatas.PushQueue(LoginTickerStateControl.CHANGELINE_GS_RollBack, InitQueueSystemForLoginTicker(LoginTickerStateControl.CHANGELINE_GS_RollBack));

        // 重连游戏服务器
        allQueueDatas.PushQueue(LoginTickerStateControl.RECONNECT_GS_REQUESTING, InitQueueSystemForLoginTicker(LoginTickerStateControl.RECONNECT_GS_REQUESTING));

        // The delay is read from the Root.LoginServer config section as whole milliseconds. The
        // path is pushed and popped around the read so the shared config cursor is left where it
        // was.
        String strDelayTime = "";
        if (ConfigManager.global != null)
        {
            ConfigManager.global.PushPath( "Root.LoginServer" );
            strDelayTime = ConfigManager.global.GetString( "ChangeSocketDelayTime" );
            ConfigManager.global.PopPath();
        }
        int iDelayTime = 0;
        // A missing value or non-integer text such as "abc" keeps the 0.5 second default.
        if (string.IsNullOrEmpty( strDelayTime ) || !int.TryParse( strDelayTime, out iDelayTime ))
        {
            m_fChangeSocketDelayTime = 0.5f;
        }
        else
        {
            // Example: a configured "250" becomes 250 / 1000.0 = 0.25 seconds. WaitFramesConnFunc
            // waits this long before it connects.
            m_fChangeSocketDelayTime = iDelayTime / 1000.0f;
        }
    }

    /// <summary>
    /// Ends the current state's queue and clears m_isTicking. Later socket errors are then ignored
    /// until some state's first step sets the flag back to true.
    /// </summary>
    public void StopLoginTicker()
    {
        if (allQueueDatas != null)
        {
            allQueueDatas.EndTickQueueDelegateSystem();
        }
        m_isTicking = false;
    }

    /// <summary>
    /// Advances the current state's queue once per frame. It does nothing before InitLoginTicker.
    /// </summary>
    private void Update()
    {
        if (allQueueDatas != null)
        {
            allQueueDatas.TickCurrentQueue();
        }
    }

    /// <summary>
    /// Releases every registered state queue when the component's GameObject is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (allQueueDatas != null)
        {
            allQueueDatas.Clear();
        }
    }

    /// <summary>
    /// Shows a system message box with one button that invokes func, if it is non-null. With
    /// hideBtn set, that button is looked up at the Anchor/Offset/Button child of the open
    /// MessageBoxPanel and deactivated, leaving a box the user cannot dismiss.
    /// </summary>
    private void SetMessageBox(string btnStr, string msgStr, Action func, bool hideBtn = false)
    {
        ButtonInformation btnInfo = new ButtonInformation();
        btnInfo.buttonName = btnStr;
        btnInfo.buttonFunc = null;
        btnInfo.buttonDelegate =
            delegate(GameObject _go)
            {
                if (func != null)
                {
                    func();
                }
            };
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msgStr, btnInfo);
        if (hideBtn)
        {
            MessageBoxPanel messageBoxPanel = Common.UIManager.Instance.FindUISceneByType<MessageBoxPanel>();
            if (messageBoxPanel != null)
            {
                GameObject commBtn = messageBoxPanel.transform.FindChild("Anchor/Offset/Button").gameObject;
                if (commBtn != null)
                {
                    NGUITools.SetActive(commBtn, false);
                }
            }
        }        
    }

    //清除使用msbox
    private void ClearMessageBox()
    {
        // Closes the message box panel only if one is currently open.
        MessageBoxPanel panel = Common.UIManager.Instance.FindUISceneByType<MessageBoxPanel>();
        if (panel != null)
        {
            Common.UIManager.Instance.CloseScene(panel);
        }
    }
    #region ApplicationAction
    // 改变ticker的状态
    private void ChangeToTargetState(LoginTickerStateControl state)
    {
        if (allQueueDatas != null)
        {
            // Selecting a state hands control to that state's queue from the next Update tick.
            // Calls made before InitLoginTicker are dropped.
            allQueueDatas.ChangeTickQueue(state);
        }
    }

    // 请求改变当前玩家的游戏线路
    public void RequestChangeLineGS()
    {
        ChangeToTargetState(LoginTickerStateControl.CHANGELINE_GS);
    }

    // 访问游戏服务器
    public void AccessGameServer(Network.Messages.GameServerInfo gameServerInfo)
    {
        // The setter copies the server's ip and port into the Networker before any connect attempt
        // for the new server starts.
        curGameServerInfo = gameServerInfo;

        // Drops the current connection first, so the chosen state's connect step starts from a
        // disconnected socket.
        LoginLogic.DoNetDisconnect();

        // A pending reconnect goes straight to the reconnect state. Otherwise a normal game-server
        // login follows.
        if(Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
        {
            ChangeToTargetState(LoginTickerStateControl.RECONNECT_GS_REQUESTING);
        }
        else
        {
            ChangeToTargetState(LoginTickerStateControl.LOGIN_GS);
        }        
    }
    
    //访问账号服务器
    public void LoginLS()
    {
        LoginLogic logic = Singleton<LoginLogic>.Instance;

        // The connection address is prepared on LoginLogic before the LOGIN_LS state begins
        // connecting.
        logic.AdaptConnAddress();
        ChangeToTargetState(LoginTickerStateControl.LOGIN_LS);        
    }

    // 改变线路失败回滚
    public void RollBackLineGS()
    {
        // Returns to the previous line's address. The CHANGELINE_GS timeout also reaches this
        // path.
        ChangeToTargetState(LoginTickerStateControl.CHANGELINE_GS_RollBack);
    }

    public void ReConnectGSState()
    {
        ChangeToTargetState(LoginTickerStateControl.RECONNECT_GS_REQUESTING);
    }
    #endregion

    // Socket 出了问题需要重连
    private void SocketConnError(bool safeMode = false)
    {
        // The check below can show message boxes or trigger a line change as side effects, so it
        // runs only when a queue system exists. Both safeMode branches select SOCKET_ERROR.
        if (allQueueDatas != null && CanChangeToSocketConnErrorState())
        {
            if (safeMode)
            {
                ChangeToTargetState(LoginTickerStateControl.SOCKET_ERROR);
            }
            else
            {
                ChangeToTargetState(LoginTickerStateControl.SOCKET_ERROR);
            }
        }
    }

    /// <summary>
    /// 是否可以切换为连接错误
    /// </summary>
    /// <returns></returns>
    private bool CanChangeToSocketConnErrorState()
    {
        bool CanChange = true;
        // Socket errors are suppressed after StopLoginTicker and while a game-server reconnect is
        // in progress. The reconnect states handle their own retries.
        if (!m_isTicking ||
            Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
        {
            return false;
        }
        // Only RECONNECT_GS_REQUESTING and LOGIN_GS get special handling. Every other state may
        // switch to SOCKET_ERROR.
        var state = allQueueDatas.GetCurrentState();
        if (state == LoginTickerStateControl.RECONNECT_GS_REQUESTING)
        {
            //重连GS状态
            CanChange = false;
        }
        else if (state == LoginTickerStateControl.LOGIN_GS)
        {
            //状态为切线路并且玩家在排队中
            if(Singleton<LoginLogic>.Instance.loginInfo.m_ChangeType == ChangeLineType.CHANGELINENULL)
            {
                // With no line change in progress, the user is told the server is unavailable, and
                // SOCKET_ERROR is still allowed.
                CanChange = true;
                LoginLogic.DisConnectedMessageBox(Locale.TextManager.GetText_S(Locale.TextDef.login_serverAccessUnavailable));
            }
            else if (Singleton<LoginLogic>.Instance.loginInfo.m_ChangeType == ChangeLineType.CHANGELOGIN)
            {
                //重切一次服务器
                Singleton<LoginLogic>.Instance.ChangeNextLine();
                // During a login-time line change, the next line is tried instead, so the socket
                // error state is not entered.
                CanChange = false;
            }
            else if(Singleton<LoginLogic>.Instance.loginInfo.m_ChangeType == ChangeLineType.CHANGEWORLD)
            {
                LoginLogic.DisConnectedMessageBox(Locale.TextManager.GetText_S(Locale.TextDef.wolrd_ChangeLineError));
                CanChange = true;
            }
        }
        // Any other change type in LOGIN_GS keeps the initial true.
        return CanChange;
    }

    private void SocketConnect_WithWaitFrames(int frames)
    {
        // Unity runs a coroutine synchronously up to its first yield. Networker.Disconnect
        // therefore completes before ReHandleNetMsg is called. AsyncConnect happens frames later,
        // outside any try block around this call.
        Common.Root.coro.StartCoroutine(WaitFramesConnFunc(frames));
        LoginLogic.ReHandleNetMsg();
    }

    private IEnumerator WaitFramesConnFunc(int waitFrames = 2)
    {
        // Disconnecting first ensures AsyncConnect below starts a fresh connection, not one
        // layered on an existing socket.
        Network.Networker.Instance.Disconnect();

        if (waitFrames > 0)
        {
            // Example with waitFrames 3: three end-of-frame waits plus the unconditional one below
            // make four frame ends. The configured delay (0.5 s by default) is then waited before
            // connecting.
            for (int i = 0; i < waitFrames; i++)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        yield return new WaitForEndOfFrame();
        // Gives the old socket time to close. The length comes from ChangeSocketDelayTime, read in
        // InitLoginTicker.
        yield return new WaitForSeconds(m_fChangeSocketDelayTime); 
        Network.Networker.Instance.AsyncConnect();
    }

    // 发送登录游戏服务器的消息
    private void SendLoginGSMsg()
    {
        // The reconnect data is refreshed first, so a later reconnect request carries the same
        // account, key and protocol version as this login.
        RefreshLoginGSData();
        Network.Messages.U2GS_RequestLogin login = new Network.Messages.U2GS_RequestLogin();
        // This must equal the protocol version that RefreshLoginGSData stores.
        // SendReconnectLoginRequest sends that stored copy.
        login.m_protocolVer = 900;
        login.m_accountID = Singleton<LoginLogic>.Instance.loginInfo.accountID;
        login.m_key = Singleton<LoginLogic>.Instance.loginInfo.identity;
        Network.Networker.Instance.SendMessage(login);
    }

    private void RefreshLoginGSData()
    {
        Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.accountID = Singleton<LoginLogic>.Instance.loginInfo.accountID;
        Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.key = Singleton<LoginLogic>.Instance.loginInfo.identity;
        // The roleID in reConnData_GS is not touched here. A reconnect request sends whatever
        // roleID was stored earlier.
        Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.protocolVer = 900;      
    }

    // 发送断线重连玩家的信息
    private void SendReconnectLoginRequest()
    {
        RefreshLoginGSData();
        Network.Messages.U2GS_ReconnectLoginRequest reConnectLogin = new Network.Messages.U2GS_ReconnectLoginRequest();
        reConnectLogin.m_accountID = Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.accountID;        
        reConnectLogin.m_key = Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.key;
        reConnectLogin.m_protocolVer = Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.protocolVer;
        // The roleID is the one value in this message that RefreshLoginGSData does not supply.
        reConnectLogin.m_roleID = Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.roleID;
        Network.Networker.Instance.SendMessage(reConnectLogin);
    }

    // 初始化LoginLogic中的State队列
    private QueueDelegateSystem InitQueueSystemForLoginTicker(LoginTickerStateControl state)
    {
        // Builds the step queue for one state. Each connecting state has a first step with its
        // connect action, a timeout clock and a check that returns true once the Networker reports
        // a connection, followed by a second step that runs the post-connect request. States not
        // handled here get null.
        switch (state)
        {
            // Socket 连接错误
            case LoginTickerStateControl.SOCKET_ERROR:
                {
                    // A single step: log the failing address, show the disconnect box, and close
                    // the network-connecting leveled box.
                    QueueDelegateSystem retSystem = new QueueDelegateSystem();
                    retSystem.AddFuncToLoop(
                        () =>
                        {
                            LoginLogic.LogWarningToFile("Socket Connect Error --> IP:" + Network.Networker.Instance.m_ip + " PORT:" + Network.Networker.Instance.m_port + " Plz Check SocketErrorLog.log file");
                            // Only developer builds show the failing ip and port to the user.
                            if (Singleton<LocalVersion>.Instance.developer)
                            {
                                LoginLogic.DisConnectedMessageBox(Locale.TextManager.GetText_S(Locale.TextDef.login_socketError) + " \nIP : " + Network.Networker.Instance.m_ip + " \nPort : " + Network.Networker.Instance.m_port);
                            }
                            else
                            {
                                LoginLogic.DisConnectedMessageBox(Locale.TextManager.GetText_S(Locale.TextDef.login_socketError));

                            }
                            LeveledMessageBox.CloseLeveledMessageBox((Int32)LeveledMessageBox.ControlMessageBoxLevel.LML_NETCONN);

                        }
                    );
                    return retSystem;
                }
            // Default
            case LoginTickerStateControl.DEFAULT:
                {
                    // DEFAULT has no steps, so switching to it leaves nothing to tick.
                    return null;
                }
            // 登录登录服务器
            case LoginTickerStateControl.LOGIN_LS:
                {
                    QueueDelegateSystem retSystem = new QueueDelegateSystem();

                    // 链接函数
                    retSystem.AddFuncToLoop(
                        () =>
                        {
                            // Re-enables socket-error handling in case StopLoginTicker cleared it.
                            m_isTicking = true;

                            // The retry counter is shared by LOGIN_LS and RECONNECT_GS_REQUESTING.
                            // Each resets it when its first step starts.
                            ms_connectTimes = 0;
                            TryToConnectToLS(retSystem);
                        }
                    , new QueueDelegateSystem.TimeOveredClock(new Common.CommonHelper.Clocks(ms_timeIntervalNormal, true, null,
                        // 链接超时函数
                        () =>
                        {
                            // Example: timeouts one through five raise the counter from 0 to 5 and
                            // retry, showing "[1]" to "[5]". The sixth timeout finds 5 >= 5, and
                            // the give-up message is shown instead.
                            if (ms_connectTimes >= msr_connectRetryMaxTime)
                            {
                                ShowCanNotConnMessage(ref retSystem);
                            }
                            else
                            {
                                // The counter is raised before the retry text is built, so the
                                // first retry displays 1.
                                ms_connectTimes++;

                                LoginLogic.LogToFile("Socket Connect Over Time! [Login Server]");
                                if(Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
                                {
                                    Singleton<LoginLogic>.Instance.ConstReconnectTipsPanelTimes(ms_connectTimes);
                                }
                                // Retries use the stop box rather than the plain tip. Its callback
                                // lets the user end the queue.
                                TryToConnectToLS(retSystem,
                                string.Format("{0}\n{1}[{2}]",
                                Locale.TextManager.GetText_S(Locale.TextDef.login_socketConn),
                                Locale.TextManager.GetText_S(Locale.TextDef.login_tryingTimes),
                                ms_connectTimes

                                ), true);
                            }
                        }
                    ), QueueDelegateSystem.TimeOverCallBack.DOTIMER),
                        // 链接是否连接成功
                        () =>
                        {
                            // The connection is announced to LoginLogic here, as soon as the
                            // socket is up and before the authentication step runs.
                            if (Network.Networker.Instance.isConnected)
                            {
                                LoginLogic.DoNetConnected();
                                return true;
                            }
                            return false;
                        }
                    );

                    // Runs once the connect step's check has passed, starting platform
                    // authentication against the login server.
                    retSystem.AddFuncToLoop(
                        () =>
                        {
                            // 连接完成发送登录消息
                            Singleton<LoginLogic>.Instance.loginFunc.PlatformLogin();
                            LoginLogic.SetShowTips(Locale.TextManager.GetText_S(Locale.TextDef.login_authenticatingLS));
                        }
                    );

                    return retSystem;
                }
            // 登录游戏服务器
            case LoginTickerStateControl.LOGIN_GS:
                {
                    QueueDelegateSystem retSystem = new QueueDelegateSystem();

                    // 链接函数
                    retSystem.AddFuncToLoop(
                        () =>
                        {
                            // Re-enables socket-error handling in case StopLoginTicker cleared it.
                            m_isTicking = true;

                            TryToConnectToGS(retSystem, Locale.TextManager.GetText_S(Locale.TextDef.login_socketConn));

                            // Marks the game-server connect step in the platform's login timing
                            // log.
                            PlatformInterface.LogMark(QuickLogType.LOGINTIEM_STEP_CONNECTGS);

                        }, new QueueDelegateSystem.TimeOveredClock(new Common.CommonHelper.Clocks(ms_timeIntervalNormal, true, null,
                        // 链接超时函数
                        () =>
                        {
                            LoginLogic.LogToFile("Socket Connect  Over Time, try next server! [Game Server]");

                            // gameServerInfos works as a fallback list. The first entry is
                            // consumed on each timeout until the list is empty.
                            if (gameServerInfos != null && gameServerInfos.Count > 0)
                            {
                                LoginLogic.DisConnectedMessageBox(Locale.TextManager.GetText_S(Locale.TextDef.login_connTimeoutReConnMsg),
                                    Locale.TextManager.GetText_S(Locale.TextDef.D_4),
                                    delegate ()
                                    {
                                        retSystem.EndTickQueueDelegateSystem();
                                    });
                                // The entry is removed before AccessGameServer is called, so the
                                // same server is never retried by this path.
                                Network.Messages.GameServerInfo gameServerInfo = gameServerInfos[0];
                                gameServerInfos.RemoveAt(0);
                                // This switches the ticker to LOGIN_GS again, or to the reconnect
                                // state. A new connect attempt starts against the next server.
                                AccessGameServer(gameServerInfo);
                            }
                            else
                            {
                                // With no servers left, only the timeout box remains. Its button
                                // ends the queue.
                                LoginLogic.DisConnectedMessageBox(Locale.TextManager.GetText_S(Locale.TextDef.login_connTimeoutMsg),
                                    Locale.TextManager.GetText_S(Locale.TextDef.C_4), delegate()
                                    {
                                        retSystem.EndTickQueueDelegateSystem();
                                    });
                            }
                        }
                        ), QueueDelegateSystem.TimeOverCallBack.DOAGAIN)
                        , // 链接是否连接成功
                          () =>
                          {
                              if (Network.Networker.Instance.isConnected)
                              {
                                  // 连接大厅开始统计时间
                                  LoginLogic.DoNetConnected();
                                  return true;
                              }
                              return false;
                          }
                    );

                    retSystem.AddFuncToLoop(
                        () =>
                        {
                            // A reconnect flagged after the connect step started is diverted to
                            // the reconnect state. Otherwise the normal login message is sent.
                            if (Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
                            {
                                ReConnectGSState();
                            }
                            else
                            {
                                LoginLogic.SetShowTips(Locale.TextManager.GetText_S(Locale.TextDef.login_authenticatingGS));
                                // 链接成功开始发送登录大厅消息
                                SendLoginGSMsg();
                            }
                        }
                    );

                    return retSystem;
                }
            // 请求切换线路中
            case LoginTickerStateControl.CHANGELINE_GS:
                {
                    QueueDelegateSystem retSystem = new QueueDelegateSystem();

                    // 链接函数
                    retSystem.AddFuncToLoop(
                        () =>
                        {
                            // Re-enables socket-error handling in case StopLoginTicker cleared it.
                            m_isTicking = true;

                            try
                            {
                                // The target address must already be in the Networker, because
                                // this reconnects to whatever ip and port it holds.
                                SocketConnect_WithWaitFrames(3);
                            }
                            catch (System.Net.Sockets.SocketException)
                            {
                                // Only exceptions raised before the coroutine's first yield reach
                                // this handler.
                                SocketConnError();
                                retSystem.EndTickQueueDelegateSystem();
                                LoginLogic.LogToFile(Locale.TextManager.GetText_S(Locale.TextDef.login_GSChangeLineFailedMsg2));
                            }
                        }, new QueueDelegateSystem.TimeOveredClock(new Common.CommonHelper.Clocks(ms_timeIntervalNormal, true, null,
                        // 链接超时函数
                        () =>
                        {
                            // A line change that does not connect within the interval falls back
                            // to the previous line's address.
                            RollBackLineGS();
                        }
                        ), QueueDelegateSystem.TimeOverCallBack.DEFAULT)
                        , // 链接是否连接成功
                          () =>
                          {
                              // 等待可以切换线路
                              return Network.Networker.Instance.isConnected;
                          }
                    );

                    retSystem.AddFuncToLoop(
                        () =>
                        {
                            // 连接大厅开始统计时间
                            LoginLogic.DoNetConnected();
                            // The new line ID is saved under both the line and world settings
                            // before the change-line request goes out.
                            PlayerSetting.SavePlayerSettings(GamePlayerSettings.OPT_LINE, Singleton<LoginLogic>.Instance.loginInfo.GSLineID.ToString());
                            PlayerSetting.SavePlayerSettings_CN( GamePlayerSettings.OPT_WORLD, Singleton<LoginLogic>.Instance.loginInfo.GSLineID.ToString());

                            // 发送线路切换请求
                            Singleton<LoginLogic>.Instance.SendChangeLineLoginRequest();
                        }
                    );

                    return retSystem;
                }

            // 请求切换线路回滚中
            case LoginTickerStateControl.CHANGELINE_GS_RollBack:
                {
                    QueueDelegateSystem retSystem = new QueueDelegateSystem();

                    // 链接函数
                    retSystem.AddFuncToLoop(
                        () =>
                        {
                            m_isTicking = true;

                            try
                            {
                                // The rollback box's callback lets the user abandon the rollback
                                // by ending this queue.
                                LoginLogic.StopLoginStepBox(Locale.TextManager.GetText_S(Locale.TextDef.login_GSChangeLineRollBackMsg), delegate()
                                {
                                    retSystem.EndTickQueueDelegateSystem();
                                }, true);
                                // m_lastIP and m_lastPort are expected to hold the previous line's
                                // address. They are copied back before reconnecting.
                                Network.Networker.Instance.m_ip = Network.Networker.Instance.m_lastIP;
                                Network.Networker.Instance.m_port = Network.Networker.Instance.m_lastPort;
                                SocketConnect_WithWaitFrames(3);
                            }
                            catch (System.Net.Sockets.SocketException)
                            {
                                SocketConnError();
                                retSystem.EndTickQueueDelegateSystem();
                                LoginLogic.LogToFile(Locale.TextManager.GetText_S(Locale.TextDef.login_GSChangeLineFailedMsg2));
                            }
                        }, new QueueDelegateSystem.TimeOveredClock(new Common.CommonHelper.Clocks(ms_timeIntervalNormal, true, null,
                        // 链接超时函数
                        () =>
                        {
                            // A rollback that also times out escalates to SOCKET_ERROR, subject to
                            // CanChangeToSocketConnErrorState.
                            SocketConnError();
                        }
                        ), QueueDelegateSystem.TimeOverCallBack.DEFAULT)
                        , // 链接是否连接成功
                          () =>
                          {
                              // 等待可以切换线路
                              return Network.Networker.Instance.isConnected;
                          }
                    );

                    retSystem.AddFuncToLoop(
                        () =>
                        {
                            // 连接大厅开始统计时间
                            LoginLogic.DoNetConnected();
                            PlayerSetting.SavePlayerSettings(GamePlayerSettings.OPT_LINE, Singleton<LoginLogic>.Instance.loginInfo.GSLineID.ToString());
                            PlayerSetting.SavePlayerSettings_CN(GamePlayerSettings.OPT_WORLD, Singleton<LoginLogic>.Instance.loginInfo.GSLineID.ToString());
                            // After rolling back, the player re-enters with a reconnect request
                            // built from the stored reconnect data, not with a fresh login.
                            SendReconnectLoginRequest();
                        }
                    );

                    return retSystem;
                }
            // 重连游戏服务器
            case LoginTickerStateControl.RECONNECT_GS_REQUESTING:
                {
                    // Uses the short interval, so each reconnect retry times out sooner than a
                    // normal connect.
                    QueueDelegateSystem retSystem = new QueueDelegateSystem();

                    // 链接函数
                    retSystem.AddFuncToLoop(
                        () =>
                        {
                            m_isTicking = true;

                            // Resets the shared retry counter, then applies the same limit of five
                            // retries as LOGIN_LS.
                            ms_connectTimes = 0;
                            // Clears every leveled message box before the reconnect box is shown.
                            LeveledMessageBox.CloseAllLeveledMessageBox();
                            TryToReConnectToGS(retSystem, Locale.TextManager.GetText_S(Locale.TextDef.login_reconnecting));
                        }, new QueueDelegateSystem.TimeOveredClock(new Common.CommonHelper.Clocks(ms_timeIntervalShort, true, null,
                        // 链接超时函数
                        () =>
                        {
                            // On the sixth timeout, ShowCanNotConnMessage ends the queue and
                            // updates the reconnect tips panel.
                            if (ms_connectTimes >= msr_connectRetryMaxTime)
                            {
                                ShowCanNotConnMessage(ref retSystem);
                            }
                            else
                            {
                                ms_connectTimes++;
                                if (Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
                                {
                                    Singleton<LoginLogic>.Instance.ConstReconnectTipsPanelTimes(ms_connectTimes);
                                }
                                TryToReConnectToGS(retSystem,
                                    string.Format("{0}\n{1}[{2}]",
                                        Locale.TextManager.GetText_S(Locale.TextDef.login_reconnecting),
                                        Locale.TextManager.GetText_S(Locale.TextDef.login_tryingTimes),
                                        ms_connectTimes.ToString()));
                            }
                        }
                    ), QueueDelegateSystem.TimeOverCallBack.DOTIMER),
                        // 链接是否连接成功
                        () =>
                        {
                            // Unlike the LOGIN_LS check, this does not call DoNetConnected here.
                            // The next step calls it instead.
                            return (Network.Networker.Instance.isConnected);
                        }
                    );

                    retSystem.AddFuncToLoop(
                        () =>
                        {
                            // 连接大厅开始统计时间
                            LoginLogic.DoNetConnected();
                            LeveledMessageBox.CloseLeveledMessageBox((Int32)LeveledMessageBox.ControlMessageBoxLevel.LML_NETCONN);

                            // The login message is sent only while a reconnect is still flagged.
                            // Otherwise the state finishes without authenticating.
                            if (Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
                            {
                                LoginLogic.SetShowTips(Locale.TextManager.GetText_S(Locale.TextDef.login_authenticatingGS));
                                // 链接成功开始发送登录大厅消息
                                SendLoginGSMsg();
                            }
                        }
                    );

                    return retSystem;
                }
        }
        // A state not listed in the switch gets no queue.
        return null;
    }

    // 尝试链接到登录服务器
    private void TryToConnectToLS(QueueDelegateSystem retSystem, string showMsg = null, bool useMsgBox = false)
    {
        try
        {
            // Drops any existing connection before each attempt, including retries.
            LoginLogic.DoNetDisconnect();
            string _tips = showMsg ?? Locale.TextManager.GetText_S(Locale.TextDef.login_socketConn);
            if (useMsgBox)
            {
                // The callback clears useDefaultServer before ending the queue.
                LoginLogic.StopLoginStepBox(_tips, delegate()
                {
                    Singleton<LoginLogic>.Instance.loginInfo.useDefaultServer = false;	//这里故意把BOOL设置为false，保证下一次连接的时候，可以读取dispatch.xml
                    retSystem.EndTickQueueDelegateSystem();
                }, true);
            }
            else
            {
                LoginLogic.SetShowTips(_tips);
            }
            // Reconnects using the address LoginLogic.AdaptConnAddress prepared in LoginLS.
            SocketConnect_WithWaitFrames(3);
        }
        catch (System.Net.Sockets.SocketException)
        {
            // During a game-server reconnect the exception is swallowed, and the timeout
            // callback's retries continue.
            if(!Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
            {
                SocketConnError();
                retSystem.EndTickQueueDelegateSystem();
            }
        }
    }

    // 尝试链接到游戏服务器
    private void TryToConnectToGS(QueueDelegateSystem retSystem, string showMsg = null)
    {
        try
        {
            // A null showMsg is passed through unchanged. No default text is substituted here.
            LoginLogic.SetShowTips(showMsg);
            SocketConnect_WithWaitFrames(3);
        }
        catch (System.Net.Sockets.SocketException)
        {
            // A synchronous socket failure ends this state's queue after requesting SOCKET_ERROR.
            SocketConnError();
            retSystem.EndTickQueueDelegateSystem();
        }
    }

    // 尝试重连到游戏服务器
    private void TryToReConnectToGS(QueueDelegateSystem retSystem, string showMsg = null)
    {
        try
        {
            // The box shown next has a callback that lets the user cancel the reconnect by ending
            // the queue.
            LoginLogic.DoNetDisconnect();
            string _tips = showMsg ?? Locale.TextManager.GetText_S(Locale.TextDef.login_reconnecting);
            LoginLogic.StopLoginStepBox(_tips
                , delegate()
                  {
                      retSystem.EndTickQueueDelegateSystem();
                  }, true);
            // Skips starting a new connection if the socket already reports connected. The
            // completion check can then pass without another connect.
            if (!Network.Networker.Instance.isConnected)
            {
                SocketConnect_WithWaitFrames(3);
            }
        }
        catch (System.Net.Sockets.SocketException)
        {
            // While a reconnect is flagged, failures are left to the timeout retries rather than
            // escalated.
            if (!Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
            {
                SocketConnError();
                retSystem.EndTickQueueDelegateSystem();
            }
        }
    }
    //  不能链接确认信息
    private void ShowCanNotConnMessage(ref QueueDelegateSystem retSystem, string showMsg = null)
    {
        // Without showMsg, the generic socket-error text is used.
        string _information = showMsg ?? Locale.TextManager.GetText_S(Locale.TextDef.login_socketError);
        // The queue is ended before any UI is shown, so no further retries or steps run.
        retSystem.EndTickQueueDelegateSystem();

        // During a reconnect, the reconnect tips panel is updated. Otherwise a blocking stop box
        // is shown with the C_4 button text and no callback.
        if(Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
        {
            Singleton<LoginLogic>.Instance.MaskConstReconnectTipsPanel(true,true,true);
        }
        else
        {
            LoginLogic.StopLoginStepBox(_information, null, true, Locale.TextManager.GetText_S(Locale.TextDef.C_4));
        }
    }
}
