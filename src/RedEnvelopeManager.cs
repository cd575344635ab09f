using System;
using System.Collections.Generic;
using Network;
using Network.Messages;
using UnityEngine;

/// <summary>
/// Singleton that sends red-envelope requests to the game server, caches the replies in envelope
/// lists, history and detail lists, and tells the UI through the public callback fields or by
/// opening panels. Send methods only write requests; the OnRecv handlers registered in Initialize
/// fill the caches when the matching replies arrive.
/// </summary>
public class RedEnvelopeManager : Singleton<RedEnvelopeManager>
{
    public delegate void HistoryChangedCallBack();

    public delegate void RedEnvelopeDetailChangedCallBack(List<takeHistory> list);

    public delegate void RedEnvelopeListChangedCallBack();

    /// <summary>
    /// Fields per stored record written by SetLocalDetialHistory: twelve base-info fields plus the
    /// count of the taken list.
    /// </summary>
    private const int m_baseInfoMemberNum = 13;
    /// <summary>
    /// Joined with the role id to form the PlayerPrefs key, so each role on the device has its own
    /// stored string.
    /// </summary>
    private const string RedLocalDataTitle = "RedEnvelopeData_";

    protected NetMessageReg m_msgReg;
    public HistoryChangedCallBack m_historyChanged;
    public RedEnvelopeListChangedCallBack m_listChanged;
    public RedEnvelopeDetailChangedCallBack m_detailChanged;

    private readonly System.Random m_rand = new System.Random();

    private List<redEnvelopeBaseInfo> m_friendRedList;
    private List<redEnvelopeBaseInfo> m_otherRedList;
    private List<redEnvelopeHistory> m_historys;

    private List<redEnvelopeInfo> m_detailHistorys;
    /// <summary>
    /// Set by RedEnvelopeInfo and by a rob reply; OnRecv_RedEnvelopeInfoAck and GetCurSelectDetail
    /// match replies and lookups against it.
    /// </summary>
    protected UInt64 m_curSelectRedID;

    public List<redEnvelopeHistory> historys
    {
        get { return this.m_historys; }
    }

    public List<redEnvelopeInfo> detailHistorys
    {
        get { return this.m_detailHistorys; }
    }

    public UInt64 curSelectRedID
    {
        get { return this.m_curSelectRedID; }
    }

    /// <summary>
    /// The message registration is created only on the first call, but every call replaces all four
    /// lists and resets the selection. Initialize must have run before any other method touches the
    /// lists.
    /// </summary>
    public override void Initialize()
    {
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(
                NetMessageReg.Bind<GS2U_RobRedEnvelopeAck>(OnRecv_RobRedEnvelopeAck),
                NetMessageReg.Bind<GS2U_RedEnvelopeHistoryAck>(OnRecv_RedEnvelopeHistoryAck),
                NetMessageReg.Bind<GS2U_RedEnvelopeInfoAck>(OnRecv_RedEnvelopeInfoAck),
                NetMessageReg.Bind<GS2U_RedEnvelopeQuery>(OnRecv_RedEnvelopeQuery)
                );
        }

