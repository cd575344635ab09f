/*
 * Holds king war state shared between network handlers and panels, plus per-player profile data
 * such as tags, base info, a picture and a speaking wait timer. Initialize registers handlers for
 * the battle, buff, mirror and ranking messages, and Uninitialize disposes that registration.
 * Battle result and mirror info are cached in public fields, and the result panel reads the cached
 * result when it loads. Ranking messages are acted on only while the active scene is the map
 * configured as fightall_map_id; they are then forwarded to whichever ranking or result panels are
 * open. ClearData resets the cached state on entering and leaving login.
 */
using System.Collections.Generic;
using Network;
using Common;
using Locale;

public class KingWarWorldPanelLogic : Singleton<KingWarWorldPanelLogic>
{
    private Network.NetMessageReg m_msgReg;

    const int m_tagNumMax = 12;
    const int m_impressionsNumMax = 50;

    public int impressionsNumMax
    {
        get { return m_impressionsNumMax; }
    }

    const uint m_oneHourMinutes = 60;
    const uint m_oneDayMinutes = 1440;
    const uint m_oneWeekMinutes = 10080;
    const uint m_oneMonthMinutes = 43200;
    const uint m_oneYearMinutes = 15678000;
    const int m_oneMinutesOfSeconds = 60;

    byte[] m_picData;
    public static int picMaxLength = 4000000;
    public static int picEveryMaxLength = 10000;

    /// <summary>
    /// Index i holds the confirmed value of base info type i + 1. m_readingBaseInfo holds the
    /// pending values that BaseInfoChange copies across.
    /// </summary>
    string[] m_baseInfo = new string[4];
    public string[] m_readingBaseInfo = new string[4];

    uint m_praiseNum = 0;

    List<string> m_tags = null;


    public string[] baseInfo
    {
        get { return m_baseInfo; }
    }

    public uint praiseNum
    {
        get  {  return m_praiseNum;  }
    }

    public byte[] picData
    {
        get { return m_picData; }
    }

    public void SetReadingPicData(byte[] data)
    {
        m_readingPicData = data;
    }

    public void SetReadingTagStr(string tag)
    {
        m_readingTag = tag;
    }

    public List<string> tags
    {
        get { return m_tags; }
    }

    /// <summary>
    /// ClearData runs first because it zeroes m_confEffectiveHour, which ReadConf then refills;
    /// reversing the order would lose the configured ban length.
    /// </summary>
    public void EnterToLoginInitData()
    {
        ClearData();
        ReadConf();
    }

    /// <summary>
    /// 读取禁言时长配置（小时）
    /// </summary>
    private void ReadConf()
    {
        // int.Parse throws a FormatException if setpara is not a whole number. When the entry is
        // missing, the value stays 0, which makes waitingHour report 0.
        Database.Cfgglobalsetup conf = Database.Cfgglobalsetup.Get("banned");
        if (conf != null)
        {
            m_confEffectiveHour = int.Parse(conf.setpara);
        }
    }

    public void BackToLoginClearData()
    {
        ClearData();
    }

    private void ClearData()
    {
        m_sectionPic = null;
        m_picData = null;
        m_praiseNum = 0;
        m_tags = null;
        m_readingPicData = null;
        m_readingTag = null;
        for (int i = 0; i < m_baseInfo.Length; ++i)
        {
            m_baseInfo[i] = null;
        }
        for (int i = 0; i < m_readingBaseInfo.Length; ++i)
        {
            m_readingBaseInfo[i] = null;
        }

        m_beginWaitingTime = 0;
        m_waitingHour = 0;
        m_confEffectiveHour = 0;
        m_kingWarBuffData = null;
        m_kingBattleResult = null;
        m_marrorInfo = null;
    }

    /// <summary>
    /// Tagging is allowed while there are no tags yet or fewer than m_tagNumMax (12).
    /// </summary>
    public bool IsCanTagSelf()
    {
        if (m_tags == null || m_tags.Count < m_tagNumMax)
        {
            return true;
        }
        else
            return false;
    }

