/*
 * Keeps the client's chat state. It receives chat packets from the server, filters them by
 * per-channel switches and stores them newest first in a list capped at MaxMsgCount. It also
 * builds outgoing chat packets from plain text or ChatNode lists. ChatNode objects come from a
 * pooled factory (CreateNode and Recycle) and are reference counted through Retain and Release;
 * the sent-message history holds its own references. Clicks on rendered chat nodes are dispatched
 * by node type to tips, teleport prompts, team joins, guild requests and message copying.
 * Initialize must run before any other call, because it creates the lists and network binding that
 * Uninitialize later disposes.
 */
using PelnoTra;
using Locale;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reached as a Singleton, so this state lives for the session and is reset through Initialize,
/// BackToLoginClearData and Uninitialize.
/// </summary>
public class ChatManager : Singleton<ChatManager>
{
    #region Members
    /// <summary>
    /// One stored chat entry in m_allMsgList: the raw server packet together with its channel,
    /// local receive time and a lookup key.
    /// </summary>
    public class LocalMsg
    {
        public ChatChannel _channel;
        public Network.Messages.GS2U_Chatinfo _info;
        public DateTime _time;
        /// <summary>
        /// Receive time in hundredths of a second of Unity's Time.time, truncated through uint. For
        /// example, Time.time 12.345 gives 1234. Messages arriving within the same hundredth share
        /// a key, and both CopyMessage and GetChatMsgsByChannel match on it.
        /// </summary>
        public ulong _key;
    }

    /// <summary>
    /// Overwritten in Initialize from PlayerPrefs under the local role id, falling back to this
    /// same default.
    /// </summary>
    public string curColor = "000000";
    public string curColor2 = "FFFFFF";
    public const int MaxMsgCount = 100;//本地保留最大消息数目
    /// <summary>
    /// Upper bound on m_historyList entries. AddHistory reuses or drops the oldest entry once this
    /// is reached.
    /// </summary>
    const int MaxHistoryCount = 5;
    /// <summary>
    /// Newest message at index 0. Recv_ChatInfo inserts at the front and trims anything past
    /// MaxMsgCount.
    /// </summary>
    List<LocalMsg> m_allMsgList;
    /// <summary>
    /// Sent-message history, oldest first. Each inner list holds nodes retained by AddHistory,
    /// which are released when the entry is evicted or cleared.
    /// </summary>
    List<List<ChatNode>> m_historyList;
    /// <summary>
    /// Pool of spare ChatNode objects. CreateNode takes from the end and Recycle appends.
    /// </summary>
    List<ChatNode> m_cache = new List<ChatNode>();
    /// <summary>
    /// Shared by GetFramesImage to pick a random frame start.
    /// </summary>
    static System.Random m_rand = new System.Random();
    /// <summary>
    /// Binds incoming chat and chat-error packets to this instance. It is created once in
    /// Initialize and disposed in Uninitialize.
    /// </summary>
    protected Network.NetMessageReg m_msgReg;

    public List<List<ChatNode>> historyList { get { return m_historyList; } }
    /// <summary>
    /// Counts only nodes newly allocated by CreateNode, not those reused from the pool.
    /// </summary>
    int m_counter = 0;//统计数目
    /// <summary>
    /// These five world-channel limits are replaced by config values in InitLimitSetting, so the
    /// initializers only hold until Initialize runs.
    /// </summary>
    public int m_worldChnMsgRepeatLimit = 4;//世界频道刷屏检测重复次数
    public int m_worldChnMsgInternalStep = 120; //检测到一次重复需要增加的间隔时间
    public int m_worldChnMsgInternalMax = 3600; //最大间隔时间检测
    public int m_worldChnMsgLimitLenght = 15; //多少字以上内容不检测刷屏
    public int m_worldChnMsgStaReset = 180; //状态重置时间

    public delegate void CopyMsgCallBack(string content);
    /// <summary>
    /// Called by CopyMessage with the raw content of each stored message whose key matches. While
    /// it is null, a copy click only reaches the server notification.
    /// </summary>
    public CopyMsgCallBack OnCopyMsg;
    #endregion

    #region 公共接口
    /// <summary>
    /// Channel used by SendChatMsg; the other send methods take the channel as an argument.
    /// </summary>
    public ChatChannel m_sendChannel = ChatChannel.WORLD;

    public int chatMsgCount { get { return m_allMsgList.Count; } }

    /// <summary>
    /// Receive switch per channel, indexed by the ChatChannel value cast to int. Recv_ChatInfo
    /// drops a message whose index is outside the array or whose switch is false.
    /// </summary>
    bool[] m_setting = new bool[9];
    public bool[] setting { get { return m_setting; } }

    public override void Initialize()
    {
        base.Initialize();

        // Keeps a repeated Initialize from creating a second registration for the same packets.
        if (null == m_msgReg)
        {
            m_msgReg = new Network.NetMessageReg(Network.NetMessageReg.Bind<Network.Messages.GS2U_Chatinfo>(Recv_ChatInfo),
                                                Network.NetMessageReg.Bind<Network.Messages.GS2U_ChatErrorResult>(OnRecv_ChatError));
        }
        // Fresh lists on each call, so nothing from an earlier session is carried over.
        m_allMsgList = new List<LocalMsg>();
        m_historyList = new List<List<ChatNode>>();
        curColor = PlayerPrefs.GetString(LPersistentData.lpRoleId.ToString(), "000000");
        // Reads channel switches and spam limits once; the subscription after it keeps the
        // switches current when settings change.
        InitLimitSetting();
        // Uninitialize removes this same handler.
        Game.Sig.Setting.slot_RecvSettingInfoEX += InitSettingEX;
    }

    //退出登录
    public void BackToLoginClearData()
    {
        // Unlike Uninitialize, this keeps the lists and network binding alive so the manager can
        // be used again after logging back in; only stored messages and history are emptied.
        m_allMsgList.Clear();
        for (int j = 0; j < m_historyList.Count; j++)
        {
            for (int i = 0; i < m_historyList[j].Count; i++)
            {
                // Each history node holds a reference taken in AddHistory, so it is released
                // before the lists are cleared.
                m_historyList[j][i].Release();
            }
        }
        m_historyList.Clear();
    }


    /// <summary>
    /// Reverses Initialize. Afterwards both lists are null, so any method that touches them needs
    /// Initialize to run again first.
    /// </summary>
    public override void Uninitialize()
    {
        base.Uninitialize();
        if (null != m_msgReg)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        m_allMsgList.Clear();
        m_allMsgList = null;
        for (int j = 0; j < m_historyList.Count; j++)
        {
            for (int i = 0; i < m_historyList[j].Count; i++)
            {
                m_historyList[j][i].Release();
            }
        }
        m_historyList.Clear();
        m_historyList = null;
        // Matches the subscription in Initialize, so setting changes no longer reach this
        // instance.
        Game.Sig.Setting.slot_RecvSettingInfoEX -= InitSettingEX;
    }

