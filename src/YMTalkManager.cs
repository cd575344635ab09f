/*
 * Owns the player's voice-chat channel. The CurChannel setter is the single switch point: it
 * checks the channel's precondition (guild, team or an active anchor time section), shows a
 * localized prompt, and joins or leaves the matching room through PlatformInterface, keeping the
 * old channel when the check fails. Initialize must run before the anchor queries, since it
 * registers the GS2U_SetUpAnchor handler that fills the anchor role ids and loads the anchor time
 * sections from the global config. UI code reads the channel back and uses GetChannelStrByChannel
 * and GetAnchorNameByIndex to draw it.
 */
using System.Collections.Generic;
using ProtoTable;
using Network.Messages;
using Network;
using UnityEngine;


public class YMTalkManager : Singleton<YMTalkManager>
{
    // 语音频道切换
    public enum TalkChannel
    {
        Command_Channel,//指挥频道，只有能发指令的人才能开
        Family_Channel, //家族频道
        Team_Channel,   //队伍频道
        Anchor_Channel, //主播频道
        Mute_Channel,   //静音频道
    }

    // 语音频道模式
    public enum TalkSchema
    {
        Anchor_Schema_Anchor = 1,   //主播模式
        Anchor_Schema_Listener = 2,  //观众模式
        Freestyle_Schema = 3        //自由模式
    }

    /// <summary>
    /// One configured anchor slot: begin and end times are HHMM integers, so 1930 means 19:30, and
    /// anchorIndex selects the anchor name.
    /// </summary>
    public class AnchorSection
    {
        private int beginTime;
        private int endTime;
        private int anchorIndex;

        public int AnchorIndex
        {
            get { return anchorIndex; }
            set { anchorIndex = value; }
        }

        public AnchorSection(int _beginTime, int _endTime, int _anchorIndex)
        {
            beginTime = _beginTime;
            endTime = _endTime;
            anchorIndex = _anchorIndex;
        }

        public int GetBeginHour()
        {
            // Integer division and remainder split an HHMM value: 1930 / 100 = 19 and 1930 % 100 =
            // 30.
            return beginTime / 100;
        }

        public int GetBeginMinute()
        {
            return beginTime % 100;
        }

        public int GetEndHour()
        {
            return endTime / 100;
        }

        public int GetEndMinute()
        {
            return endTime % 100;
        }

        public string GetFormatStrBeginTime()
        {
            int hour = beginTime / 100;
            int minute = beginTime % 100;
            // Pads single digits with a zero: beginTime 905 gives hour 9 and minute 5, formatted
            // as "09:05".
            return
                string.Format("{0}:{1}", hour > 9 ? hour.ToString() :"0"+hour, minute > 9 ? "" + minute : "0" + minute);
        }

        public string GetFormatStrEndTime()
        {
            int hour = endTime / 100;
            int minute = endTime % 100;
            return
                string.Format("{0}:{1}", hour > 9 ? hour.ToString() : "0" + hour, minute > 9 ? "" + minute : "0" +minute);
        }

        public override string ToString()
        {
            return GetFormatStrBeginTime() + "-->" + GetFormatStrEndTime();
        }
    }

    /// <summary>
    /// Starts muted; the first assignment of Mute_Channel only clears firstComeIn instead of
    /// restarting music.
    /// </summary>
    private TalkChannel curChannel = TalkChannel.Mute_Channel;
    /// <summary>
    /// Empty means no voice room is joined; the Mute branch leaves the room only when this is
    /// non-empty.
    /// </summary>
    private string curRoomId= "";

    // 语音指挥频道房间号，在角色登陆并且是指挥时存入
    public string commandChanelRoomId = "";
    // 语音主播频道房间号
    public static string anchorChannelRoomId = "luna_anchor_channel_roomid_12345";
    // 主播的角色ID列表
    public List<long> anchorChannelAnchorList = new List<long>();

    //主播的时间段
    public List<AnchorSection> anchorSectionList = new List<AnchorSection>();

    //是否是第一次进入界面
    public bool firstComeIn = true;
    public bool isCommandChannelAnchor = false;
    public bool isCommandBattle_Guild = false;
    public bool isCommandBattle_ArmyGroup = false;


