/*
 * Runs the client game scene. On entry it reads debug tracing settings, starts the heartbeater,
 * creates a state object for each GameStateId slot, pushes the default state, and binds server
 * messages and game signals to handlers here. OnExitScene undoes this: it releases the created
 * states, disposes the bindings and detaches the same signal handlers. Each frame it ticks the
 * heartbeater. The message handlers localize server text, choose how to show it from code type
 * bits, and forward some error codes to the active world scene or the UI.
 */
#region Using Directives

using System;
using Common.GameManager;
using Database;
using GameLogic;
using Network;
using Network.Messages;
using UniScene;
using UnityEngine;

#endregion

public class GameScene : IGameScene
{
    /// <summary>
    /// Result codes carried in GS2U_MsgBoxTips.m_code. Only SUCC and CHANGE_MAPLINE get their own
    /// handling; every other value is treated as a login failure.
    /// </summary>
    private enum GS2U_MsgBoxTips_RESULT
    {
        GS_2_LS_CHECKACCOUNT_RESULT_CHANGE_MAPLINE = -5,
        GS_2_LS_CHECKACCOUNT_RESULT_ONLINEGS = -4,
        GS_2_LS_CHECKACCOUNT_RESULT_TIMEOUT = -3,
        GS_2_LS_CHECKACCOUNT_RESULT_KEY_INVALID = -2,
        GS_2_LS_CHECKACCOUNT_RESULT_NOTFOUND = -1,
        GS_2_LS_CHECKACCOUNT_RESULT_SUCC = 0,
    }

    /// <summary>
    /// Error codes for which PlayErrorSound plays the error sound, checked with Contains on each
    /// GS2U_Error.
    /// </summary>
    private static System.Collections.Generic.List<uint> PromptErrorCod = new System.Collections.Generic.List<uint> { 5004, 3003 };

    public UniScene.Messenger msger { get { return UniScene.Messenger.sharedInstance; } }

    /// <summary>
    /// Indexed by (int)GameStateId and created with eight slots in OnEnterScene. A slot not
    /// assigned there stays null, which PushState and GetLoadedState have to allow for.
    /// </summary>
    private IGameState[] m_states;
    /// <summary>
    /// Holds the bindings from server message types to the OnNetMessage overloads. It is disposed
    /// and set to null in OnExitScene.
    /// </summary>
    private NetMessageReg m_msgReg;

    public GameScene()
        : base(-1)
    {
    }