    /// <summary>
    /// Fills m_setting from the player's game settings, with CHAT, SYSTEMNOTICE and LABA always
    /// enabled. It then loads the world-channel spam limits from the global config table.
    /// </summary>
    void InitLimitSetting()
    {
        m_setting[(int)ChatChannel.CHAT] = true;
        m_setting[(int)ChatChannel.SYSTEMNOTICE] = true;
        m_setting[(int)ChatChannel.LABA] = true;
        m_setting[(int)ChatChannel.WORLD] = Singleton<GameSettingData>.Instance.isSwitchOn(GameSettingData.GameSettingType.PlayerBitVar_WorldChatMsg);
        m_setting[(int)ChatChannel.PRIVATE] = Singleton<GameSettingData>.Instance.isSwitchOn(GameSettingData.GameSettingType.PlayerBitVar_PrivateChatMsg);
        m_setting[(int)ChatChannel.TEAM] = Singleton<GameSettingData>.Instance.isSwitchOn(GameSettingData.GameSettingType.PlayerBitVar_TeamChatMsg);
        m_setting[(int)ChatChannel.CLIQUE] = Singleton<GameSettingData>.Instance.isSwitchOn(GameSettingData.GameSettingType.PlayerBitVar_GuildChatMsg);
        m_setting[(int)ChatChannel.SYSTEM] = Singleton<GameSettingData>.Instance.isSwitchOn(GameSettingData.GameSettingType.PlayerBitVar_SystemMsg);

        m_worldChnMsgRepeatLimit = Database.Cfgglobalsetup.GetInt("chatLimited_count");
        m_worldChnMsgInternalStep = Database.Cfgglobalsetup.GetInt("chatLimited_time");
        m_worldChnMsgInternalMax = Database.Cfgglobalsetup.GetInt("chatLimited_over");
        m_worldChnMsgLimitLenght = Database.Cfgglobalsetup.GetInt("chatLimited_words");
        m_worldChnMsgStaReset = Database.Cfgglobalsetup.GetInt("chatLimited_Reset");
    }
    #endregion

    #region 对外接口
    /// <summary>
    /// 发送文字聊天
    /// </summary>
    public void SendTextChat(ChatChannel channel, string content, ulong receiverID=0, string receiverName="")
    {
        // The text is wrapped in a Text node, so the packet carries that node's transfer encoding
        // rather than the raw string.
        Network.Messages.U2GS_ChatInfo msg = new Network.Messages.U2GS_ChatInfo();
        msg.m_channel = (sbyte)channel;
        msg.m_content = GetTextNode(content).GetTransferText();
        // receiverID and receiverName default to 0 and empty for channels without a single
        // recipient.
        msg.m_receiverID = receiverID;
        msg.m_receiverName = receiverName;
        Network.Networker.Instance.SendMessage(msg);
    }

    public void SendChatMsg(string content)
    {
        // Content is sent exactly as given, so callers pass transfer-encoded text; the list
        // overload below produces it from nodes.
        Network.Messages.U2GS_ChatInfo msg = new Network.Messages.U2GS_ChatInfo();
        msg.m_channel = (sbyte)m_sendChannel;
        msg.m_content = content;
        msg.m_receiverID = 0;
        msg.m_receiverName = "" ;
        Network.Networker.Instance.SendMessage(msg);
    }
    public void SendChatMsg(List<ChatNode> nodes)
    {
        // Concatenates each node's transfer text in list order.
        SendChatMsg(GetTransferContent(nodes));
    }