        m_historys = new List<redEnvelopeHistory>();
        m_detailHistorys = new List<redEnvelopeInfo>();
        m_friendRedList = new List<redEnvelopeBaseInfo>();
        m_otherRedList = new List<redEnvelopeBaseInfo>();
        m_historyChanged = null;
        m_curSelectRedID = 0;
        InitLocalData();
    }

    public void InitLocalData()
    {
    }

    /// <summary>
    /// Empties the caches and drops every UI callback, so panels from the previous login are no
    /// longer called. The lists stay allocated, so the manager stays usable without calling
    /// Initialize again.
    /// </summary>
    public void BackToLoginClearData()
    {
        m_historys.Clear();
        m_detailHistorys.Clear();
        m_friendRedList.Clear();
        m_otherRedList.Clear();
        m_curSelectRedID = 0;
        m_historyChanged = null;
        m_listChanged = null;
        m_detailChanged = null;
    }

    /// <summary>
    /// Sets the lists to null and disposes the message registration. Initialize must run again
    /// before any list-based method is used.
    /// </summary>
    public void UnInitialize()
    {
        m_historys.Clear();
        m_detailHistorys.Clear();
        m_friendRedList.Clear();
        m_otherRedList.Clear();
        m_historys = null;
        m_detailHistorys = null;
        m_friendRedList = null;
        m_otherRedList = null;
        m_historyChanged = null;
        m_listChanged = null;
        m_detailChanged = null;

        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    public void RedEnvelopeQuery(int redType)
    {
        U2GS_RedEnvelopeQuery msg = new U2GS_RedEnvelopeQuery();
        // The cast keeps only the low 8 bits; for example 261 is sent as 5.
        msg.m_targetType = (byte) redType;
        Networker.Instance.SendMessage(msg);
    }

    public void RobRedEnvelope(UInt64 redID)
    {
        U2GS_RobRedEnvelope msg = new U2GS_RobRedEnvelope();
        msg.m_redUID = redID;
        Networker.Instance.SendMessage(msg);
    }

    public void RedEnvelopeHistory()
    {
        U2GS_RedEnvelopeHistory msg = new U2GS_RedEnvelopeHistory();
        Networker.Instance.SendMessage(msg);
    }

    public void RedEnvelopeInfo(UInt64 redID)
    {
        U2GS_RedEnvelopeInfo msg = new U2GS_RedEnvelopeInfo();
        msg.m_redUID = redID;
        Networker.Instance.SendMessage(msg);
        // Recorded after sending, so the reply handler can tell whether the detail that arrives is
        // the one currently selected.
        m_curSelectRedID = redID;
    }

    /// <summary>
    /// The request carries no envelope id.
    /// </summary>
    public void TimeUp()
    {
        U2GS_GiveUpRedEnvelope msg = new U2GS_GiveUpRedEnvelope();
        Networker.Instance.SendMessage(msg);
    }

    public void SendRedEnvelope(int type, int redType, UInt64 ID, UInt32 allNum, UInt32 allMoney, string luckContent)
    {
        U2GS_SendRedEnvelope msg = new U2GS_SendRedEnvelope();
        msg.m_type = (byte)type; //红包类别 好友 or 帮派 or 附近
        msg.m_targetType = (byte)redType;
        msg.m_targetUID = ID; //目标ID
        msg.m_allNumber = allNum;
        msg.m_allMoney = allMoney;
        msg.m_luckContent = luckContent;
        Networker.Instance.SendMessage(msg);
    }

    void OnRecv_RobRedEnvelopeAck(GS2U_RobRedEnvelopeAck msg)
    {
        // Caches the returned detail and makes it the selection before the panel opens, so the
        // panel can look it up through GetCurSelectDetail.
        m_detailHistorys.Add(msg.m_red);
        m_curSelectRedID = msg.m_red.m_baseInfo.m_redUID;
        RedEnvelopeDetailHistoryPanel.Open(true);
    }

    /// <summary>
    /// A reply with a null list is ignored and keeps the previous history. Otherwise the cache is
    /// replaced wholesale, and the callback, if one is set, fires once after the copy.
    /// </summary>
    void OnRecv_RedEnvelopeHistoryAck(GS2U_RedEnvelopeHistoryAck msg) /*历史记录*/
    {
        if (null == msg.m_historyList)
        {
            return;
        }
        m_historys.Clear();
        for (int i = 0; i < msg.m_historyList.Count; i++)
        {
            m_historys.Add(msg.m_historyList[i]);
        }
        if (m_historyChanged != null)
        {
            m_historyChanged();
        }
    }

    void OnRecv_RedEnvelopeInfoAck(GS2U_RedEnvelopeInfoAck msg)
    {
        // Every reply is cached, but the UI is notified only when its id equals m_curSelectRedID.
        // A late reply for an envelope the user has since left is stored silently.
        m_detailHistorys.Add(msg.m_red);
        if (msg.m_red.m_baseInfo.m_redUID == m_curSelectRedID && m_detailChanged != null)
        {
            m_detailChanged(msg.m_red.m_takenList);
        }
    }

    /// <summary>
    /// Splits the envelopes in the reply by target type. Type 5 envelopes are added to
    /// m_friendRedList without clearing it first, and all others replace m_otherRedList.
    /// </summary>
    void OnRecv_RedEnvelopeQuery(GS2U_RedEnvelopeQuery msg)
    {
        if (null == msg.m_redEnvelopeList)
        {
            return;
        }
        int count = msg.m_redEnvelopeList.Count;
        m_otherRedList.Clear();
        for (int i = 0; i < count; i++)
        {
            if (msg.m_redEnvelopeList[i].m_targetType == 5)
            {
                m_friendRedList.Add(msg.m_redEnvelopeList[i]);
            }
            else
            {
                m_otherRedList.Add(msg.m_redEnvelopeList[i]);
            }
        }

        // The main panel's indicator is shown when at least one friend envelope is waiting.
        MainPanel panel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
        if (panel != null)
        {
            panel.ShowSingleRedEnvelope(m_friendRedList.Count > 0);
        }
        if (m_otherRedList.Count > 0)
        {
            // Next(0, n) returns 0 to n-1. With three other envelopes, one of indexes 0, 1 or 2 is
            // robbed at once, with no user action.
            int index = m_rand.Next(0, m_otherRedList.Count);
            RobRedEnvelope(m_otherRedList[index].m_redUID);
        }
    }

    /// <summary>
    /// Robs the oldest queued friend envelope and removes it from the queue. Once the queue is
    /// empty, the main panel indicator is hidden by passing false.
    /// </summary>
    public void RobFriendRedEnvelope()
    {
        if (m_friendRedList.Count > 0)
        {
            RobRedEnvelope(m_friendRedList[0].m_redUID);
            m_friendRedList.RemoveAt(0);
        }
        if (m_friendRedList.Count == 0)
        {
            MainPanel panel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
            if (panel != null)
            {
                panel.ShowSingleRedEnvelope(m_friendRedList.Count > 0);
            }
        }
    }

    /// <summary>
    /// Rebuilds m_detailHistorys from the '/'-joined string. One record gives 13 fields plus the
    /// empty string after the trailing '/', so Split returns 14 items and 14 / 13 = 1 record. Two
    /// records give 27 items and 2 records.
    /// </summary>
    private void GetLocalDetialHistory() /*从本地获取之前的红包历史*/
    {
        string strDetailHistory = PlayerPrefs.GetString(RedLocalDataTitle + PelnoTra.LPersistentData.lpRoleId);
        m_detailHistorys = new List<redEnvelopeInfo>();
        if (!String.IsNullOrEmpty(strDetailHistory))
        {
            string[] rec = strDetailHistory.Split('/');

            redEnvelopeInfo redInfo = null;
            redEnvelopeBaseInfo baseInfo = null;
            takeHistory takeInfo = null;
            List<takeHistory> takelist = null;
            int itemnum = rec.Length / m_baseInfoMemberNum;
            int m = 0;
            for (int i = 0; i < itemnum; i++)
            {
                baseInfo = new redEnvelopeBaseInfo();
                // TryParse leaves the field at 0 when the text does not parse.
                UInt64.TryParse(rec[m++], out baseInfo.m_redUID);
                UInt64.TryParse(rec[m++], out baseInfo.m_creatorRoleID);
                // The luck text was escaped when saved, so a '/' inside it does not split the
                // record.
                baseInfo.m_luckContent = Uri.UnescapeDataString(rec[m++]);
                baseInfo.m_creatorName = rec[m++];
                byte.TryParse(rec[m++], out baseInfo.m_targetType);
                UInt32.TryParse(rec[m++], out baseInfo.m_creatorCareer);
                byte.TryParse(rec[m++], out baseInfo.m_creatorRace);
                byte.TryParse(rec[m++], out baseInfo.m_creatorSex);
                UInt32.TryParse(rec[m++], out baseInfo.m_allMoney);
                UInt32.TryParse(rec[m++], out baseInfo.m_allNumber);
                UInt32.TryParse(rec[m++], out baseInfo.m_takenMoney);
                UInt32.TryParse(rec[m++], out baseInfo.m_takenNumber);
                // Only the count of the taken list is stored. The loop below restores that many
                // empty takeHistory objects, not their contents.
                int listnum = int.Parse(rec[m++]);
                takelist = new List<takeHistory>();
                for (int j = 0; j < listnum; j++)
                {
                    takeInfo = new takeHistory();
                    takelist.Add(takeInfo);
                }
                redInfo = new redEnvelopeInfo();
                redInfo.m_baseInfo = baseInfo;
                redInfo.m_takenList = takelist;
                m_detailHistorys.Add(redInfo);
            }
        }
    }

    /// <summary>
    /// Writes each cached detail as 13 fields, each ending in '/', in the same order
    /// GetLocalDetialHistory reads them. An empty cache stores an empty string.
    /// </summary>
    private void SetLocalDetialHistory()
    {
        string strDetialHistory = string.Empty;
        redEnvelopeInfo redInfo = null;
        redEnvelopeBaseInfo baseInfo = null;
        for (int i = 0; i < m_detailHistorys.Count; i++)
        {
            redInfo = m_detailHistorys[i];
            baseInfo = redInfo.m_baseInfo;
            strDetialHistory += baseInfo.m_redUID.ToString() + "/";
            strDetialHistory += baseInfo.m_creatorRoleID.ToString() + "/";
            strDetialHistory += Uri.EscapeDataString(baseInfo.m_luckContent) + "/";
            strDetialHistory += baseInfo.m_creatorName.ToString() + "/";
            strDetialHistory += baseInfo.m_targetType.ToString() + "/";
            strDetialHistory += baseInfo.m_creatorCareer.ToString() + "/";
            strDetialHistory += baseInfo.m_creatorRace.ToString() + "/";
            strDetialHistory += baseInfo.m_creatorSex.ToString() + "/";
            strDetialHistory += baseInfo.m_allMoney.ToString() + "/";
            strDetialHistory += baseInfo.m_allNumber.ToString() + "/";
            strDetialHistory += baseInfo.m_takenMoney.ToString() + "/";
            strDetialHistory += baseInfo.m_takenNumber.ToString() + "/";
            strDetialHistory += redInfo.m_takenList.Count.ToString() + "/";
        }
        PlayerPrefs.SetString(RedLocalDataTitle + PelnoTra.LPersistentData.lpRoleId, strDetialHistory);
    }

    private void CheckDetailHistory()
    {
        bool bDel = false;

        if (bDel)
        {
            SetLocalDetialHistory();
        }
    }

    /// <summary>
    /// Scans the whole list without stopping at the first match, so with duplicate ids the last
    /// match wins. If no entry matches, the result is null.
    /// </summary>
    public redEnvelopeInfo GetDetailHistoryByRedID(UInt64 redID)
    {
        redEnvelopeInfo info = null;
        for (int i = 0; i < m_detailHistorys.Count; i++)
        {
            if (redID == m_detailHistorys[i].m_baseInfo.m_redUID)
            {
                info = m_detailHistorys[i];
            }
        }
        return info;
    }

    /// <summary>
    /// Uses the same last-match lookup as GetDetailHistoryByRedID, keyed on m_curSelectRedID.
    /// </summary>
    public redEnvelopeInfo GetCurSelectDetail()
    {
        redEnvelopeInfo info = null;
        for (int i = 0; i < m_detailHistorys.Count; i++)
        {
            if (m_curSelectRedID == m_detailHistorys[i].m_baseInfo.m_redUID)
            {
                info = m_detailHistorys[i];
            }
        }
        return info;
    }
}
