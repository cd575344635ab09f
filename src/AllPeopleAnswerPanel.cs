/*
 * Drives a full-screen quiz panel that shows a shared question, a countdown, a live chat of
 * answers and a ranking, reading all quiz state from the PeopleAnswerManager singleton.
 * OnUIResLoaded caches child widgets, reads three tables from global setup and wires the input and
 * voice events. It then calls Init to draw the current state and AddHandle to subscribe to manager
 * callbacks; OnPreDestroy undoes those subscriptions and leaves the voice room. Typed or spoken
 * answers are judged by CheckMsg and sent to the server, and answers come back through UpdateTalk
 * as chat rows, capped at fifty. Update ticks one of two countdowns about once per second,
 * depending on the manager's state.
 */
using System.Collections;
using System.Collections.Generic;
using Common;
using Database;
using Goods;
using Locale;
using Network;
using Network.Messages;
using UnityEngine;

/// <summary>
/// Opened through the static Open and closed through Close. Besides cached widgets it keeps only
/// countdown parts, the chat row list and the ranking rows.
/// </summary>
public class AllPeopleAnswerPanel : MaximizeBasePanel
{
    /// <summary>
    /// Tag placed in the permission request mark, so that OnPressVoiceCore can tell its own
    /// permission results from those requested by other code through the same event.
    /// </summary>
    private readonly string MARK_ALLPEOPLEANSWERPANEL = "allpeopleanswerpanel";
    /// <summary>
    /// Chat rows in the order they were added, each pairing a sender role id with its row
    /// transform. UpdateTalkPanel lays rows out by their index here and trims the oldest past
    /// fifty, and OnPicDownloadHandler searches this list by sender.
    /// </summary>
    private List<NewFriendChatPanel.ChatInfoTrans> m_addFriendsList =
        new List<NewFriendChatPanel.ChatInfoTrans>();

    private float m_updateTime = 1;
    /// <summary>
    /// Total drag distance beyond which a held voice press switches the record panel to Option,
    /// which EndAudio treats as cancel.
    /// </summary>
    private float m_voiceIconWidth = 400f;
    /// <summary>
    /// Sum of drag deltas since the voice press began; it is reset to zero on release.
    /// </summary>
    private Vector2 m_move = Vector2.zero;

    #region 组件

    private GameObject m_closeBtn;
    private GameObject m_sendBtn;
    private GameObject m_VioceBtn;
    private GameObject m_insertBtn;
    private UIInput m_input;

    private GameObject m_waitObj;
    private UILabel m_waitLab;

    private GameObject m_answerObj;
    private UILabel m_questionLab;
    private UILabel m_questionIndexLab;
    private UISprite m_questionSpr;
    private UILabel m_questionWaitLab;
    private UILabel m_questionAwardLab;
    private UISprite m_questionAwardSpr;


    /// <summary>
    /// Hidden templates cloned for each chat row: one for the local player's messages and one for
    /// everyone else's.
    /// </summary>
    private GameObject m_meTmp;
    private GameObject m_otherTmp;

    private UIPanel m_talkPanel;
    private Transform m_talkGrid;

    private UIPanel m_rankPanel;
    private Transform m_rankGrid;
    /// <summary>
    /// Row templates for the live ranking; UpdateRank uses m_rankmyTmp for the row whose name
    /// matches the local player's name.
    /// </summary>
    private GameObject m_rankTmp;
    private GameObject m_rankmyTmp;
    private UIDragScrollView m_dragScrollView;

    /// <summary>
    /// Fixed widget showing the local player's own rank and score, refreshed by UpdatemeRank.
    /// </summary>
    private GameObject m_meRankTmp;
    private UILabel m_meRankTmpName;
    private UILabel m_meRankTmpRank;
    private UISprite m_meRankTmpRankSpr;
    private UILabel m_meRankTmpScore;

    /// <summary>
    /// End-of-quiz reward window filled by InitRewardPanel; its Close button closes the whole
    /// panel.
    /// </summary>
    private GameObject m_rewardPanelObj;
    private UIGrid m_rewardListGrid;
    private GameObject m_rewardTmp;
    private GameObject m_rewardMeTmp;
    private GameObject m_CloseBtn;
    private AudioRecordPanel m_audioRecordPanel;

    #endregion

    /// <summary>
    /// Set while the chat should follow its newest row. OnDrag clears it when the user scrolls
    /// away, and SetScrollAmount snaps only if it is still set.
    /// </summary>
    private bool m_needUpdateScroll = false;
    private Cfgallplayerquestion m_cfgQuestion;
    private int[][] m_cfgGlobal;
    /// <summary>
    /// Rows read as [from, to, ratio]. An answer whose order value falls in [from, to) gets that
    /// ratio, and only the first three rows are checked.
    /// </summary>
    private float[][] m_cfgGlobalTiem;
    /// <summary>
    /// Rows read as [from rank, to rank, item id]; InitRewardPanel uses only the first three rows.
    /// </summary>
    private int[][] m_cfgGlobalAward;
    private PelnoTra.LocalPlayer m_localPlayer;
    private string m_roleName;

    private int m_chatIndex = 0;
    /// <summary>
    /// Time.time of the last countdown tick; Update ticks again once a full second has passed since
    /// this value.
    /// </summary>
    private float m_curTime;
    //等待时间倒计时
    private ulong m_hours_0;
    private ulong m_minutes_0;
    private ulong m_seconds_0;

    /// <summary>
    /// Split of the per-question countdown into hours, minutes and seconds, set from the manager's
    /// open seconds in UpdateQuestion and stepped by CountDown.
    /// </summary>
    private ulong m_hours_1;
    private ulong m_minutes_1;
    private ulong m_seconds_1;

    private float m_recordStartTime;

    /// <summary>
    /// Reuses an existing instance by reactivating its root; otherwise it loads the panel from its
    /// prefab path. Either way the caller gets the instance.
    /// </summary>
    public static AllPeopleAnswerPanel Open()
    {
        AllPeopleAnswerPanel panel =
            UIManager.Instance.FindUISceneByType<AllPeopleAnswerPanel>(true);
        if (panel == null)
            panel = UIManager.Instance.OpenScene<AllPeopleAnswerPanel>(
                "UI/Panel/AllPeopleAnswerPanel/AllPeopleAnswerPanel", true);
        else
        {
            panel.rootGameObject.SetActive(true);
        }
        return panel;
    }