    public bool IsVaild_Laba()
    {
        // Compares the local player's level with the horn_level config value. Below it, a system
        // prompt naming the required level is shown and false is returned.
        var entity = (null == WorldState.activeScene) ? null : WorldState.activeScene.GetLocalPlayer();
        int _level = Database.Cfgglobalsetup.GetInt("horn_level");
        if (entity.GetProp_Level() < _level)
        {
            string labaMinLevelLimit = Locale.TextManager.GetText_S(Locale.TextDef.chat_laba_min_level_limit);
            // Formats the required level into the localized template.
            labaMinLevelLimit = string.Format(labaMinLevelLimit, _level);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, labaMinLevelLimit, null, null, 0, MsgPriority.Low);
            return false;
        }
        return true;
    }
    public void SendLabaMsg(ChatChannel channel, string content)
    {
        Network.Messages.U2GS_ChatInfo msg = new Network.Messages.U2GS_ChatInfo();
        msg.m_channel = (sbyte)channel;
        msg.m_content = content;
        msg.m_receiverID = 0;
        msg.m_receiverName = "";
        Network.Networker.Instance.SendMessage(msg);
    }
    public void SendLabaMsg(List<ChatNode> nodes)
    {
        // Node lists always go out on AREALABA, not on LABA.
        SendLabaMsg(ChatChannel.AREALABA, GetTransferContent(nodes));
    }

    /// <summary>
    /// Asks the server for the voice data identified by sender role id and voice key.
    /// </summary>
    void SendRequestAudio(UInt64 roleID, UInt32 key)
    {
        Network.Messages.U2GS_ReqChatVoice msg = new Network.Messages.U2GS_ReqChatVoice();
        msg.m_key = key;
        msg.m_playerID = roleID;
        Network.Networker.Instance.SendMessage(msg);
    }

    /// <summary>
    /// Every incoming or locally injected message passes through here. It is filtered by channel
    /// switch, localized or shown as floating text depending on channel, stamped with time and key,
    /// and stored at the front of m_allMsgList.
    /// </summary>
    void Recv_ChatInfo(Network.Messages.GS2U_Chatinfo msg)
    {
        int channelIndex = msg.m_channel;
        // Checking the range first keeps an unknown channel value from indexing past m_setting.
        // For example, channel 9 with the 9-slot array is dropped.
        if (channelIndex < 0 || channelIndex >= m_setting.Length || !m_setting[channelIndex])
        {
            return;
        }
        // Content on these three channels is replaced by its entry in the server-string table.
        if (msg.m_channel == (sbyte)ChatChannel.SYSTEM ||
            msg.m_channel == (sbyte)ChatChannel.CLIQUE ||
            msg.m_channel == (sbyte)ChatChannel.TEAM)
        {
            //聚合信息的处理
            msg.m_content = Database.Cfgserverstrings.Localize(msg.m_content);
        }
        LocalMsg localMsg = new LocalMsg();
        // Horn messages also show a floating tip, in addition to being stored below.
        if (msg.m_channel == (int)ChatChannel.LABA)
        {
            //新加飘字部分，简陋点
            Singleton<SinglePanelMgr>.Instance.LabaTipsShow(msg.m_senderName, msg.m_content, 1);
        }
        if (msg.m_channel == (int)ChatChannel.LABA)
        {
            string[] vec = { "", "" };
            string html_name = msg.m_senderName;

            // Keeps only the part of the sender name before the first '[' or ']'. For example,
            // "Name[tag]" splits into "Name", "tag" and "", and "Name" is kept. A name starting
            // with '[' becomes empty.
            vec = html_name.Split(new char[] { '[', ']' });
            msg.m_senderName = vec[0];
            localMsg._channel = (ChatChannel)msg.m_channel;
            localMsg._info = msg;
            localMsg._time = GameTime.GetCurDateTime;
            localMsg._key = (uint)(Time.time * 100);
        }
        else
        {
            // Both branches stamp the message identically; only the horn branch rewrites the
            // sender name first.
            localMsg._channel = (ChatChannel)msg.m_channel;
            localMsg._info = msg;
            localMsg._time = GameTime.GetCurDateTime;
            localMsg._key = (uint)(Time.time * 100);
        }

        // Newest first, so index 0 is always the latest message.
        m_allMsgList.Insert(0, localMsg);
        if (m_allMsgList.Count > MaxMsgCount)
        {
            // i never advances, because RemoveAt shifts the next item into slot i. The loop stops
            // once Count equals MaxMsgCount; with one insert per call, at most one item goes here.
            for (int i = MaxMsgCount; i < m_allMsgList.Count; )
            {
                m_allMsgList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Maps server error reasons to localized text and shows it as a system chat line. Reasons
    /// without a text case, including 0 and 1, produce nothing.
    /// </summary>
    void OnRecv_ChatError(Network.Messages.GS2U_ChatErrorResult msg)
    {
        string chNotFount = "";

        switch (msg.m_reason)
        {
            // Reasons -8 and -1 share the same text.
            case (sbyte)-8:
            case (sbyte)-1:
                chNotFount = TextManager.GetText_S(TextDef.I_5);
                break;
            case (sbyte)-2:
                chNotFount = TextManager.GetText_S(TextDef.J_5);
                break;
            case (sbyte)-5:
                chNotFount = TextManager.GetText_S(TextDef.G_5);
                break;
			case (sbyte)-7:
				chNotFount = TextManager.GetText_S(TextDef.E_6);
				break;
            case 0:
                break;
            case 1:
                break;
            default:
                break;
        }

        // Routing through Recv_ChatInfo means the error line appears only while the SYSTEM switch
        // is on.
        if (chNotFount.Length > 0)
        {
            ChatNode textNode = GetTextNode(chNotFount);
            Network.Messages.GS2U_Chatinfo chatMsg = new Network.Messages.GS2U_Chatinfo();
            chatMsg.m_channel = (sbyte)ChatChannel.SYSTEM;
            chatMsg.m_content = textNode.GetTransferText();
            // The node is released once its transfer text has been taken; only the string is kept.
            textNode.Release();
            Recv_ChatInfo(chatMsg);
        }
    }

    /// <summary>
    /// Injects a local system line as if it came from the server, so it goes through the same
    /// SYSTEM filter and storage.
    /// </summary>
    public void SystemMsg(string msg)
    {
        ChatNode textNode = GetTextNode(msg);

        Network.Messages.GS2U_Chatinfo chatMsg = new Network.Messages.GS2U_Chatinfo();
        chatMsg.m_channel = (sbyte)ChatChannel.SYSTEM;
        chatMsg.m_content = textNode.GetTransferText();
        textNode.Release();
        chatMsg.m_senderName = "";
        chatMsg.m_senderVip = 0;
        Recv_ChatInfo(chatMsg);
    }

    /// <summary>
    /// Like SystemMsg but on any channel, so that channel's switch decides whether the line is
    /// stored.
    /// </summary>
    public void Message(ChatChannel channel, string msg)
    {
        ChatNode textNode = CreateNode();
        textNode.m_type = (int)TNodeType.Text;
        textNode.m_param1 = msg;

        Network.Messages.GS2U_Chatinfo chatMsg = new Network.Messages.GS2U_Chatinfo();
        chatMsg.m_channel = (sbyte)channel;
        chatMsg.m_content = textNode.GetTransferText();
        textNode.Release();
        chatMsg.m_senderName = "";
        chatMsg.m_senderVip = 0;
        Recv_ChatInfo(chatMsg);
    }
    /// <summary>
    /// Feeds an already-built packet into the normal receive path.
    /// </summary>
    public void Message(Network.Messages.GS2U_Chatinfo info)
    {
        Recv_ChatInfo(info);
    }

    /// <summary>
    /// Records a sent node list unless an entry with identical transfer text already exists.
    /// </summary>
    public void AddHistory(List<ChatNode> nodes)
    {
        if (null != nodes)
        {
            // Duplicates are found by comparing full transfer strings, so lists built from
            // different nodes count as equal when they encode the same content.
            string historyContent = GetTransferContent(nodes);
            int count = m_historyList.Count;
            for (int i = 0; i < count; ++i)
            {
                string oldHistoryContent = GetTransferContent(m_historyList[i]);
                if (historyContent.Equals(oldHistoryContent))
                {
                    return;
                }
            }
            // When the list is full, the oldest entry's list object is reused; its nodes are
            // Released and then cleared from the list here.
            List<ChatNode> history = null;
            if (count < MaxHistoryCount)
            {
                history = new List<ChatNode>();
            }
            else
            {
                history = m_historyList[0];
                for (int i = 0; i < history.Count; i++)
                {
                    history[i].Release();
                }
                history.Clear();
                m_historyList.RemoveAt(0);
            }
            // Private nodes are left out of the stored copy. Every other node is retained so it
            // outlives the caller releasing its own list.
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].m_type != (int)TNodeType.Private)
                {
                    if (nodes[i].m_param1.Length == 0)
                    {
                        // A node with empty param1 is logged with its index but still kept.
                        Common.ULogFile.sharedInstance.LogError("error"+i);
                    }
                    nodes[i].Retain();
                    history.Add(nodes[i]);
                }
            }
            m_historyList.Add(history);
            // Trims the front again if the list is still above MaxHistoryCount after the add.
            if (m_historyList.Count > MaxHistoryCount)
            {
                for (int i = 0; i < m_historyList[0].Count; i++)
                {
                    m_historyList[0][i].Release();
                }
                m_historyList.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Walks messages newest first, counting only those on the channel (CHAT matches every
    /// message). Messages whose count lies between begin and end are collected in reverse, so the
    /// oldest comes first. The walk stops at the first message whose key equals laskKey, or once
    /// the counter reaches end. For example, begin 0 and end 3 return the three newest matching
    /// messages, oldest first.
    /// </summary>
    public List<LocalMsg> GetChatMsgsByChannel(ChatChannel channel, int begin, int end, UInt64 laskKey = 0)
    {
        int k = 0;
        List<LocalMsg> vecMsg = new List<LocalMsg>();
        for (int i = 0; i < m_allMsgList.Count; i++)
        {
            if ((int)ChatChannel.CHAT == (int)channel ||
                m_allMsgList[i]._channel == channel)
            {
                if(laskKey == m_allMsgList[i]._key)
                {
                    break;
                }

                if(k >= begin && k <= end)
                {
                    // Inserting at 0 reverses the newest-first order of m_allMsgList.
                    vecMsg.Insert(0,m_allMsgList[i]);
                }
                k++;
            }
            // Checked after every message, whether it matched or not.
            if (k >= end)
            {
                break;
            }
        }
        return vecMsg;
    }

    /// <summary>
    /// Returns the index-th newest message on the channel, or null. The early check compares
    /// against all messages, so an index below the total count can still find nothing when fewer
    /// messages match the channel.
    /// </summary>
    public LocalMsg GetOneChatMsgByChannel(ChatChannel channel, int index)
    {
        if(index >= m_allMsgList.Count)
        {
            return null;
        }

        int k = 0;
        for (int i = 0; i < m_allMsgList.Count; i++)
        {
            if ((int)ChatChannel.CHAT == (int)channel ||
                m_allMsgList[i]._channel == channel)
            {
                if(index == k)
                {
                    return m_allMsgList[i];
                }
                k++;
            }
        }
        return null;
    }


    /// <summary>
    /// Handles one changed setting: only the matching channel's switch is refreshed. CHAT and
    /// SYSTEMNOTICE are forced on each time, and any other setting type leaves the rest unchanged.
    /// </summary>
    void InitSettingEX(GameSettingData.GameSettingType type)
    {
        m_setting[(int)ChatChannel.CHAT] = true;
        m_setting[(int)ChatChannel.SYSTEMNOTICE] = true;
        switch (type)
        {
            case GameSettingData.GameSettingType.PlayerBitVar_WorldChatMsg:
                {
                    m_setting[(int)ChatChannel.WORLD] = Singleton<GameSettingData>.Instance.isSwitchOn(GameSettingData.GameSettingType.PlayerBitVar_WorldChatMsg);
                }
                break;
            case GameSettingData.GameSettingType.PlayerBitVar_PrivateChatMsg:
                {
                    m_setting[(int)ChatChannel.PRIVATE] = Singleton<GameSettingData>.Instance.isSwitchOn(GameSettingData.GameSettingType.PlayerBitVar_PrivateChatMsg);
                }
                break;
            case GameSettingData.GameSettingType.PlayerBitVar_TeamChatMsg:
                {
                    m_setting[(int)ChatChannel.TEAM] = Singleton<GameSettingData>.Instance.isSwitchOn(GameSettingData.GameSettingType.PlayerBitVar_TeamChatMsg);
                }
                break;
            case GameSettingData.GameSettingType.PlayerBitVar_GuildChatMsg:
                {
                    m_setting[(int)ChatChannel.CLIQUE] = Singleton<GameSettingData>.Instance.isSwitchOn(GameSettingData.GameSettingType.PlayerBitVar_GuildChatMsg);
                }
                break;
            case GameSettingData.GameSettingType.PlayerBitVar_SystemMsg:
                {
                    m_setting[(int)ChatChannel.SYSTEM] = Singleton<GameSettingData>.Instance.isSwitchOn(GameSettingData.GameSettingType.PlayerBitVar_SystemMsg);
                }
                break;
        }
    }
    #endregion
    #region 获取节点
    /// <summary>
    /// Click entry for a rendered chat node. The node travels as the UIEventListener parameter, and
    /// its type decides how m_param1 to m_param3 are parsed. TryParse failures leave values at 0.
    /// </summary>
    public void OnClickContent(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        ChatNode node = listener.parameter as ChatNode;
        if (null == node) { return; }
        switch ((TNodeType)node.m_type)
        {
            // For Player nodes, param1 is the name and param2 the role id; the node's owner code
            // is passed along as the code.
            case TNodeType.Player:
                {
                    ulong roleid = 0;
                    ulong.TryParse(node.m_param2, out roleid);
                    OnClickLinkPlayer(go, node.m_ownerCode, roleid, node.m_param1);
                }
                break;
            // PlayerEx carries a server id in param2 and the role id in param3.
            case TNodeType.PlayerEx:
                {
                    uint server_id = 0;
                    uint.TryParse(node.m_param2, out server_id);
                    ulong roleid = 0;
                    ulong.TryParse(node.m_param3, out roleid);
                    OnClickLinkPlayer(go, server_id, roleid, node.m_param1);
                }
                break;
            case TNodeType.Item:
            case TNodeType.Equipment:
                {
                    // param2 holds the id when present; a zero or unparsable value falls back to
                    // param1.
                    ulong param = 0;
                    ulong.TryParse(node.m_param2, out param);
                    if (param == 0)
                    {
                        ulong.TryParse(node.m_param1, out param);
                    }
                    // Equipment nodes show tips by unique id and owner. For Item nodes, ids below
                    // 30000 use item tips, and larger ids are looked up in the equipment table,
                    // showing nothing if they are absent.
                    if (node.m_type == (int)TNodeType.Equipment)
                    {
                        Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(param, node.m_ownerCode, go);
                    }
                    else if(param < 30000)
                    {
                        Singleton<UICommon.BaseTips>.Instance.TipsPanelShow((int)param, go);
                    }
                    else
                    {
                        Database.Cfgequipment equipCfg = Database.Cfgequipment.Get((int)param);
                        if (equipCfg != null)
                        { 
                            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow((int)param, equipCfg.QualityType, false, go);
                        }
                    }
                }
                break;
            case TNodeType.Rune:
                {
                    ulong uuid = 0;
                    ulong.TryParse(node.m_param2, out uuid);
                    Singleton<UICommon.BaseTips>.Instance.RuneTipsShow(go, uuid);
                }
                break;
            case TNodeType.Position:
                {
                    int mapid = 0;
                    int.TryParse(node.m_param2, out mapid);
                    Vector2 pos = new Vector2();
                    // param1 is text holding coordinates, such as "Town[12,34]". Everything before
                    // the first '[' is cut and written back into the node. The rest is split on
                    // brackets and commas into "12" and "34". Any other number of parts leaves the
                    // position at (0,0).
                    int bracket = node.m_param1.IndexOf("[", 0);
                    if (bracket >= 0)
                    {
                        node.m_param1 = node.m_param1.Substring(bracket, node.m_param1.Length - bracket);
                    }
                    char[] seperators = { '[', ',', ']' };
                    string[] posVec = node.m_param1.Split(seperators, System.StringSplitOptions.RemoveEmptyEntries);
                    if (posVec.Length == 2)
                    {
                        float.TryParse(posVec[0], out pos.x);
                        float.TryParse(posVec[1], out pos.y);
                    }
                    GotoPositionPrompt(go, mapid, pos);
                }
                break;
            case TNodeType.Audio:
                {
                    UInt64 sender_id = 0;
                    UInt32 key = 0;
                    // Voice key comes from param1 and sender id from param3.
                    UInt32.TryParse(node.m_param1, out key);
                    UInt64.TryParse(node.m_param3, out sender_id);
                    OnClickAudio(go, sender_id, key);
                }
                break;
            case TNodeType.Team:
                {
                    // Ignored with a prompt while the team menu is unavailable; otherwise
                    // NewTeamManager gets operation 3 with the role id from param2.
                    if (!MainMenuPanel.IsMenuActive(TMenuType.Team))
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_28), null, null, 0, MsgPriority.Low);
                    }
                    else
                    {
                        ulong roleid = 0;
                        ulong.TryParse(node.m_param2, out roleid);
                        Singleton<NewTeamManager>.Instance.RequestTeamOp(3, roleid, 0);                       
                    }
                }
                break;
            case TNodeType.TeamS:
                {
                    if (!MainMenuPanel.IsMenuActive(TMenuType.Team))
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_28), null, null, 0, MsgPriority.Low);
                    }
                    else
                    {
                        // param3 has the form mapid_min=max. For example, "1001_30=50" gives map
                        // 1001 and levels 30 to 50. A missing '_' or '=' ends the click silently.
                        string param3 = node.m_param3;
                        if (string.IsNullOrEmpty(param3))
                        {
                            return;
                        }
                        int mapIdEnd = param3.IndexOf('_');
                        if (mapIdEnd < 0)
                        {
                            return;
                        }
                        //下面3个是mapid, minlevel, maxlevel
                        int mapid = 0;
                        int.TryParse(param3.Substring(0, mapIdEnd), out mapid);
                        string levelRange = param3.Substring(mapIdEnd + 1);
                        int equalsSign = levelRange.IndexOf('=');
                        if (equalsSign < 0)
                        {
                            return;
                        }
                        UInt32 minlevel = 0;
                        UInt32 maxlevel = 0;
                        UInt32.TryParse(levelRange.Substring(0, equalsSign), out minlevel);
                        UInt32.TryParse(levelRange.Substring(equalsSign + 1), out maxlevel);

                        ulong roleid = 0;
                        ulong.TryParse(node.m_param2, out roleid);
                        OnClickRapidTeam(go, roleid, mapid, minlevel, maxlevel);
                    }
                }
                break;
            case TNodeType.Guild:
                {
                    // Only a player with no guild sends a join request, and only for a positive
                    // parsed guild id.
                    if (Guild.GuildManager.Instance.guildID > 0)
                    {
                        return;
                    }
                    ulong guildid = 0;
                    if (!ulong.TryParse(node.m_param1, out guildid))
                    {
                        return;
                    }
                    if (guildid <= 0)
                    {
                        return;
                    }
                    Network.Messages.U2GS_RequestJoinGuild msg = new Network.Messages.U2GS_RequestJoinGuild();
                    msg.m_guildID = guildid;

                    Network.Networker.Instance.SendMessage(msg);
                }
                break;
            case TNodeType.LoopTaskDonate:
                {
                    // Works only for members of the guild named in param1. param2 is roleid_name
                    // and param3 the item id.
                    ulong guildid = 0;
                    if (!ulong.TryParse(node.m_param1, out guildid))
                    {
                        return;
                    }
                    if (guildid != Guild.GuildManager.Instance.guildID)
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.guild_donation_string8), null, null, 0, MsgPriority.Low);
                        return;
                    }
                    if (string.IsNullOrEmpty(node.m_param2))
                    {
                        return;
                    }
                    string[] viceVal = node.m_param2.Split(new char[] { '_' });
                    if (viceVal.Length < 2)
                    {
                        return;
                    }
                    ulong roleid = 0;
                    ulong.TryParse(viceVal[0], out roleid);
                    string rolename = viceVal[1];                    
                    ushort itemId = 0;
                    ushort.TryParse(node.m_param3, out itemId);
                    // A zero role or item id, or the clicker being the requester, stops before
                    // anything is sent.
                    if (roleid == 0 || itemId == 0)
                    {
                        return;
                    }
                    if (roleid == LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.guild_donation_string7), null, null, 0, MsgPriority.Low);
                        return;
                    }
                    Database.Cfgitem itemCfg;
                    Database.Cfgequipment equipCfg;
                    bool isItem = false;
                    int numInbag = 0;
                    // Ids below 30000 are counted as bag items and the rest as equipment. With
                    // none in the bag a prompt is shown; otherwise only the role id goes into the
                    // request.
                    if (itemId < 30000)
                    {//道具
                        numInbag = Goods.BackpackInfoManager.Instance.GetItemCountInBag(itemId);
                        itemCfg = Database.Cfgitem.GetFromDict(itemId);
                        isItem = true;
                    }
                    else
                    {//装备
                        numInbag = Goods.BackpackInfoManager.Instance.GetEquipCountInBag(itemId);
                        equipCfg = Database.Cfgequipment.Get(itemId);
                        isItem = false;
                    }
                    if (numInbag < 1)
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.guild_donation_string10), null, null, 0, MsgPriority.Low);
                        return;
                    }
                    Network.Messages.U2GS_GuildLoopTask_WantGive_Request msg = new Network.Messages.U2GS_GuildLoopTask_WantGive_Request();
                    msg.m_roleID = roleid;
                    Network.Networker.Instance.SendMessage(msg);
                }
                break;
            case TNodeType.ChannelEx:
                {
                    // ChannelEx nodes carry the channel in param1 and the message key in param2,
                    // as built by GetChannelNode. SYSTEM-channel messages are not copied.
                    UInt32 key = 0;
                    UInt32.TryParse(node.m_param2, out key);
                    int channel = (int)ChatChannel.SYSTEM;
                    int.TryParse(node.m_param1, out channel);
                    if (channel != (int)ChatChannel.SYSTEM)
                    {//复制消息
                        CopyMessage(key);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows nothing on cross-server or wedding maps. Clicking one's own name shows a prompt, a
    /// zero id does nothing, and any other id asks FriendsManager for that player's details.
    /// </summary>
    private void OnClickLinkPlayer(GameObject go, UInt64 code, UInt64 paramid, string name)
    { 
        Scene activeScene = WorldState.activeScene;
        var map = activeScene == null?null:Database.Cfgmapsetting.Get(activeScene.mapId);
        //修罗战场和跨服竞技场不弹出tips
        if (Database.MapUtil.MapIsInCross(map) || Database.MapUtil.MapIsWedding(map))
        {
            return;
        }
        if (paramid == LPersistentData.lpRoleId)
        {//自己不弹出tips
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.chat_can_not_opt_lp_self), null, null, 0, MsgPriority.Low);
            return;
        }
        if (paramid == 0) return;
        //显示透视界面
        Singleton<FriendsManager>.Instance.ReqestFriendForLook(paramid);
    }

    /// <summary>
    /// Asks for confirmation before transferring to the given map and position; unknown map ids
    /// show no dialog.
    /// </summary>
    private void GotoPositionPrompt(GameObject go, int mapid, Vector2 pos)
    {
        Database.Cfgmapsetting map = Database.Cfgmapsetting.Get(mapid);
        if (map != null)
        {
            ButtonInformation gotoButton = new ButtonInformation();
            ButtonInformation cancelButton = new ButtonInformation();
            gotoButton.buttonName = TextManager.GetText_S(TextDef.luckDraw_btnGotoLuckDraw);
            gotoButton.buttonDelegate = (GameObject _go) =>
            {
                // Queued commands, running actions and joystick or move-to entries are cleared,
                // and the state is set to DoNothing before the transfer, so no earlier movement
                // input is left pending.
                LocalPlayer lp = WorldState.activeScene.GetLocalPlayer();
                var playerController = lp.actionCmdController as PlayerController;
                playerController.Clear();
                if (playerController.IsActionExecuting())
                {
                    playerController.StopAction();
                }
                playerController.blackboard.Erase_MoveTo();
                playerController.blackboard.Erase_JoystickCmd();
                playerController.blackboard.Erase_JoystickCmdEnd();
                lp.fsm.TransTo((uint)ActionState.DoNothing);

                Scene.Transfer2Pos((uint)map.id, pos.x, pos.y);
            };

            cancelButton.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.D_4);

            string message = TextManager.GetText_S(TextDef.map_transfer_to_confirm) + ": " + map.show_name + "?";
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, message, gotoButton, cancelButton, 0, MsgPriority.Low);
        }
    }

    void OnClickAudio(GameObject go, UInt64 code, UInt32 key)
    {
        Singleton<VoiceManager>.Instance.PlayAudio(code,key,go);
    }

    /// <summary>
    /// Both levels default to uint.MaxValue, meaning no range, so the map's entry level alone
    /// decides. With a range, the local level must lie within min and max. For example, a range of
    /// 30 to 50 at level 55 shows the max-level prompt. Clicking one's own entry only shows a
    /// prompt.
    /// </summary>
    private void OnClickRapidTeam(GameObject go, UInt64 paramid, int mapid, UInt32 minLevel = UInt32.MaxValue, UInt32 maxLevel = UInt32.MaxValue)
    {
        Scene activeScene = WorldState.activeScene;
        var lp = activeScene == null ? null : activeScene.GetLocalPlayer();
        // Without a scene or local player, role id and level both count as 0.
        ulong roleID = lp == null ? 0 : lp.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
        int content_level = lp == null ? 0 : lp.props.GetBaseProp<int>(RolebaseAttribute.Level);
        if (roleID == paramid)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.map_quick_team_target_is_self), null, null, 0, MsgPriority.Low);
        }
        else
        {
            Database.Cfgmapsetting map = Database.Cfgmapsetting.Get(mapid);
            string tipsInfo;
            // Unknown maps also get the level-limit prompt, with no number appended.
            if (map == null || map.playerEnter_MinLevel > content_level)
            {
                tipsInfo = TextManager.GetText_S(TextDef.map_copy_level_limit);
                tipsInfo += (map == null ? "" : map.playerEnter_MinLevel.ToString());
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, tipsInfo, null, null, 0, MsgPriority.Low);
            }
            else if (minLevel == uint.MaxValue && maxLevel == uint.MaxValue)
            {
                Network.Messages.U2GS_QuickJoinTeam msg = new Network.Messages.U2GS_QuickJoinTeam();
                msg.m_roleID = paramid;
                msg.m_mapID = (UInt32)mapid;
                Network.Networker.Instance.SendMessage(msg);
            }
            else if (minLevel > content_level)
            {
                tipsInfo = TextManager.GetText_S(TextDef.map_copy_level_limit);
                tipsInfo += (minLevel.ToString());
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, tipsInfo, null, null, 0, MsgPriority.Low);
            }
            else if (maxLevel < content_level)
            {
                tipsInfo = TextManager.GetText_S(TextDef.map_copy_level_limit_max);
                tipsInfo += (maxLevel.ToString());
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, tipsInfo, null, null, 0, MsgPriority.Low);
            }
            else
            {
                Network.Messages.U2GS_QuickJoinTeam msg = new Network.Messages.U2GS_QuickJoinTeam();
                msg.m_roleID = paramid;
                msg.m_mapID = (UInt32)mapid;
                Network.Networker.Instance.SendMessage(msg);
            }
        }
    }

    /// <summary>
    /// Hands every stored message whose key equals id to OnCopyMsg. Then, for a non-zero id, it
    /// notifies the server unless the copy achievement is already complete. Returns whether id was
    /// non-zero, whether or not any message matched.
    /// </summary>
    bool CopyMessage(UInt32 id)
    {
        int j = Singleton<Common.VipManager>.Instance.VipLevel;
        for (int i = 0; i < m_allMsgList.Count; ++i)
        {
            if (m_allMsgList[i]._key == id && null != OnCopyMsg)
            {
                OnCopyMsg(m_allMsgList[i]._info.m_content);
            }
        }
        if (id > 0)
        {
            if (!Singleton<AchievementManager>.Instance.AchieveIsComplete((int)RoleAchievementDic.CopyChat))
            {
                Network.Messages.U2GS_CopyChat netMsg = new Network.Messages.U2GS_CopyChat();
                Network.Networker.Instance.SendMessage(netMsg);
            }
            return true;
        }
        return false;
    }
    #endregion

    #region Node工厂接口
    /// <summary>
    /// Reuses the last pooled node if there is one, clearing owner and params; otherwise allocates.
    /// Either way the type is set to -1 and the node is retained once, so the caller holds one
    /// reference to Release.
    /// </summary>
    ChatNode CreateNode()
    {
        ChatNode node = null;

        if (m_cache.Count > 0)
        {
            node = m_cache[m_cache.Count - 1];
            m_cache.RemoveAt(m_cache.Count - 1);

            node.m_ownerCode = 0;
            node.m_param1 = "";
            node.m_param2 = "";
            node.m_param3 = "";
        }
        else
        {
            node = new ChatNode();
            ++m_counter;
        }

        //默认-1
        node.m_type = -1;
        node.Retain();

        return node;
    }

    /// <summary>
    /// Appends to the pool; CreateNode later takes nodes from the end.
    /// </summary>
    public void Recycle(ChatNode node)
    {
        m_cache.Add(node);
    }

    /// <summary>
    /// Concatenates the display text of every node in order; an empty list yields an empty string.
    /// </summary>
    public string GetDisplayContent(List<ChatNode> msg)
    {
        string content = "";
        for (int m = 0; m < msg.Count; m++)
        {
            content += msg[m].GetDisplayText();
        }

        return content;
    }
    /// <summary>
    /// The transfer form is what goes over the network and what AddHistory compares for duplicates.
    /// </summary>
    public string GetTransferContent(List<ChatNode> msg)
    {
        string content = "";
        for (int m = 0; m < msg.Count; m++)
        {
            content += msg[m].GetTransferText();
        }

        return content;
    }

    //获取一个空白节点
    public ChatNode GetEmptyNode()
    {
        // Like CreateNode, with the three params explicitly emptied, including on freshly
        // allocated nodes.
        ChatNode node = CreateNode();
        node.m_type = -1;
        node.m_param1 = "";
        node.m_param2 = "";
        node.m_param3 = "";

        return node;
    }
    /// <summary>
    /// ChannelEx nodes hold the message's channel and key as strings; OnClickContent parses them
    /// back to copy the message.
    /// </summary>
    public ChatNode GetChannelNode(Network.Messages.GS2U_Chatinfo msg, UInt32 key)
    {
        ChatNode node = CreateNode();
        node.m_type = (int)TNodeType.ChannelEx;
        node.m_param1 = msg.m_channel.ToString();
        node.m_param2 = key.ToString();
        return node;
    }

    /// <summary>
    /// Only world, team, guild and horn channels get a clickable name, and only for a non-empty
    /// name. Otherwise null is returned and no node is taken from the pool.
    /// </summary>
    public ChatNode GetPlayerNode(UInt64 playerID, string playerName, ChatChannel ch)
    {
        switch (ch)
        {
            case ChatChannel.WORLD:
            case ChatChannel.TEAM:
            case ChatChannel.CLIQUE:
            case ChatChannel.LABA:
                {
                    if (playerName.Length > 0)
                    {
                        ChatNode node = CreateNode();
                        node.m_type = (int)TNodeType.Player;
                        node.m_param1 = playerName;
                        node.m_param2 = playerID.ToString();
                        return node;
                    }
                }
                break;
            default:
                break;
        }
        return null;
    }

    public ChatNode GetTextNode(string text)
    {
        ChatNode node = CreateNode();
        node.m_type = (int)TNodeType.Text;
        node.m_param1 = text;
        node.m_param2 = "";
        node.m_param3 = "";
        return node;
    }

    public ChatNode GetColorNode(string color)
    {
        ChatNode node = CreateNode();
        node.m_type = (int)TNodeType.CurColor;
        node.m_param1 = color;
        node.m_param2 = "";
        node.m_param3 = "";

        return node;
    }

    //取得连续帧，或者循环帧
    public ChatNode GetFramesImage(HTMLUtilities.TFace face)
    {
        // Frame animations get a random start token from "-1" to "-19", since Random.Next excludes
        // its upper bound of 20. Other faces carry the face's loop value.
        ChatNode node = CreateNode();
        node.m_type = (int)TNodeType.Image;
        node.m_param1 = face.m_prefix;
        node.m_param2 = face.m_fps.ToString();
        if (face.m_type == HTMLUtilities.TFaceType.Frames)
        {
            node.m_param3 = "-" + m_rand.Next(1, 20).ToString();
        }
        else
        {
            node.m_param3 = face.loop;
        }

        return node;
    }

    /// <summary>
    /// Returns null without touching the pool if the id is not in the item config. param1 holds the
    /// config's id and param2 the requested id.
    /// </summary>
    public ChatNode GetItemNode(int id)
    {
        Database.Cfgitem itemConfig = Database.Cfgitem.GetFromDict(id);
        if (null != itemConfig)
        {
            ChatNode node = CreateNode();
            node.m_type = (int)TNodeType.Item;
            node.m_param1 = itemConfig.id.ToString();
            node.m_param2 = id.ToString();
            return node;
        }
        return null;
    }

    /// <summary>
    /// The rune must be known to RuneManager and present in the rune table. param2 keeps the unique
    /// id that the Rune click tips use.
    /// </summary>
    public ChatNode GetRuneNode(ulong uuid)
    {        
        Network.Messages.RuneInfo runeInfo = Singleton<Rune.RuneManager>.Instance.GetRuneInfo(uuid);
        Database.Cfgrune rune = (runeInfo == null) ? null : Database.Cfgrune.Get((int)runeInfo.m_runeID);
        if (null != rune)
        {
            ChatNode node = CreateNode();
            node.m_type = (int)TNodeType.Rune;
            node.m_param1 = rune.ID.ToString();
            node.m_param2 = uuid.ToString();
            return node;
        }
        return null;
    }
    /// <summary>
    /// Requires the backpack entry to be EquipInfo with an equipment config; param3 carries its
    /// quality.
    /// </summary>
    public ChatNode GetEquipNode(ulong uuid)
    {
        Goods.GoodsInfoBase info = Singleton<Goods.BackpackInfoManager>.Instance.GetGoodsByUID(uuid);
        Goods.EquipInfo equipInfo = info as Goods.EquipInfo;
        Database.Cfgequipment equip = (info == null) ? null : Database.Cfgequipment.GetFromDict((int)info.m_id);
        if (null != equip && equipInfo != null)
        {
            ChatNode node = CreateNode();
            node.m_type = (int)TNodeType.Equipment;
            node.m_param1 = equip.ID.ToString();
            node.m_param2 = uuid.ToString();
            node.m_param3 = equipInfo.m_quality.ToString();
            return node;
        }
        return null;
    }
    /// <summary>
    /// //检测聊天文字颜色
    /// </summary>
    /// <param name="msg">聊天文字</param>
    /// <returns> True代表验证结果为检出颜色已提取</returns>
    public bool CheckTextColor(List<ChatNode> msg, out string color)
    {
        if (null != msg)
        {
            // Only the first CurColor node is taken. It is removed from the list and released, and
            // its param1 is returned as the color.
            ChatNode cNode = msg.Find(n => n.m_type == (int)TNodeType.CurColor);
            if (null != cNode)
            {
                msg.Remove(cNode);
                cNode.Release();

                color = cNode.m_param1;
                return true;
            }
        }
        color = null;
        return false;
    }

    /// <summary>
    /// Builds the quick-team description only for copy maps or the listed subtypes; otherwise it
    /// returns empty. HeroCopy adds a difficulty prefix. Without a range, the map's entry level
    /// fills the template. A max of 100 or more uses the single-level template with minLevel;
    /// otherwise the range template gets both levels, such as 30 and 50.
    /// </summary>
    private static string GetQuickTeamDesc(int mapid, uint minLevel = uint.MaxValue, uint maxLevel = uint.MaxValue)
    {
        string teamDesc = "";
        Database.Cfgmapsetting copy = Database.Cfgmapsetting.Get(mapid);
        if (copy != null)
        {
            if (copy.type == (int)Database.TMapType.Copy ||
                copy.subtype == (int)Database.TMapSubType.HeroCopy ||
                copy.subtype == (int)Database.TMapSubType.SpaceHoles ||
                copy.subtype == (int)Database.TMapSubType.DevilWorld ||
                copy.subtype == (int)Database.TMapSubType.Boss)
            {
                string difStr = "";
                switch (copy.subtype)
                {
                    case (int)Database.TMapSubType.HeroCopy:
                        difStr = TextManager.GetText_S(TextDef.map_diif_hero) + "·";
                        break;
                }

                if (minLevel == uint.MaxValue && maxLevel == uint.MaxValue)
                {
                    string extra = TextManager.GetText_S(TextDef.team_quick_team_message);
                    teamDesc = string.Format(extra, difStr, copy.show_name, copy.playerEnter_MinLevel);
                }
                else if (maxLevel >= 100)
                {
                    string extra = TextManager.GetText_S(TextDef.team_quick_team_message);
                    teamDesc = string.Format(extra, difStr, copy.show_name, minLevel);
                }
                else
                {
                    string extra = TextManager.GetText_S(TextDef.team_quick_teamS_message);
                    teamDesc = string.Format(extra, difStr, copy.show_name, minLevel, maxLevel);
                }
            }
        }
        return teamDesc;
    }
    /// <summary>
    /// Expands a lone QuickTeam or QuickTeamS node on the SYSTEM or guild channel into a clickable
    /// line. Each new node is inserted at index 0, so the result reads Team, ColorText, Text, then
    /// the original node. Always returns true.
    /// </summary>
    public bool CheckQuickTeam(int chn, List<ChatNode> msg)
    {
        if (chn == (int)ChatChannel.SYSTEM || chn == (int)ChatChannel.CLIQUE)
        {
            if (null != msg && msg.Count == 1)
            {
                if (msg[0].m_type == (int)TNodeType.QuickTeam)
                {
                    // param2 becomes the Team node's param3, param3 is parsed as the map id, and
                    // param1 has the form roleid_rest.
                    string mapidStr = msg[0].m_param2;
                    int mapID = 0;
                    if (!int.TryParse(msg[0].m_param3, out mapID))
                        LogUploader.LogHandler("parse mapid failed" + msg[0].m_param3, UnityEngine.StackTraceUtility.ExtractStackTrace(), LogType.Exception);
                    
                    UInt64 roleid = 0;
                    string black = "";
                    int underscore = msg[0].m_param1.IndexOf('_');
                    // The underscore must come after index 0; otherwise the role id stays 0 and
                    // the rest stays empty.
                    if (underscore > 0)
                    {
                        string roleIdText = msg[0].m_param1.Substring(0, underscore);
                        UInt64.TryParse(roleIdText, out roleid);
                        black = msg[0].m_param1.Substring(underscore + 1);
                    }

                    ChatNode extra = CreateNode();
                    extra.m_type = (int)TNodeType.Text;
                    extra.m_param1 = TextManager.GetText_S(TextDef.team_quick_teamS_message_1);
                    msg.Insert(0, extra);

                    extra = CreateNode();
                    extra.m_type = (int)TNodeType.ColorText;
                    extra.m_param1 = GetQuickTeamDesc(mapID);
                    msg.Insert(0, extra);

                    extra = CreateNode();
                    extra.m_type = (int)TNodeType.Team;
                    extra.m_param1 = black;
                    extra.m_param2 = roleid.ToString();
                    extra.m_param3 = mapidStr;
                    msg.Insert(0, extra);
                }
                else if (msg[0].m_type == (int)TNodeType.QuickTeamS)
                {
                    // Level data in param3 uses the same mapid_min=max form as the TeamS click
                    // handler. A missing piece returns true with no nodes added.
                    string mapidlevelStr = msg[0].m_param2;
                    string levelStr = msg[0].m_param3;
                    if (string.IsNullOrEmpty(levelStr))
                    {
                        return true;
                    }
                    int mapIdEnd = levelStr.IndexOf('_');
                    if (mapIdEnd < 0)
                    {
                        return true;
                    }
                    int mapID = 0;
                    int.TryParse(levelStr.Substring(0, mapIdEnd), out mapID);
                    string levelRange = levelStr.Substring(mapIdEnd + 1);
                    int equalsSign = levelRange.IndexOf('=');
                    if (equalsSign < 0)
                    {
                        return true;
                    }
                    uint min = 0;
                    uint max = 0;
                    uint.TryParse(levelRange.Substring(0, equalsSign), out min);
                    uint.TryParse(levelRange.Substring(equalsSign + 1), out max);
                    UInt64 roleid = 0;
                    string black = "";
                    int underscore = msg[0].m_param1.IndexOf('_');
                    if (underscore > 0)
                    {
                        string roleIdText = msg[0].m_param1.Substring(0, underscore);
                        UInt64.TryParse(roleIdText, out roleid);
                        black = msg[0].m_param1.Substring(underscore + 1);
                    }

                    ChatNode extra = CreateNode();
                    extra.m_type = (int)TNodeType.Text;
                    extra.m_param1 = TextManager.GetText_S(TextDef.team_quick_teamS_message_1);
                    msg.Insert(0, extra);

                    extra = CreateNode();
                    extra.m_type = (int)TNodeType.ColorText;
                    extra.m_param1 = GetQuickTeamDesc(mapID, min, max);
                    msg.Insert(0, extra);

                    extra = CreateNode();
                    extra.m_type = (int)TNodeType.Team;
                    extra.m_param1 = black;
                    extra.m_param2 = roleid.ToString();
                    extra.m_param3 = mapidlevelStr;
                    msg.Insert(0, extra);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// A leading Guild node is duplicated at the front with the same params. Returns true in all
    /// cases.
    /// </summary>
    public bool CheckGuild(List<ChatNode> msg)
    {
        if (null != msg && msg.Count > 0)
        {
            if (msg[0].m_type == (int)TNodeType.Guild)
            {
                string guildid = msg[0].m_param1;

                ChatNode extra = CreateNode();
                extra.m_type = (int)TNodeType.Guild;
                extra.m_param1 = guildid;
                extra.m_param2 = msg[0].m_param2;
                extra.m_param3 = msg[0].m_param3;
                msg.Insert(0, extra);
            }
        }
        return true;
    }

    /// <summary>
    /// A leading LoopTaskDonate node is duplicated at the front with the same params. Returns true
    /// in all cases.
    /// </summary>
    public bool CheckLoopTaskDonate(List<ChatNode> msg)
    {
        if (null != msg && msg.Count > 0)
        {
            if (msg[0].m_type == (int)TNodeType.LoopTaskDonate)
            {
                string guildid = msg[0].m_param1;

                ChatNode extra = CreateNode();
                extra.m_type = (int)TNodeType.LoopTaskDonate;
                extra.m_param1 = guildid;
                extra.m_param2 = msg[0].m_param2;
                extra.m_param3 = msg[0].m_param3;
                msg.Insert(0, extra);
            }
        }
        return true;
    }

    #endregion
}
