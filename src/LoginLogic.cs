/*
 * Runs the client side of logging in, picking a game-server line, changing line in game,
 * downloading picture notices, and recovering from disconnects. Each phase replaces the single
 * NetMessageReg in m_msgReg with its own handlers, so only one handler set is live at a time. The
 * normal path is: an LS2U_LoginResult leads to a U2LS_RequestGSLine, the server list leads to
 * AccessGameServer on the LoginTicker, and the player list leads to SendEnterGameMessage. The
 * handlers share state through LoginInfo and through the static fields ms_gotLoginResult and
 * ms_tempIdentity. Every exit route ends in QuitToStartGame, which disconnects through PreQuit and
 * then runs the login function's QuitToUpdateState coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Common;
using Common.GameManager;
using Common.SIG;
using Common.Utils;
using Database;
using Game;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using PlatformHelper;
using UnityEngine;
using UniScene;

/// <summary>
/// Many members, including every static helper, reach loginInfo, loginFunc and the listeners
/// through Singleton&lt;LoginLogic&gt;.Instance rather than through this.
/// </summary>
public class LoginLogic : Singleton<LoginLogic>
{
    /// <summary>
    /// Upper bound for m_gsTryConnCount while reconnecting. When a server list without a usable
    /// line arrives and the count has reached this value, the count resets and the countdown
    /// reconnect panel is shown instead of scheduling another line request.
    /// </summary>
    public const int msr_connectRetryMaxTime = 5;
    
    /// <summary>
    /// The first read creates the hidden ticker object through InitLoginTicker, so reading this
    /// property has a side effect. Null checks on it elsewhere can only fail if adding the
    /// component fails.
    /// </summary>
    public LoginTicker loginTicker
    {
        get
        {
            if (m_loginTicker == null)
            {
                InitLoginTicker();
            }

            return m_loginTicker;
        }
    }

    /// <summary>
    /// m_loginInfo is already created by its field initializer, and this getter recreates it if it
    /// is ever absent. The picture-notice methods use m_loginInfo directly and do not go through
    /// this getter.
    /// </summary>
    public LoginInfo loginInfo
    {
        get
        {
            if (m_loginInfo == null)
                m_loginInfo = new LoginInfo();
            return m_loginInfo;
        }
    }

    /// <summary>
    /// The first read sets LoginFuncMobile as the login implementation. It is the only
    /// implementation this class creates.
    /// </summary>
    public LoginFunc loginFunc
    {
        get
        {
            if (m_loginFunc == null)
            {
                InitPlatformLoginMethod();
            }
            return m_loginFunc;
        }
    }

    /// <summary>
    /// Reads and writes pass straight through to LoginInfo.currentLoginServerCensor.
    /// </summary>
    public bool isCurrentLoginServerCensor
    {
        get
        {
            if (loginInfo != null)
                return loginInfo.currentLoginServerCensor;
            else
                return false;
        }
        set
        {
            if (loginInfo != null)
                loginInfo.currentLoginServerCensor = value;
        }
    }
    
    /// <summary>
    /// Disposes the current handler set so its callbacks stop receiving messages. Because the field
    /// is set to null afterwards, a second call does nothing.
    /// </summary>
    private void UnInitNetMsg()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    /// <summary>
    /// Unregisters all handlers and then clears the login data.
    /// </summary>
    public void ReleaseData()
    {
        UnInitNetMsg();     
        loginInfo.ClearData();
    }

    /// <summary>
    /// Only creates the instance when none exists, so repeated calls keep the first one.
    /// </summary>
    public void InitPlatformLoginMethod()
    {
        if (m_loginFunc == null)
        {
            m_loginFunc = new LoginFuncMobile();
        }
    }

    public void AdaptConnAddress()
    {
        if (loginFunc != null)
        {
            loginFunc.AdaptConnAddress();
        }
    }

    public void PlatformLoginPanel()
    {
        if (loginFunc != null)
        {
            loginFunc.PlatformLoginPanel(null);
        }
    }

    /// <summary>
    /// DontDestroyOnLoad keeps the ticker alive across scene loads, and HideInHierarchy hides its
    /// object from the editor hierarchy. The component's own InitLoginTicker runs only after
    /// AddComponent succeeds.
    /// </summary>
    public void InitLoginTicker()
    {
        if (m_loginTicker == null)
        {
            GameObject go = new GameObject();
            go.name = "LoginTicker";
            GameObject.DontDestroyOnLoad(go);
            go.hideFlags = HideFlags.HideInHierarchy;
            m_loginTicker = go.AddComponent<LoginTicker>();
            if (m_loginTicker != null)
            {
                m_loginTicker.InitLoginTicker();
            }
        }
    }

    /// <summary>
    /// All three log helpers write to the "RunningLog" channel with a "LoginLogic." prefix. The
    /// warning and error variants also pass the raw message to LeveledMessageBox.LogMessageBox.
    /// </summary>
    public static void LogToFile(string msg)
    {
        Common.ULogFile.sharedInstance.LogEx("RunningLog", string.Format("LoginLogic.{0}", msg));
    }

    public static void LogWarningToFile(string msg)
    {
        Common.ULogFile.sharedInstance.LogWarningEx("RunningLog", string.Format("LoginLogic.{0}", msg));
        LeveledMessageBox.LogMessageBox(msg);
    }

    public static void LogErrorToFile(string msg)
    {
        Common.ULogFile.sharedInstance.LogErrorEx("RunningLog", string.Format("LoginLogic.{0}", msg));
        LeveledMessageBox.LogMessageBox(msg);
    }
    
    #region Init/UnInit Operate
    
    /// <summary>
    /// Registers the five login-phase handlers in place of any earlier set and loads the cached
    /// picture-notice versions. It also resets ms_gotLoginResult, so that queue messages are shown
    /// again until the next login result arrives.
    /// </summary>
    public void IntiLoginPanelInvolveFuncs()
    {
        UnInitNetMsg();
        
        m_msgReg = new NetMessageReg(
            NetMessageReg.MakePair(MessageType.MSG_LS2U_LoginResult, OnLS2U_LoginResult),
            NetMessageReg.MakePair(MessageType.MSG_LS2U_LoginQue, OnLS2U_LoginQue),
            NetMessageReg.MakePair(MessageType.MSG_LS2U_GameLineServerList, OnLS2U_GameLineServerList),
            NetMessageReg.MakePair(MessageType.MSG_GS2U_UserPlayerList, OnGS2U_UserPlayerList),
            NetMessageReg.MakePair(MessageType.MSG_GS2U_RequestPictureNoticeAck, OnGS2U_RequestPictureNoticeAck)
            );
        InitPicLocalData();

        m_loginPanelPCInitialized = true;

        ms_gotLoginResult = false;
    }

    /// <summary>
    /// Does nothing unless the PC variant was initialized. Because both panel variants share
    /// m_msgReg, it disposes whichever registration is current at that moment.
    /// </summary>
    public void UnIntiLoginPanelInvolveFuncs()
    {
        if (m_loginPanelPCInitialized)
        {
            m_loginPanelPCInitialized = false;

            UnInitNetMsg();      

            CommonHelper.UIHelps.CloseOpenedUIPanel<LoginPanel>();
        }
    }

    /// <summary>
    /// Registers the same handler set as the PC variant. It also closes LoginPanel and sets the
    /// mobile flag, so UnIntiPlatformLoginPanelInvolveFuncs is the matching teardown.
    /// </summary>
    public void IntiPlatformLoginPanelInvolveFuncs()
    {
        UnInitNetMsg();

        m_msgReg = new NetMessageReg(
            NetMessageReg.MakePair(MessageType.MSG_LS2U_LoginResult, OnLS2U_LoginResult),
            NetMessageReg.MakePair(MessageType.MSG_LS2U_LoginQue, OnLS2U_LoginQue),
            NetMessageReg.MakePair(MessageType.MSG_LS2U_GameLineServerList, OnLS2U_GameLineServerList),
            NetMessageReg.MakePair(MessageType.MSG_GS2U_UserPlayerList, OnGS2U_UserPlayerList),
            NetMessageReg.MakePair(MessageType.MSG_GS2U_RequestPictureNoticeAck, OnGS2U_RequestPictureNoticeAck)
            );
        InitPicLocalData();

		CommonHelper.UIHelps.CloseOpenedUIPanel<LoginPanel>();
        m_loginPanelMobileInitialized = true;

        ms_gotLoginResult = false;
    }

    public void UnIntiPlatformLoginPanelInvolveFuncs()
    {
        if (m_loginPanelMobileInitialized)
        {
            m_loginPanelMobileInitialized = false;
            UnInitNetMsg();      

            CommonHelper.UIHelps.CloseOpenedUIPanel<LoginPanel>();
        }
    }
    #endregion
    
    #region PlatformLogin :: Authentication

    /// <summary>
    /// The result is ignored until GameUpdateModule.m_entered is set. The user info is stored and
    /// reported before the state check, so it is kept even when the state check fails and the
    /// method quits to the start screen.
    /// </summary>
    public void OnPlatformLoginResult(string result)
    {
        if (!GameUpdateModule.m_entered)
            return;

        platformUserInfo.Set(result, false);
        LoginModuleEx.OnPlatformLogin(platformUserInfo.m_userID);

        bool gotValidState = false;
        IGameScene gameScene = GameSceneManager.sharedInstance.GetCurrentTickScene();
        if (null != gameScene)
        {
            GameStateBase gs = gameScene.GetCurrentState() as GameStateBase;
            if (null != gs && gs is LoginState)
            {
                // Only in LoginState does the flow go on, by loading the login-server list.
                SetShowTips(TextManager.GetText_S(TextDef.login_platformAuthenticated));
                GameLoginModule.DoLoadLoginServerList();
                gotValidState = true;
            }
        }

        if (!gotValidState)
        {
            LogWarningToFile("Received OnPlatformLoginResult, but Not In LoginState! State Error or send info error");
            ClearStopLoginStepBox();
            QuitToStartGame(null);
        }
    }

    /// <summary>
    /// The prompt defaults to the failure text. Only a JSON object whose "type" is "1" switches it
    /// to the user-cancelled text; for example {"type":"2"} keeps the failure text and logs FAILED.
    /// Outside LoginState the prompt is still scheduled, but no quit happens.
    /// </summary>
    public void OnPlatformLoginCancel(string msg)
    {
        bool quitToChangeLogin = false;
        try
        {
            string showMsg = TextManager.GetText_S(TextDef.login_platformLogin_failed);

            #region Check In LoginState Cases
            IGameScene gameScene = GameSceneManager.sharedInstance.GetCurrentTickScene();
            if (null != gameScene)
            {
                GameStateBase gs = gameScene.GetCurrentState() as GameStateBase;
                if (null != gs && gs is LoginState)
                {
                    // The flag is set before parsing, so the finally block still quits to the
                    // start screen when the JSON parse throws. In that case the prompt coroutine
                    // is never started.
                    quitToChangeLogin = true;
                    //parse msg
                    SimpleJSON.JSONNode jsonObject = SimpleJSON.JSON.Parse(msg);
                    if (null != jsonObject)
                    {
                        SimpleJSON.JSONClass jsonColl = jsonObject as SimpleJSON.JSONClass;
                        if (null != jsonColl)
                        {
                            string cancelTypeMsg = (string)jsonObject["type"];
                            if (cancelTypeMsg == "1")
                            {
                                showMsg = TextManager.GetText_S(TextDef.login_platformLogin_customCanceled);
                            }
                            else
                                LogToFile("PlatformLogin --> FAILED");
                        }
                    }
                }
            }
            #endregion
            // The prompt is scheduled with a 0.5 delay rather than shown at once. This keeps it
            // from being closed by QuitToStartGame in the finally block, which closes all UI
            // scenes. The closure reads showMsg, which by then holds the chosen text.
            Common.Root.coro.StartCoroutine(CommonHelper.UIHelps.DoFuncAfterFunc(null, 0.5f, delegate
            {
                //show Tips Panel about canceled login
                SinglePanelMgr.Instance.MessagePanel(
                        MsgType.SystemPrompt,
                        showMsg,
                        null,
                        null,
                        0,
                        MsgPriority.Low,
                        true,
                        true);

            }));
        }
        catch (Exception ex)
        {
            LogErrorToFile("PlatformLogin --> LoginCancel return Message Parse Error : " + ex.ToString());
        }
        finally
        {
            if (quitToChangeLogin)
            {
                QuitToStartGame(null);
            }
        }
    }
    #endregion

    #region LS 2 U ---- Authentication

    /// <summary>
    /// Queue updates are ignored once a login result has been received. Each update replaces the
    /// hint box with the current queue position from m_currentNumber, and its button gives up and
    /// quits to the start screen.
    /// </summary>
    private void OnLS2U_LoginQue(BaseMessage msg)
    {
        if (!ms_gotLoginResult)
        {
            LS2U_LoginQue value = msg as LS2U_LoginQue;
            if (value != null)
            {
                ClearMessageBoxPanel();

                // A queued reconnect drops its reconnect marks and closes the reconnect panel, so
                // the queue box is not hidden behind them.
                if (loginInfo.isReConnToGS)
                {
                    ClearSpecialLoginMark();
                    ReconnectTipsPanel.Close();
                }

                LeveledMessageBox.Get(
                   (int)GameSettingData.MessageBoxLevel.MessageBox_Hint,
                   string.Format(TextManager.GetText_S(TextDef.login_queueToLoginLS), value.m_currentNumber)
                   , TextManager.GetText_S(TextDef.D_4),
                   delegate(GameObject _go1)
                   {
                       QuitToStartGame(null);
                   },
                   null,
                   null,
                   false,
                   false);
            }
        }
        
    }

    private void OnLS2U_LoginResult(BaseMessage msg)
    {
        // The flag is set first, so any LS2U_LoginQue that arrives later cannot reopen the queue
        // box.
        ms_gotLoginResult = true;

        LS2U_LoginResult value = msg as LS2U_LoginResult;
        LeveledMessageBox.CloseAllLeveledMessageBox(false);
        Common.Root.coro.StartCoroutine(OnLS2U_LoginResult_MsgBoxConflict(value));
    }

    /// <summary>
    /// The boxes are cleared, and then two end-of-frame waits pass before the result opens any new
    /// box, so closed and new panels do not clash. The retry counter also restarts here for each
    /// login result.
    /// </summary>
    private IEnumerator OnLS2U_LoginResult_MsgBoxConflict(LS2U_LoginResult value)
    {
        {
            ClearMessageBoxPanel();
            LeveledMessageBox.CloseLeveledMessageBox((int)GameSettingData.MessageBoxLevel.MessageBox_Hint);//Clear QuequeMsgBox
            yield return new WaitForEndOfFrame();
            m_gsTryConnCount = 0;
            yield return new WaitForEndOfFrame();

            if (value != null)
            {
                Login_LS_Result result = (Login_LS_Result)value.m_result;
                string resultString = Cfgserverstrings.Localize(value.m_msg);

                string msg = string.Empty;
                // A non-empty localized server message makes a success result stop for
                // confirmation. For example, a success with a message while autoLogin is false
                // shows a Continue/Quit box, but with autoLogin or a reconnect in progress the
                // line request is sent directly.
                bool needStopStep = !string.IsNullOrEmpty(resultString);

                // The account ID and identity are stored for every result code, including
                // failures. SendChangeLineLoginRequest sends them later as m_accountID and m_key.
                loginInfo.accountID = value.m_accountID;
                loginInfo.identity = value.m_identity;

                switch (result)
                {
                    case Login_LS_Result.LoginResultSucc:
                        LoginLogic.SetShowTips(TextManager.GetText_S(TextDef.login_authenticateSucc));
                        if (!string.IsNullOrEmpty(resultString))
                        {
                            SinglePanelMgr.Instance.MessagePanel(
                                    MsgType.SystemPrompt,
                                    resultString,
                                    null,
                                    null,
                                    0,
                                    MsgPriority.Low,
                                    true,
                                    true);
                        }
                        msg = string.Format("{0}\r\n{1}", TextManager.GetText_S(TextDef.login_authenticateSucc), resultString);
                        if (loginInfo.isReConnToGS || loginInfo.autoLogin)
                        {
                            needStopStep = false;
                        }

                        break;
                    case Login_LS_Result.LoginResultSearchFail:
                        needStopStep = true;
                        msg = string.Format("{0}\r\n{1}", TextManager.GetText_S(TextDef.login_serverReturn), resultString);
                        break;
                    case Login_LS_Result.LoginResultAccountDenied:
                        needStopStep = true;
                        msg = string.Format("{0}\r\n{1}", TextManager.GetText_S(TextDef.login_accountDenied), resultString);
                        break;
                    case Login_LS_Result.LoginResultDeviceDenied:
                        needStopStep = true;
                        msg = string.Format("{0}\r\n{1}", TextManager.GetText_S(TextDef.login_deviceDenied), resultString);
                        break;
                    case Login_LS_Result.LoginResultServerMaintain:
                        needStopStep = true;
                        msg = string.Format("{0}\r\n{1}", TextManager.GetText_S(TextDef.login_ResultServerMaintain), resultString);
                        break;
                    case Login_LS_Result.LoginResultDbErr:
                        needStopStep = true;
                        msg = string.Format("{0}\r\n{1}", TextManager.GetText_S(TextDef.login_dbError), resultString);
                        break;
                    // Any result code not listed here is shown with the server-closed text and
                    // stops the login.
                    default:
                        needStopStep = true;
                        msg = string.Format("{0}\r\n{1}", TextManager.GetText_S(TextDef.KickedByServer_ServerClosed), resultString);
                        break;
                }

                // The mask is removed before any box is shown so the box can be clicked.
                PanelTool.UN_MaskPanel();

                // Choosing Continue sends the same U2LS_RequestGSLine as the path without a stop;
                // choosing the other button abandons the login.
                if (needStopStep && result == Login_LS_Result.LoginResultSucc)
                {
                    TwoWaySelectBox(msg,
                        TextManager.GetText_S(TextDef.lifeskill_hunt_continue),
                        _go1 =>
                        {
                            U2LS_RequestGSLine request = new U2LS_RequestGSLine();
                            Networker.Instance.SendMessage(request);
                        }
                        , TextManager.GetText_S(TextDef.D_4),
                        _go2 =>
                        {
                            QuitToStartGame(null);
                        });
                }
                else if (needStopStep)
                {
                    StopLoginStepBox(msg);
                }
                else if (result == Login_LS_Result.LoginResultSucc)
                {
                    U2LS_RequestGSLine request = new U2LS_RequestGSLine();
                    Networker.Instance.SendMessage(request);
                    SetShowTips(TextManager.GetText_S(TextDef.login_getGSOnline));
                }
                else
                {
                    LogErrorToFile("Login Result LoginResult is UnDefine!");
                    StopLoginStepBox("Fatal Error! LoginResult is UnDefine!");
                }
            }
            else
            {
                LogErrorToFile("Login Result LS2U_LoginResult is NULL!");
                StopLoginStepBox("Fatal Error! LoginResult is NULL!");
            }
        }
    }
    #endregion


    #region Build-in Server Choose
    /// <summary>
    /// 切服
    /// </summary>
    public void ChangeNextLine()
    {
        // Adds the current line to the tried list m_LineIndex and gives up once every server has
        // been tried. Otherwise it draws random indexes until it finds an untried one. For
        // example, with 3 servers and {0,2} already tried, draws of 0 or 2 recurse and a draw of 1
        // leads to LoginChange(1). The method returns at once when there is no current line.
        if (loginInfo.m_CurLineIndex >= 0)
        {
            if (loginInfo.m_LineIndex.IndexOf(loginInfo.m_CurLineIndex) < 0)
            {
                loginInfo.m_LineIndex.Add(loginInfo.m_CurLineIndex);
            }
        }
        else
        {
            return;
        }

        if (loginInfo.m_LineIndex.Count >= loginInfo.gameServerList.m_gameServers.Count)
        {
            DisConnectedMessageBox(TextManager.GetText_S(TextDef.wolrd_ChangeLineError));
            StopLoginTicker();
            return;
        }
        int serverIndex = UnityEngine.Random.Range(0, loginInfo.gameServerList.m_gameServers.Count);
        if (loginInfo.m_LineIndex.IndexOf(serverIndex) >= 0)
        {
            ChangeNextLine();
            return;
        }

        // The chosen line is only used when the current change type is CHANGELOGIN; other types
        // stop here without connecting.
        if (loginInfo.m_ChangeType == ChangeLineType.CHANGELOGIN)
        {
            LoginChange(serverIndex);
        }
    }

    /// <summary>
    /// lineIndex must be a valid index into gameServerList.m_gameServers. The line ID is saved
    /// under both setting keys before connecting, so the next login and reconnect prefer this line.
    /// </summary>
    public void LoginChange(int lineIndex)
    {
        int index = lineIndex;


        loginInfo.m_CurLineIndex = index;

        Singleton<LoginLogic>.Instance.loginInfo.m_ChangeType = ChangeLineType.CHANGELOGIN;
        PanelTool.UN_MaskPanel();
        PlayerSetting.SavePlayerSettings(GamePlayerSettings.GameServer, loginInfo.gameServerList.m_gameServers[index].m_lineid.ToString());
        PlayerSetting.SavePlayerSettings_CN(GamePlayerSettings.GameServer_CN, loginInfo.gameServerList.m_gameServers[index].m_lineid.ToString());
        AccessGameServer(loginInfo.gameServerList.m_gameServers[index]);
    }

    #region GameServerList 
    /// <summary>
    /// 收到游戏服务器列表
    /// </summary>
    /// <param name="msg"></param>
    private void OnLS2U_GameLineServerList(BaseMessage msg)
    {
        // Stores the list and resets the tried-line list. A reconnect first tries the last saved
        // line ID; if that line is found but not accessible, the search breaks and falls through
        // to the first accessible line. When no line is usable, reconnects are retried up to the
        // cap and a normal login is offered a Continue/Quit box.
        LS2U_GameLineServerList value = msg as LS2U_GameLineServerList;
        bool validResultGet = false;
        if (value != null)
        {
            loginInfo.gameServerList = value;
            loginInfo.m_LineIndex = new List<int>();

            List<GameServerInfo> gsList = loginInfo.gameServerList.m_gameServers;
            // During a reconnect, an empty or missing list still counts as one attempt. A
            // non-empty list is counted in the reconnect branch below, so each list adds exactly
            // one.
            if ((gsList == null || gsList.Count == 0) && Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
            {
                m_gsTryConnCount++;
            }
            if (gsList != null && gsList.Count > 0)
            {
                bool accessible = false;
                gsList.ForEach(delegate(GameServerInfo _data)
                {
                    if (LoginModule.GSAccessible(_data.m_state))
                        accessible = true;
                });

                // Outside a reconnect, a list with no accessible line ends in a disconnect box at
                // once. A reconnect instead falls through to the retry logic below.
                if (!accessible && !Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
                {
                    DisConnectedMessageBox(TextManager.GetText_S(TextDef.login_getGSOnlineFailed));
                    return;
                }

                // Only the GameServer key is read back here; the _CN key is written but not used
                // for this choice.
                string lastLineID = PlayerSetting.GetPlayerSettings_str(GamePlayerSettings.GameServer);
                if (Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
                {
                    m_gsTryConnCount++;
                    short lineID = 0;
                    if (!string.IsNullOrEmpty(lastLineID)
                        && short.TryParse(lastLineID, out lineID))
                    {
                        for (int i = 0; i < gsList.Count; i++)
                        {
                            if (gsList[i].m_lineid == lineID)
                            {
                                if (LoginModule.GSAccessible(gsList[i].m_state))
                                {
                                    loginInfo.m_ChangeType = ChangeLineType.CHANGELINENULL;
                                    loginInfo.m_CurLineIndex = i;
                                    validResultGet = true;
                                    PanelTool.UN_MaskPanel();
                                    PlayerSetting.SavePlayerSettings(GamePlayerSettings.GameServer, gsList[i].m_lineid.ToString());
                                    PlayerSetting.SavePlayerSettings_CN(GamePlayerSettings.GameServer_CN, gsList[i].m_lineid.ToString());
                                    AccessGameServer(gsList[i]);
                                    return;
                                }
                                else
                                {
                                    //To Continue with
                                    break;
                                }
                            }
                        }
                    }
                }

                // Lines are taken in list order, so server states of [down, up, up] choose index
                // 1. The change type is CHANGELOGIN so that ChangeNextLine can move on to another
                // line.
                for (int lineIndex = 0; lineIndex < gsList.Count; lineIndex++)
                {
                    if (LoginModule.GSAccessible(gsList[lineIndex].m_state))
                    {
                        loginInfo.m_ChangeType = ChangeLineType.CHANGELOGIN;
                        loginInfo.m_CurLineIndex = lineIndex;
                        validResultGet = true;
                        PanelTool.UN_MaskPanel();
                        PlayerSetting.SavePlayerSettings(GamePlayerSettings.GameServer, gsList[lineIndex].m_lineid.ToString());
                        PlayerSetting.SavePlayerSettings_CN(GamePlayerSettings.GameServer_CN, gsList[lineIndex].m_lineid.ToString());
                        AccessGameServer(gsList[lineIndex]);
                        return;
                    }
                }
            }            
        }

        // This is reached when the list is null or empty, or when no line is accessible during a
        // reconnect.
        if (!validResultGet)
        {
            LogErrorToFile("No Usable Server in GameLineServerList");
            //ReStart 
            if (Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
            {
                // With a cap of 5, the fifth unusable list resets the counter and shows the
                // countdown reconnect panel. Earlier lists update the panel with the attempt
                // number and request the list again after a delay.
                if (m_gsTryConnCount >= msr_connectRetryMaxTime)
                {
                    //退出
                    m_gsTryConnCount = 0;
                    Singleton<LoginLogic>.Instance.MaskConstReconnectTipsPanel(true, true, true);
                    return;
                }
                else
                {
                    Singleton<LoginLogic>.Instance.ConstReconnectTipsPanelTimes(m_gsTryConnCount);
                    Common.Root.coro.StartCoroutine(RequestGSLineEnum());
                    return;
                }
                
            }

            string TitleMsg = TextManager.GetText_S(TextDef.login_serverListGSDownLoadFailedMsg);
            string contentMsg = TextManager.GetText_S(TextDef.login_getLSOnlineFailedMsg);

            TwoWaySelectBox(string.Format("{0}\r\n{1}", TitleMsg, contentMsg),
                            TextManager.GetText_S(TextDef.lifeskill_hunt_continue),
                            delegate(GameObject _btn1)
                            {
                                U2LS_RequestGSLine request = new U2LS_RequestGSLine();
                                Networker.Instance.SendMessage(request);
                                // The "getting online" box is queued 0.1 after the request and
                                // only appears if no other message box is open by then.
                                Common.Root.coro.StartCoroutine(StopLoginStepBox_NoConflict(0.1f, TextManager.GetText_S(TextDef.login_getGSOnline)));
                            },
                            TextManager.GetText_S(TextDef.D_4),
                            delegate(GameObject _btn2)
                            {
                                QuitToStartGame(null);
                            }
                    );
        }
        else
        {
            SetShowTips(TextManager.GetText_S(TextDef.login_getPlayerList));
        }

    }

    /// <summary>
    /// Waits five seconds of game time before asking the login server for the line list again.
    /// </summary>
    private IEnumerator RequestGSLineEnum()
    {
        yield return new WaitForSeconds(5f);
        U2LS_RequestGSLine request = new U2LS_RequestGSLine();
        Networker.Instance.SendMessage(request);
    }
    #endregion

    #region PlayerList || GS2U_UserPlayerList 
    /// <summary>
    /// 收到玩家角色信息
    /// </summary>
    /// <param name="msg"></param>
    private void OnGS2U_UserPlayerList(BaseMessage msg)
    {
        // The list is kept in tempUserPlayerList. When roles exist, a default role is selected and
        // every role ID is reported along with the selected login server's ID. An exception in
        // this step is only logged, so the step box is still cleared and the notice request is
        // still sent.
        GS2U_UserPlayerList value = msg as GS2U_UserPlayerList;
        if (value != null)
        {
            loginInfo.tempUserPlayerList = value;

            try
            {
                if (value.m_info != null 
                    && value.m_info.Count != 0)
                {
                    PanelTool.DefaultSelectRoleData(value.m_info);
                    List<ulong> roleID_List = new List<ulong>();
                    for (int i = 0; i < value.m_info.Count; i++)
                    {
                        roleID_List.Add(value.m_info[i].m_roleID);
                    }
                    LoginModuleEx.OnLogin(loginInfo.selectedLSInfo.iserverid, roleID_List);
                }
                GameLoginModule.ChangeCharacterSelectList();
                PlatformInterface.LogMark(18);
            }
            catch (Exception ex)
            {
                LogErrorToFile(string.Format("Received GS2U_UserPlayerList Exception! {0}", ex.ToString()));
            }
            ClearStopLoginStepBox();

            SendNoticeRequestWithWait();
        }
        else
        {
            LogErrorToFile("GS2U_UserPlayerList is NULL!");
            StopLoginStepBox("Fatal Error! UserPlayerList is NULL!");
        }
    }
    #endregion
    #endregion    

    #region Picture Notice

    /// <summary>
    /// Rebuilds the cached site and version pairs from a PlayerPrefs string such as "3|7;5|2;",
    /// which gives [3,7] and [5,2]. Any piece without exactly one '|' is skipped, and a part that
    /// is not a number parses to 0.
    /// </summary>
    private void InitPicLocalData()
    {
        m_loginInfo.m_localPicNoticeVersion = new List<int[]>();
        string str = PlayerPrefs.GetString("GS2U_RequestPictureNotice");
        string[] strs = str.Split(';');
        for (int i = 0; i < strs.Length; ++i)
        {
            int[] data = new int[2];
            string[] sub_strs = strs[i].Split('|');
            if( 2 == sub_strs.Length )
            {
                int.TryParse(sub_strs[0], out data[0]);
                int.TryParse(sub_strs[1], out data[1]);
                m_loginInfo.m_localPicNoticeVersion.Add(data);
            }
        }
    }

    /// <summary>
    /// Does nothing for an empty byte array. The path must contain '/', which GetFullPath
    /// guarantees, because the directory is cut at the last '/' and created if it is missing.
    /// File.Create replaces any existing file.
    /// </summary>
    private void SavePicFile(string path,byte[] bt)  
    {  
        if (bt.Length == 0)
            return;
        string fileName = path.Substring(0,path.LastIndexOf('/'));
        if(!System.IO.Directory.Exists(fileName))
        {
            System.IO.Directory.CreateDirectory(fileName);
        } 
        using (System.IO.FileStream fs = System.IO.File.Create(path))   
        {  
           fs.Write(bt, 0, bt.Length);  
           fs.Flush();   
           fs.Close();  
        }
    }  

    /// <summary>
    /// Drops entries with no source and sorts the rest by site. It downloads every picture whose
    /// site has no cached version, has a different version, or whose file is missing, and deletes
    /// that site's old file. For example, a cached [3,7] against a server site 3 at version 8
    /// downloads PicNotice3_8 and deletes PicNotice3_7.
    /// </summary>
    private void OnGS2U_RequestPictureNoticeAck(BaseMessage baseMsg)
    {
        GS2U_RequestPictureNoticeAck msg = baseMsg as GS2U_RequestPictureNoticeAck;
        if( null != msg && null != msg.m_data)
        {
            m_loginInfo.m_picNotice = msg.m_data;
            // clear invalid notice
            int i = 0;
            // The index only advances when the entry is kept, so two empty entries next to each
            // other are both removed.
            while( i < m_loginInfo.m_picNotice.Count )
            {
                if( string.IsNullOrEmpty( m_loginInfo.m_picNotice[i].m_source ) )
                {
                    m_loginInfo.m_picNotice.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            // sort data
            m_loginInfo.m_picNotice.Sort(delegate(Picture_notice a, Picture_notice b)
            {
                // Subtracting the sites gives an ascending order by m_site.
                return a.m_site - b.m_site;
            });
            string resStr = "";
            for (int noticeIndex = 0; noticeIndex < m_loginInfo.m_picNotice.Count; ++noticeIndex)
            {
                int siteVersion = GetVersionBySite(m_loginInfo.m_picNotice[noticeIndex].m_site);
                string fullPath = GetFullPath(m_loginInfo.m_picNotice[noticeIndex]);
                if( -1 == siteVersion || siteVersion != m_loginInfo.m_picNotice[noticeIndex].m_ver || !System.IO.File.Exists(fullPath))
                {
                    Common.Root.coro.StartCoroutine(LoadPic(m_loginInfo.m_picNotice[noticeIndex]));
                    DeletOldPicBySite(m_loginInfo.m_picNotice[noticeIndex].m_site);
                }
                // The saved string follows the server list, so a version is recorded as soon as
                // its download starts, even if the download later fails.
                resStr += m_loginInfo.m_picNotice[noticeIndex].m_site + "|" + m_loginInfo.m_picNotice[noticeIndex].m_ver + ";";
            }
            // save local
            PlayerPrefs.SetString("GS2U_RequestPictureNotice", resStr);
        }
        else
        {
            loginInfo.m_picNotice = null;
        }
    }
    /// <summary>
    /// On a download error it disposes the request and stops without writing anything. Otherwise it
    /// encodes the texture as PNG bytes and writes them to the path built by GetFullPath.
    /// </summary>
    private IEnumerator LoadPic(Picture_notice data)
    {
        WWW picData = new WWW(data.m_source);  
        yield return picData; 
        if (!string.IsNullOrEmpty(picData.error))
        {
            picData.Dispose();
            yield break;
        }
        Texture2D newTexture = picData.texture; 
        byte[] bt = newTexture.EncodeToPNG(); 
        picData.Dispose();
        string path = GetFullPath(data);

        SavePicFile(path, bt);
    }

    /// <summary>
    /// Deletes the file of the first cached entry for this site and then stops. Entries that are
    /// null or malformed are passed over.
    /// </summary>
    private void DeletOldPicBySite(int site)
    {
        List<int[]> localVersion = Singleton<LoginLogic>.Instance.loginInfo.m_localPicNoticeVersion;
        if( null == localVersion || 0 == localVersion.Count )
            return;
        for( int i = 0; i < localVersion.Count; ++i )
        {
            if( null != localVersion[i] && 2 == localVersion[i].Length && site == localVersion[i][0] )
            {
                string fullPath = GetFullPath(localVersion[i]);
                if( System.IO.File.Exists(fullPath))
                {
                    System.IO.File.Delete(fullPath);
                }
                break;
            }
        }
    }
    /// <summary>
    /// Builds persistentDataPath/NoticePic/PicNotice{site}_{ver}.jpg, so site 3 at version 7 gives
    /// .../NoticePic/PicNotice3_7.jpg. Backslashes are turned into '/' so that the directory split
    /// in SavePicFile works.
    /// </summary>
    public string GetFullPath(int[] data)
    {
        string fullPath = Application.persistentDataPath + "/NoticePic" + "/" + "PicNotice" + data[0] + '_' +data[1];
        fullPath = fullPath.Replace('\\', '/');
        fullPath = fullPath + ".jpg";
        return fullPath;
    }

    /// <summary>
    /// Uses the same format as the int[] overload, so a cached pair and a server notice with the
    /// same site and version resolve to the same file.
    /// </summary>
    public string GetFullPath(Picture_notice data)
    {
        string fullPath = Application.persistentDataPath + "/NoticePic" + "/" + "PicNotice" + data.m_site + '_' + data.m_ver;
        fullPath = fullPath.Replace('\\', '/');
        fullPath = fullPath + ".jpg";
        return fullPath;
    }

    /// <summary>
    /// Returns the version of the first cached entry for the site, or -1 when there is none. The
    /// caller then treats that site as needing a download.
    /// </summary>
    private int GetVersionBySite(int site)
    {
        List<int[]> localVersion = Singleton<LoginLogic>.Instance.loginInfo.m_localPicNoticeVersion;
        if( null == localVersion || 0 == localVersion.Count )
            return -1;
        for( int i = 0; i < localVersion.Count; ++i )
        {
            if( null != localVersion[i] && 2 == localVersion[i].Length && site == localVersion[i][0] )
            {
                return localVersion[i][1];
            }
        }
        return -1;
    }
    #endregion

    /// <summary>
    /// The finally block records the role ID for later reconnects and emits the enter-world signal
    /// even if sending the request throws.
    /// </summary>
    public void SendEnterGameMessage(ulong roleID)
    {
        try
        {
            U2GS_SelPlayerEnterGame request = new U2GS_SelPlayerEnterGame();
            request.m_roleID = roleID;
            Networker.Instance.SendMessage(request);
            LoginModuleEx.OnSelectedRole(roleID);
        }
        finally
        {
            Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.roleID = roleID;
            Game.Sig.scene.emit_RequestEnterWorld();
        }
    }

    #region Change Server

    /// <summary>
    /// Replaces the login-phase handlers with the two change-line handlers. Login-server messages
    /// are therefore no longer handled until a login panel registers its handlers again.
    /// </summary>
    public void InitChangeGSLineFuncs()
    {
        UnInitNetMsg();
        
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_ChangeLineResponse>(OnGS2U_ChangeLineResponse),
            NetMessageReg.Bind<Any_ChangeMap>(OnAny_ChangeMap)
            );

        m_changeGSLineInitialized = true;
    }

    public void UnInitChangeGSLineFuncs()
    {
        if (m_changeGSLineInitialized)
        {
            m_changeGSLineInitialized = false;
            UnInitNetMsg();
        }
    }
    
    /// <summary>
    /// Acts only while a reconnect or a line change is in progress. It clears both flags together,
    /// closes the boxes, and removes the change-line handlers.
    /// </summary>
    public void ClearSpecialLoginMark()
    {
        if(Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS
            || Singleton<LoginLogic>.Instance.loginInfo.isChangeGSLine)
        {
            Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS = false;
            Singleton<LoginLogic>.Instance.loginInfo.isChangeGSLine = false;

            ClearStopLoginStepBox();
            LeveledMessageBox.CloseAllLeveledMessageBox(true);
            UnInitChangeGSLineFuncs();
        }
    }    

    private void OnGS2U_ChangeLineResponse(GS2U_ChangeLineResponse msg)
    {
        if (msg != null)
        {
            CreatePopListByChangeLineResponse(msg);
        }
    }

    /// <summary>
    /// Acts only during a line change and only for a map known to Cfgmapsetting. The scene reload
    /// happens only when the target map matches the current map; then the UI is closed and the game
    /// switches to SceneLoading at the sent position, with m_y used as z. isChangeGSLine stays set
    /// at this point.
    /// </summary>
    private void OnAny_ChangeMap(Any_ChangeMap msg)
    {
        Cfgmapsetting mapSettingData = Cfgmapsetting.Get(msg.m_mapId);
        if (mapSettingData != null && loginInfo.isChangeGSLine)
        {           

            PlayerSetting.SavePlayerSettings(GamePlayerSettings.GameServer, Singleton<LoginLogic>.Instance.loginInfo.GSLineID);

            PelnoTra.Scene gameSceneWrapper = WorldState.activeScene;
            if (null != gameSceneWrapper)
            {
                int currentMapID = gameSceneWrapper.mapId;
                if (currentMapID == mapSettingData.id)
                {
                    Global.OffLineMode = false;
                    LoadingArgs args = new LoadingArgs();
                    args.mapSetting = mapSettingData;
                    args.x = msg.m_x;
                    args.z = msg.m_y;

                    GlobalUI.sharedInstance.CloseAll(false);
                    UIManager.Instance.CloseAllScene(true);

                    SceneLoadingState.SetfirstTimeToMap(gameSceneWrapper, mapSettingData.id);
                    GameSceneManager.sharedInstance.GetCurrentTickScene().ChangeToState<GameStateId>(GameStateId.SceneLoading, args);
                    
                    SendNoticeRequestWithWait();
                    loginInfo.isReConnToGS = false;
                }
            }
        }
    }
    
    #region ChangeLine
    /// <summary>
    /// Freezes the local player briefly and sends the CHANGELINE request. A cancelable box stays up
    /// until OnGS2U_ChangeLineResponse builds the list of lines.
    /// </summary>
    public void StartChangeLine()
    {
        InitChangeGSLineFuncs();

        PelnoTra.Scene gameSceneWrapper = WorldState.activeScene;
        if (null != gameSceneWrapper)
        {
            gameSceneWrapper.FreezeLocalPlayer(0.1f);
        }

        ChangeGSLineRequest(ChangeLineRequest.CHANGELINE);

        SetCancelChangeLineMessageBox(TextManager.GetText_S(TextDef.login_getGSOnline));
    }

    /// <summary>
    /// The enum value is sent as a single byte in m_type.
    /// </summary>
    private void ChangeGSLineRequest(ChangeLineRequest request = ChangeLineRequest.CHANGELINE)
    {
        U2GS_ChangeLineRequest LineRequest = new U2GS_ChangeLineRequest();
        if (LineRequest != null)
        {
            LineRequest.m_type = (byte)request;
            Networker.Instance.SendMessage(LineRequest);
        }
    }

    /// <summary>
    /// Clearing onClick first stops a second click from starting another switch. A button with no
    /// server data rolls the change back. Otherwise the ack is sent at once, and after the delay
    /// the address is swapped, the old connection is dropped, and a connection to the new line is
    /// requested.
    /// </summary>
    private void RequestAccessGS(GameObject sender)
    {
        GameServerInfo GSInfo = UICustomDataHolder.Get(sender).data as GameServerInfo;
        
        UIEventListener.Get(sender).onClick = null;
        if (GSInfo == null)
        {
            string mag = TextManager.GetText_S(TextDef.login_GSChangeLineRollBackMsg);
            SinglePanelMgr.Instance.MessagePanel(
                    MsgType.SystemPrompt,
                    mag,
                    null,
                    null,
                    0,
                    MsgPriority.Low,
                    true,
                    true);

            CancelChangeLine(null);
            return;
        }
        else
        {
            // The box is shown without a cancel handler, so the switch cannot be cancelled once it
            // has started.
            SetCancelChangeLineMessageBox(TextManager.GetText_S(TextDef.login_connecting),false);

            Common.Root.coro.StartCoroutine(CommonHelper.UIHelps.DoFuncAfterFunc(delegate()
            {
                loginInfo.isChangeGSLine = true;
                U2GS_ChangeLineRequestAck msg = new U2GS_ChangeLineRequestAck();
                msg.m_yes = 0;	//yes
                Networker.Instance.SendMessage(msg);

            }, 0.5f, delegate()
            {
                loginInfo.m_ChangeType = ChangeLineType.CHANGEWORLD;
                // If the chosen line ID is not in gameServerList, m_CurLineIndex keeps its old
                // value.
                for (int i = 0; i < loginInfo.gameServerList.m_gameServers.Count; i++)
                {
                    if (loginInfo.gameServerList.m_gameServers[i].m_lineid == GSInfo.m_lineid)
                    {
                        loginInfo.m_CurLineIndex = i;
                        break;
                    }
                }

                try
                {
                    // The previous address is copied to m_lastIP and m_lastPort before the new
                    // line's address replaces it.
                    Networker.Instance.m_lastIP = Networker.Instance.m_ip;
                    Networker.Instance.m_lastPort = Networker.Instance.m_port;
                    Networker.Instance.m_ip = GSInfo.m_ip;
                    Networker.Instance.m_port = GSInfo.m_port;

                    DoNetDisconnect();
                    // Blocks the current thread for 100 ms between the disconnect and syncing the
                    // new line data.
                    System.Threading.Thread.Sleep(100);
                    loginInfo.SyncLoginGSData(ms_tempIdentity, GSInfo.m_lineid.ToString());
                }
                finally
                {
                    // Whatever happens during the address swap, the ticker is still asked to
                    // connect to the new line.
                    ChangeLine_ConnGS();
                }
            }));
            
        }
    }

    /// <summary>
    /// Builds the line-login request from the accountID and identity kept from the login result.
    /// The role ID comes from persistent props when they exist and otherwise from the saved
    /// reconnect data. All four values are copied into reConnData_GS so that a later reconnect can
    /// reuse them.
    /// </summary>
    public void SendChangeLineLoginRequest()
    {
        U2GS_ChangeLineLoginRequest ChangeLineLoginRequest = new U2GS_ChangeLineLoginRequest();
        if (ChangeLineLoginRequest != null)
        {
            ChangeLineLoginRequest.m_accountID = Singleton<LoginLogic>.Instance.loginInfo.accountID;
            ChangeLineLoginRequest.m_key = Singleton<LoginLogic>.Instance.loginInfo.identity;
            ChangeLineLoginRequest.m_protocolVer = 900;
            if (PelnoTra.LPersistentData.props != null)
            {
                ChangeLineLoginRequest.m_roleID = PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            }
            else
            {
                ChangeLineLoginRequest.m_roleID = Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.roleID;
            }

            Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.accountID = ChangeLineLoginRequest.m_accountID;
            Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.key = ChangeLineLoginRequest.m_key;
            Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.protocolVer = ChangeLineLoginRequest.m_protocolVer;
            Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.roleID = ChangeLineLoginRequest.m_roleID;
        }
        Networker.Instance.SendMessage(ChangeLineLoginRequest);
    }

    /// <summary>
    /// While the old connection is still up, the server is told no by sending m_yes = 1. Otherwise
    /// the client restores the previous line locally.
    /// </summary>
    private void CancelChangeLine(GameObject go)
    {
        if (Networker.Instance.isConnected)//老连接没被冲毁
        {
            U2GS_ChangeLineRequestAck msg = new U2GS_ChangeLineRequestAck();
            msg.m_yes = 1;
            Networker.Instance.SendMessage(msg);
        }
        else
        {
            Singleton<LoginLogic>.Instance.ChangeLine_RollBackLineGS();
        }
    }

    private void ChangeLine_ConnGS()
    {
        loginTicker.RequestChangeLineGS();
    }

    /// <summary>
    /// The entities are released before the login data is swapped back and the ticker rolls back.
    /// </summary>
    private void ChangeLine_RollBackLineGS()
    {
        ReleaseEntities();

        loginInfo.InverseLoginGSData();
        loginTicker.RollBackLineGS();
    }

    /// <summary>
    /// Keeps the response identity in ms_tempIdentity for RequestAccessGS and fills one button for
    /// each server. The current line's button cancels and the others request access. If the list is
    /// empty or the panel cannot be created, a failure prompt is shown. The cancel box is closed on
    /// every path.
    /// </summary>
    private void CreatePopListByChangeLineResponse(GS2U_ChangeLineResponse changeLineResponse)
    {
        SetCancelChangeLineMessageBox(TextManager.GetText_S(TextDef.login_GSChangeLineGetListSucc));

        bool quitOut = false;
        if (changeLineResponse != null)
        {
            ms_tempIdentity = changeLineResponse.m_identity;
            List<GameServerInfo> GameServers = changeLineResponse.m_gameServers;
            if (GameServers != null && GameServers.Count > 0)
            {
                List<ManualSelectionPanel.Btn> buttons = null;

                ManualSelectionPanel msp = ManualSelectionPanel.CreateNewPanel(GameServers.Count, ref buttons, true);
                if (msp != null)
                {
                    quitOut = true;                    
                    msp.SetPanelCloseCallBackFunc(delegate(GameObject sender)
                    {
                        CancelChangeLine(sender);
                    });                    
                    msp.SetTitle(TextManager.GetText_S(TextDef.login_changeGSInGame_GSList));
                }
                else
                {
                    LogWarningToFile("No UI Res of [ManualSelectionPanel]");
                }                                

                if (buttons != null)
                {
                    string currentGSID = PlayerSetting.GetPlayerSettings_str(GamePlayerSettings.GameServer);
                    // Both counts bound the loop, so a panel with fewer buttons than servers
                    // leaves the extra servers out.
                    for (int i = 0; i < buttons.Count && i < GameServers.Count; i++)
                    {
                        ManualSelectionPanel.Btn serverInfoBtn = buttons[i];
                        GameServerInfo info = GameServers[i];

                        if (info != null && serverInfoBtn != null)
                        {
                            if (info.m_lineid.ToString() == currentGSID)
                            {
                                serverInfoBtn.SetButton(info.m_name, CancelChangeLine, info,true);
                            }
                            else
                            {
                                serverInfoBtn.SetButton(info.m_name, RequestAccessGS, info);
                            }
                        }                        
                    }
                }
            }
        }

        if (!quitOut)
        {
            SinglePanelMgr.Instance.MessagePanel(
                    MsgType.SystemPrompt,
                    TextManager.GetText_S(TextDef.login_getGSOnlineFailed),
                    null,
                    null,
                    0,
                    MsgPriority.Low,
                    true,
                    true);
        }
        
        CloseCancelChangeLineMessageBox();
    }

    /// <summary>
    /// When addCancelFunc is false the button has no handler, which leaves a box that only shows
    /// progress. The box is placed at the change-line level, so CloseCancelChangeLineMessageBox can
    /// remove it.
    /// </summary>
    private LeveledMessageBox SetCancelChangeLineMessageBox(string msg, bool addCancelFunc = true)
    {
        UIEventListener.VoidDelegate del = null;
        if (addCancelFunc)
        {
            del = CancelChangeLine;
        }
        return LeveledMessageBox.Get((int)GameSettingData.MessageBoxLevel.MessageBox_ChangeGSLine, msg, TextManager.GetText_S(TextDef.D_4), del, null, null, false, false);
    }

    private void CloseCancelChangeLineMessageBox()
    {
        LeveledMessageBox.CloseLeveledMessageBox((int)GameSettingData.MessageBoxLevel.MessageBox_ChangeGSLine);
    }
    #endregion
    
    #endregion

    #region MsgBox
    /// <summary>
    /// Clears the start-screen tip and shows a single-button box whose button runs the callback and
    /// then quits to the start screen. When showBtn is false, both buttons of the open
    /// MessageBoxPanel are hidden afterwards.
    /// </summary>
    public static void StopLoginStepBox(string showMsg, System.Action callBack = null, bool showBtn = true, string btnName = null)
    {
        SetShowTips("");
        ButtonInformation btniNfo = new ButtonInformation();
        if (!string.IsNullOrEmpty(btnName))
        {
            btniNfo.buttonName = btnName;
        }
        else
        {
            btniNfo.buttonName = TextManager.GetText_S(TextDef.D_4);
        }
        btniNfo.buttonFunc = null;
        btniNfo.buttonDelegate = (_go) =>
        {
            if (callBack != null)
            {
                callBack();
            }
            QuitToStartGame(null);           
        };

        SinglePanelMgr.Instance.MessagePanel(
                MsgType.SystemMsg,
                showMsg,
                btniNfo,
                null, //按钮2
                0,
                MsgPriority.Low,
                true,
                true);


        MessageBoxPanel mp = UIManager.Instance.FindUISceneByType<MessageBoxPanel>(false);
        if (mp != null)
        {
            if (mp.buttonOne != null)
                mp.buttonOne.SetActive(showBtn);
            if (mp.buttonTwo != null)
                mp.buttonTwo.SetActive(showBtn);
        }
    }

    /// <summary>
    /// Does nothing when StartBgPanel is not open.
    /// </summary>
    public static void SetShowTips(string str)
    {
        StartBgPanel sbp = UIManager.Instance.FindUISceneByType<StartBgPanel>(false);
        if (sbp != null)
        {
            sbp.SetShowTips(str);
        }
    }

    /// <summary>
    /// Waits for the end of the frame and then sec seconds. It shows its box only if no
    /// MessageBoxPanel is open by then, so a box that is already shown takes precedence.
    /// </summary>
    public IEnumerator StopLoginStepBox_NoConflict(float sec ,string showMsg, System.Action callBack = null, bool showBtn = true, string btnName = null)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(sec);
        MessageBoxPanel mp = UIManager.Instance.FindUISceneByType<MessageBoxPanel>(false);
        if (mp == null)
        {
            ButtonInformation btniNfo = new ButtonInformation();
            if (!string.IsNullOrEmpty(btnName))
            {
                btniNfo.buttonName = btnName;
            }
            else
            {
                btniNfo.buttonName = TextManager.GetText_S(TextDef.D_4);
            }
            btniNfo.buttonFunc = null;
            btniNfo.buttonDelegate = (_go) =>
            {
                if (callBack != null)
                {
                    callBack();
                }
                QuitToStartGame(null);
            };

            SinglePanelMgr.Instance.MessagePanel(
                MsgType.SystemMsg,
                showMsg,
                btniNfo,
                null, //按钮2
                0,
                MsgPriority.Low,
                true,
                true);
        }
    }
    
    public static void TwoWaySelectBox(string showMsg, string btn1, UIEventListener.VoidDelegate funOne, string btn2, UIEventListener.VoidDelegate funTwo)
    {
        ButtonInformation btniNfo = new ButtonInformation();
        btniNfo.buttonName = btn1;
        btniNfo.buttonFunc = null;
        btniNfo.buttonDelegate = funOne;

        ButtonInformation btni2 = new ButtonInformation();
        btni2.buttonName = btn2;
        btni2.buttonFunc = null;
        btni2.buttonDelegate = funTwo;

        SinglePanelMgr.Instance.MessagePanel(
                MsgType.SystemMsg,
                showMsg,
                btniNfo,   //按钮
                btni2,    //按钮2
                0,
                MsgPriority.Low,
                true,
                true);

    }

    public static void ClearStopLoginStepBox()
    {
        MessageBoxPanel mp = UIManager.Instance.FindUISceneByType<MessageBoxPanel>(false);
        if (mp != null)
        {
            Common.UIManager.Instance.CloseScene(mp);
        }
    }

    /// <summary>
    /// Disconnects and suspends message handling before showing a high-priority box with the value
    /// 500. The button runs the optional callback and then quits to the start screen.
    /// </summary>
    public static void DisConnectedMessageBox(string disConnMsg, string btn = null, System.Action voidFunc = null)
    {
        DoNetDisconnect();
        StopHandleNetMsg();

        ButtonInformation btniNfo = new ButtonInformation();
        if (!string.IsNullOrEmpty(btn))
        {
            btniNfo.buttonName = btn;
        }
        else
        {
            btniNfo.buttonName = TextManager.GetText_S(TextDef.C_4);
        }
        btniNfo.buttonFunc = null;
        btniNfo.buttonDelegate = delegate(GameObject _go)
        {
            if (voidFunc != null)
            {
                voidFunc();
            }
            QuitToStartGame(null);
        };

        SinglePanelMgr.Instance.MessagePanel(
                MsgType.SystemMsg,
                disConnMsg,
                btniNfo,   //按钮
                null, //按钮2
                500,
                MsgPriority.High,
                true,
                true);
    }

    /// <summary>
    /// DoNetDisconnect already suspends message handling through DoPreNetDisconnect. The button
    /// quits first and then closes every leveled box.
    /// </summary>
    public static void DisConnectedMessageBox(GameSettingData.MessageBoxLevel msgLevel, string disConnMsg, string btn = null, System.Action voidFunc = null)
    {
        DoNetDisconnect();

        string showBtn = string.IsNullOrEmpty(btn) ? TextManager.GetText_S(TextDef.C_4) : btn;
        LeveledMessageBox.Get((int)msgLevel, disConnMsg,
            showBtn,
            delegate(GameObject _go)
            {
                if (voidFunc != null)
                {
                    voidFunc();
                }
                QuitToStartGame(null);
                LeveledMessageBox.CloseAllLeveledMessageBox(false);
            },
            null,
            null,
            false,
            false);
    }

    /// <summary>
    /// Undoes the disconnect box: it closes the box, resumes message handling and resets the
    /// heartbeat.
    /// </summary>
    public static void CancelDisconnectedMsgBox()
    {
        LeveledMessageBox.CloseLeveledMessageBox((int)GameSettingData.MessageBoxLevel.MessageBox_Disconnect);
        ReHandleNetMsg();
        ReStartHeartBeater();
    }

    /// <summary>
    /// Offers only a quit button that returns to the start screen.
    /// </summary>
    public static void StopUpdateStepBox(string showMsg)
    {
        ButtonInformation btniNfo = new ButtonInformation();
        btniNfo.buttonName = TextManager.GetText_S(TextDef.D_4);
        btniNfo.buttonFunc = null;        
        btniNfo.buttonDelegate = delegate(GameObject _go)
        {
            QuitToStartGame(null);
        };

        SinglePanelMgr.Instance.MessagePanel(
                MsgType.SystemMsg,
                showMsg,
                btniNfo,
                null, //按钮2
                0,
                MsgPriority.Low,
                true,
                true);

    }

    public static void ClearMessageBoxPanel()
    {
        CommonHelper.UIHelps.CloseOpenedUIPanel<MessageBoxPanel>();
    }
    #endregion
    
    public static void NullSceneLoadingTransition()
    {
        MessageBoxManager.Instance.ClearTipsMsg();
    }

    #region Net
    /// <summary>
    /// Clears any skip count first and then sets int.MaxValue frames to skip. Only ReHandleNetMsg
    /// clears that value again.
    /// </summary>
    public static void StopHandleNetMsg()
    {
        ReHandleNetMsg();
        Network.Networker.sharedInstance.AddSkipFrame(int.MaxValue);
    }

    public static void ReHandleNetMsg()
    {
        Network.Networker.sharedInstance.ClearSkipFrame();
    }

    /// <summary>
    /// All three heartbeat helpers come down to resetting the delay count on SimpleNetDelay.
    /// </summary>
    public static void StopHeartBeater()
    {
        Singleton<SimpleNetDelay>.Instance.ResetNetDelayCount();
    }

    public static void ReStartHeartBeater()
    {
        SetHeartBeaterListener();
        Singleton<SimpleNetDelay>.Instance.ResetNetDelayCount();
    }

    public static void SetHeartBeaterListener()
    {
        Singleton<SimpleNetDelay>.Instance.ResetNetDelayCount();
    }

    /// <summary>
    /// If the connection is still up, the stale disconnect box is closed; if not, an automatic
    /// reconnect starts, but only in World state. Message handling is resumed on both paths.
    /// </summary>
    public void ReStartHeartBeaterFromBackgroundRunner()
    {
        LoginLogic.ReStartHeartBeater();

        if (Networker.Instance.isConnected)
        {
            LeveledMessageBox.CloseLeveledMessageBox((int)GameSettingData.MessageBoxLevel.MessageBox_Disconnect);            
        }
        else
        {
            if (CheckIsWorldState())
            {                
                AutoReConnFunc();                
            }            
        }
        LoginLogic.ReHandleNetMsg();
    }

    /// <summary>
    /// An injected handler replaces the default handling. By default only Disconnected is handled:
    /// the method unsubscribes itself, stops the heartbeat and the ticker, and then either
    /// auto-reconnects in World or shows the disconnect box. The final ReHandleNetMsg runs on every
    /// path, so it also clears the skip that DisConnectedMessageBox set through DoNetDisconnect.
    /// </summary>
    public void OnGSNetStateChanged(SocketClient.Status state)
    {
        if (this.onNetStatusChanged != null)
        {
            // 支持外部注入逻辑
            this.onNetStatusChanged(state);
        } 
        else if (state == SocketClient.Status.Disconnected)
        {
            DeleteNetStateListener();
            LoginLogic.StopHeartBeater();
            this.loginTicker.StopLoginTicker();

            if (CheckIsWorldState())
            {
                AutoReConnFunc();
            }
            else
            {
                if (Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
                {
                    Singleton<LoginLogic>.Instance.DoReConnToServer();
                }
                LoginLogic.DisConnectedMessageBox(GameSettingData.MessageBoxLevel.MessageBox_Disconnect, Singleton<TextManager>.Instance.GetText(TextDef.NetDisconnected));
            }
        }
        LoginLogic.ReHandleNetMsg();
    }

    /// <summary>
    /// Clears cached gameplay data before disconnecting and removing the net-state listener.
    /// </summary>
    public static void PreQuit()
    {
        ShowEffectUIController.Instance.QuitGame();
        CopyPanel.ClearSelectCopy();
        MountDatas.release();
        RankPanel.ClearData(RankPanel.RankType.rt_copyRanking);
        Database.Copy.ResetScore();
        LoginLogic.DoNetDisconnect();
        Singleton<LoginLogic>.Instance.DeleteNetStateListener();
    }

    /// <summary>
    /// Closes all UI, then disconnects through PreQuit, and only then opens the start background.
    /// The return to the update state runs in a coroutine. With resetAutoLogin false,
    /// useDefaultServer keeps its value.
    /// </summary>
    public static void QuitToStartGame(object arg = null, bool toShowLoadingPanel = true, bool resetAutoLogin = true)
    {
        UIManager.Instance.CloseAllScene(true);
        Client.gameLogicEnum = Client.GameLogicEnum.Normal;
        if (resetAutoLogin)
        {
            Singleton<LoginLogic>.Instance.loginInfo.useDefaultServer = false;
        }
        RechargeData.Clear(TRechargeType.all);

        PlatformHelper.MacInfoPlugin.OnLogoutGame();

        PreQuit();        
        StartBgPanel.Open();
        if (!toShowLoadingPanel)
        {
            CommonHelper.UIHelps.CloseOpenedUIPanel<LoadingPanel>();
        }

        Common.Root.coro.StartCoroutine(Singleton<LoginLogic>.Instance.loginFunc.QuitToUpdateState(arg));
    }

    /// <summary>
    /// After the delay, if still connected and in a scene, it sends the logout with the local role
    /// code and reason and stops local handling early. The later quit keeps the loading panel
    /// closed and leaves the auto-login setting as it is.
    /// </summary>
    public static void QuitToStartGame_NoticeServer(LogoutReason reson)
    {
        Common.Root.coro.StartCoroutine(CommonHelper.UIHelps.DoFuncAfterFunc(
            delegate()
            {
                if (Networker.Instance.isConnected)
                {
                    Any_PlayerLogout msg = new Any_PlayerLogout();
                    PelnoTra.Scene activeScene = WorldState.activeScene;
                    if (null != activeScene)
                    {
                        ulong localRoleID = activeScene.GetLocalPlayerCode();
                        msg.m_code = localRoleID;
                        msg.m_reason = (byte)reson;
                        Networker.Instance.SendMessage(msg);
                        LoginLogic.LogToFile(string.Format("-------Send Any_PlayerLogout------ Role ID : {0}", localRoleID));
                        LoginLogic.DoPreNetDisconnect();//In advance
                    }
                }
            }
            , 5, delegate()
            {
                LoginLogic.QuitToStartGame(null, false, false);
            }));
    }

    public void StopLoginTicker()
    {
        if (loginTicker != null)
        {
            loginTicker.StopLoginTicker();
        }
    }

    /// <summary>
    /// Stops the heartbeat, handling and listener, and drops queued messages before closing the
    /// socket.
    /// </summary>
    public static void DoNetDisconnect()
    {
        DoPreNetDisconnect();
        Networker.Instance.Disconnect(false);
    }

    /// <summary>
    /// Clearing the receive queue drops messages that arrived but were not yet handled.
    /// </summary>
    public static void DoPreNetDisconnect()
    {
        LoginLogic.StopHeartBeater();
        LoginLogic.StopHandleNetMsg();
        Singleton<LoginLogic>.Instance.DeleteNetStateListener();
        Networker.Instance.ClearRecvQueue();
    }

    /// <summary>
    /// Each call subscribes OnGSNetStateChanged once more through +=, and each
    /// DeleteNetStateListener call removes one subscription.
    /// </summary>
    public static void DoNetConnected()
    {
        LoginLogic.ReHandleNetMsg();
        LoginLogic.ReStartHeartBeater();
        Singleton<LoginLogic>.Instance.AddNetStateListener();
    }
    #endregion

    #region Logic

    public void AccessGameServer(GameServerInfo gameServerInfo)
    {
        loginTicker.AccessGameServer(gameServerInfo);
    }

    public void LoginLS()
    {
        loginTicker.LoginLS();
    }

    public void AddNetStateListener()
    {
        Networker.Instance.onStateChanged += OnGSNetStateChanged;
    }

    public void DeleteNetStateListener()
    {
        Networker.Instance.onStateChanged -= OnGSNetStateChanged;
    }

    /// <summary>
    /// Returns two names: UpdatingPanel if that scene is open, otherwise LoadingPanel, followed by
    /// "StartBgPanel".
    /// </summary>
    public static List<string> SelectMaskPanel()
    {
        List<string> retValue = new List<string>();
        string maskPanel = "LoadingPanel";
        if (null != UIManager.Instance.FindScene(typeof(UpdatingPanel).Name))
        {
            maskPanel = typeof(UpdatingPanel).Name ?? "UpdatingPanel";
        }
        else
        {
            maskPanel = typeof(LoadingPanel).Name ?? "LoadingPanel";
        }

        retValue.Add(maskPanel);
        retValue.Add("StartBgPanel");
        return retValue;
    }

    public static bool CheckIsWorldState()
    {
        return CheckInGameState(GameStateId.World);
    }

    /// <summary>
    /// Returns false when the manager, the tick scene or the current state is missing. It uses
    /// sharedInstanceUnsafe, so a missing manager counts as not being in the state.
    /// </summary>
    public static bool CheckInGameState(GameStateId gameState)
    {
        bool result = false;
        GameSceneManager gameSceneManager = GameSceneManager.sharedInstanceUnsafe;
        if (null != gameSceneManager)
        {
            IGameScene gameScene = gameSceneManager.GetCurrentTickScene();
            if (null != gameScene)
            {
                GameStateBase currentState = gameScene.GetCurrentState() as GameStateBase;
                if (null != currentState)
                {
                    GameStateId gameStateID = currentState.GetStateId();
                    if (gameStateID == gameState)
                    {
                        result = true;
                    }
                }
            }
        }
       
        return result;
    }

    /// <summary>
    /// Returns true when no state exists yet. For example, with no tick scene it returns true, and
    /// with the scene in Login while World is asked for it returns false.
    /// </summary>
    public static bool CheckIsTargetStateOrGameSceneNotInited(GameStateId gameState)
    {
        bool gameSceneNotInited = true;
        bool reallyIsTargetState = false;
        GameSceneManager gameSceneManager = GameSceneManager.sharedInstanceUnsafe;
        if (null != gameSceneManager)
        {
            IGameScene gameScene = gameSceneManager.GetCurrentTickScene();
            if (null != gameScene)
            {
                GameStateBase currentState = gameScene.GetCurrentState() as GameStateBase;
                if (null != currentState)
                {
                    gameSceneNotInited = false;
                    GameStateId gameStateID = currentState.GetStateId();
                    if (gameStateID == gameState)
                    {
                        reallyIsTargetState = true;
                    }
                }
            }
        }

        if (gameSceneNotInited)
        {
            return true;
        }
        else
        {
            return reallyIsTargetState;
        }
    }

    /// <summary>
    /// Returns GameStateId.Default when there is no tick scene or state.
    /// </summary>
    public static GameStateId getCurrentGameStateID
    {
        get 
        {
            IGameScene gameScene = GameSceneManager.sharedInstance.GetCurrentTickScene();
            if (null != gameScene)
            {
                GameStateBase gs = gameScene.GetCurrentState() as GameStateBase;
                if (null != gs)
                {
                    return gs.GetStateId();
                }
            }             
            return GameStateId.Default; ;
        }
    }

    /// <summary>
    /// Removes the local player's entity by its code, clears the local-player references on both
    /// the entity set and the scene, and then destroys LocalPlayerRoot.
    /// </summary>
    public void DeleteLocalPLayer(PelnoTra.Scene mainScene)
    {
        mainScene.entities.Remove(mainScene.GetLocalPlayerCode());
        if (null != mainScene.entities)
        {
            mainScene.entities.SetLocalPlayer(null);
        }
        mainScene.SetLocalPlayer(null);
        LocalPlayerRoot.Destroy();
    }

    #region DefferRecyle
    /// <summary>
    /// The local player is deleted right away. Every other entity goes to the scene's deferred
    /// removal cache instead of being destroyed at once.
    /// </summary>
    private void ReleaseEntities()
    {
        PelnoTra.Scene mainScene = WorldState.activeScene;
        if (null != mainScene)
        {
            mainScene.FreezeLocalPlayer(0.1f);

            DeleteLocalPLayer(mainScene);

            List<Entity> commonCache = mainScene.entities.GetAll(true);
            if (null != commonCache)
            {
                commonCache.Remove(mainScene.GetLocalPlayer());
                mainScene.SetDefferRemoveCache(commonCache);
            }
        }
    }
    #endregion

    #region SendNoticeRequest
    /// <summary>
    /// After the 1.5 delay, it sends the MD5 of the notice ID list, computed when the delegate
    /// runs.
    /// </summary>
    private static void SendNoticeRequestWithWait()
    {
        Common.Root.coro.StartCoroutine(Common.CommonHelper.UIHelps.DoFuncAfterFunc(null, 1.5f,
                            delegate()
                            {
                                U2GS_NoticeRequest noticeReq = new U2GS_NoticeRequest();
                                noticeReq.m_md5 = GameNoticeData.Instance.NoticeIDListMD5_Normal();
                                Networker.Instance.SendMessage(noticeReq);
                            }));
    }
    #endregion

    #region ReConnectProc
    /// <summary>
    /// In Login or World state, it marks a reconnect, stops the ticker, and goes back through
    /// QuitToLoginState, where the reconnect branches of the login handlers take over. In any other
    /// state it shows the disconnect box.
    /// </summary>
    public void ReConnectGameServer_DisconnectedInGame(bool mask = true)
    {
        bool actionToRelogin = false;

        switch (getCurrentGameStateID)
        {
            case GameStateId.Login:
                {
                    if (loginTicker != null)
                    {
                        actionToRelogin = true;
                    }
                }
            	break;
            case GameStateId.World:
                {
                    if (loginTicker != null)
                    {
                        actionToRelogin = true;
                    }
                }
                break;
            default:
            	break;
        }

        if (actionToRelogin)
        {
            loginInfo.isReConnToGS = true;            
            StopLoginTicker();

            LeveledMessageBox.CloseAllLeveledMessageBox(false);

            Common.Root.coro.StartCoroutine(Singleton<LoginLogic>.Instance.loginFunc.QuitToLoginState(null));
        }        
        else if( !actionToRelogin )
        {
            LoginLogic.DisConnectedMessageBox(GameSettingData.MessageBoxLevel.MessageBox_Disconnect, Singleton<TextManager>.Instance.GetText(TextDef.NetDisconnected));
            LoginLogic.LogWarningToFile("Net State is NetDisconnected!!");
        }
    }

    /// <summary>
    /// Leaves the game session and shows the countdown reconnect panel with reset data.
    /// </summary>
    public void AutoReConnFunc()
    {
        LeveledMessageBox.CloseAllLeveledMessageBox(true);
        LoginLogic.PreQuit();
        MaskConstReconnectTipsPanel(true, true, true);//Ongoing ReConn 
    }

    public void DoReConnToServer()
    {
        LoginLogic.PreQuit();
        ReConnectGameServer_DisconnectedInGame();
    }

    /// <summary>
    /// Enters the game with the saved role only if that role is in the received list. For a null
    /// list, or a list without that role, it returns false and sends nothing.
    /// </summary>
    public bool SendEnterGameMessage_LastLoginRole(GS2U_UserPlayerList playerList)
    {
        if (playerList!= null && playerList.m_info != null)
        {
            for (int i = 0; i < playerList.m_info.Count; i++)
            {
                var userInfo = playerList.m_info[i];                
                if (userInfo != null && userInfo.m_roleID == loginInfo.reConnData_GS.roleID)
                {
                    SendEnterGameMessage(loginInfo.reConnData_GS.roleID);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// When no reconnect panel can be obtained, it falls back to a disconnect box whose button has
    /// no handler.
    /// </summary>
    public ReconnectTipsPanel MaskConstReconnectTipsPanel(bool countDown = false, bool resetData = false, bool forceClose = false)
    {
        ReconnectTipsPanel retPanel = ReconnectTipsPanel.Get(countDown, 10f, 1f, resetData, forceClose);
        if (null == retPanel)
        {
            LeveledMessageBox.Get(
                (int)GameSettingData.MessageBoxLevel.MessageBox_Disconnect,
                Singleton<TextManager>.Instance.GetText(TextDef.NetDisconnected),
                Singleton<TextManager>.Instance.GetText(TextDef.C_4),
                null,
                null,
                null,
                false,
                false);
        }
        return retPanel;
    }

    /// <summary>
    /// Does nothing unless a reconnect is in progress. It shows the attempt number on the reconnect
    /// panel and sets its buttons' clickability with SetBtnClickAble(true, false).
    /// </summary>
    public void ConstReconnectTipsPanelTimes(int reconnTimes)
    {
        if (Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS)
        {
            //Mask Message Panel
            var reconPanel = Singleton<LoginLogic>.Instance.MaskConstReconnectTipsPanel(false, false, false);
            if (null != reconPanel)
            {
                reconPanel.setAppendMessage = string.Format(TextManager.GetText_S(TextDef.login_reconnent_message2), reconnTimes);
                reconPanel.SetBtnClickAble(true, false);
            }
        }
    }
    #endregion

    #endregion

    /// <summary>
    /// These flags record which setup last ran, so each UnInit method only acts after its matching
    /// Init.
    /// </summary>
    private bool m_loginPanelPCInitialized = false;
    private bool m_loginPanelMobileInitialized = false;
    /// <summary>
    /// Counts line lists received during a reconnect. It resets to 0 for each login result and when
    /// the retry cap is hit.
    /// </summary>
    private int m_gsTryConnCount = 0;
    private bool m_changeGSLineInitialized = false;

    //-------------------------data
    private LoginTicker m_loginTicker = null;

    /// <summary>
    /// When this is set, it receives every network state change instead of the default disconnect
    /// handling.
    /// </summary>
    public SocketClient.NetStatusChanged onNetStatusChanged = null;

    private LoginInfo m_loginInfo = new LoginInfo();
    public PlatformUserInfo platformUserInfo = new PlatformUserInfo();

    private LoginFunc m_loginFunc = null;

    //====================NetMsg
    private NetMessageReg m_msgReg;
    /// <summary>
    /// Static flag set by the first login result in a login attempt, so that later queue messages
    /// are ignored. Each login panel setup clears it.
    /// </summary>
    private static bool ms_gotLoginResult = false;
    /// <summary>
    /// The identity from the last change-line response, used when syncing login data for the chosen
    /// line.
    /// </summary>
    private static string ms_tempIdentity = string.Empty;
}