    public string FriendsImpressDetail(uint uid)
    {
        string detail = null;
        string direction = TextManager.GetText_S(TextDef.personality_stranger);
        string appellationName = null;
        uint minutes = 0;

        if (minutes < m_oneHourMinutes)
        {
            detail = string.Format(TextManager.GetText_S(TextDef.personality_judge), direction, TextManager.GetText_S(TextDef.personality_time_0), appellationName);
        }
        else if (minutes >= m_oneHourMinutes && minutes < m_oneDayMinutes)
        {
            detail = string.Format(TextManager.GetText_S(TextDef.personality_judge), direction, TextManager.GetText_S(TextDef.personality_time_1), appellationName);
        }
        else if (minutes >= m_oneDayMinutes && minutes < m_oneWeekMinutes)
        {
            detail = string.Format(TextManager.GetText_S(TextDef.personality_judge), direction, TextManager.GetText_S(TextDef.personality_time_2), appellationName);
        }
        else if (minutes >= m_oneWeekMinutes && minutes < m_oneMonthMinutes)
        {
            detail = string.Format(TextManager.GetText_S(TextDef.personality_judge), direction, TextManager.GetText_S(TextDef.personality_time_3), appellationName);
        }
        else if (minutes >= m_oneMonthMinutes && minutes < m_oneYearMinutes)
        {
            detail = string.Format(TextManager.GetText_S(TextDef.personality_judge), direction, TextManager.GetText_S(TextDef.personality_time_4), appellationName);
        }
        else if (minutes >= m_oneYearMinutes)
        {
            detail = string.Format(TextManager.GetText_S(TextDef.personality_judge), direction, TextManager.GetText_S(TextDef.personality_time_5), appellationName);
        }
        return detail;
    }

    /// <summary>
    /// type is 1-based: type 1 commits slot 0 and type 4 commits slot 3. Type 0 and anything above
    /// the array length are ignored.
    /// </summary>
    public void BaseInfoChange(int type)
    {
        if ((type-1) < m_baseInfo.Length && (type - 1) >= 0)
        {
            m_baseInfo[type-1] = m_readingBaseInfo[type-1];
        }
    }

    /// <summary>
    /// Out-of-range indexes and a null tag list are ignored.
    /// </summary>
    public void DeleteTag(int index)
    {
        if (m_tags != null && m_tags.Count > index && index >= 0)
        {
            m_tags.RemoveAt(index);
        }
    }

    /// <summary>
    /// Reading this property changes state. It computes the whole hours elapsed since
    /// m_beginWaitingTime in server time and returns the configured hours left; for example, 24
    /// configured hours and 5.5 hours elapsed give floor 5 and return 19. Once the elapsed hours
    /// reach the configured value, the start time is cleared, so later reads return 0 without
    /// computing. A start time in the future counts as 0 hours elapsed.
    /// </summary>
    public int waitingHour
    {
        get 
        {
            if(m_beginWaitingTime > 0)
            {
                int oreWaitingHour =  (int)System.Math.Floor((float)(GameTime.GetCurServeTime - m_beginWaitingTime)/Common.UIData.HOUR_SECONDS);
                if(oreWaitingHour < 0)
                {
                    oreWaitingHour = 0;
                }
                if(m_confEffectiveHour <= oreWaitingHour)
                {
                    m_waitingHour = 0;
                    m_beginWaitingTime = 0;
                }
                else
                {
                    m_waitingHour = m_confEffectiveHour - oreWaitingHour;
                }
            }
            else
            {
                m_waitingHour = 0;
            }
            return m_waitingHour; 
        }
    }
    /// <summary>
    /// Stores the start of the wait as an absolute server time, in the same units as
    /// GameTime.GetCurServeTime; 0 means no wait.
    /// </summary>
    public void SetWaitingTime(ulong value)
    {
        m_beginWaitingTime = value;
    }

