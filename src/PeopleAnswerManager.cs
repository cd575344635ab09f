using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network;
using Network.Messages;

/// <summary>
/// The all-people answer (quiz) activity that AllPeopleAnswerPanel shows: its state and count
/// downs (GS2U_SendAnswerData), the current question (GS2U_AnswerQuestion), the answers the
/// players post (GS2U_PlayerAnswer, voice answers kept for replay) and the result of the local
/// player's own (GS2U_PlayerAnswerResult), the ranking
/// (GS2U_AnswerRank) and the local player's place (GS2U_MyAnswerRank, redrawn in the open
/// screen's own-rank box). The screen opens when
/// the activity's state says it waits or runs, follows each later state, and shows the reward
/// list of the ranking when the state turns Close; it registers
/// playerAnswerHandle, updateQuestionHandle and updateRankListHandle to redraw.
/// </summary>
public class PeopleAnswerManager : Singleton<PeopleAnswerManager>
{
    public AnswerState m_activeState;
    /// <summary>Seconds until the activity opens (while waiting), counted down by the screen.</summary>
    public ulong m_waitTimeSecond;
    /// <summary>Seconds left for the current question, counted down by the screen.</summary>
    public ulong m_QuestionOpenSecond;
    public uint m_questionID;
    /// <summary>Number of the current question in the round (from 1).</summary>
    public int m_currtQuestionIndex;
    /// <summary>The voice chat room of the activity.</summary>
    public ulong m_roomID;

    public List<AnswerOhter> m_playerAnswerList = new List<AnswerOhter>();
    public List<ActivityAnswerRankData> m_playerRankList = new List<ActivityAnswerRankData>();
    public ActivityAnswerRankData m_meRank = new ActivityAnswerRankData();
    /// <summary>The voice answers posted, the newest first.</summary>
    public List<VocieAnswer> m_PlayerVoiceList = new List<VocieAnswer>();

    /// <summary>Most answers kept for the talk list.</summary>
    public const int MaxAnswerCount = 50;

    public Action playerAnswerHandle;
    public Action<int> updateQuestionHandle;
    public Action<List<ActivityAnswerRankData>> updateRankListHandle;

    /// <summary>Voice answers by role id and recognised text.</summary>
    private readonly Dictionary<string, VocieAnswer> m_voiceByKey = new Dictionary<string, VocieAnswer>();
    private NetMessageReg m_msgReg;