    #region IGameScene
    public override void OnEnterScene()
    {
        if (null != ConfigManager.global)
        {
            try
            {
                // The pushed config path has to be popped even if reading fails, so PopPath sits
                // in finally to keep the path stack balanced.
                ConfigManager.global.PushPath("Root.Debug");
                // Turns general message logging off and passes the TracingMsgs string from the
                // Root.Debug section to the networker.
                Networker.sharedInstance.logMessageEnable = false;
                Networker.sharedInstance.SetTracingMsgs(
                    ConfigManager.global.GetString("TracingMsgs", false));
            }
            finally
            {
                ConfigManager.global.PopPath();
            }
        }

        // Any exception during this setup is caught and dropped. OnEnterScene therefore does not
        // throw, but the steps after the failing one do not run.
        try
        {
            Networker.sharedInstance.defaultHandler = NetMessageDefaultHandler;

            m_heartbeater.Initialize(true);

            // The size 8 must agree with the loop bound in OnExitScene. Lookups index by state id,
            // so an id of 8 or more throws.
            m_states = new IGameState[8];
            m_states[(int)GameStateId.GameUpdate] = new UpdateState(this);
            m_states[(int)GameStateId.Login] = new LoginState(this);
            m_states[(int)GameStateId.CreatePlayer] = new CreatePlayerState(this);
            m_states[(int)GameStateId.SelectPlayer] = new SelectPlayerState(this);
            m_states[(int)GameStateId.SceneLoading] = new SceneLoadingState(this);
            m_states[(int)GameStateId.SameResSceneLoading] = new SameResSceneLoadingState(this);
            m_states[(int)GameStateId.World] = new WorldState(this);

            // This runs after the array is filled, so the state objects already exist when the
            // default state is pushed.
            base.PushState(GameStateId.Default);

            // Each Bind pairs a message type with the OnNetMessage overload whose parameter type
            // matches it.
            m_msgReg = new NetMessageReg(new[] {
                NetMessageReg.Bind<GS2U_Error>(OnNetMessage),
                NetMessageReg.Bind<GS2U_TipsError>(OnNetMessage),
                NetMessageReg.Bind<GS2U_KickOutTip>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MsgBoxTips>(OnNetMessage),

                NetMessageReg.Bind<GS2U_NoticeResponse>(OnNetMessage),
                NetMessageReg.Bind<GS2U_NoticeAdd>(OnNetMessage),
                NetMessageReg.Bind<GS2U_NoticeDel>(OnNetMessage),
                
                NetMessageReg.Bind<GS2U_VariantInfo>(OnNetMessage),
                NetMessageReg.Bind<Any_UpdateVariant>(OnNetMessage),
                NetMessageReg.Bind<Any_UpdateBitVariant>(OnNetMessage),

                NetMessageReg.Bind<GS2U_ReconnectLoginRequestFail>(OnNetMessage),
            });


            // Every handler attached here is detached in OnExitScene. Keep the two lists in step;
            // otherwise re-entering the scene attaches a handler a second time.
            Game.Sig.scene.slot_QuitToLogin += LoginLogic.NullSceneLoadingTransition;
            Game.Sig.property.slot_AttributeChange_str += GameSettingData.SubmitExtendData_SetGameUnionName;

            Game.Sig.NetCondition.slot_CancelDisconnectedState += LoginLogic.CancelDisconnectedMsgBox;

            Game.Sig.GameAnalysis.slot_DiamondChanged += OnDiamondChanged;
        }
        catch (Exception)
        {
        }
    }
    public override void OnExitScene()
    {
        m_heartbeater.Uninitialize();

        // The bound 8 matches the array created in OnEnterScene. Empty slots are skipped, and each
        // created state gets ReleaseState before the array is dropped.
        for (int index = 0; index < 8; index++)
        {
            if (m_states[index] != null)
            {
                m_states[index].ReleaseState();
            }
        }
        m_states = null;

        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }

        // Clears the default handler set on entry, so the networker no longer calls into this
        // scene.
        Networker.sharedInstance.defaultHandler = null;


        Game.Sig.scene.slot_QuitToLogin -= LoginLogic.NullSceneLoadingTransition;
        Game.Sig.property.slot_AttributeChange_str -= GameSettingData.SubmitExtendData_SetGameUnionName;

        Game.Sig.NetCondition.slot_CancelDisconnectedState -= LoginLogic.CancelDisconnectedMsgBox;