    /// <summary>
    /// Returns a new list with value first, followed by the input's items in order. The input list
    /// is not changed, and a null input gives null rather than a one-item list.
    /// </summary>
    public static List<T> AddvalueAtListFirst<T>(List<T> list, T value)
    {
        List<T> retList = null;
        if (list != null)
        {
            retList = new List<T>();
            retList.Add(value);
            for (int i = 0; i < list.Count; ++i)
            {
                retList.Add(list[i]);
            }
        }
        return retList;
    }

    public void Tick(float delatime)
    {

    }

    /// <summary>
    /// Each bound handler is dispatched by message type; the three OnNetMessage overloads are told
    /// apart by their parameter types.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        m_msgReg = new Network.NetMessageReg(new KeyValuePair<Network.Messages.MessageType, Network.NetMessageHandler>[]{
            Network.NetMessageReg.Bind<Network.Messages.GS2U_KingBattleBuffInfo>(SetKingWarBuffData),
			Network.NetMessageReg.Bind<Network.Messages.GS2U_KingBattleResult>(this.Recv_KingBattleResult),
			Network.NetMessageReg.Bind<Network.Messages.GS2U_ChangeGuardianDeclaration>(this.Recv_ChangeDeclaration),		
			Network.NetMessageReg.Bind<Network.Messages.GS2U_KingBattleRepairMirror>(this.Recv_RepairMirror),
			Network.NetMessageReg.Bind<Network.Messages.GS2U_MarrorInfoAck>(this.Recv_MarrorInfoAck),
			Network.NetMessageReg.Bind<Network.Messages.GS2U_ActivityMapRankData>(this.OnNetMessage),
			Network.NetMessageReg.Bind<Network.Messages.GS2U_MyRankingAndDamage>(this.OnNetMessage),
			Network.NetMessageReg.Bind<Network.Messages.GS2U_MyKillNumber>(this.OnNetMessage),

        });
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

    public class KingWarBuffData
    {
        public bool m_isDefender;
        public ulong m_attackBuff;
        public ulong m_mirrorBuff;
        public ulong m_defenderbuff;
    }

    private KingWarBuffData m_kingWarBuffData;
    public delegate void KingWarBuffDataCallBack(KingWarBuffData msg);
    public KingWarBuffDataCallBack updateKingBuffData;

    /// <summary>
    /// Created on first read, and again after ClearData sets it back to null, so callers always get
    /// an instance.
    /// </summary>
    public KingWarBuffData kingWarBuffData
    {
        get
        {
            if (m_kingWarBuffData == null)
            {
                m_kingWarBuffData = new KingWarBuffData();
            }
            return m_kingWarBuffData;
        }
    }

    //发言相关------------------

    //获得配置的生效小时
    private int m_confEffectiveHour;
    //开始等待发言时间-这是一个绝对的时间点
    private ulong m_beginWaitingTime;
    //等待小时数,一个时候加一个绝对的时间点算出来的时间
    private int m_waitingHour;

    public string m_readingTag;
    public byte[] m_readingPicData;

    private List<byte>[] m_sectionPic;

    public Network.Messages.GS2U_KingBattleResult m_kingBattleResult;
    public delegate void ResultCallBack(Network.Messages.GS2U_KingBattleResult msg);
    public ResultCallBack OnResultCallBack;

    /// <summary>
    /// Static so it can be bound as a handler. It writes into the singleton's buff data, treating
    /// the player as defender when the attacker buff config ID is 0, then notifies
    /// updateKingBuffData if a listener is set.
    /// </summary>
    public static void SetKingWarBuffData(Network.Messages.GS2U_KingBattleBuffInfo msg)
    {
        if (msg != null)
        {
            KingWarBuffData data = KingWarWorldPanelLogic.Instance.kingWarBuffData;
            data.m_isDefender = (msg.m_attackerBuffcfgID == 0);
            data.m_attackBuff = msg.m_attackerBuffcfgID;
            data.m_defenderbuff = msg.m_defenderBuffcfgID;
            data.m_mirrorBuff = msg.m_mirrorBuffcfgID;

            if (KingWarWorldPanelLogic.Instance.updateKingBuffData != null)
            {
                KingWarWorldPanelLogic.Instance.updateKingBuffData(data);
            }
        }
    }

    /// <summary>
    /// The result is stored before KingWarResultPanel.Open because the panel's InitData reads
    /// m_kingBattleResult when it loads and closes the panel if the field is null. The ranking
    /// panel is closed first so only the result is shown.
    /// </summary>
    void Recv_KingBattleResult(Network.Messages.GS2U_KingBattleResult msg)
    {
        if (!IsKingWarMap())
        {
            return;
        }

        KingWarWorldRankPanel.Close();

        m_kingBattleResult = msg;
        KingWarResultPanel.Open();
    }

    /// <summary>
    /// Returns false when there is no active scene; otherwise compares the active scene's map with
    /// the map ID configured as fightall_map_id.
    /// </summary>
    bool IsKingWarMap()
    {
        int mapID = Database.Cfgglobalsetup.GetInt("fightall_map_id");

        PelnoTra.Scene scene = WorldState.activeScene;

        return scene != null && mapID == scene.mapId;
    }

    void Recv_ChangeDeclaration(Network.Messages.GS2U_ChangeGuardianDeclaration msg)
    {
    }

    void Recv_RepairMirror(Network.Messages.GS2U_KingBattleRepairMirror msg)
    {
        KingAttributePanel pnl = UIManager.Instance.FindUISceneByType<KingAttributePanel>();

        if (pnl != null)
        {
            pnl.UpdateMirrorHp(msg);
        }
    }

    public Network.Messages.GS2U_MarrorInfoAck m_marrorInfo;
    /// <summary>
    /// The info is cached even when KingAttributePanel is not open; an open panel is only asked to
    /// initialise again.
    /// </summary>
    void Recv_MarrorInfoAck(Network.Messages.GS2U_MarrorInfoAck msg)
    {
        m_marrorInfo = msg;
        KingAttributePanel pnl = UIManager.Instance.FindUISceneByType<KingAttributePanel>();

        if (pnl != null)
        {
            pnl.InitPanelData();
        }
    }

    /// <summary>
    /// Opens or refreshes the ranking panel with the rows, then passes the same message to an open
    /// result panel, whose InitHurtStatistics sorts the row list in place.
    /// </summary>
    void OnNetMessage(Network.Messages.GS2U_ActivityMapRankData msg)
    {
        if (!IsKingWarMap())
        {
            return;
        }
        KingWarWorldRankPanel.Open(msg);

        KingWarResultPanel resultp = UIManager.Instance.FindUISceneByType<KingWarResultPanel>();
        if (resultp != null)
        {
            resultp.InitHurtStatistics(msg);
        }
    }

    /// <summary>
    /// The player's own ranking goes to both the ranking panel and the result panel, each only if
    /// it is open.
    /// </summary>
    void OnNetMessage(Network.Messages.GS2U_MyRankingAndDamage msg)
    {
        if (!IsKingWarMap())
        {
            return;
        }

        KingWarWorldRankPanel p = UIManager.Instance.FindUISceneByType<KingWarWorldRankPanel>();
        if (p != null)
        {
            p.SetMyRankingAndDamage(msg);
        }

        KingWarResultPanel resultp = UIManager.Instance.FindUISceneByType<KingWarResultPanel>();
        if (resultp != null)
        {
            resultp.InitSeleHurt(msg);
        }
    }

    /// <summary>
    /// Kill counts are shown only by the ranking panel.
    /// </summary>
    void OnNetMessage(Network.Messages.GS2U_MyKillNumber msg)
    {
        if (!IsKingWarMap())
        {
            return;
        }
        KingWarWorldRankPanel p = UIManager.Instance.FindUISceneByType<KingWarWorldRankPanel>();

        if (p != null)
        {
            p.SetMyKillNumber(msg);
        }
    }
}