    public override void Initialize()
    {
        base.Initialize();
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(new[]
            {
                NetMessageReg.Bind<GS2U_SendAnswerData>(OnNetMessage),
                NetMessageReg.Bind<GS2U_AnswerQuestion>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PlayerAnswer>(OnNetMessage),
                NetMessageReg.Bind<GS2U_AnswerRank>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MyAnswerRank>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PlayerAnswerResult>(OnNetMessage),
            });
        }
    }

    public override void Uninitialize()
    {
        base.Uninitialize();
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    /// <summary>
    /// Starts a fresh voice channel state when the role enters the world: the answers and voices
    /// of an earlier session are dropped.
    /// </summary>
    public void InitVoiceChanel()
    {
        m_playerAnswerList.Clear();
        m_PlayerVoiceList.Clear();
        m_voiceByKey.Clear();
    }

    /// <summary>
    /// Back to login: the ranking and the own place go with the role, until the server sends the
    /// next role's.
    /// </summary>
    public void BackToLoginClearData()
    {
        m_playerRankList = new List<ActivityAnswerRankData>();
        m_meRank = new ActivityAnswerRankData();
    }

    private static string VoiceKey(string text, string roleId)
    {
        return roleId + "|" + text;
    }

    /// <summary>The voice answer a role posted with this recognised text, or null.</summary>
    public VocieAnswer GetVoiceAnswer(string text, string roleId)
    {
        VocieAnswer answer;
        return m_voiceByKey.TryGetValue(VoiceKey(text, roleId), out answer) ? answer : null;
    }

    /// <summary>
    /// Keeps the local player's own voice answer (recorded audio key, recognised text and
    /// length), so that it can be replayed when the server echoes the answer.
    /// </summary>
    public void AddMeVocieAnstwer(string audio, string text, int time, string roleId)
    {
        VocieAnswer answer = new VocieAnswer();
        answer.audio = audio;
        answer.duration = time;
        answer.isRead = true;
        m_voiceByKey[VoiceKey(text, roleId)] = answer;
        m_PlayerVoiceList.Insert(0, answer);
    }

    #region answers

    void OnNetMessage(GS2U_SendAnswerData msg)
    {
        m_activeState = (AnswerState)msg.m_state;
        m_waitTimeSecond = msg.m_waitTime;
        m_QuestionOpenSecond = msg.m_questionTime;
        m_roomID = msg.m_roomID;
        // The open screen follows the state; when the quiz closes it shows the rewards of the ranking.
        AllPeopleAnswerPanel panel = m_activeState != AnswerState.Close
            ? AllPeopleAnswerPanel.Open()
            : UIManager.Instance.FindUISceneByType<AllPeopleAnswerPanel>(false);
        if (panel != null && panel.hasLoaded)
        {
            panel.ChangeState();
            if (m_activeState == AnswerState.Close)
                panel.InitRewardPanel(m_playerRankList);
        }
    }

    void OnNetMessage(GS2U_AnswerQuestion msg)
    {
        m_questionID = msg.m_questionID;
        m_currtQuestionIndex = msg.m_index;
        m_QuestionOpenSecond = msg.m_second;
        if (updateQuestionHandle != null)
            updateQuestionHandle((int)m_questionID);
    }

    void OnNetMessage(GS2U_PlayerAnswer msg)
    {
        AnswerOhter answer = new AnswerOhter();
        answer.m_answer = msg;
        answer.m_time = DateTime.Now;
        answer.isRead = false;
        m_playerAnswerList.Add(answer);
        if (m_playerAnswerList.Count > MaxAnswerCount)
            m_playerAnswerList.RemoveAt(0);
        if (msg.m_isVoice && !string.IsNullOrEmpty(msg.m_audio))
        {
            string key = VoiceKey(msg.m_answers, msg.m_roleID.ToString());
            if (!m_voiceByKey.ContainsKey(key))
            {
                VocieAnswer voice = new VocieAnswer();
                voice.audio = msg.m_audio;
                voice.duration = msg.m_duration;
                m_voiceByKey.Add(key, voice);
                m_PlayerVoiceList.Insert(0, voice);
            }
        }
        if (playerAnswerHandle != null)
            playerAnswerHandle();
    }

    void OnNetMessage(GS2U_AnswerRank msg)
    {
        m_playerRankList = msg.m_rankList ?? new List<ActivityAnswerRankData>();
        if (updateRankListHandle != null)
            updateRankListHandle(m_playerRankList);
    }

    /// <summary>Whether the local player's last answer was right (GS2U_PlayerAnswerResult).</summary>
    public bool m_lastAnswerRight;

    void OnNetMessage(GS2U_PlayerAnswerResult msg)
    {
        m_lastAnswerRight = msg.m_isright;
        if (playerAnswerHandle != null)
            playerAnswerHandle();
    }

    void OnNetMessage(GS2U_MyAnswerRank msg)
    {
        if (msg.m_myRank != null)
            m_meRank = msg.m_myRank;
        if (updateRankListHandle != null)
            updateRankListHandle(m_playerRankList);
        // The open screen's own-rank box shows the new place.
        AllPeopleAnswerPanel panel = UIManager.Instance.FindUISceneByType<AllPeopleAnswerPanel>(false);
        if (panel != null && panel.hasLoaded)
            panel.UpdatemeRank();
    }

    #endregion
}