    /// <summary>
    /// Does nothing when no instance is found.
    /// </summary>
    public static void Close()
    {
        AllPeopleAnswerPanel panel = UIManager.Instance.FindUISceneByType<AllPeopleAnswerPanel>();
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    public override UISceneType sceneType
    {
        get { return UISceneType.Maximize; }
    }

    #region UI创建

    protected override void OnUIResLoaded()
    {
        // Each FindChild path below must match the prefab hierarchy. A missing node returns null,
        // and the following .gameObject or GetComponent access then throws.
        base.OnUIResLoaded();
        m_sendBtn = m_panelOffset.FindChild("rightBottom/Input/ButtonSend").gameObject;
        m_VioceBtn = m_panelOffset.FindChild("rightBottom/Input/Voice").gameObject;
        m_input = m_panelOffset.FindChild("rightBottom/Input/Input").GetComponent<UIInput>();

        m_waitObj = m_panelOffset.FindChild("top/Wait").gameObject;
        m_waitLab = m_panelOffset.FindChild("top/Wait/Scend").GetComponent<UILabel>();

        m_answerObj = m_panelOffset.FindChild("center").gameObject;
        m_questionLab = m_panelOffset.FindChild("center/Question").GetComponent<UILabel>();
        m_questionIndexLab = m_panelOffset.FindChild("center/Question/QuestionIndex").GetComponent<UILabel>();
        m_questionSpr = m_panelOffset.FindChild("center/Question/IsRight").GetComponent<UISprite>();
        m_questionWaitLab = m_panelOffset.FindChild("center/Time").GetComponent<UILabel>();
        m_questionAwardLab = m_panelOffset.FindChild("center/Award").GetComponent<UILabel>();
        m_questionAwardSpr = m_panelOffset.FindChild("center/Award/Sprite").GetComponent<UISprite>();


        m_meTmp = m_panelOffset.FindChild("right/meTmp").gameObject;
        m_otherTmp = m_panelOffset.FindChild("right/otherTmp").gameObject;
        m_talkPanel = m_panelOffset.FindChild("right/panel").GetComponent<UIPanel>();
        m_talkGrid = m_panelOffset.FindChild("right/panel/grid");

        m_rankPanel = m_panelOffset.FindChild("left/copy/panel").GetComponent<UIPanel>();
        m_rankGrid = m_panelOffset.FindChild("left/copy/panel/grid");
        m_rankTmp = m_panelOffset.FindChild("left/copy/copyTmp").gameObject;
        m_rankmyTmp = m_panelOffset.FindChild("left/copy/myTmp").gameObject;

        m_meRankTmp = m_panelOffset.FindChild("left/meTmp").gameObject;
        m_meRankTmpName = m_panelOffset.FindChild("left/meTmp/Name").GetComponent<UILabel>();
        m_meRankTmpRank = m_panelOffset.FindChild("left/meTmp/Rank").GetComponent<UILabel>();
        m_meRankTmpRankSpr = m_panelOffset.FindChild("left/meTmp/RankSprite").GetComponent<UISprite>();
        m_meRankTmpScore = m_panelOffset.FindChild("left/meTmp/Score").GetComponent<UILabel>();

        m_rewardPanelObj = m_panelOffset.FindChild("Award").gameObject;
        m_rewardListGrid = m_panelOffset.FindChild("Award/AwardList").GetComponent<UIGrid>();
        m_rewardTmp = m_panelOffset.FindChild("Award/copyTmp").gameObject;
        m_rewardMeTmp = m_panelOffset.FindChild("Award/meTmp").gameObject;
        m_CloseBtn = m_panelOffset.FindChild("Award/Close").gameObject;

        // The three tables and the local player must be read before Init, because Init draws chat
        // rows whose award branch indexes m_cfgGlobalTiem and compares role ids.
        m_cfgGlobal = Cfgglobalsetup.GetIntArray_2d("allplayerquestion_integral");
        m_cfgGlobalTiem = Cfgglobalsetup.GetFloatArray_2d("allplayerquestion_ratio");
        m_cfgGlobalAward = Cfgglobalsetup.GetIntArray_2d("allplayerquestion_reward");

        m_localPlayer = WorldState.activeScene.GetLocalPlayer();

        // Hooks OnDrag into the scroll view's momentum notification, so that a drag released near
        // the end turns auto-scroll back on.
        var bg3Trans = m_panelOffset.FindChild("top/bg/bg3").transform;
        if (bg3Trans != null)
        {
            m_dragScrollView = bg3Trans.GetComponent<UIDragScrollView>();
            UIScrollView scrollView = m_dragScrollView.scrollView;
            scrollView.onMomentumMove =
                (UIScrollView.OnDragNotification) System.Delegate.Combine(scrollView.onMomentumMove,
                    new UIScrollView.OnDragNotification(this.OnDrag));
        }

        AddTextrue("Textures/UI/Base_Bg_36", m_panelOffset.FindChild("top/Bg"));

        // The reward window's close button closes the entire panel, not just the window.
        UIEventListener.Get(m_CloseBtn).onClick += go =>
            {
                Close();
            };
        // Press and release both go through a permission request first, and drag deltas accumulate
        // in OnMove to decide whether the recording is cancelled.
        UIEventListener pressVoice = UIEventListener.Get(m_VioceBtn);
        pressVoice.onPress += OnPressVoice;
        pressVoice.onDrag += this.OnMove;

        // Init draws the current state before AddHandle subscribes, so later manager callbacks
        // update a panel that has already been drawn.
        Init();
        AddHandle();

        UIEventListener.Get(m_sendBtn).onClick += SendBtnClick;
        // Joins the voice chat channel named by the manager's room id and ignores the result;
        // OnPreDestroy leaves the same channel.
        VoicePlugin.Interface.JoinChatChannel(Singleton<PeopleAnswerManager>.Instance.m_roomID.ToString(),
            (string roomId, bool bol) => { });
        m_roleName = WorldState.activeScene.GetLocalPlayer().GetProp_Name();

        // Permission results from every requester arrive here; OnPressVoiceCore filters them by
        // permission and mark.
        PlatformInterface.AddRequestPermissionEvent(OnPressVoiceCore);
    }

    /// <summary>
    /// Steps a countdown by one second. time is the manager's remaining seconds, and hours, minutes
    /// and seconds are this panel's split of it. All are passed by ref, so the manager's field is
    /// decremented too. Seconds borrow from minutes and minutes from hours, so 1:00:00 becomes
    /// 0:59:59. At 0:00:00 it returns without touching the label. Each part is padded to two digits
    /// and prefixed with titleName. Example: time 1 at 0:00:01 becomes time 0 at 00:00:00, and the
    /// label is then cleared.
    /// </summary>
    private void CountDown(ref ulong time, ref ulong hours, ref ulong minutes, ref ulong seconds, UILabel textCountdown,
        string titleName = "")
    {
        // The value is unsigned, so this guard keeps it from wrapping below zero.
        if (time > 0)
            time -= 1;

        if (seconds <= 0)
        {
            if (minutes <= 0)
            {
                if (hours <= 0)
                {
                    return;
                }
                else
                {
                    hours = hours - 1;
                    minutes = 59;
                    seconds = 59;
                }
            }
            else
            {
                minutes = minutes - 1;
                seconds = 59;
            }
        }
        else
        {
            seconds = seconds - 1;
        }

        string tempHours = hours < 10 ? "0" + hours : hours + "";
        string tempMinutes = minutes < 10 ? "0" + minutes : minutes + "";
        string tempSeconds = seconds < 10 ? "0" + seconds : seconds + "";
        textCountdown.text = titleName + string.Format("{0}:{1}:{2}", tempHours, tempMinutes, tempSeconds);

        if (time <= 0)
        {
            textCountdown.text = "";
        }
    }

    private void Update()
    {
        // The labels are assigned in OnUIResLoaded, so nothing ticks before loading finishes.
        if (!hasLoaded) return;
        // Runs at most one tick per frame, so a gap of several seconds between frames still
        // advances the clock by only one second.
        if (Time.time - m_curTime >= 1)
        {
            // Only OpenWait and Opening tick a clock; in other states m_curTime is still advanced.
            switch (Singleton<PeopleAnswerManager>.Instance.m_activeState)
            {
                case AnswerState.OpenWait:
                    CountDown(ref Singleton<PeopleAnswerManager>.Instance.m_waitTimeSecond, ref m_hours_0, ref m_minutes_0,
                        ref m_seconds_0, m_waitLab, "");
                    break;
                case AnswerState.Opening:
                    CountDown(ref Singleton<PeopleAnswerManager>.Instance.m_QuestionOpenSecond, ref m_hours_1, ref m_minutes_1,
                        ref m_seconds_1,
                        m_questionWaitLab, "");
                    break;
            }

            m_curTime = Time.time;
        }
    }

    #endregion

    #region AddHandle

    /// <summary>
    /// These subscriptions are removed in OnPreDestroy and must stay paired with those removals, or
    /// the singletons keep calling into this panel.
    /// </summary>
    private void AddHandle()
    {
        //玩家聊天消息回调
        Singleton<PeopleAnswerManager>.Instance.playerAnswerHandle += UpdateTalk;
        //当前题目回调
        Singleton<PeopleAnswerManager>.Instance.updateQuestionHandle += UpdateQuestion;
        //排行榜回调
        Singleton<PeopleAnswerManager>.Instance.updateRankListHandle += UpdateRank;

        Singleton<Friends.RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
    }

    /// <summary>
    /// Shows the wait block, the question block or neither, according to the manager's state. Only
    /// the wait state resets its countdown split here; the question countdown is split in
    /// UpdateQuestion.
    /// </summary>
    public void ChangeState()
    {
        switch (Singleton<PeopleAnswerManager>.Instance.m_activeState)
        {
            case AnswerState.OpenWait: //倒计时期间
                m_answerObj.SetActive(false);
                m_waitObj.SetActive(true);
                if (Singleton<PeopleAnswerManager>.Instance.m_waitTimeSecond > 0)
                {
                    // Example: 3725 seconds splits into 1 hour, 2 minutes and 5 seconds (3725 /
                    // 3600 = 1, 3725 % 3600 = 125, 125 / 60 = 2, 125 % 60 = 5).
                    m_hours_0 = Singleton<PeopleAnswerManager>.Instance.m_waitTimeSecond / 3600;
                    m_minutes_0 = (Singleton<PeopleAnswerManager>.Instance.m_waitTimeSecond % 3600) / 60;
                    m_seconds_0 = (Singleton<PeopleAnswerManager>.Instance.m_waitTimeSecond % 3600) % 60;
                }
                else
                {
                    m_hours_0 = 0;
                    m_minutes_0 = 0;
                    m_seconds_0 = 0;
                }
                break;
            case AnswerState.Opening: //开始
                m_answerObj.SetActive(true);
                m_waitObj.SetActive(false);
                break;
            case AnswerState.Close:
                m_answerObj.SetActive(false);
                m_waitObj.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// 发送
    /// </summary>
    /// <param name="go"></param>
    private void SendBtnClick(GameObject go)
    {
        // Empty input shows a prompt and sends nothing.
        if (string.IsNullOrEmpty(m_input.value))
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.personality_noEmpty),
                null, null);
        }
        else
        {
            // Text of 50 or more characters is refused, so 49 characters is the longest message
            // sent; the input is left as typed.
            if (m_input.value.Length >= 50)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt,
                    string.Format(TextManager.GetText_S(TextDef.B_11), "50"), null, null);
                return;
            }