    public TalkChannel CurChannel
    {
        get { return curChannel; }
        set {
            switch (value)
            {
                // Only the field changes here; no room is joined and no prompt is shown.
                case TalkChannel.Command_Channel:
                    {
                        curChannel = value;
                        break;
                    }
                case TalkChannel.Family_Channel:
                    {
                        ulong id = Singleton<Guild.GuildManager>.Instance.guildID;
                        if (id <= 0)
                        {
                            string tip = Locale.TextManager.GetText_S(Locale.TextDef.voice_noneguild);
                            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, tip, null, null, 0, MsgPriority.Low, true, true);
                            // Returning without setting curChannel keeps the previous channel,
                            // which is how callers detect the refusal.
                            return;
                        }
                        curChannel = value;
                        string enter = Locale.TextManager.GetText_S(Locale.TextDef.voice_enterguild);
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, enter, null, null, 0, MsgPriority.Low, true, true);
                        // The guild id doubles as the room id, so all members of a guild meet in
                        // the same room.
                        string roomId = id.ToString();
                        PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
                        // The role id falls back to "0" when role properties are not loaded yet.
                        string roleId = (props == null) ? "0": props.GetBaseProp <ulong>(RolebaseAttribute.RoleID).ToString();
                        PlatformInterface.JoinTalkRoom((int)TalkSchema.Freestyle_Schema, roomId, roleId);
                        CurRoomId = roomId;
                        //切回游戏音乐
                        GameSettingData.Instance.ForceRePlayMusic();
                        break;
                    }
                case TalkChannel.Team_Channel:
                    {
                        GS2U_MyTeamInfo myTeamInfo = Singleton<NewTeamManager>.Instance.myTeamInfo;
                        if (myTeamInfo == null)
                        {
                            string tip = Locale.TextManager.GetText_S(Locale.TextDef.voice_noneteam);
                            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, tip, null, null, 0, MsgPriority.Low, true, true);
                            return;
                        }
                        curChannel = value;
                        string enter = Locale.TextManager.GetText_S(Locale.TextDef.voice_enterteam);
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, enter, null, null, 0, MsgPriority.Low, true, true);
                        // The team id is used as the room id for team voice.
                        string roomId = myTeamInfo.m_base.m_teamID.ToString();
                        PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
                        string roleId = (props == null) ? "0" : props.GetBaseProp<ulong>(RolebaseAttribute.RoleID).ToString();
                        PlatformInterface.JoinTalkRoom((int)TalkSchema.Freestyle_Schema, roomId, roleId);
                        CurRoomId = roomId;
                        GameSettingData.Instance.ForceRePlayMusic();
                        break;
                    }
                case TalkChannel.Anchor_Channel:
                    {
                        YMTalkManager.AnchorSection curAnchor = GetValidAnchorSection();
                        if (curAnchor == null)
                        {
                            // Outside every anchor section, the prompt shows the configured hours
                            // instead of joining.
                            string timeStr = GetAnchorStartToEndTime();
                            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, timeStr, null, null, 0, MsgPriority.Low, true, true);
                            return;
                        }

                        curChannel = value;
                        string roomId = anchorChannelRoomId;
                        PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
                        string roleId = (props == null) ? "0" : props.GetBaseProp<ulong>(RolebaseAttribute.RoleID).ToString();
                        // Role ids sent by the server in GS2U_SetUpAnchor join with the anchor
                        // schema; everyone else joins the same room as a listener.
                        if (CheckAnchorChannelIsAnchor())
                        {
                            PlatformInterface.JoinTalkRoom((int)TalkSchema.Anchor_Schema_Anchor, roomId, roleId);
                        }
                        else
                        {
                            PlatformInterface.JoinTalkRoom((int)TalkSchema.Anchor_Schema_Listener, roomId, roleId);
                        }
                        CurRoomId = roomId;
                        break;
                    }
                case TalkChannel.Mute_Channel:
                    {
                        curChannel = value;
                        // Music is replayed on every later mute, but not on the first assignment.
                        if (!firstComeIn)
                        {
                            GameSettingData.Instance.ForceRePlayMusic();
                        }
                        else
                        {
                            firstComeIn = false;
                        }
                        if (CurRoomId != "")
                        {
                            string tip = Locale.TextManager.GetText_S(Locale.TextDef.voice_esc);
                            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, tip, null, null, 0, MsgPriority.Low, true, true);
                            PlatformInterface.LeaveTalkRoom();
                            CurRoomId = "";
                        }
                        break;
                    }
            }
        }
    }

    public string CurRoomId
    {
        get { return curRoomId; }
        set { curRoomId = value; }
    }

    Network.NetMessageReg m_msgReg;
    #region MonoSingleton
    public override void Initialize()
    {
        base.Initialize();

        // Binds GS2U_SetUpAnchor to OnNetMessage; the registration lasts until Uninitialize
        // disposes it.
        m_msgReg = new Network.NetMessageReg(
            new KeyValuePair<MessageType, NetMessageHandler>[] {
                NetMessageReg.Bind<GS2U_SetUpAnchor>(OnNetMessage)
        }
        );

        InitAnchorSectionList();
        AddGameTimeFunc();
    }
    void OnNetMessage(GS2U_SetUpAnchor msg)
    {
        // Clear runs before the null check, so a message without arguments leaves no anchors; with
        // arguments, the message's own list object becomes the anchor list.
        anchorChannelAnchorList.Clear();
        if (msg != null && msg.m_args != null)
        {
            anchorChannelAnchorList = msg.m_args;
        }
    }

    // 检查当前角色是否是主播
    public bool CheckAnchorChannelIsAnchor()
    {
        PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
        if (props == null || anchorChannelAnchorList == null)
        {
            return false;
        }
        // The role id is read as ulong and cast to long to compare against the server's long ids.
        long id = (long)((props == null) ? 0 : props.GetBaseProp<ulong>(RolebaseAttribute.RoleID));
        for (int i = 0; i < anchorChannelAnchorList.Count; i++)
        {
            if (id == anchorChannelAnchorList[i])
            {
                return true;
            }
        }
        return false;
    }

    void InitAnchorSectionList()
    {
        anchorSectionList.Clear();
        // Each config row is [begin HHMM, end HHMM, anchor index]; rows are kept in config order,
        // which GetValidAnchorSection and GetAnchorStartToEndTime rely on.
        int[][] cfData = Database.Cfgglobalsetup.GetIntArray_2d("voice_anchorname");
        for (int i = 0; i < cfData.Length; ++i)
        {
            AnchorSection section = new AnchorSection(cfData[i][0], cfData[i][1], cfData[i][2]);
            anchorSectionList.Add(section);
        }
    }

    public string GetAnchorStartToEndTime()
    {
        if (anchorSectionList == null || anchorSectionList.Count == 0)
        {
            return ""; 
        }
        // The prompt spans from the first row's begin to the last row's end. For example, rows
        // 1200-1400 and 2000-2200 give 12:00 to 22:00 in the voice_noneanchor text.
        string strBegin = anchorSectionList[0].GetFormatStrBeginTime();
        string strEnd = anchorSectionList[anchorSectionList.Count - 1].GetFormatStrEndTime();
        return string.Format( Locale.TextManager.GetText_S(Locale.TextDef.voice_noneanchor), strBegin, strEnd);
    }

    public void AddGameTimeFunc()
    {
    }

    // 主播频道是否到了可以开的时间
    public void SetAnchorChannelValid(bool valid)
    {
        if (valid)
        {
            Debug.LogError("主播时间正在进行");
        }
        else
        {
            Debug.LogError("主播时间结束，退出主播房间");
            MainPanel panel = Singleton<SinglePanelMgr>.Instance.TryGetMainPanel();
            // The main panel switches to mute only when the anchor period ends while the player is
            // in the anchor channel; through UpdateChannel and the setter, this leaves the voice
            // room.
            if (panel != null && this.CurChannel == TalkChannel.Anchor_Channel)
            {
                panel.main_YMTalkFunc.UpdateChannel(YMTalkManager.TalkChannel.Mute_Channel);
            }
        }
            
    }


    public YMTalkManager.AnchorSection GetValidAnchorSection()
    {
        for(int i = 0 ; i < anchorSectionList.Count; ++ i)
        {
            YMTalkManager.AnchorSection section = anchorSectionList[i];
            int beginHour = section.GetBeginHour();
            int beginMin = section.GetBeginMinute();
            int endHour = section.GetEndHour();
            int endMin = section.GetEndMinute();
            // Sections are compared as minutes of the day: 19:30 to 21:00 becomes 1170 to 1260 for
            // GameTime.IsInTimeSection, and the first matching section in list order wins.
            bool theSectionValid = GameTime.IsInTimeSection(beginHour * 60 + beginMin, endHour *60 + endMin);
            if (theSectionValid)
            {
                return section;
            }
        }
        return null;
    }

    public override void Uninitialize()
    {
        base.Uninitialize();

        if (m_msgReg != null)
        {
            // Disposes the registration made in Initialize and drops the reference, so a repeated
            // Uninitialize skips this step.
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }
    #endregion

    /// <summary>
    /// Returns the sprite name for a channel; any value outside the four named cases maps to the
    /// mute sprite.
    /// </summary>
    public string GetChannelStrByChannel(TalkChannel channel)
    {
        switch (channel)
        {
            case TalkChannel.Command_Channel:
                return "Btn_Vioce_Command";
            case TalkChannel.Family_Channel:
                return "Btn_Vioce_Family";
            case TalkChannel.Team_Channel:
                return "Btn_Vioce_Team";
            case TalkChannel.Anchor_Channel:
                return "Btn_Vioce_Anchor";
            default:
                return "Btn_Vioce_Mute";
        }
    }

    public string GetAnchorNameByIndex(int index)
    {
        // Indexes 1 to 3 map to localized names; any other index keeps the literal "Default".
        string anchorName = "Default";
        if (index == 1)
        {
            anchorName = Locale.TextManager.GetText_S(Locale.TextDef.voice_anchorname_1);
        }
        else if(index == 2)
        {
            anchorName = Locale.TextManager.GetText_S(Locale.TextDef.voice_anchorname_2);
        }
        else if(index == 3)
        {
            anchorName = Locale.TextManager.GetText_S(Locale.TextDef.voice_anchorname_3);
        }
        return anchorName;
    }
}