        Game.Sig.GameAnalysis.slot_DiamondChanged -= OnDiamondChanged;
    }
    public override void OnUpdate(float deltaTime)
    {
        // Ticks the heartbeater that was initialized in OnEnterScene once per frame.
        m_heartbeater.Update();
    }
    #endregion

    /// <summary>
    /// A direct array lookup by id, which returns null for a slot that OnEnterScene did not fill.
    /// </summary>
    public IGameState GetLoadedState(GameStateId id)
    {
        return m_states[(int)id];
    }
    /// <summary>
    /// Prefers the current state if it is a T. Otherwise it returns the first T in m_states in
    /// index order, or null when none matches.
    /// </summary>
    public T GetLoadedState<T>() where T : IGameState
    {
        var state = GetCurrentState() as T;
        if (state != null)
            return state;
        for (int i = 0; i < m_states.Length; i++)
        {
            state = m_states[i] as T;
            if (state != null)
                return state;
        }
        return state;
    }
    /// <summary>
    /// Maps a numeric state id to its prepared state object. An empty slot is still pushed, as null
    /// with the extra true flag passed to the base. Either way the base's success result is
    /// returned.
    /// </summary>
    protected override bool PushState(uint stateId, object arg = null, ReservedAction action = ReservedAction.DEFAULT)
    {
        var state = m_states[stateId];
        bool result = false;
        if (state == null)
        {
            IGameState newState = null;
            result = base.PushState(newState, arg, action, true);
            if (!result)
            {
                return false;
            }
        }
        else
        {
            result = base.PushState(state, arg, action);
            if (!result)
            {
                return false;
            }
        }
        return result;
    }

    #region MessageHandler
    /// <summary>
    /// Created together with the scene. It gets Initialize(true) in OnEnterScene, Update every
    /// frame and Uninitialize in OnExitScene.
    /// </summary>
    private Heartbeater m_heartbeater = new Heartbeater();
    /// <summary>
    /// Installed as the networker's default handler. It returns false for every message id,
    /// heartbeat acknowledgements included.
    /// </summary>
    private bool NetMessageDefaultHandler(BaseMessage msg)
    {
        MessageType id = msg.GetId();
        switch (id)
        {
            case MessageType.MSG_GS2U_HeartBeatAck:
                break;
            default:
                break;
        }

        return false;
    }
    private bool GameMessageDefaultHandler(Common.BitMsger.BaseMessage _msg)
    {
        var msg = _msg as UniScene.Message;
        if (msg != null)
        {
            switch (msg.msgId)
            {
                case MessageId.PickNPC:
                    break;
                case MessageId.PickPlayer:
                    break;
            }

            return true;
        }
        return false;
    }
    private void OnNetMessage(GS2U_NpcList msg)
    { }
    /// <summary>
    /// Handles a server error in two independent parts. First it shows localized text according to
    /// the code type bits. Then a per-code follow-up runs, whether or not any text was shown.
    /// </summary>
    private void OnNetMessage(GS2U_Error netError)
    {
        if (netError != null && netError.m_params != null)
        {
            // Parameters are localized in place before formatting, so both the message text and
            // the later number parsing see the localized strings.
            int param_count = netError.m_params.Count;
            for(int param_i = 0; param_i < param_count; ++param_i)
            {
                netError.m_params[param_i] = Database.Cfgserverstrings.Localize(netError.m_params[param_i]);
            }
        }
        int codeType;
        string error = GameLogic.PartialErrorDesc.GetErrorFullDesc((int)netError.m_errorCode, netError.m_params, out codeType);
        
        PlayErrorSound(netError);
        // Nothing is shown when the text is empty or the Pipei bit is set. Otherwise the Chat,
        // FloatBlueTips and FullConfirmBox bits are tested separately. For example, a code type
        // with both Chat and FloatBlueTips set posts a chat line and a floating prompt.
        if (!string.IsNullOrEmpty(error) && (codeType & (int) PromptMode.Pipei) != (int) PromptMode.Pipei)
        {
            if ((codeType & (int)PromptMode.Chat) == (int)PromptMode.Chat)
            {
                Singleton<ChatManager>.Instance.SystemMsg(error);
            }
            if ((codeType & (int)PromptMode.FloatBlueTips) == (int)PromptMode.FloatBlueTips)
            {
                // For code 2014 the floating prompt shows only the text before the last ':'. For
                // example, "Target too far: 12" is shown as "Target too far".
                if (netError.m_errorCode == 2014)
                {
                    string refinedError = error.Substring(0, error.LastIndexOf(':'));
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, refinedError);
                }
                else
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, error);
                }
            }
            if ((codeType & (int)PromptMode.FullConfirmBox) == (int)PromptMode.FullConfirmBox)
            {
                // The confirm box gets one button, with the localized confirm label and no
                // callback.
                ButtonInformation buttonInfo = new ButtonInformation();
                buttonInfo.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                buttonInfo.buttonFunc = null;
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, error, buttonInfo);
            }
        }
        switch (netError.m_errorCode)
        {
            // These codes carry a monster id as the first parameter. When it parses, it is passed
            // to the active world scene, if there is one.
            case 2009:
            case 2010:
            case 2012:
                if (netError.m_params != null && netError.m_params.Count > 0)
                {
                    ulong monsterID = 0;
                    if (ulong.TryParse(netError.m_params[0], out monsterID))
                    {
                        PelnoTra.Scene mainScene = WorldState.activeScene;
                        if (null != mainScene)
                        {
                            mainScene.OnNetMessage_ErrorCode_InvalidCode(monsterID);
                        }
                    }
                }
                return;
            // Needs at least three parameters: monster id, far distance and current distance. All
            // three must parse, and the monster must be found in the active scene, before
            // SetFarDisCode is called.
            case 2014:
                if (netError.m_params != null && netError.m_params.Count >= 3)
                {
                    ulong monsterID = 0;
                    float farDistance, curDistance;
                    if (ulong.TryParse(netError.m_params[0], out monsterID) &&
                        float.TryParse(netError.m_params[1], out farDistance) &&
                        float.TryParse(netError.m_params[2], out curDistance))
                    {
                        PelnoTra.Scene mainScene = WorldState.activeScene;
                        if (null != mainScene)
                        {
                            var chara = mainScene.Find<PelnoTra.Monster>(monsterID);
                            if (chara != null)
                            {
                                mainScene.SetFarDisCode(monsterID, farDistance, curDistance);
                            }
                        }
                    }
                }
                return;
            // 14001 closes the activation code panel and 8 clears the teleport request flag. Other
            // codes have no follow-up.
            case 14001:
                ActivationCodeInputPanel.ClosePanel();
                return;
            case 8:
                WorldMap.teleportRequestingMark = false;
                return;
        }
    }
    /// <summary>
    /// Shows the description for the tip code as a floating prompt, but only when the code is
    /// known. The prompt position returned by the lookup is not used.
    /// </summary>
    private void OnNetMessage(GS2U_TipsError msg)
    {
        string strTipsError;
        int promptPos;
        if (GameLogic.ErrorCode.GetCodeDesc(msg.m_errorCode, out strTipsError, out promptPos))
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, strTipsError);
    }
    private void OnNetMessage(GS2U_KickOutTip kickOutTip)
    {
        if(kickOutTip == null)
            return;

        // Order: the net-state listener is removed, the kick is logged, the connection is dropped
        // and the login model is interrupted. Only then is the notice box shown.
        Singleton<LoginLogic>.Instance.DeleteNetStateListener();


        LoginLogic.LogToFile("Server : KickOutTip Msg Received, Disconnected");
        LoginLogic.DoNetDisconnect();
        LoginModel.model.Interupt();

        KickOutType eType = (KickOutType)kickOutTip.m_type;

        string strNotice = string.Empty;

        // TimeOutLoadChara reuses the TimeOut text. Any kick type not listed falls back to the
        // generic disconnected text.
        switch (eType)
        {
            case KickOutType.LoginFighting:
                strNotice = Locale.TextManager.GetText_S(Locale.TextDef.KickedByServer_LoginFighting);
                break;
            case KickOutType.Normal:
                strNotice = Locale.TextManager.GetText_S(Locale.TextDef.KickedByServer_Normal);
                break;
            case KickOutType.TimeOut:
                strNotice = Locale.TextManager.GetText_S(Locale.TextDef.KickedByServer_TimeOut);
                break;
            case KickOutType.ServerClosed:
                strNotice = Locale.TextManager.GetText_S(Locale.TextDef.KickedByServer_ServerClosed);
                break;
            case KickOutType.TimeOutLoadChara:
                strNotice = Locale.TextManager.GetText_S(Locale.TextDef.KickedByServer_TimeOut);
                break;
            default:
                strNotice = Locale.TextManager.GetText_S(Locale.TextDef.NetDisconnected);
                break;

        }

        LoginLogic.DisConnectedMessageBox(GameSettingData.MessageBoxLevel.MessageBox_Disconnect, strNotice, null, null);
    }
    private void OnNetMessage(GS2U_MsgBoxTips msg)
    {
        if(msg == null)
            return;
        String strMsg = null;
        // Acted on only during a normal login. While changing game server line or reconnecting,
        // the message is ignored.
        if ((!Singleton<LoginLogic>.Instance.loginInfo.isChangeGSLine) && (!Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS))
        {
            if (msg.m_code == (int)GS2U_MsgBoxTips_RESULT.GS_2_LS_CHECKACCOUNT_RESULT_SUCC)
            {
                LoginLogic.SetShowTips(Locale.TextManager.GetText_S(Locale.TextDef.login_getPlayerList));
                return;
            }
            else if (msg.m_code == (int)GS2U_MsgBoxTips_RESULT.GS_2_LS_CHECKACCOUNT_RESULT_CHANGE_MAPLINE)
            {
                // The line-change prompt appears only when a local player in a scene exists.
                // Either way the method returns after this branch.
                PelnoTra.LocalPlayer lp = PelnoTra.LPersistentData.localPlayer;
                if (lp != null && lp.scene != null)
                {
                    // Records the auto-fight state in LPersistentData before the prompt is shown.
                    PelnoTra.LPersistentData.m_isNeedAutoFightWhenChangeLine = lp.IsAutoFightOn();
                    
                    ButtonInformation buttonInfo1 = new ButtonInformation();
                    buttonInfo1.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.C_4);
                    buttonInfo1.buttonFunc = () =>
                    {
                        U2GS_RequestEnterMapLine reqMsg = new U2GS_RequestEnterMapLine();

                        reqMsg.m_mapID = (UInt16)lp.scene.mapId;
                        reqMsg.m_lineID = 0;

                        Networker.Instance.SendMessage(reqMsg);
                    };

                    ButtonInformation buttonInfo2 = new ButtonInformation();
                    buttonInfo2.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.D_4);
                    buttonInfo2.buttonFunc = null;


                    // The server's m_msg is inserted into the localized line-change text.
                    strMsg = String.Format(Locale.TextManager.GetText_S(Locale.TextDef.changeLine_Tips_strings), msg.m_msg);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, strMsg, buttonInfo1, buttonInfo2);
                }
                return;
            }
            else
            {
                // Every other result code ends the login step box with the authentication-failed
                // and online-check-failed texts, joined by a comma.
                LoginLogic.StopLoginStepBox(Locale.TextManager.GetText_S(Locale.TextDef.login_authenticateFailed) + "," + Locale.TextManager.GetText_S(Locale.TextDef.login_getLSOnlineFailedMsg));
            }
        }
        
    }
    private void OnNetMessage(GS2U_NoticeResponse msg)
    {
        // Only a successful response replaces the notice data. Each notice's content is first
        // parsed and then localized in place.
        if (msg != null && msg.m_noticeList != null)
        {
            if (msg.m_result == (int)var_Notice_Response.VAR_POST_NOTICE_SUCCESS)
            {
                for (int i = 0; i < msg.m_noticeList.Count; i++)
                {
                    string localeFull = Cfgserverstrings.ParseNotice(msg.m_noticeList[i].m_content);
                    msg.m_noticeList[i].m_content = Cfgserverstrings.Localize(localeFull); 
                }
                Singleton<GameNoticeData>.Instance.SetNoticeData(msg.m_noticeList);
            }
            
        }
    }
    /// <summary>
    /// Uses the same parse-then-localize step as the response handler, without a result check, and
    /// passes the list to SetNoticeData.
    /// </summary>
    private void OnNetMessage(GS2U_NoticeAdd msg)
    {
        if (msg != null && msg.m_notice != null)
        {
            for (int i = 0; i < msg.m_notice.Count; i++)
            {
                string localeFull = Cfgserverstrings.ParseNotice(msg.m_notice[i].m_content);
                msg.m_notice[i].m_content = Cfgserverstrings.Localize(localeFull);
            }
            Singleton<GameNoticeData>.Instance.SetNoticeData(msg.m_notice);
        }
    }
    /// <summary>
    /// Loads the server-saved settings. The name display refresh runs even when msg is null.
    /// </summary>
    private void OnNetMessage(GS2U_VariantInfo msg)
    {
        if (msg != null)
        {
            Singleton<GameSettingData>.Instance.InitServerSavedGameSettingData(msg.m_variantList);
        }

        GameSetting.SetPlayerAndPetNameShow();

    }
    /// <summary>
    /// Update and bit-update messages both feed their list into the same settings initializer as
    /// the full variant info.
    /// </summary>
    private void OnNetMessage(Any_UpdateVariant msg)
    {
        if (msg != null)
        {
            Singleton<GameSettingData>.Instance.InitServerSavedGameSettingData(msg.m_updateVariantList);
        }
    }

    private void OnNetMessage(Any_UpdateBitVariant msg)
    {
        if (msg != null)
        {
            Singleton<GameSettingData>.Instance.InitServerSavedGameSettingData(msg.m_updateVariantList);
        }
    }
    /// <summary>
    /// Removes a notice by its id. A null id is ignored.
    /// </summary>
    private void OnNetMessage(GS2U_NoticeDel msg)
    {
        if (msg != null && msg.m_id != null)
        {
            Singleton<GameNoticeData>.Instance.RemoveData_Normal(msg.m_id);
        }
    }

    /// <summary>
    /// Plays the error sound only for codes listed in PromptErrorCod.
    /// </summary>
    private void PlayErrorSound(GS2U_Error error)
    {
        if (PromptErrorCod.Contains(error.m_errorCode))
        {
            EventSound.play(EventSound.TEvent.Error, false);
        }
    }

    /// <summary>
    /// Reports the local player's diamond changes to TalkingData. A positive change from a mail
    /// fetch is recorded as a reward, and any negative change as a purchase named by the reason
    /// code. For example, value -30 with reason 12 records purchase "12" with amount 30 and count
    /// 1. Positive changes from other reasons are not reported.
    /// </summary>
    private void OnDiamondChanged(PelnoTra.Character owner, RolebaseAttribute type, int value, ushort reason)
    {
        if (null != owner && owner.IsLocalPlayer() && type == RolebaseAttribute.Diamond)
        {
            if (reason == (ushort)DiamondReason.DIAMOND_MailFetch
                && value > 0)
            {
                PlatformHelper.TalkingDataInterface.tdgaOnReward(
                    value,
                    PlatformHelper.TalkingDataInterface.COINREWARD_TYPE.REWARD_CoinSourceMail.ToString());
            }

            if (value < 0)
            {
                PlatformHelper.TalkingDataInterface.tdgaOnPurchase(
                    reason.ToString(),
                    -value,
                    1);
            }
        }
    }

    /// <summary>
    /// 断线重连处理
    /// </summary>
    /// <param name="msg"></param>
    private void OnNetMessage(GS2U_ReconnectLoginRequestFail msg)
    {
        // Stops the login ticker before closing the login step box with the reconnect-failed text
        // and the C_4 label.
        Singleton<LoginLogic>.Instance.StopLoginTicker();
        LoginLogic.StopLoginStepBox(Locale.TextManager.GetText_S(Locale.TextDef.login_reConnectGSFailed), null, true, Locale.TextManager.GetText_S(Locale.TextDef.C_4));
    }

    #endregion
}