            // ReplaceKeyWords returns a different string when it finds a listed word. Any
            // difference rejects the message instead of sending the altered text.
            string message = Cfgoffstringingame.ReplaceKeyWords(m_input.value);
            if (string.Compare(message, m_input.value) != 0)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt,
                    TextManager.GetText_S(TextDef.pet_rename_has_invalid_word),
                    null, null);
                return;
            }

            // The original text is sent, and the input is cleared only on this path.
            CheckMsg(m_input.value, false);
            m_input.value = "";
        }
    }

    /// <summary>
    /// Judges the answer locally: it is right when it contains, as an ordinal substring, any
    /// non-empty configured answer of the current question, so "maybe A" matches an answer "A". The
    /// verdict travels in the message along with the text, the voice flag and the question id. With
    /// no config for the question id, the answer is sent as wrong.
    /// </summary>
    private void CheckMsg(string answerText, bool isVoice)
    {
        bool isRight = false;
        // Re-reads the config from the manager's current question id on each call, so a question
        // change since the screen was drawn is picked up.
        m_cfgQuestion = Cfgallplayerquestion.Get((int)Singleton<PeopleAnswerManager>.Instance.m_questionID);
        if (m_cfgQuestion != null)
        {
            if ((!string.IsNullOrEmpty(m_cfgQuestion.answer1) && answerText.Contains(m_cfgQuestion.answer1)) ||
                (!string.IsNullOrEmpty(m_cfgQuestion.answer2) && answerText.Contains(m_cfgQuestion.answer2)) ||
                (!string.IsNullOrEmpty(m_cfgQuestion.answer3) && answerText.Contains(m_cfgQuestion.answer3)) ||
                (!string.IsNullOrEmpty(m_cfgQuestion.answer4) && answerText.Contains(m_cfgQuestion.answer4)))
            {
                isRight = true;
            }
        }
        else
        {
            isRight = false;
        }

        U2GS_PlayerAnswer msg = new U2GS_PlayerAnswer();
        msg.m_answers = answerText;
        msg.m_isright = isRight;
        msg.m_isVoice = isVoice;
        msg.m_questionID = Singleton<PeopleAnswerManager>.Instance.m_questionID;
        Networker.Instance.SendMessage(msg);
    }

    /// <summary>
    /// 滑动到底部自动停止滑动
    /// </summary>
    private void OnDrag()
    {
        // Called on momentum moves. A vertical drag amount of 0.8 or more turns auto-scroll on,
        // and anything lower turns it off, so new messages do not pull the view while the user
        // reads older rows. UpdatePosition then reapplies the scroll view's position.
        if (m_dragScrollView != null)
        {
            float dragAmount = m_dragScrollView.scrollView.curDragAmountY;
            if (dragAmount < 0.8f)
            {
                m_needUpdateScroll = false;
            }
            else
            {
                m_needUpdateScroll = true;
            }

            m_dragScrollView.scrollView.UpdatePosition();
        }
    }

    /// <summary>
    /// 语音
    /// </summary>
    /// <param name="go"></param>
    /// <param name="isPress"></param>
    private void OnPressVoice(GameObject go, bool isPress)
    {
        // Does not record directly. It asks for the record-audio permission and encodes the press
        // state in the mark as tag/true or tag/false, which OnPressVoiceCore reads back.
        PlatformInterface.RequestPermission(PlatformInterface.AndroidPermission_RecordAudio,
            MARK_ALLPEOPLEANSWERPANEL + "/" + (isPress ? "true" : "false"));
    }

    /// <summary>
    /// Ignores results for other permissions and marks without this panel's tag. A denial shows a
    /// message and stops. Otherwise a press starts speaking into the room channel and opens the
    /// record panel, and a release ends the recording through EndAudio and resets the drag sum.
    /// </summary>
    private void OnPressVoiceCore(bool value, string permission, string mark)
    {
        if (permission != PlatformInterface.AndroidPermission_RecordAudio ||
            mark.Contains(MARK_ALLPEOPLEANSWERPANEL) == false)
            return;
        if (value == false)
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg,
                Singleton<TextManager>.Instance.GetText(TextDef.unauthorized_mic), null, null);
            return;
        }
        // RemoveEmptyEntries drops empty pieces, so "tag/true" gives exactly two parts. A mark
        // with extra slashes gives more and is ignored.
        string[] splited = mark.Split(new string[] {"/"}, System.StringSplitOptions.RemoveEmptyEntries);
        if (splited == null) return;
        if (splited.Length != 2) return;
        bool isPress = splited[1] == "true";
        if (isPress)
        {
            VoicePlugin.Interface.StartSpeak_ChatChannel(Singleton<PeopleAnswerManager>.Instance.m_roomID.ToString());
            m_audioRecordPanel = AudioRecordPanel.Open(60);
        }
        else
        {
            EndAudio();
            m_move = Vector2.zero;
        }
    }

    /// <summary>
    /// Accumulates drag since the press. While the length of the summed vector stays under
    /// m_voiceIconWidth (400), the record panel stays Playing; beyond it, it switches to Option.
    /// Because the sum is a vector, dragging out and back returns to Playing.
    /// </summary>
    public void OnMove(GameObject go, Vector2 delta)
    {
        m_move += delta;
        if (m_audioRecordPanel != null)
        {
            m_audioRecordPanel.state = m_move.magnitude < m_voiceIconWidth
                ? AudioRecordPanel.TState.Playing
                : AudioRecordPanel.TState.Option;
        }
    }

    /// <summary>
    /// In Playing it ends the speech, and its callback sends the recognized text as a voice answer
    /// and stores the audio with the manager under the local role id; failure marks the record
    /// panel Failed. In Option it cancels. The record panel is closed right after starting the end
    /// or cancel request.
    /// </summary>
    private void EndAudio()
    {
        if (m_audioRecordPanel.state == AudioRecordPanel.TState.Playing)
        {
            VoicePlugin.Interface.EndSpeak_ChatChannel((audio, spokenText, time, succeeded) =>
            {
                if (succeeded == true)
                {
                    // Spoken text is judged by the same substring rule as typed text, with isVoice
                    // set.
                    CheckMsg(spokenText, true);
                    Singleton<PeopleAnswerManager>.Instance.AddMeVocieAnstwer(audio, spokenText, time,
                        PelnoTra.LPersistentData.lpRoleId.ToString());
                }
                else
                {
                    m_audioRecordPanel.state = AudioRecordPanel.TState.Failed;
                }
            });
        }
        else if (m_audioRecordPanel.state == AudioRecordPanel.TState.Option)
        {
            VoicePlugin.Interface.CancelSpeak();
        }

        AudioRecordPanel.Close();
    }

    /// <summary>
    /// Mutes the sound system when pause is true and unmutes it otherwise, after storing a play
    /// value through GameSettingData.
    /// </summary>
    private void PauseSound(bool pause)
    {
        bool sound = false;
        if (pause)
        {
            sound = Singleton<GameSettingData>.Instance.GetSoundSwitchData();
        }

        int play = pause ? 0 : (sound ? 1 : 0);
        Singleton<GameSettingData>.Instance.SetSoundPlay(play);
        if (pause)
            SoundSystem.Instance.Mute(true);
        else
            SoundSystem.Instance.Mute(false);
    }

    #endregion

    #region 初始化UI

    private void Init()
    {
        // Draws own rank, question, ranking and chat from the manager's current data; ChangeState
        // runs last to pick which block is visible.
        UpdatemeRank();
        UpdateQuestion((int)Singleton<PeopleAnswerManager>.Instance.m_questionID);
        UpdateRank(Singleton<PeopleAnswerManager>.Instance.m_playerRankList);
        InitTalkPanel();
        ChangeState();
    }

    private void InitTalkPanel()
    {
        // Rebuilds the chat: clears the grid's rows and replays the manager's answer list from its
        // last element to its first, and each replayed answer is marked read.
        List<AnswerOhter> answerList = Singleton<PeopleAnswerManager>.Instance.m_playerAnswerList;
        if (answerList == null)
            return;
        // Destroy is deferred to the end of the frame, so childCount and the child indexes stay
        // stable during this loop.
        for (int i = 0; i < m_talkGrid.transform.childCount; i++)
        {
            GameObject.Destroy(m_talkGrid.GetChild(i).gameObject);
        }

        for (int i = 0; i < answerList.Count; i++)
        {
            UpdateTalkPanel(answerList[answerList.Count - i - 1]);
        }
    }

    /// <summary>
    /// Shows final standings: one row per list entry, with a medal sprite for the first three and a
    /// number after that. A row gets an item reward name, colored by quality, when its zero-based
    /// index falls in one of the first three reward bands. The local player's own row follows.
    /// </summary>
    public void InitRewardPanel(List<ActivityAnswerRankData> list)
    {
        m_rewardPanelObj.gameObject.SetActive(true);
        for (int i = 0; i < m_rewardListGrid.transform.childCount; i++)
        {
            GameObject.Destroy(m_rewardListGrid.transform.GetChild(i).gameObject);
        }

        Cfgitem cfgitem = null;
        for (int i = 0; i < list.Count; i++)
        {
            GameObject rankTmp = NGUITools.AddChild(m_rewardListGrid.gameObject, m_rewardTmp);
            rankTmp.gameObject.SetActive(true);
            var rankLab = rankTmp.transform.FindChild("Rank").GetComponent<UILabel>();
            UISprite rankSprite = rankTmp.transform.FindChild("RankSprite").GetComponent<UISprite>();
            UILabel nameLab = rankTmp.transform.FindChild("Name").GetComponent<UILabel>();
            UILabel scoreLab = rankTmp.transform.FindChild("Score").GetComponent<UILabel>();
            var awardLab = rankTmp.transform.FindChild("Item").GetComponent<UILabel>();

            nameLab.text = list[i].m_name.ToString();
            scoreLab.text = list[i].m_value.ToString();
            if (i < 3)
            {
                rankSprite.gameObject.SetActive(true);
                rankLab.gameObject.SetActive(false);
                rankSprite.spriteName = "Rank_0_" + i.ToString();
            }
            else
            {
                rankSprite.gameObject.SetActive(false);
                rankLab.gameObject.SetActive(true);
                rankLab.text = (i + 1).ToString();
            }

            //奖励
            if (i >= (m_cfgGlobalAward[0][0] - 1) && i < (m_cfgGlobalAward[0][1] - 1))
            {
                cfgitem = Cfgitem.Get(m_cfgGlobalAward[0][2]);
                awardLab.text = cfgitem.name;
                awardLab.color = GoodsValue.GetTipsNameColor(cfgitem.quality);
                
            }
            else if (i >= (m_cfgGlobalAward[1][0] - 1) && i < (m_cfgGlobalAward[1][1] - 1))
            {
                cfgitem = Cfgitem.Get(m_cfgGlobalAward[1][2]);
                awardLab.text = cfgitem.name;
                awardLab.color = GoodsValue.GetTipsNameColor(cfgitem.quality);
            }
            else if (i >= (m_cfgGlobalAward[2][0] - 1) && i < (m_cfgGlobalAward[2][1] - 1))
            {
                cfgitem = Cfgitem.Get(m_cfgGlobalAward[2][2]);
                awardLab.text = cfgitem.name;
                awardLab.color = GoodsValue.GetTipsNameColor(cfgitem.quality);
            }
            else
            {
                // Rows outside all three bands hide the reward label.
                awardLab.gameObject.SetActive(false);
            }
        }

        m_rewardListGrid.Reposition();

        //初始化自己的排名
        m_rewardMeTmp.transform.FindChild("Name").GetComponent<UILabel>().text =
            m_localPlayer.props.GetBaseProp<string>(RolebaseAttribute.Name);
        m_rewardMeTmp.transform.FindChild("Score").GetComponent<UILabel>().text =
            Singleton<PeopleAnswerManager>.Instance.m_meRank.m_scroe.ToString();
        var myRankLabel = m_rewardMeTmp.transform.FindChild("Rank").GetComponent<UILabel>();
        var myAwardLabel = m_rewardMeTmp.transform.FindChild("Item").GetComponent<UILabel>();
        var myRankSprite = m_rewardMeTmp.transform.FindChild("RankSprite").GetComponent<UISprite>();
        // The own row uses the one-based rank directly: ranks up to 3 show the medal sprite whose
        // suffix is rank minus one, matching the sprites of the rows above.
        if (Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank <= 3)
        {
            myRankSprite.gameObject.SetActive(true);
            myRankLabel.gameObject.SetActive(false);
            myRankSprite.spriteName = "Rank_0_" + (Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank - 1);
        }
        else
        {
            myRankSprite.gameObject.SetActive(false);
            myRankLabel.gameObject.SetActive(true);
            myRankLabel.text = Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank.ToString();
        }

        // Here the bands are used as stored with the one-based rank, so [1, 4, item] covers ranks
        // 1, 2 and 3, the same places as rows 0 to 2 above.
        if (Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank >= m_cfgGlobalAward[0][0] &&
            Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank < m_cfgGlobalAward[0][1])
        {
            cfgitem = Cfgitem.Get(m_cfgGlobalAward[0][2]);
            myAwardLabel.text = cfgitem.name;
            myAwardLabel.color = GoodsValue.GetTipsNameColor(cfgitem.quality);
        }
        else if (Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank >= m_cfgGlobalAward[1][0] &&
                 Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank < m_cfgGlobalAward[1][1])
        {
            cfgitem = Cfgitem.Get(m_cfgGlobalAward[1][2]);
            myAwardLabel.text = cfgitem.name;
            myAwardLabel.color = GoodsValue.GetTipsNameColor(cfgitem.quality);
        }
        else if (Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank >= m_cfgGlobalAward[2][0] &&
                 Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank < m_cfgGlobalAward[2][1])
        {
            cfgitem = Cfgitem.Get(m_cfgGlobalAward[2][2]);
            myAwardLabel.text = cfgitem.name;
            myAwardLabel.color = GoodsValue.GetTipsNameColor(cfgitem.quality);
        }
        else
        {
            myAwardLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 收到聊天消息
    /// </summary>
    private void UpdateTalk()
    {
        // Adds rows only for answers not yet marked read, walking the list from last to first;
        // UpdateTalkPanel sets the flags, so the next callback skips those answers.
        List<AnswerOhter> answerList = Singleton<PeopleAnswerManager>.Instance.m_playerAnswerList;
        if (answerList == null)
            return;

        for (int i = 0; i < answerList.Count; i++)
        {
            if (answerList[answerList.Count - i - 1].isRead == false)
                UpdateTalkPanel(answerList[answerList.Count - i - 1]);
        }
    }

    private void UpdateTalkPanel(AnswerOhter answer)
    {
        //记录是否已经读取
        VocieAnswer vAnswer = Singleton<PeopleAnswerManager>.Instance.GetVoiceAnswer(answer.m_answer.m_answers,
            answer.m_answer.m_roleID.ToString());
        // Text answers are marked read at once. Voice answers are marked only when the manager has
        // the matching recording, looked up by text and sender id; otherwise no row is made, and
        // the answer stays unread so a later UpdateTalk tries again.
        if (answer.m_answer.m_isVoice == false)
        {
            answer.isRead = true;
        }
        else if (answer.m_answer.m_isVoice == true)
        {
            if (vAnswer == null)
                return;
            vAnswer.isRead = true;
            answer.isRead = true;
        }

        Transform chatTmp = null;
        // The grid widget's width sets each row's horizontal offset: half a width right of center
        // for own messages and half a width left for others.
        float height = m_talkGrid.gameObject.GetComponent<UIWidget>().height;
        float width = m_talkGrid.gameObject.GetComponent<UIWidget>().width;
        // A message is the local player's when its role id matches. This picks the template, and
        // it makes the head click show a prompt instead of looking up the player.
        bool isme = answer.m_answer.m_roleID == m_localPlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
        if (isme)
        {
            chatTmp = NGUITools.AddChild(m_talkGrid.gameObject, m_meTmp).transform;
        }
        else
        {
            chatTmp = NGUITools.AddChild(m_talkGrid.gameObject, m_otherTmp).transform;
        }

        PlayerCareer.SetHeadIcon(answer.m_answer.m_race, answer.m_answer.m_sex, answer.m_answer.m_career, answer.m_answer.m_head,
            chatTmp.Find("headIcon").GetComponent<UISprite>());
        chatTmp.Find("lv").GetComponent<UILabel>().text = answer.m_answer.m_level.ToString();
        var chatLab = chatTmp.Find("chat").GetComponent<UILabel>();
        var awardGO = chatTmp.Find("Award").gameObject;
        UILabel nameLab = chatTmp.Find("name").GetComponent<UILabel>();
        GameObject headBtn = chatTmp.Find("headBg").gameObject;
        UILabel timeLab = chatTmp.Find("time").GetComponent<UILabel>();
        GameObject voiceBtn = chatTmp.Find("Voice").gameObject;
        // Clicking another player's head asks FriendsManager to look that player up; the handler
        // captures this answer's role id.
        UIEventListener.Get(headBtn).onClick += go =>
        {
            if (isme)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt,
                        Locale.TextManager.GetText_S(TextDef.chat_can_not_opt_lp_self), null, null);
                return;
            }
            Singleton<FriendsManager>.Instance.ReqestFriendForLook(answer.m_answer.m_roleID);
        };
        // Stores the voice recording as the listener's parameter for OnClickVioceBtn. It may be
        // null for text rows, whose voice button is hidden anyway.
        UIEventListener.Get(voiceBtn).parameter = vAnswer;
        UIEventListener.Get(voiceBtn).onClick += OnClickVioceBtn;
        timeLab.text = answer.m_time.ToString("HH:mm:ss");
        nameLab.text = answer.m_answer.m_roleName;
        chatLab.text = answer.m_answer.m_answers;
        if (answer.m_answer.m_isVoice == true)
        {
            chatLab.gameObject.SetActive(false);
            voiceBtn.gameObject.SetActive(true);
        }
        else
        {
            chatLab.gameObject.SetActive(true);
            voiceBtn.gameObject.SetActive(false);
        }

        awardGO.SetActive(answer.m_answer.m_isright);

        // For a right answer, the order value m_isFirstAnser picks a ratio band and a background
        // sprite. Example: with a row [1, 2, 2.0], an order of 1 gets ratio 2 and Bg_Answer_0. An
        // order outside all three bands leaves ratio 0 and the sprite unchanged.
        if (answer.m_answer.m_isright)
        {
            UILabel answerTime = chatTmp.Find("Award/Answer").GetComponent<UILabel>();
            UILabel awardTmiesLab = chatTmp.Find("Award/Award").GetComponent<UILabel>();
            UISprite answerBgSprite = chatTmp.Find("Award/AnswerBg").GetComponent<UISprite>();
            answerTime.text = string.Format(TextManager.GetText_S(TextDef.common_Arena_RankShow),
                answer.m_answer.m_isFirstAnser);
            float ratio = 0;
            //第一层
            if ((float) answer.m_answer.m_isFirstAnser >= m_cfgGlobalTiem[0][0] &&
                (float) answer.m_answer.m_isFirstAnser < m_cfgGlobalTiem[0][1])
            {
                ratio = m_cfgGlobalTiem[0][2];
                answerBgSprite.spriteName = "Bg_Answer_0";
            }
            else if ((float) answer.m_answer.m_isFirstAnser >= m_cfgGlobalTiem[1][0] &&
                     (float) answer.m_answer.m_isFirstAnser < m_cfgGlobalTiem[1][1])
            {
                ratio = m_cfgGlobalTiem[1][2];
                answerBgSprite.spriteName = "Bg_Answer_1";
            }
            else if ((float) answer.m_answer.m_isFirstAnser >= m_cfgGlobalTiem[2][0] &&
                     (float) answer.m_answer.m_isFirstAnser < m_cfgGlobalTiem[2][1])
            {
                ratio = m_cfgGlobalTiem[2][2];
                answerBgSprite.spriteName = "Bg_Answer_2";
            }

            // The award text shows the ratio and the question's first client reward amount times
            // that ratio, looked up by the manager's current question id.
            Cfgallplayerquestion cfgQuestion =
                Cfgallplayerquestion.Get((int)Singleton<PeopleAnswerManager>.Instance.m_questionID);
            awardTmiesLab.text = string.Format("{0}倍:{1}", ratio, cfgQuestion.reward_client[0][1] * ratio);
        }

        // Shows the correct mark on the question only for the local player's right answers;
        // UpdateQuestion hides it again for each new question.
        if (isme && answer.m_answer.m_isright)
        {
            m_questionSpr.gameObject.SetActive(true);
        }

        // Registers the row using ChatInfoTrans's own equality. A row new to the list gets its
        // head picture filled at once if one is already downloaded.
        var chatInfoTrans = new NewFriendChatPanel.ChatInfoTrans(answer.m_answer.m_roleID, chatTmp);
        if (!m_addFriendsList.Contains(chatInfoTrans))
        {
            m_addFriendsList.Add(chatInfoTrans);
            OnPicDownloadHandler(answer.m_answer.m_roleID);
        }

        // Past fifty rows, the oldest is destroyed immediately and removed before the layout
        // below, so the layout never counts it. At most one row is removed per call.
        if (m_addFriendsList.Count > 50)
        {
            var oldest = m_addFriendsList[0];
            GameObject.DestroyImmediate(oldest.trans.gameObject);
            m_addFriendsList.Remove(oldest);
        }

        // Re-lays every row on each call, 120 units apart in list order: row i sits at y = -120 *
        // i, so after a trim the newest row, index 49, sits at y = -5880.
        for (int i = 0; i < m_addFriendsList.Count; i++)
        {
            NewFriendChatPanel.ChatInfoTrans trans = m_addFriendsList[i];
            bool isMe = trans.sendId ==
                        m_localPlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            trans.trans.localPosition = new Vector3((isMe ? width : -width) / 2, -i * 120, 0f);
        }

        // Asks for a snap to the newest row after two frame ends, once the new layout is in place.
        m_needUpdateScroll = true;
        StartCoroutine(SetScrollAmount(m_dragScrollView.scrollView));
    }

    private void OnClickVioceBtn(GameObject go)
    {
        // Plays the row's recording for its duration plus 2.5. Without a recording it falls back
        // to the first entry of the manager's voice list, if there is one with audio, for a fixed
        // 10.
        VocieAnswer vAnswer = UIEventListener.Get(go).parameter as VocieAnswer;
        if (vAnswer != null)
        {
            AudioPlayPanel.Open(vAnswer.audio, vAnswer.duration + 2.5f, go);
        }
        else
        {
            if (Singleton<PeopleAnswerManager>.Instance.m_PlayerVoiceList != null &&
                Singleton<PeopleAnswerManager>.Instance.m_PlayerVoiceList.Count > 0)
            {
                vAnswer = Singleton<PeopleAnswerManager>.Instance.m_PlayerVoiceList[0];
            }

            if (vAnswer != null && !string.IsNullOrEmpty(vAnswer.audio))
                AudioPlayPanel.Open(vAnswer.audio, 10, go);
        }
    }

    private void UpdateQuestion(int id)
    {
        // Draws the question text, its index, and the first client reward's item icon and amount.
        // An unknown id leaves these widgets unchanged but still resets the per-question countdown
        // split below.
        Cfgallplayerquestion question = Cfgallplayerquestion.Get(id);
        if (question != null)
        {
            m_questionLab.text = question.question;
            m_questionIndexLab.text = string.Format(TextManager.GetText_S(TextDef.allplayerquestion_strings_10),
                Singleton<PeopleAnswerManager>.Instance.m_currtQuestionIndex.ToString());
            string awardStr = "";
            // Only the first reward entry is shown, read as [item id, amount]; with no entries the
            // amount label is cleared.
            if (question.reward_client.Length > 0)
            {
                Cfgitem cfgitem = Cfgitem.Get(question.reward_client[0][0]);
                UIResourPath.SetAllIcon(ResourceType.Item, m_questionAwardSpr, cfgitem.iconPath.ToString());
                awardStr = question.reward_client[0][1].ToString();
            }

            m_questionAwardLab.text = awardStr;

            m_questionSpr.gameObject.SetActive(false);
        }

        // Same split as the wait countdown in ChangeState, taken from the manager's open seconds,
        // or all zero when none remain.
        if (Singleton<PeopleAnswerManager>.Instance.m_QuestionOpenSecond > 0)
        {
            m_hours_1 = Singleton<PeopleAnswerManager>.Instance.m_QuestionOpenSecond / 3600;
            m_minutes_1 = (Singleton<PeopleAnswerManager>.Instance.m_QuestionOpenSecond % 3600) / 60;
            m_seconds_1 = (Singleton<PeopleAnswerManager>.Instance.m_QuestionOpenSecond % 3600) % 60;
        }
        else
        {
            m_hours_1 = 0;
            m_minutes_1 = 0;
            m_seconds_1 = 0;
        }
    }

    /// <summary>
    /// Live ranking rows currently shown; UpdateRank destroys and replaces them on every update.
    /// </summary>
    private List<GameObject> m_rankTransList = new List<GameObject>();

    private void UpdateRank(List<ActivityAnswerRankData> list)
    {
        // Rebuilds the ranking from the list each time, with medal sprites for the top three and
        // rows stacked 70 units apart (row i at y = -70 * i). The own-row template is chosen by
        // name, so any entry with the local player's name gets it.
        for (int i = 0; i < m_rankTransList.Count; i++)
        {
            GameObject.Destroy(m_rankTransList[i]);
        }

        m_rankTransList.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            GameObject rankTmp = null;
            if (list[i].m_name == m_localPlayer.props.GetBaseProp<string>(RolebaseAttribute.Name))
            {
                rankTmp = NGUITools.AddChild(m_rankGrid.gameObject, m_rankmyTmp);
            }
            else
            {
                rankTmp = NGUITools.AddChild(m_rankGrid.gameObject, m_rankTmp);
            }

            rankTmp.gameObject.SetActive(true);
            m_rankTransList.Add(rankTmp);
            var rankLab = rankTmp.transform.FindChild("Rank").GetComponent<UILabel>();
            UISprite rankSprite = rankTmp.transform.FindChild("RankSprite").GetComponent<UISprite>();
            UILabel nameLab = rankTmp.transform.FindChild("Name").GetComponent<UILabel>();
            UILabel scoreLab = rankTmp.transform.FindChild("Score").GetComponent<UILabel>();
            if (i < 3)
            {
                rankSprite.gameObject.SetActive(true);
                rankLab.gameObject.SetActive(false);
                rankSprite.spriteName = "Rank_0_" + i.ToString();
            }
            else
            {
                rankSprite.gameObject.SetActive(false);
                rankLab.gameObject.SetActive(true);
                rankLab.text = (i + 1).ToString();
            }

            nameLab.text = list[i].m_name.ToString();
            scoreLab.text = list[i].m_value.ToString();
            rankTmp.transform.localPosition = new Vector3(0, -70 * i, 0);
        }
    }

    public void UpdatemeRank()
    {
        // Ranks up to 3 show the medal sprite for rank minus one (rank 2 shows Rank_0_1); higher
        // ranks show the number itself.
        m_meRankTmpName.text = m_localPlayer.props.GetBaseProp<string>(RolebaseAttribute.Name);
        if (Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank <= 3)
        {
            m_meRankTmpRankSpr.gameObject.SetActive(true);
            m_meRankTmpRank.gameObject.SetActive(false);
            m_meRankTmpRankSpr.spriteName = "Rank_0_" + (Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank - 1);
        }
        else
        {
            m_meRankTmpRankSpr.gameObject.SetActive(false);
            m_meRankTmpRank.gameObject.SetActive(true);
            m_meRankTmpRank.text = Singleton<PeopleAnswerManager>.Instance.m_meRank.m_rank.ToString();
        }

        m_meRankTmpScore.text = Singleton<PeopleAnswerManager>.Instance.m_meRank.m_scroe.ToString();
    }

    private IEnumerator SetScrollAmount(UIScrollView scroll)
    {
        // Waits for two frame ends so the newly placed rows are in place before the drag amount is
        // set.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (m_needUpdateScroll && scroll != null)
        {
            // When the content fits, drag amount 1 is set, otherwise 0. OnDrag may have cleared
            // the flag during the wait, in which case nothing moves.
            if (scroll.isVerticallyFits)
            {
                scroll.SetDragAmount(0, 1, false);
            }
            else
            {
                scroll.SetDragAmount(0, 0, false);
            }
        }
    }

    private void AddTextrue(string path, Transform trans)
    {
        // Loads the texture asynchronously. If the panel or its root is gone when it arrives, the
        // texture is unloaded; otherwise it is added to m_dynaUsedTextures and set on the target's
        // UITexture, if the target has one.
        TextureLoader.AsyncLoadTexture(path, (retObject) =>
        {
            Texture2D texture = retObject as Texture2D;
            if (texture != null)
            {
                if (m_dynaUsedTextures != null && this != null && (rootTransform != null))
                {
                    m_dynaUsedTextures.Add(texture);
                    if (trans != null)
                    {
                        UITexture sprite = trans.GetComponent<UITexture>();
                        if (sprite != null)
                        {
                            sprite.mainTexture = texture;
                        }
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref texture);
                }
            }
        });
    }

    #endregion

    private void OnPicDownloadHandler(ulong id)
    {
        // Runs for downloads of any role and for each new row. For every live row from that sender
        // it shows the downloaded head texture, or falls back to the career head icon while no
        // picture is available.
        if (m_addFriendsList.Count > 0)
        {
            for (int i = 0; i < m_addFriendsList.Count; i++)
            {
                if (id == m_addFriendsList[i].sendId)
                {
                    // Skips entries whose row transform no longer exists.
                    if (m_addFriendsList[i].trans == null)
                        continue;
                    Texture2D head =
                        Friends.RoleHeadPicManager.Instance.GetRoleHeadPic(m_addFriendsList[i].sendId, true);
                    UITexture headTextrue =
                        m_addFriendsList[i].trans.FindChild("HeadTexture")
                            .GetComponent<UITexture>();
                    GameObject headSprite =
                        m_addFriendsList[i].trans.FindChild("headIcon").gameObject;
                    if (head != null && headTextrue != null)
                    {
                        headSprite.SetActive(false);
                        headTextrue.gameObject.SetActive(true);
                        headTextrue.mainTexture = head;
                    }
                    else
                    {
                        headSprite.SetActive(true);
                        headTextrue.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    protected override void OnPreDestroy()
    {
        // Unsubscribes every handler added in AddHandle and OnUIResLoaded so the singletons hold
        // no references to this panel, then leaves the voice room joined on load.
        if (Singleton<PeopleAnswerManager>.Instance != null)
        {
            Singleton<PeopleAnswerManager>.Instance.playerAnswerHandle -= UpdateTalk;
            Singleton<PeopleAnswerManager>.Instance.updateQuestionHandle -= UpdateQuestion;
            Singleton<PeopleAnswerManager>.Instance.updateRankListHandle -= UpdateRank;
        }

        if (Singleton<Friends.RoleHeadPicManager>.Instance != null)
        {
            Singleton<Friends.RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
        }

        VoicePlugin.Interface.LeaveChatChannel(Singleton<PeopleAnswerManager>.Instance.m_roomID.ToString(),
            (string roomId, bool bol) => { });
        PlatformInterface.RemoveRequestPermissionEvent(OnPressVoiceCore);
    }
}
