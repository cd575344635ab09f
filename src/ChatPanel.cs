/*
 * Runs a pop-up chat window. It reads stored messages from ChatManager for the selected channel
 * and draws each one into a ring of 20 reusable nodes inside a scrollable HTML area. It also keeps
 * the typed input in step with a list of ChatNode pieces (plain text, linked objects,
 * expressions), which is sent through ChatManager. OnUIResLoaded wires the UI, builds the node
 * pools in InitData, hooks buttons and channel tabs in InitEvent, then loads limits and prepares
 * the separate LABA sub-panel, which has its own input, node list and send path. OnUpdate polls
 * for new messages once a second, while dragging near either end of the scroll view pulls one more
 * message in at the top or bottom. The selected channel is static and survives closing the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using Network.Messages;
using PelnoTra;
using Database;
using Game;
using Common;
using Locale;
using Network;
using GameLogic;
using Goods;
using Friends;
using Shop;
using Daily;
using JsonFx.Json;

public class ChatPanel : UIScene
{
    #region static methods
    /// <summary>
    /// Reuses a ChatPanel scene that UIManager already has, reactivating its GameObject, and
    /// otherwise loads the prefab from the given resource path. With openLba true it runs the LABA
    /// button's handler. That handler opens the LABA sub-panel only when the bag holds the LABA
    /// item; otherwise it sends the player to ItemJumpPanel or shows a shortage prompt.
    /// </summary>
    public static ChatPanel Open(bool openLba = false)
    {
        var chatPanel = UIManager.Instance.FindUISceneByType<ChatPanel>();
        if (chatPanel == null)
        {
            chatPanel = UIManager.Instance.OpenScene<ChatPanel>("UI/Panel/ChatPanel/ChatPanel");
        }
        else              //重新打开已打开的聊天界面
        {
            chatPanel.gameObject.SetActive(true);
        }

        if (openLba == true)
        {
            chatPanel.OnClick_OpenLaba(null);
        }

        return chatPanel;
    }

    /// <summary>
    /// Static, so it serves both as an entry point and as the close button's click handler
    /// registered in InitEvent. It does nothing when no ChatPanel scene exists.
    /// </summary>
    public static void Close()
    {
        var chatPanel = UIManager.Instance.FindUISceneByType<ChatPanel>();
        if (chatPanel != null)
        {
            UIManager.Instance.CloseScene(chatPanel);
        }
    }
    #endregion

    #region attrib

    /// <summary>
    /// The three cooldown values are re-read from Goods.GoodsValue on every access, with fallbacks
    /// 30, 25 and 10. The two CD entries are arrays, and only their first element is used.
    /// SendToServer compares m_chatCD against all three.
    /// </summary>
    private float m_chat_CD_Level
    {
        get { return Goods.GoodsValue.GetFloat("chat_level", 30); }
    }
    private float m_chat_CD1
    {
        get { return Goods.GoodsValue.GetFloatArray("chat_cd1", new float[] { 25 })[0]; }
    }
    private float m_chat_CD2
    {
        get { return Goods.GoodsValue.GetFloatArray("chat_cd2", new float[] { 10 })[0]; }
    }

    #endregion

    #region UI scene
    public override UISceneType sceneType { get { return UISceneType.POPUP; } }
    /// <summary>
    /// Order matters here. The clone templates, target and m_html must be found before InitData
    /// instantiates the pools. The per-channel index arrays must exist before InitEvent selects a
    /// tab, because that runs ResetData. The Bg/Boder child must exist, because InitData and
    /// ResetData both start SetScrollAmount on m_dragScrollView.scrollView. Config limits and the
    /// LABA sub-panel are set up last, and the initial message display reads neither.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        // Paired with the unsubscribe in OnPreDestroy, so ChatManager stops calling CopyMsg once
        // the panel goes away.
        ChatManager.Instance.OnCopyMsg += CopyMsg;
        var anchor = rootTransform.FindChild("Anchor").GetComponent<UIAnchor>();
        target = anchor.transform.FindChild("Target").GetComponent<UIWidget>();
        m_input = anchor.transform.FindChild("Input-Panel/BtnNode/Input").GetComponent<UIInput>();
        m_input.onValidate = this.OnValidateInput;
        m_btnNode = anchor.transform.FindChild("Input-Panel/BtnNode").gameObject;
        m_noticeLab = anchor.transform.FindChild("Input-Panel/Notice").GetComponent<UILabel>();

        EventDelegate.Add(m_input.onSubmit, OnEditSubmit);
        EventDelegate.Add(m_input.onChange, OnInputChange);
        m_itemClone = anchor.transform.Find("ItemClone").gameObject;
        m_systemClone = anchor.transform.Find("SystemClone").gameObject;
        m_chatContent = new List<ChatNode>();
        m_dayLab = anchor.transform.FindChild("Time/Day").GetComponent<UILabel>();
        m_HourLab = anchor.transform.FindChild("Time/hour").GetComponent<UILabel>();
        var scroll = anchor.transform.FindChild("Bg/Boder");
        if (null != scroll)
        {
            m_dragScrollView = scroll.GetComponent<UIDragScrollView>();
            // Every momentum step of the scroll view runs OnDrag, which may pull one more message
            // in at either end.
            m_dragScrollView.scrollView.onMomentumMove += OnDrag;
        }
        m_timeStr = TextManager.GetText_S(TextDef.chat_time);
        // Ring nodes are parented under this HTML component's transform while shown. InitHtml then
        // sizes its line width from the enclosing panel.
        m_html = UnityUtils.RequireComponent<CNGUIHTML>(anchor.transform.FindChild("Chat-Panel/Text").gameObject);
        m_htmlOffsetY_Up = 0.0f;
        m_htmlOffsetY_Down = 0.0f;
        // Head and tail indices are kept per channel, indexed by the ChatChannel value. They track
        // how far the visible window has moved through that channel's stored messages.
        m_channelHeadIndex = new int[(int)ChatChannel.CHANNAL_COUNT];
        m_channelTailIndex = new int[(int)ChatChannel.CHANNAL_COUNT];
        m_channelGrid = anchor.transform.Find("Channel-Grid").GetComponent<UIGrid>();
        InitHtml(m_html);
        InitData();
        InitEvent();
        InitLimitSetting();
        InitLabaPanel();
    }
    /// <summary>
    /// m_chatCD counts seconds since the last accepted send; SendToServer resets it to 0.
    /// m_upMsgTime counts down to the next poll. When it runs out, new messages are pulled and the
    /// date and clock labels refresh, so both happen about once a second whatever the frame rate.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
        float dTime = UnityEngine.Time.deltaTime;
        m_chatCD = m_chatCD + dTime;
        m_upMsgTime -= dTime;

        if (m_upMsgTime <= 0.0f)
        {
            // Reset to a full second instead of adding one. A long frame then triggers at most one
            // poll, not a burst of catch-up polls on the following frames.
            m_upMsgTime = 1.0f;
            UpdateMsg();
            // m_timeStr is a localized format pattern from TextDef.chat_time, applied to the game
            // clock from GameTime.
            m_dayLab.text = GameTime.GetCurDateTime.ToString(m_timeStr);
            m_HourLab.text = GameTime.GetCurDateTime.ToString("HH:mm");
        }
    }
    /// <summary>
    /// Unhooks the copy event, notifies any OnChatPanelClose listener, destroys the spare nodes
    /// parked in m_ItemList and m_SysList, and detaches the LABA goods handler. Nodes sitting in
    /// m_ShowList are not in those lists and stay under m_html.
    /// </summary>
    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        if (ChatManager.Instance != null)
        {
            ChatManager.Instance.OnCopyMsg -= CopyMsg;
        }
        if (OnChatPanelClose != null)
        {
            OnChatPanelClose();
        }

        for (int i = 0; i < m_ItemList.Count; ++i)
        {
            GameObject.Destroy(m_ItemList[i].gameObject);
        }

        for (int i = 0; i < m_SysList.Count; ++i)
        {
            GameObject.Destroy(m_SysList[i].gameObject);
        }

        DestoryLabaEvent();
    }

    /// <summary>
    /// Replaces the field defaults with Cfgglobalsetup values. The world-channel level limit reads
    /// the chat_level key here, while m_chat_CD_Level reads the same key from Goods.GoodsValue, so
    /// the two sources can differ.
    /// </summary>
    private void InitLimitSetting()
    {
        m_worldChnLevelLimit = Cfgglobalsetup.GetInt("chat_level");
        KMaxInsertItems = Cfgglobalsetup.GetInt("kmaxinsertitems");
        KMaxChar = Cfgglobalsetup.GetInt("kmaxchar");
        KMaxMsg = Cfgglobalsetup.GetInt("kmaxmsg");
        KMaxHistoryMsg = Cfgglobalsetup.GetInt("kmaxhistorymsg");
    }

    /// <summary>
    /// Builds two pools of 20. Item nodes cloned from m_itemClone fill the display ring m_ShowList
    /// under m_html, and system nodes cloned from m_systemClone wait in m_SysList under target.
    /// ShowMessage uses the Node and Sys name prefixes to tell which kind a ring slot holds, so
    /// renaming either prefix breaks the slot swap. m_ItemList starts empty and only receives item
    /// nodes displaced by system messages.
    /// </summary>
    private void InitData()
    {
        m_ItemList = new List<Transform>();
        m_SysList = new List<Transform>();
        // 20 is the ring size shared by m_ShowHeight, m_ShowList, both pools and the wrap checks
        // in ShowMessage. ShowMessage's window limit reads m_ShowHeight.Length - 1, so all of
        // these must change together.
        m_ShowHeight = new float[20];
        m_ShowList = new Transform[20];
        for (int i = 0; i < 20; ++i)
        {
            GameObject itemNode = GameObject.Instantiate(m_itemClone) as GameObject;
            itemNode.transform.parent = m_html.transform;
            itemNode.name = "Node->" + i;
            itemNode.SetActive(false);
            UnityUtils.Reset(itemNode.transform);
            m_ShowList[i] = itemNode.transform;
        }

        for (int i = 0; i < 20; ++i)
        {
            GameObject sysNode = GameObject.Instantiate(m_systemClone) as GameObject;
            sysNode.name = "Sys->" + i;
            sysNode.transform.parent = target.transform;
            sysNode.SetActive(false);
            UnityUtils.Reset(sysNode.transform);
            m_SysList.Add(sysNode.transform);
        }

        m_curShowIndex = 0;

        // Reads up to 21 ALL-channel messages from index 0, one more than the ring holds, so the
        // 21st reuses slot 0. InitEvent then normally selects the saved channel through
        // OnClick_Tabel, and its ResetData rebuilds the view for that channel.
        List<ChatManager.LocalMsg> infos = ChatManager.Instance.GetChatMsgsByChannel(ChatChannel.ALL, 0, 21);
        for (int i = 0; i < infos.Count; ++i)
        {
            ShowMessage(infos[i]);
        }

        StartCoroutine(SetScrollAmount(m_dragScrollView.scrollView));
    }

    /// <summary>
    /// Rebuilds the view for m_channel from scratch. It hides every ring node, restarts the slot
    /// index and both Y offsets, zeroes this channel's head and tail, and re-reads up to 21
    /// messages from index 0; other channels keep their indices. m_lastMsgKey returns to 0 and the
    /// next poll moves a full second out. The bottom inserts below then set the key again, so
    /// polling resumes from the messages just drawn.
    /// </summary>
    private void ResetData(bool isUpdateSelf = false)
    {
        for (int i = 0; i < 20; ++i)
        {
            GameObject shownNode = m_ShowList[i].gameObject;
            shownNode.SetActive(false);
        }

        m_curShowIndex = 0;

        m_htmlOffsetY_Up = 0.0f;
        m_htmlOffsetY_Down = 0.0f;

        int startIndex = 0;
        int offset = 0;

        startIndex = 0;

        offset = 21;


        m_channelHeadIndex[(int)m_channel] = 0;
        m_channelTailIndex[(int)m_channel] = 0;

        m_lastMsgKey = 0;
        m_upMsgTime = 1.0f;

        List<ChatManager.LocalMsg> infos = ChatManager.Instance.GetChatMsgsByChannel(m_channel, startIndex, offset);
        for (int i = 0; i < infos.Count; ++i)
        {
            ShowMessage(infos[i]);
        }

        StartCoroutine(SetScrollAmount(m_dragScrollView.scrollView));
    }

    /// <summary>
    /// Hooks the panel's buttons and builds the channel tabs. Each tab's UIEventListener stores its
    /// channel number in parameter, and OnClick_Tabel casts it back to int. A tab's array slot must
    /// therefore equal its ChatChannel value. The slots follow that value, not the alphabetical
    /// child names: E_PRIVATE is slot 2, G_LABA slot 5, F_SYSTEM slot 6.
    /// </summary>
    private void InitEvent()
    {
        var anchor = rootTransform.FindChild("Anchor");
        GameObject m_close = anchor.FindChild("Button-Close").gameObject;
        EventDelegate.Add(m_close.GetComponent<UIButton>().onClick, Close);

        GameObject m_send = anchor.FindChild("Input-Panel/BtnNode/Button-Send").gameObject;
        EventDelegate.Add(m_send.GetComponent<UIButton>().onClick, OnSendContent);

        GameObject m_setting = anchor.FindChild("Input-Panel/Button-Setting").gameObject;
        EventDelegate.Add(m_setting.GetComponent<UIButton>().onClick, OnSetting);

        GameObject m_color = anchor.FindChild("Input-Panel/Button-Color").gameObject;
        // Assigned with = rather than +=, so this replaces any click handler already on the color
        // button.
        UIEventListener.Get(m_color).onClick =
            delegate(GameObject _go)
            {
                ChatColorSelectPanel.Open();
            };

        UIEventListener.Get(anchor.FindChild("Input-Panel/Button-History").gameObject).onClick += OnClick_OpenHistory;
        UIEventListener.Get(anchor.FindChild("Input-Panel/BtnNode/Button-LaBa").gameObject).onClick += OnClick_OpenLaba;



        var addEquipment = anchor.FindChild("Input-Panel/BtnNode/Button-Insert").gameObject;
        UIEventListener.Get(addEquipment).onClick += OnClick_OpenInsertPanel;

        var tabels = new Transform[(int)ChatChannel.CHANNAL_COUNT];
        tabels[0] = anchor.FindChild("Channel-Grid/A_ALL");
        tabels[1] = anchor.FindChild("Channel-Grid/B_WORLD");
        tabels[3] = anchor.FindChild("Channel-Grid/C_TEAM");
        tabels[4] = anchor.FindChild("Channel-Grid/D_CLIQUE");
        tabels[2] = anchor.FindChild("Channel-Grid/E_PRIVATE");
        tabels[6] = anchor.FindChild("Channel-Grid/F_SYSTEM");
        tabels[5] = anchor.FindChild("Channel-Grid/G_LABA");

        bool isInCross = PanelTool.IsInCross(false);

        for (int i = 0; i < (int)ChatChannel.CHANNAL_COUNT; ++i)
        {
            if (tabels[i] != null)
            {
                var eve = UIEventListener.Get(tabels[i].gameObject);
                eve.parameter = i;
                eve.onClick = OnClick_Tabel;
                var toggle = tabels[i].GetComponent<UIToggle>();
                // The GUILD tab is only hidden and stays wired. OnClick_Tabel separately refuses
                // to switch to GUILD while PanelTool.IsInCross(true) holds.
                if (isInCross && i == (int)ChatChannel.GUILD)
                {
                    tabels[i].gameObject.SetActive(false);
                }

                // m_channel is static, so a reopened panel re-selects the last used channel.
                // Clicking the tab here also shows or hides the input row for that channel and
                // runs ResetData, which replaces the ALL messages InitData drew.
                if (m_channel == (ChatChannel)i)
                {
                    toggle.startsActive = true;
                    toggle.SetValue(true);
                    OnClick_Tabel(tabels[i].gameObject);
                }
            }
        }


        //刷新一下排列
        m_channelGrid.Reposition();




        // The voice child is optional; VoicePanel is added only where the prefab has it.
        var voice = anchor.FindChild("Input-Panel/BtnNode/Voice");
        if (null != voice)
        {
            m_voicePanel = voice.gameObject.AddComponent<VoicePanel>();
        }
    }

    #endregion

    #region Input
    /// <summary>
    /// Every character is accepted unchanged. Length limits are enforced by ValidInputLenght when
    /// content is inserted, copied or sent, not per keystroke.
    /// </summary>
    public char OnValidateInput(string text, int charIndex, char addedChar)
    {
        return addedChar;
    }

    /// <summary>
    /// Submitting only drops focus; sending goes through the send button's OnSendContent.
    /// </summary>
    public void OnEditSubmit()
    {
        m_input.isSelected = false;
    }

    /// <summary>
    /// Keeps m_chatContent in step with m_input.value after the user edits the raw text. inde walks
    /// the input from 0, and for each node spanEnd marks where that node's text should end. If a
    /// span no longer matches the node's display length, one structural repair is made, the loop
    /// stops, and ResetInputValue rewrites the input from the nodes. Example: nodes Text hi and an
    /// item shown as [A], input hix[A]. spanEnd = IndexOf([A], 1) = 3, which differs from 2, so the
    /// text node becomes hix.
    /// </summary>
    public void OnInputChange()
    {
        try
        {
            bool structureChanged = false;
            if (m_chatContent.Count == 0)
            {
                if (m_input.value.Length > 0)
                {
                    ChatNode node = ChatManager.Instance.GetTextNode(m_input.value);
                    m_chatContent.Add(node);
                }
            }
            else
            {
                if (m_input.value.Length == 0)
                {
                    m_chatContent.Clear();
                }
                else
                {
                    string inputValue = m_input.value;
                    int inde = 0;
                    int displayPos = 0;
                    int spanEnd = 0;
                    for (int index = 0; index < m_chatContent.Count; ++index)
                    {
                        ChatNode curNode = m_chatContent[index];
                        ChatNode nextNode = index + 1 < m_chatContent.Count ? m_chatContent[index + 1] : null;
                        string displayText = curNode.GetDisplayText();
                        // A non-text node that still appears whole at the current offset is left
                        // unchanged; its end becomes spanEnd.
                        if (curNode.m_type != 0 && inde + displayText.Length <= inputValue.Length
                            && inputValue.Substring(inde, displayText.Length) == displayText)
                        {
                            spanEnd = inde + displayText.Length;
                        }
                        else if (nextNode == null || inde + 1 >= inputValue.Length)
                        {
                            spanEnd = inputValue.Length;
                        }
                        else
                        {
                            // The span runs to where the next node's display text is found,
                            // searching from inde + 1. If it is not found (-1), this node is left
                            // alone and inde still advances by its old length.
                            spanEnd = inputValue.IndexOf(nextNode.GetDisplayText(), inde + 1);
                        }

                        if (spanEnd >= 0)
                        {
                            // A span of a different length means the text was edited inside or
                            // around this node.
                            if (spanEnd - inde != displayText.Length)
                            {
                                // A text node simply takes the new span, and is dropped if that
                                // span is empty.
                                if (curNode.m_type == (int)TNodeType.Text)
                                {
                                    curNode.m_param1 = inputValue.Substring(inde, spanEnd - inde);
                                    if (curNode.m_param1.Length == 0)
                                    {
                                        m_chatContent.Remove(curNode);
                                    }
                                    inde = spanEnd;
                                    structureChanged = true;
                                    break;
                                }
                                // A non-text node is searched for anywhere from inde on. Example:
                                // nodes Text ab and an item shown as [A], input ab[ after deleting
                                // A]. The item no longer fits at 2, spanEnd = 3, and IndexOf([A],
                                // 2) = -1. The whole item node is removed and the input is
                                // rewritten to ab, so a partial deletion removes the entire link.
                                displayPos = inputValue.IndexOf(displayText, inde);
                                if (displayPos < 0)
                                {
                                    // Removing a Person node also clears m_receiverID and
                                    // m_receiverName.
                                    if (curNode.m_type == (int)TNodeType.Person)
                                    {
                                        m_receiverID = 0;
                                        m_receiverName = "";
                                    }
                                    m_chatContent.Remove(curNode);
                                    structureChanged = true;
                                    break;
                                }
                                // The node is still present but shifted. Characters typed before
                                // it become a new text node in front of it; otherwise characters
                                // between it and the span end become a new text node after it.
                                // Example: nodes [A], input x[A]. displayPos 1 > inde 0, so a text
                                // node x is inserted at index 0.
                                ChatNode extraNode = ChatManager.Instance.GetTextNode("");
                                if (displayPos > inde)
                                {
                                    extraNode.m_param1 = inputValue.Substring(inde, displayPos - inde);
                                    m_chatContent.Insert(index, extraNode);
                                }
                                else if (spanEnd - displayPos - displayText.Length > 0)
                                {
                                    extraNode.m_param1 = inputValue.Substring(displayPos + displayText.Length, spanEnd - displayPos - displayText.Length);
                                    m_chatContent.Insert(index + 1, extraNode);
                                }
                                structureChanged = true;
                                break;
                            }
                            // Same length: a text node still re-reads its span, so an in-place
                            // replacement such as ab to ac is picked up without a rewrite.
                            if (curNode.m_type == (int)TNodeType.Text)
                            {
                                curNode.m_param1 = inputValue.Substring(inde, spanEnd - inde);
                            }
                        }
                        // Advances by the node's old display length, which equals the span length
                        // whenever the span matched.
                        inde += displayText.Length;
                    }

                    // Characters past the last node need a new node only when the last node is not
                    // text. A trailing text node has already taken them, because the last node's
                    // span runs to the end of the input.
                    if (!structureChanged && inde < inputValue.Length)    //新增文本
                    {

                        int index = m_chatContent.Count - 1;
                        if (m_chatContent[index].m_type != (int)TNodeType.Text)
                        {
                            ChatNode curNode = ChatManager.Instance.GetTextNode(inputValue.Substring(inde));
                            m_chatContent.Add(curNode);
                        }
                    }
                }
            }
            // Only structural repairs rewrite the input; plain text edits leave the text as typed.
            if (structureChanged)
            {
                ResetInputValue();
            }
        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Handles ChatManager.OnCopyMsg. The copied content is parsed into nodes and appended only if
    /// its display length fits the current channel's limit. SubscriptionBtn nodes are released and
    /// skipped. An expression whose VIP requirement in HTMLUtilities.expressionVip (0 when absent)
    /// exceeds the player's VIP level becomes plain text; VIP 2 copying a VIP 3 expression gets
    /// text. Expressions also lose their second and third parameters.
    /// </summary>
    private void CopyMsg(string content)
    {
        int vipLevel = VipManager.Instance.VipLevel;
        List<ChatNode> msgs = HTMLUtilities.ParseContent(content);
        if (ValidInputLenght(ChatManager.Instance.GetDisplayContent(msgs).Length))
        {
            for (int i = 0; i < msgs.Count; ++i)
            {
                //清除订阅体力的内容
                if (msgs[i].m_type == (int)TNodeType.SubscriptionBtn)
                {
                    msgs[i].Release();
                    continue;
                }

                ChatNode node = msgs[i];
                if (node.m_type == (int)TNodeType.Expression)
                {
                    int vipLimit = 0;
                    HTMLUtilities.expressionVip.TryGetValue(node.m_param1, out vipLimit);
                    if (vipLimit > vipLevel)
                    {
                        node.m_type = (int)TNodeType.Text;
                    }
                    node.m_param2 = "";
                    node.m_param3 = "";
                }
                m_chatContent.Add(node);
            }
            ResetInputValue();
        }
    }

    /// <summary>
    /// The input text is rebuilt purely from the nodes, which keeps OnInputChange's offsets valid.
    /// Any code that changes m_chatContent directly should end with this call or update the input
    /// the same way.
    /// </summary>
    public void ResetInputValue()
    {
        string inputValue = "";
        for (int i = 0; i < m_chatContent.Count; ++i)
        {
            inputValue += m_chatContent[i].GetDisplayText();
        }
        m_input.value = inputValue;
    }

    #endregion

    #region Data

    /// <summary>
    /// Sets the HTML line width to 92 percent of the enclosing UIPanel's width, cast to int; a
    /// 500-wide panel gives 460. A Rigidbody on that panel, if present, is made kinematic.
    /// </summary>
    public void InitHtml(CNGUIHTML html)
    {
        UIPanel upanel = NGUITools.FindInParents<UIPanel>(html.transform);
        float width = upanel.width;
        int textWidth = (int)(width * 0.92f);
        html.maxLineWidth = textWidth;
        Rigidbody rigid = upanel.transform.GetComponent<Rigidbody>();
        if (null != rigid)
        {
            rigid.isKinematic = true;
        }
    }

    /// <summary>
    /// Wraps a local notice as a chat packet with an empty sender name and VIP 0. Its content is
    /// one text node in transfer form, and the channel defaults to SYSTEM. IsValid passes the
    /// result to the GS2U_Chatinfo overload of ShowMessage.
    /// </summary>
    private Network.Messages.GS2U_Chatinfo GenerateMsg(string notify, ChatChannel channel = ChatChannel.SYSTEM)
    {
        ChatNode systemMsg = ChatManager.Instance.GetTextNode(notify);
        return new Network.Messages.GS2U_Chatinfo
        {
            m_channel = (sbyte)channel,
            m_content = systemMsg.GetTransferText(),
            m_senderName = "",
            m_senderVip = 0
        };
    }

    /// <summary>
    /// Counts only Item, Equipment and Rune nodes. Text, expressions and other kinds do not count
    /// against KMaxInsertItems.
    /// </summary>
    private int GetObjectCount(List<ChatNode> msgs)
    {
        int count = 0;
        for (int i = 0; i < msgs.Count; ++i)
        {
            switch ((TNodeType)msgs[i].m_type)
            {
                case TNodeType.Item:
                case TNodeType.Equipment:
                case TNodeType.Rune:
                    ++count;
                    break;
            }
        }
        return count;
    }

    private void InputItemsCountError()
    {
        string prompt = Singleton<TextManager>.Instance.GetText(TextDef.C_11);
        prompt = string.Format(prompt, KMaxInsertItems);
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt, null, null, 0, MsgPriority.Low, true);
    }

    /// <summary>
    /// Appends a history entry to the draft. It is refused when the linked objects together would
    /// exceed KMaxInsertItems: 2 present plus 2 in the entry gives 4, which fails a limit of 3. It
    /// is also refused when the display length does not fit. Each text piece that follows a text
    /// node is merged into that node. Other pieces are copied with Set into fresh nodes from
    /// GetEmptyNode rather than added directly.
    /// </summary>
    private void OnAddHistory(List<ChatNode> msg)
    {
        if (msg == null)
        {
            return;
        }

        int count = GetObjectCount(m_chatContent);
        int target = GetObjectCount(msg);
        if (count + target > KMaxInsertItems)
        {
            InputItemsCountError();
            return;
        }

        if (ValidInputLenght(ChatManager.Instance.GetDisplayContent(msg).Length))
        {
            for (int i = 0; i < msg.Count; ++i)
            {
                if (msg[i].m_type == (int)TNodeType.Text
                    && m_chatContent.Count > 0
                    && m_chatContent[m_chatContent.Count - 1].m_type == (int)TNodeType.Text)
                {
                    m_chatContent[m_chatContent.Count - 1].m_param1 += msg[i].m_param1;
                }
                else
                {
                    ChatNode node = ChatManager.Instance.GetEmptyNode();
                    node.Set(msg[i]);
                    m_chatContent.Add(node);
                }
            }
            ResetInputValue();
        }
    }

    /// <summary>
    /// Treats the draft as a command when it is exactly one text node that starts with &amp; and is
    /// under 20 characters. &amp;abc qualifies; a&amp;bc and a 20-character &amp; string do not.
    /// IsValid lets such drafts past the level and LABA checks.
    /// </summary>
    private bool IsCommond()
    {
        if (m_chatContent != null
           && m_chatContent.Count == 1
           && m_chatContent[0].m_type == (int)TNodeType.Text
           && m_chatContent[0].m_param1.IndexOf('&') == 0
           && m_chatContent[0].m_param1.Length < 20)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Passes a locally built chat packet to ChatManager.Message. If it is a LABA message whose
    /// sender ID equals the local player's RoleID, the item-cost tip is shown as well. With no
    /// scene or player, the ID compared is 0.
    /// </summary>
    private void ShowMessage(Network.Messages.GS2U_Chatinfo msg)
    {
        ChatManager.Instance.Message(msg);

        var scene = WorldState.activeScene;
        var localPlayer = scene == null ? null : scene.GetLocalPlayer();
        var playerID = localPlayer == null ? 0 : localPlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
        if (msg.m_channel == (sbyte)ChatChannel.LABA && msg.m_senderID == playerID)
        {
            var tips = TextManager.GetText_S(TextDef.chat_laba_item_cost);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, tips, null, null, 0, MsgPriority.Low, true);
        }
    }

    /// <summary>
    /// Callback for ShopDetailPanel: sends a convenient-buy request for the chosen item id and
    /// count, both cast to uint.
    /// </summary>
    private void OnBuyLaba(int itemid, int buyCount)
    {
        U2GS_ConvenientBuyItem req = new U2GS_ConvenientBuyItem();
        req.m_itemid = (uint)itemid;
        req.m_buynumber = (uint)buyCount;
        Networker.Instance.SendMessage(req);
    }

    /// <summary>
    /// Returns false, with a notice, when the draft may not be sent. Only ALL, WORLD and LABA are
    /// restricted, and IsCommond drafts pass at once. With no local player, every check after the
    /// length check is skipped. LABA needs the LABA minimum level, a daily send count under
    /// m_labaUseTimeLimit for VIP 0 players, and at least one LABA item in the bag. ALL and WORLD
    /// need m_worldChnLevelLimit.
    /// </summary>
    private bool IsValid()
    {
        // Passing 0 checks only the current input length against the channel's limit.
        if (ValidInputLenght(0) == false)
        {
            return false;
        }

        if (m_channel == ChatChannel.ALL || m_channel == ChatChannel.WORLD || m_channel == ChatChannel.LABA)
        {
            if (IsCommond() == true)
            {
                return true;
            }

            var scene = WorldState.activeScene;
            var localPlayer = scene == null ? null : scene.GetLocalPlayer();
            if (localPlayer != null)
            {
                if (m_channel == ChatChannel.LABA)
                {
                    if (localPlayer.GetProp_Level() < m_labaMinLv)
                    {
                        var prompt = TextManager.GetText_S(TextDef.chat_laba_min_level_limit);
                        prompt = string.Format(prompt, m_labaMinLv);
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt, null, null, 0, MsgPriority.Low, true);
                        return false;
                    }

                    uint hasUseSendCount = Singleton<DailyManager>.Instance.GetValue(Daily.DailyType.ChatLabaSendCount);
                    int vip = Singleton<VipManager>.Instance.VipLevel;
                    // VIP players skip the daily count check. With the default limit 3, a VIP 0
                    // player who has sent 3 is stopped. The notice is posted into the chat as a
                    // local SYSTEM message rather than a popup.
                    if (vip == 0 && hasUseSendCount >= m_labaUseTimeLimit)
                    {
                        var prompt = TextManager.GetText_S(TextDef.chat_laba_time_limit);
                        prompt = string.Format(prompt, m_labaUseTimeLimit);
                        ShowMessage(GenerateMsg(prompt, ChatChannel.SYSTEM));
                        return false;
                    }
                    else
                    {
                        var itemCount = BackpackInfoManager.Instance.GetItemCountInBag(m_labaItemID);
                        if (itemCount <= 0)
                        {
                            var curScene = WorldState.activeScene;
                            var mapset = curScene == null ? null : Cfgmapsetting.Get(curScene.mapId);
                            // Outside maps where MapUtil.MapIsInCross holds, the player is offered
                            // a purchase; inside them, only a shortage prompt appears. Either way
                            // this send is refused and has to be repeated after buying.
                            if (!MapUtil.MapIsInCross(mapset))
                            {
                                ButtonInformation _btn0 = new ButtonInformation();
                                ButtonInformation _btn1 = new ButtonInformation();
                                _btn0.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                                _btn1.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();

                                // Confirm opens ShopDetailPanel with a locally built offer: price
                                // from the horn_diamond setting, 999 left and rebate 100. The
                                // purchase goes through OnBuyLaba.
                                _btn0.buttonDelegate = delegate(UnityEngine.GameObject _go) {
                                    MallInfo info = new MallInfo();
                                    info.m_itemid = (uint)m_labaItemID;
                                    info.m_gold = m_labaItemPrice;
                                    info.m_leftcount = 999;
                                    info.m_rebate = (byte)100;
                                    ShopDetailPanel.Open(info, OnBuyLaba);
                                };
                                var param = Locale.TextManager.GetText_S(TextDef.chat_laba_item_buy_confirm);
                                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, param, _btn0, _btn1, 0, MsgPriority.Low, true);
                            }
                            else
                            {
                                string prompt = Locale.TextManager.GetText_S(TextDef.chat_laba_item_not_enought);
                                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt, null, null, 0, MsgPriority.Low, true);
                            }

                            return false;
                        }
                    }
                }
                else if (localPlayer.GetProp_Level() < m_worldChnLevelLimit)
                {
                    var prompt = TextManager.GetText_S(TextDef.chat_min_level_limit);
                    prompt = string.Format(prompt, m_worldChnLevelLimit);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt, null, null, 0, MsgPriority.Low, true);
                    return false;
                }


            }
        }
        return true;
    }

    /// <summary>
    /// Shows the sender's downloaded head picture when RoleHeadPicManager already has it, otherwise
    /// the career-based head sprite. Exactly one of the sprite and the texture stays active, which
    /// matters because ring nodes are reused between senders.
    /// </summary>
    private void OnPicDownloadHandler(Network.Messages.GS2U_Chatinfo info, UISprite spr, UITexture texture)
    {
        var pic = RoleHeadPicManager.Instance.GetRoleHeadPic(info.m_senderID, true);
        if (pic != null)
        {
            spr.gameObject.SetActive(false);
            texture.gameObject.SetActive(true);
            texture.mainTexture = pic;
        }
        else
        {
            spr.gameObject.SetActive(true);
            texture.gameObject.SetActive(false);
            PlayerCareer.SetHeadIcon(info.m_senderRace, info.m_senderSex, info.m_senderCareer, info.m_senderHead, spr);
        }
    }

    /// <summary>
    /// Ring nodes are reused, so each call first restores the template layout from m_itemClone and
    /// an unrotated background. Messages from the local player then move 100 further left (x -130
    /// instead of -30), put the head 530 to the right and mirror the background by rotating it 180
    /// degrees about Y. A self message also turns m_needUpdateScroll on, so the next
    /// SetScrollAmount moves the view even if the user had scrolled away.
    /// </summary>
    private void SetItemStyle(Transform useNode, bool isSelf)
    {
        var head = useNode.Find("Head");
        var name = useNode.Find("Name");
        var time = useNode.Find("Time");
        var bg = useNode.Find("BG");
        var text = useNode.Find("Text");
        //文字泡泡
        useNode.localPosition = new Vector3(-30, 0, 0);

        head.localPosition = m_itemClone.transform.Find("Head").localPosition;
        name.localPosition = m_itemClone.transform.Find("Name").localPosition;
        time.localPosition = m_itemClone.transform.Find("Time").localPosition;
        bg.localEulerAngles = Vector3.zero;
        bg.localPosition = m_itemClone.transform.Find("BG").localPosition;
        text.localPosition = m_itemClone.transform.Find("Text").localPosition;
        if (isSelf)
        {
            //文字泡泡
            useNode.localPosition += new Vector3(-100, 0, 0);

            head.localPosition += new Vector3(530, 0, 0);
            useNode.Find("BG").localEulerAngles = new Vector3(0, 180, 0);
            m_needUpdateScroll = true;
        }
    }

    /// <summary>
    /// Polls the current channel for up to 6 messages, passing m_lastMsgKey as the key filter.
    /// CheckMsgShow then decides how each one enters the view.
    /// </summary>
    private void UpdateMsg()
    {
        List<ChatManager.LocalMsg> infos = ChatManager.Instance.GetChatMsgsByChannel(m_channel, 0, 6, m_lastMsgKey);
        for (int i = 0; i < infos.Count; ++i)
        {
            CheckMsgShow(infos[i], true);
        }
    }

    /// <summary>
    /// Messages from other channels are ignored unless ALL is selected. In follow mode
    /// (m_needUpdateScroll) the message is drawn at the bottom. Otherwise a message from someone
    /// else is left out, and since m_lastMsgKey does not move, the next poll repeats the same
    /// query. The local player's own message rebuilds the whole view through ResetData.
    /// </summary>
    private void CheckMsgShow(ChatManager.LocalMsg msg, bool isNext)
    {
        // Polls that arrive before the UI resources are loaded are dropped.
        if (!hasLoaded)
        {
            return;
        }
        if (m_channel != ChatChannel.ALL && m_channel != msg._channel)
        {
            return;
        }

        var scene = WorldState.activeScene;
        var localPlayer = scene == null ? null : scene.GetLocalPlayer();
        var code = localPlayer == null ? 0 : localPlayer.props.GetBaseProp<ulong>(RolebaseAttribute.Code);
        bool isSelf = code == msg._info.m_senderCode;
        if (m_needUpdateScroll)
        {
            ShowMessage(msg, isNext);
            return;
        }
        if (!isSelf)
        {
            return;
        }
        ResetData(true);
    }

    private void UpdataMessage(ChatManager.LocalMsg msg)
    {
        if (FriendsManager.Instance.IsInBlack(msg._info.m_senderID))
        {
            UnityEngine.Debug.Log("Ignore msg from blacklist" + msg._channel);
            return;
        }
        var scene = WorldState.activeScene;
        var localPlayer = scene == null ? null : scene.GetLocalPlayer();
        var code = localPlayer == null ? 0 : localPlayer.props.GetBaseProp<ulong>(RolebaseAttribute.Code);
        bool isSelf = code == msg._info.m_senderCode;

        Transform useNode = GameObject.Instantiate(m_itemClone).transform;
        useNode.gameObject.SetActive(true);
        UnityUtils.Reset(useNode);

        var header = useNode.Find("Head");
        SetItemStyle(useNode, isSelf);

        UISprite headPic = header.Find("Sprite").GetComponent<UISprite>();
        UITexture headTexture = header.Find("Texture").GetComponent<UITexture>();

        var pchat = ChatManager.Instance.GetPlayerNode(msg._info.m_senderID, msg._info.m_senderName, (ChatChannel)msg._info.m_channel);
        if (pchat != null)
        {
            var evt = UIEventListener.Get(header.Find("BG").gameObject);
            evt.parameter = pchat;
            evt.onClick += ChatManager.Instance.OnClickContent;
        }

        UILabel nameLabel = useNode.Find("Name").GetComponent<UILabel>();
        UILabel lvLabel = useNode.Find("Head/LevelBg/Level").GetComponent<UILabel>();

        var chanSpr = useNode.Find("Sprite").GetComponent<UISprite>();

        if (msg._channel != ChatChannel.SYSTEM)
        {
            nameLabel.text = msg._info.m_senderName;
            lvLabel.text = msg._info.m_senderLevel.ToString();
            UIResourPath.GetChatChannel(chanSpr, msg._channel);
            OnPicDownloadHandler(msg._info, headPic, headTexture);
        }
        else
        {
            nameLabel.text = TextManager.GetText_S(TextDef.chat_system_name);
            UIResourPath.GetChatChannel(chanSpr, msg._channel);
            headPic.gameObject.SetActive(true);
            headTexture.gameObject.SetActive(false);
            headPic.spriteName = "System";
        }

        UILabel time = useNode.Find("Time").GetComponent<UILabel>();
        time.text = msg._time.ToString("HH:mm:ss");

        var orgOwnerCode = msg._info.m_senderCode;
        List<ChatNode> msgs = HTMLUtilities.ParseContent(msg._info.m_content);

        string curTextColor = ChatManager.Instance.curColor;
        ChatManager.Instance.CheckTextColor(msgs, out curTextColor);
        if (string.IsNullOrEmpty(curTextColor))
        {
            curTextColor = ChatManager.Instance.curColor;
        }

        ChatManager.Instance.CheckQuickTeam((int)msg._channel, msgs);//快速组队检测
        ChatManager.Instance.CheckGuild(msgs);//检查公会
        ChatManager.Instance.CheckLoopTaskDonate(msgs);//日常Wiki捐助


        for (int i = 0; i < msgs.Count; i++)
        {
            var node = msgs[i];
            if (node.m_type == (int)TNodeType.Voice)
            {
                ulong voiceCode = 0;
                uint voiceKey = 0;
                float voiceLength = 0;
                if (uint.TryParse(node.m_param1, out voiceKey) &&

                    ulong.TryParse(node.m_param3, out voiceCode) &&

                    float.TryParse(node.m_param2, out voiceLength))
                {
                    string vKey = string.Format("{0}_{1}", voiceCode, voiceKey);
                    VoiceManager.Instance.AddRecvsLen(vKey, voiceLength);
                }
            }
        }
        for (int i = 0; i < msgs.Count; ++i)
        {
            msgs[i].m_ownerCode = orgOwnerCode;
        }

        useNode.localPosition = new Vector3(useNode.localPosition.x, m_htmlOffsetY_Down, 0);
        float offsetY = AddMsg(msgs, (uint)msg._key, useNode.Find("Text"), curTextColor, 0);

        offsetY = Mathf.Abs(offsetY);

        if (offsetY < 60)
        {
            offsetY = 60;
        }

        m_htmlOffsetY_Down -= offsetY + 50;

        UISprite bg = useNode.Find("BG").GetComponent<UISprite>();
        bg.height = (int)offsetY;
    }

    /// <summary>
    /// Draws one stored message into the 20-slot ring: at the bottom when isNext is true, at the
    /// top otherwise. It also updates the channel's head and tail indices and the two running Y
    /// offsets. Blacklisted senders are skipped before any state changes. Once the ring is full, a
    /// bottom insert reuses the node at the top and a top insert reuses the node at the bottom.
    /// </summary>
    private void ShowMessage(ChatManager.LocalMsg msg, bool isNext = true)
    {
        if (FriendsManager.Instance.IsInBlack(msg._info.m_senderID))
        {
            UnityEngine.Debug.Log("Ignore msg from blacklist" + msg._channel);
            return;
        }
        var scene = WorldState.activeScene;
        var localPlayer = scene == null ? null : scene.GetLocalPlayer();
        var code = localPlayer == null ? 0 : localPlayer.props.GetBaseProp<ulong>(RolebaseAttribute.Code);
        bool isSelf = code == msg._info.m_senderCode;

        // m_curShowIndex points at the slot the next insert in the previous direction would use,
        // so a change of direction first steps it back. Example: a bottom insert into slot 5
        // leaves the index at 6. A following top insert steps back to 5, reuses that bottom-most
        // node at the top, and leaves the index at 4 for the next top insert.
        if (preDir != isNext)
        {
            if (isNext)
            {
                ++m_curShowIndex;
                if (m_curShowIndex >= 20)
                {
                    m_curShowIndex = 0;
                }
            }
            else
            {
                --m_curShowIndex;
                if (m_curShowIndex < 0)
                {
                    m_curShowIndex = 19;
                }
            }
        }
        preDir = isNext;
        // Only bottom inserts advance m_lastMsgKey, so paging content in at the top does not
        // change what UpdateMsg polls for.
        if (isNext)
        {
            m_lastMsgKey = msg._key;
        }
        Transform useNode = null;
        var headOwnerCode = msg._info.m_senderCode;
        List<ChatNode> msgs = HTMLUtilities.ParseContent(msg._info.m_content);
        string curTextColor = ChatManager.Instance.curColor;
        ChatManager.Instance.CheckTextColor(msgs, out curTextColor);
        if (string.IsNullOrEmpty(curTextColor))
        {
            curTextColor = ChatManager.Instance.curColor;
        }


        bool isSysMsg = false;
        float offsetY = 0.0f;
        float lastOffsetY = 0.0f;

        // A sender ID of 0 marks a system message, which needs a node cloned from m_systemClone.
        // If the slot holds an item node, that node is parked in m_ItemList under target and the
        // first spare system node takes the slot; the reverse swap below works the same way. Each
        // pool has 20 nodes and the ring 20 slots, so a spare always exists: a slot holding an
        // item node means at most 19 system nodes are in the ring.
        if (msg._info.m_senderID == 0)   //系统消息
        {
            if (m_ShowList[m_curShowIndex].name.Contains("Sys")) //是否已经是系统消息
            {
                useNode = m_ShowList[m_curShowIndex];
            }
            else
            {
                //交换
                useNode = m_ShowList[m_curShowIndex];
                useNode.parent = target.transform;
                m_ItemList.Add(useNode);

                useNode = m_SysList[0];
                m_ShowList[m_curShowIndex] = useNode;
                m_SysList.RemoveAt(0);
            }

            isSysMsg = true;
        }
        else
        {
            if (m_ShowList[m_curShowIndex].name.Contains("Node"))
            {
                useNode = m_ShowList[m_curShowIndex];
            }
            else
            {
                //交换
                useNode = m_ShowList[m_curShowIndex];
                useNode.parent = target.transform;
                m_SysList.Add(useNode);

                useNode = m_ItemList[0];
                m_ShowList[m_curShowIndex] = useNode;
                m_ItemList.RemoveAt(0);
            }
        }

        if (useNode == null)
        {
            UnityEngine.Debug.LogError(m_curShowIndex + "is null");
        }

        // Spare nodes live under target, so the chosen node is moved back under m_html before it
        // is shown.
        useNode.transform.parent = m_html.transform;



        useNode.gameObject.SetActive(true);
        UnityUtils.Reset(useNode);

        ChatManager.Instance.CheckQuickTeam((int)msg._channel, msgs);//快速组队检测
        ChatManager.Instance.CheckGuild(msgs);//检查公会
        ChatManager.Instance.CheckLoopTaskDonate(msgs);//日常Wiki捐助


        if (!isSysMsg)
        {
            var header = useNode.Find("Head");
            SetItemStyle(useNode, isSelf);

            UISprite headPic = header.Find("Sprite").GetComponent<UISprite>();
            UITexture headTexture = header.Find("Texture").GetComponent<UITexture>();

            var pch = ChatManager.Instance.GetPlayerNode(msg._info.m_senderID, msg._info.m_senderName, (ChatChannel)msg._info.m_channel);

            if (pch != null)
            {
                var evt = UIEventListener.Get(header.Find("BG").gameObject);
                evt.parameter = pch;
                // Assigned with = because the node is reused; += would stack one more handler for
                // every message drawn into this slot.
                evt.onClick = ChatManager.Instance.OnClickContent;
            }

            UILabel nameLabel = useNode.Find("Name").GetComponent<UILabel>();
            UILabel lvLabel = useNode.Find("Head/LevelBg/Level").GetComponent<UILabel>();



            if (msg._channel != ChatChannel.SYSTEM)
            {
                nameLabel.text = msg._info.m_senderName;
                lvLabel.text = msg._info.m_senderLevel.ToString();
                OnPicDownloadHandler(msg._info, headPic, headTexture);
            }
            else
            {
                nameLabel.text = TextManager.GetText_S(TextDef.chat_system_name);
                headPic.gameObject.SetActive(true);
                headTexture.gameObject.SetActive(false);
                headPic.spriteName = "System";
            }
            // Chat Channel Spr
            UISprite chanSpr = useNode.Find("Sprite").GetComponent<UISprite>();
            UIResourPath.GetChatChannel(chanSpr, msg._channel);

            UILabel time = useNode.Find("Time").GetComponent<UILabel>();

            time.text = msg._time.ToString("HH:mm:ss");

            // Voice pieces carry key, length and code in m_param1, m_param2 and m_param3. The
            // length is registered with VoiceManager under code_key, for example 77_5 for code 77
            // and key 5. A piece whose numbers do not parse is skipped.
            for (int i = 0; i < msgs.Count; i++)
            {
                var node = msgs[i];
                if (node.m_type == (int)TNodeType.Voice)
                {
                    ulong voiceCode = 0;
                    uint voiceKey = 0;
                    float voiceLength = 0;
                    if (uint.TryParse(node.m_param1, out voiceKey) &&

                        ulong.TryParse(node.m_param3, out voiceCode) &&

                        float.TryParse(node.m_param2, out voiceLength))
                    {
                        string vKey = string.Format("{0}_{1}", voiceCode, voiceKey);
                        VoiceManager.Instance.AddRecvsLen(vKey, voiceLength);
                    }
                }
            }
            for (int i = 0; i < msgs.Count; ++i)
            {
                msgs[i].m_ownerCode = headOwnerCode;
            }

            // Message part
            Transform textNode = useNode.Find("Text");

            // Children are detached before Destroy because Unity destroys objects only at the end
            // of the frame. Without parent = null, childCount would never drop and the loop would
            // not end.
            Transform oldChild = null;
            while (textNode.childCount > 0)
            {
                oldChild = textNode.GetChild(0);
                oldChild.parent = null;
                UnityEngine.Object.Destroy(oldChild.gameObject);
            }
            // HTMLUtilities.Draw returns the Y it reached, negative going down. Its absolute
            // value, at least 60, sizes the bubble, and 50 more is stored as the slot's height.
            // Example: -35 becomes 35, is raised to 60, and the slot height is 110.
            offsetY = AddMsg(msgs, (uint)msg._key, textNode, curTextColor, 0);

            offsetY = Mathf.Abs(offsetY);

            if (offsetY < 60)
            {
                offsetY = 60;
            }

            // lastOffsetY keeps the height of the message this slot held before, the one being
            // pushed out of view. The offset updates below add or subtract it.
            lastOffsetY = m_ShowHeight[m_curShowIndex];
            m_ShowHeight[m_curShowIndex] = offsetY + 50;


            UISprite bg = useNode.Find("BG").GetComponent<UISprite>();
            bg.height = (int)offsetY;

            // Add Channel Click Event
            ChatNode channelNode = ChatManager.Instance.GetChannelNode(msg._info, (uint)msg._key);
            UIEventListener.Get(chanSpr.gameObject).parameter = channelNode;
            // Assigned with = for the same reuse reason as the head click handler.
            UIEventListener.Get(chanSpr.gameObject).onClick = ChatManager.Instance.OnClickContent;
        }
        else
        {
            // System messages get the channel node from GetChannelNode in front of their content,
            // a minimum height of 40 and no extra gap; -25 becomes 40.
            for (int i = 0; i < msgs.Count; ++i)
            {
                msgs[i].m_ownerCode = headOwnerCode;
            }
            Transform textNode = useNode.Find("Text");

            Transform node = null;
            while (textNode.childCount > 0)
            {
                node = textNode.GetChild(0);
                node.parent = null;
                UnityEngine.Object.Destroy(node.gameObject);
            }

            ChatNode timeNode = ChatManager.Instance.GetChannelNode(msg._info, (uint)msg._key);
            msgs.Insert(0, timeNode);
            offsetY = AddMsg(msgs, (uint)msg._key, textNode, curTextColor, 0);



            offsetY = Mathf.Abs(offsetY);

            if (offsetY < 40)
            {
                offsetY = 40;
            }

            lastOffsetY = m_ShowHeight[m_curShowIndex];
            m_ShowHeight[m_curShowIndex] = offsetY;
        }


        // Bottom insert: the node sits at m_htmlOffsetY_Down, and that offset moves down by the
        // new height. While tail - head is at most m_ShowHeight.Length - 1 (19), only the tail
        // grows, so 20 messages go in before eviction starts. After that, each insert also lowers
        // m_htmlOffsetY_Up by the evicted top node's height, and head and tail both step down
        // while head is above 0.
        if (isNext)
        {
            useNode.localPosition = new Vector3(useNode.localPosition.x, m_htmlOffsetY_Down, 0);
            if (m_channelTailIndex[(int)m_channel] - m_channelHeadIndex[(int)m_channel] <= (m_ShowHeight.Length - 1))
            {
                ++m_channelTailIndex[(int)m_channel];
                m_htmlOffsetY_Down -= m_ShowHeight[m_curShowIndex];
            }
            else if (m_channelHeadIndex[(int)m_channel] > 0)
            {
                --m_channelHeadIndex[(int)m_channel];
                --m_channelTailIndex[(int)m_channel];
                m_htmlOffsetY_Up -= lastOffsetY;
                m_htmlOffsetY_Down -= m_ShowHeight[m_curShowIndex];
            }
            else
            {
                m_htmlOffsetY_Up -= lastOffsetY;
                m_htmlOffsetY_Down -= m_ShowHeight[m_curShowIndex];
            }
            ++m_curShowIndex;
            if (m_curShowIndex >= 20)
            {
                m_curShowIndex = 0;
            }
        }
        else
        {
            // Top insert: while the tail index is at most 100, head and tail both step up. The top
            // offset then rises by the new height and the bottom offset by the evicted bottom
            // node's height, and the node is placed at the new top offset. Past a tail of 100, the
            // indices and offsets stay where they are.
            if (m_channelTailIndex[(int)m_channel] <= 100)
            {
                ++m_channelHeadIndex[(int)m_channel];
                ++m_channelTailIndex[(int)m_channel];
                m_htmlOffsetY_Up += m_ShowHeight[m_curShowIndex];
                m_htmlOffsetY_Down += lastOffsetY;
            }
            --m_curShowIndex;
            if (m_curShowIndex < 0)
            {
                m_curShowIndex = 19;
            }

            useNode.localPosition = new Vector3(useNode.localPosition.x, m_htmlOffsetY_Up, 0);
        }
        // Re-applies the scroll amount two frames later if follow mode is on.
        StartCoroutine(SetScrollAmount(m_dragScrollView.scrollView));

        // The parsed pieces, including the channel node inserted for system messages, are released
        // after Draw has used them.
        for (int i = 0; i < msgs.Count; ++i)
        {
            msgs[i].Release();
        }
    }

    /// <summary>
    /// Draws the pieces under parent from offsetY with a fixed line width of 400 and returns the Y
    /// that HTMLUtilities.Draw reached. Clicks on drawn content go to ChatManager.OnClickContent.
    /// </summary>
    private float AddMsg(List<ChatNode> content, uint kye, Transform parent, string textColor, float offsetY = 0)
    {
        float offset = offsetY;
        int lineWidth = 400;

        offset = HTMLUtilities.Draw(parent, content, lineWidth, offset, ChatManager.Instance.OnClickContent, false, false, textColor);

        offsetY = offset;
        return offsetY;
    }
    #endregion

    #region Coroutine
    /// <summary>
    /// Waits for the end of two frames. Then, only in follow mode, it sets the vertical drag amount
    /// to 1 when the content fits the view and to 0 when it does not; the horizontal amount is
    /// always 0.
    /// </summary>
    IEnumerator SetScrollAmount(UIScrollView scroll)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (m_needUpdateScroll && scroll != null)
        {
            if (scroll.isVerticallyFits)
            {
                scroll.SetDragAmount(0.0f, 1.0f, false);
            }
            else
            {
                scroll.SetDragAmount(0.0f, 0.0f, false);
            }
        }
    }
    #endregion

    /// <summary>
    /// Sends the main draft. An empty input only shows a prompt. Under the cooldown, sending is
    /// blocked while m_chatCD is under m_chat_CD1 for a VIP 0 player below m_chat_CD_Level, and
    /// otherwise while it is under m_chat_CD2 (capped by m_chat_CD1). With the defaults 25, 10 and
    /// level 30, a level 20 VIP 0 player waits 25 seconds and a level 40 player 10. There is no
    /// cooldown without a local player.
    /// </summary>
    public void SendToServer()
    {
        if (string.IsNullOrEmpty(m_input.value))
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.personality_noEmpty), null, null, 0, MsgPriority.Low, true);
            return;
        }
        else
        {
            var scene = WorldState.activeScene;
            var localPlayer = scene == null ? null : scene.GetLocalPlayer();

            if (localPlayer != null)
            {
                if (m_chatCD < m_chat_CD1 && (localPlayer.GetProp_Level() < m_chat_CD_Level && localPlayer.props.GetBaseProp<Int32>(RolebaseAttribute.Vip) <= 0 || m_chatCD < m_chat_CD2))
                {
                    string errorMsg;
                    int level;
                    ErrorCode.GetCodeDesc((int)ResultCode.RESULT_ACTION_WAIT_TIME, out errorMsg, out level);

                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorMsg, null, null, 0, MsgPriority.Low, true);

                    return;
                }
            }
        }
        // Text pieces get keyword replacement from Cfgoffstringingame and lose <br>, carriage
        // returns and line feeds. Pieces left empty are removed, and i steps back so the next
        // piece is not skipped.
        if (IsValid())
        {
            for (int i = 0; i < m_chatContent.Count; ++i)
            {
                if (m_chatContent[i].m_type == (int)TNodeType.Text)
                {
                    m_chatContent[i].m_param1 = Cfgoffstringingame.ReplaceKeyWords(m_chatContent[i].m_param1).Replace("<br>", "").Replace("\r", "").Replace("\n", "");
                    if (m_chatContent[i].m_param1.Length == 0)
                    {
                        m_chatContent.RemoveAt(i);
                        --i;
                    }
                }
            }
            // The draft enters the history list before it is sent and before its nodes are
            // released below.
            ChatManager.Instance.AddHistory(m_chatContent);

            var tempTextColor = ChatManager.Instance.curColor;
            if (!string.IsNullOrEmpty(tempTextColor) && !tempTextColor.Equals(ChatManager.Instance.curColor))
            {
                m_chatContent.Add(ChatManager.Instance.GetColorNode(tempTextColor));
            }

            // The cooldown restarts only for drafts that passed IsValid.
            m_chatCD = 0;
            ChatManager.Instance.SendChatMsg(m_chatContent);
            // Every node is released and the list cleared, so the ResetInputValue that follows
            // empties the input.
            for (int i = 0; i < m_chatContent.Count; ++i)
            {
                m_chatContent[i].Release();
            }
            m_chatContent.Clear();
            ResetInputValue();
        }
    }

    /// <summary>
    /// One exact input string turns on ScreenLog.quickHideUIMode with a prompt instead of being
    /// sent. Otherwise the ResetInputValue after SendToServer rewrites the input from the nodes.
    /// That empties it after a send and keeps the draft after a refusal.
    /// </summary>
    private void OnSendContent()
    {
        if (m_input.value == "&quickhideuimode")
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, "点右键快捷隐藏UI模式开启", null, null, 0, MsgPriority.Low, true);
            ScreenLog.quickHideUIMode = true;
            return;
        }
        SendToServer();
        ResetInputValue();
    }

    private void OnSendPos()
    {
    }

    /// <summary>
    /// Shows the too-long prompt at most once every 3 seconds. After a prompt at 10.0 s, a call at
    /// 12.0 s stays silent and one at 13.5 s prompts again.
    /// </summary>
    private void InputMoreThanValidChar(int max)
    {
        if (UnityEngine.Time.time - m_lastMaxWorldTipsTime > 3f)
        {
            m_lastMaxWorldTipsTime = UnityEngine.Time.time;
            string prompt = Singleton<TextManager>.Instance.GetText(TextDef.B_11);
            prompt = string.Format(prompt, max);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt, null, null, 0, MsgPriority.Low, true);
        }
    }

    /// <summary>
    /// Checks the current input length plus add against the channel's limit: m_labaWorldLimit on
    /// LABA, KMaxChar otherwise. With KMaxChar 50 and 45 characters typed, adding 6 gives 51 and
    /// fails, while adding 5 passes.
    /// </summary>
    private bool ValidInputLenght(int add)
    {
        int maxChar = KMaxChar;
        if (m_channel == ChatChannel.LABA)  //最大[垃圾字数]个字
        {
            maxChar = m_labaWorldLimit;
        }
        else
        {
            maxChar = KMaxChar;
        }

        if (m_input.value.Length + add > maxChar)
        {
            InputMoreThanValidChar(maxChar);
            return false;
        }

        return true;
    }

    private void OnSetting()
    {
        if (ChatSettingPanel.IsOpen())
        {
            ChatSettingPanel.Close();
        }
        else
        {
            ChatSettingPanel.Open();
        }
    }

    /// <summary>
    /// HistoryPanel gets OnAddHistory as its callback, along with the clicked button.
    /// </summary>
    private void OnClick_OpenHistory(GameObject go)
    {
        var panel = HistoryPanel.Open();
        if (panel != null)
        {
            panel.SetPanel(OnAddHistory, go);
        }
    }

    /// <summary>
    /// With no LABA item in the bag, the player is sent to ItemJumpPanel for it, or shown a
    /// shortage prompt where MapUtil.MapIsInCross holds. With one, the LABA sub-panel opens with
    /// its input cleared.
    /// </summary>
    private void OnClick_OpenLaba(GameObject go)
    {
        int labaCount = BackpackInfoManager.GetItemNum(0, m_labaItemID);
        if (labaCount <= 0)
        {
            var scene = WorldState.activeScene;
            var mapset = scene == null ? null : Cfgmapsetting.Get(scene.mapId);
            if (!MapUtil.MapIsInCross(mapset))
            {
                ItemJumpPanel.ItemJump(m_labaItemID);
            }
            else
            {
                string prompt = Locale.TextManager.GetText_S(TextDef.chat_laba_item_not_enought);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt, null, null, 0, MsgPriority.Low, true);
            }

            return;
        }

        m_Trans.gameObject.SetActive(true);
        ResetLabaInput();//每次重置内容
    }

    /// <summary>
    /// Closes the settings panel first, then gives InsertPanel the text, node and history callbacks
    /// and ChatManager's history list.
    /// </summary>
    private void OnClick_OpenInsertPanel(GameObject go)
    {
        ChatSettingPanel.Close();
        var panel = InsertPanel.Open();

        if (panel != null)
        {
            panel.OnClickText = InsertText;
            panel.OnClickNode = InsertNode;
            panel.SetHistorys(ChatManager.Instance.historyList);
            panel.OnClickHistory = OnAddHistory;
            panel.ResetDeleget();
        }
    }

    /// <summary>
    /// Adds a linked object only while fewer than KMaxInsertItems are in the draft; 3 present
    /// against the default 3 shows the error. The input is then extended by the node's display
    /// text.
    /// </summary>
    private void InsertNode(ChatNode node, string text)
    {
        int count = GetObjectCount(m_chatContent);
        if (count >= KMaxInsertItems)
        {
            InputItemsCountError();
            return;
        }

        if (ValidInputLenght(text.Length))
        {
            m_chatContent.Add(node);
            m_input.value += node.GetDisplayText();
        }
    }

    /// <summary>
    /// When the last node is plain text (type 0), its content is set to text; otherwise a new text
    /// node holds it. Either way the input is extended by that node's display text.
    /// </summary>
    private void InsertText(string text)
    {
        if (ValidInputLenght(text.Length))
        {
            ChatNode node = m_chatContent.Count == 0 ? null :
                    m_chatContent[m_chatContent.Count - 1].m_type == 0 ?
                    m_chatContent[m_chatContent.Count - 1] : null;
            if (node == null)
            {
                node = ChatManager.Instance.GetTextNode("");
                m_chatContent.Add(node);
            }
            node.m_param1 = text;
            m_input.value += node.GetDisplayText();
        }
    }



    /// <summary>
    /// Switches channel using the tab's UIEventListener parameter, or 0 (ALL) if the object has
    /// none. ALL and SYSTEM show a notice in place of the input row. TEAM and GUILD show the row
    /// only when the player has a team or guild. WORLD, PRIVATE and LABA always show it. While
    /// PanelTool.IsInCross(true) holds, a GUILD click returns before anything changes. The channel
    /// switch and rebuild need m_dragScrollView.
    /// </summary>
    private void OnClick_Tabel(GameObject go)
    {
        var para = 0;
        var param = NGUIMonoBehaviour.GetComponent<UIEventListener>(go);
        if (param != null)
        {
            para = (int)param.parameter;
        }

        switch (para)
        {
            case (int)ChatChannel.ALL: //全体
                m_btnNode.gameObject.SetActive(false);
                m_noticeLab.gameObject.SetActive(true);
                // 由于 m_noticeLab 是UILabel类型，故此处用 这种写法
                m_noticeLab.text = string.Format(TextManager.GetText_S(TextDef.chat_ainosay), TextManager.GetText_S(TextDef.O_5));
                break;
            case (int)ChatChannel.WORLD://世界(正常状态)
            case (int)ChatChannel.PRIVATE:
                m_btnNode.gameObject.SetActive(true);
                m_noticeLab.gameObject.SetActive(false);
                break;
            case (int)ChatChannel.TEAM://队伍,
                //如果玩家有队伍则显示队伍聊天，否则提示玩家不在队伍
                {
                    var teamID = PelnoTra.LPersistentData.props.GetBaseProp<UInt64>(RolebaseAttribute.TeamID);
                    if (teamID != 0 || NewTeamManager.Instance.myTeamInfo != null)
                    {
                        m_btnNode.gameObject.SetActive(true);
                        m_noticeLab.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_btnNode.gameObject.SetActive(false);
                        m_noticeLab.gameObject.SetActive(true);
                        // 由于 m_noticeLab 是UILabel类型，故此处用 这种写法
                        m_noticeLab.text = string.Format(TextManager.GetText_S(TextDef.chat_teamguildnosay), TextManager.GetText_S(TextDef.A_10));
                    }
                    break;
                }
            case (int)ChatChannel.GUILD://军团
                {
                    if (PanelTool.IsInCross(true))
                    {
                        return;
                    }
                    //如果玩家有军团则显示军团聊天，否则提示玩家不在军团
                    var guildID = LPersistentData.props.GetBaseProp<UInt64>(
                        RolebaseAttribute.GuildID);
                    if (guildID != 0)
                    {
                        m_btnNode.gameObject.SetActive(true);
                        m_noticeLab.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_btnNode.gameObject.SetActive(false);
                        m_noticeLab.gameObject.SetActive(true);
                        // 由于 m_noticeLab 是UILabel类型，故此处用 这种写法
                        m_noticeLab.text = string.Format(TextManager.GetText_S(TextDef.chat_teamguildnosay), TextManager.GetText_S(TextDef.C_5));
                    }
                    break;
                }
            case (int)ChatChannel.SYSTEM://系统
                m_btnNode.gameObject.SetActive(false);
                m_noticeLab.gameObject.SetActive(true);
                // 由于 m_noticeLab 是UILabel类型，故此处用 这种写法
                m_noticeLab.text = string.Format(TextManager.GetText_S(TextDef.chat_ainosay), TextManager.GetText_S(TextDef.CnTextLuckyCoinSystem));
                break;
            case (int)ChatChannel.LABA:
                m_btnNode.gameObject.SetActive(true);
                m_noticeLab.gameObject.SetActive(false);
                break;
        }

        if (m_dragScrollView != null
            && para >= 0
            && para < (int)ChatChannel.CHANNAL_COUNT)
        {
            m_channel = (ChatChannel)para;
            // Sends typed while ALL or SYSTEM is selected go out on WORLD. The input row is hidden
            // on those tabs, but the send channel is still set.
            ChatManager.Instance.m_sendChannel = (m_channel == ChatChannel.ALL || m_channel == ChatChannel.SYSTEM) ? ChatChannel.WORLD : m_channel;
            ResetData();
        }
    }

    /// <summary>
    /// Pages the view while the scroll view moves. Below 0.35 it asks for the message at tail + 1
    /// and draws it at the top; above 0.65 it asks for head - 1 and draws it at the bottom. At 0.8
    /// and above follow mode is on, below it off. So 0.5 loads nothing and stops following, while
    /// 0.9 loads at the bottom and follows.
    /// </summary>
    private void OnDrag()
    {
        if (m_dragScrollView != null)
        {
            float curAmount = m_dragScrollView.scrollView.curDragAmountY;
            if (curAmount < 0.35f)
            {
                ChatManager.LocalMsg msg = ChatManager.Instance.GetOneChatMsgByChannel(m_channel, m_channelTailIndex[(int)m_channel] + 1);
                if (msg != null)
                {
                    ShowMessage(msg, false);
                }
            }
            else if (curAmount > 0.65f)
            {
                ChatManager.LocalMsg msg = ChatManager.Instance.GetOneChatMsgByChannel(m_channel, m_channelHeadIndex[(int)m_channel] - 1);
                if (msg != null)
                {
                    ShowMessage(msg);
                }
            }
            if (curAmount < 0.8f)
            {
                m_needUpdateScroll = false;
            }
            else
            {
                m_needUpdateScroll = true;
            }

            // Refreshes the scroll view's position after a message may have been added.
            m_dragScrollView.scrollView.UpdatePosition();
        }
    }

    private void OnDrag_Finished()
    {
        if (m_dragScrollView != null)
        {
            UIScrollView scroll = m_dragScrollView.scrollView;
            scroll.panel.CalculateConstrainOffset(scroll.bounds.min, scroll.bounds.max);
        }
    }

    #region laba

    /// <summary>
    /// The LABA sub-panel lives under Center/LABA, outside the Anchor used by the main panel, and
    /// starts hidden.
    /// </summary>
    void InitLabaPanel()
    {
        m_Trans = rootTransform.FindChild("Center/LABA");
        m_Laba_CloseBtn = m_Trans.FindChild("Close");
        m_Laba_SendBtn = m_Trans.FindChild("Send");
        m_Laba_Count = m_Trans.FindChild("LABACount").GetComponent<UILabel>();
        m_Laba_Input = m_Trans.FindChild("InputLab").GetComponent<UIInput>();


        m_Trans.gameObject.SetActive(false);

        InitLabaData();
        InitLabaEvent();
    }

    /// <summary>
    /// Releases any LABA draft nodes and loads the LABA limits, item id and price from
    /// Cfgglobalsetup. It then refreshes the item count and the input hint that shows the loaded
    /// word limit.
    /// </summary>
    void InitLabaData()
    {
        ClearData_Laba();
        m_labaMinLv = Cfgglobalsetup.GetInt("horn_level");
        m_labaUseTimeLimit = Cfgglobalsetup.GetInt("horn_num");
        m_labaWorldLimit = Cfgglobalsetup.GetInt("horn_words");
        m_labaItemID = Cfgglobalsetup.GetInt("horn_item");
        m_labaItemPrice = Cfgglobalsetup.GetInt("horn_diamond");


        UpdateLabaCount();

        ResetLabaInput();
    }

    /// <summary>
    /// Empties the LABA input and puts a hint formatted with m_labaWorldLimit into its label.
    /// </summary>
    void ResetLabaInput()
    {
        m_Laba_Input.value = "";
        m_Laba_Input.GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.char_strings_03), m_labaWorldLimit);
    }

    /// <summary>
    /// Shows the LABA item count as X plus the number in the sub-panel, and as the bare number on
    /// the main LABA button when that Count child exists. It runs again on every goods update.
    /// </summary>
    void UpdateLabaCount()
    {
        int labaCount = BackpackInfoManager.GetItemNum(0, m_labaItemID);
        m_Laba_Count.text = "X" + labaCount;
        var mainCount = rootTransform.FindChild("Anchor/Input-Panel/BtnNode/Button-LaBa/Count");
        if (mainCount != null)
        {
            mainCount.GetComponent<UILabel>().text = labaCount.ToString();
        }
    }

    /// <summary>
    /// The goods-update subscription made here is removed by DestoryLabaEvent from OnPreDestroy.
    /// </summary>
    void InitLabaEvent()
    {
        UIEventListener.Get(m_Laba_CloseBtn.gameObject).onClick += delegate(GameObject _go)
        {
            m_Trans.gameObject.SetActive(false);
        };

        UIEventListener.Get(m_Laba_SendBtn.gameObject).onClick += OnClickSendLabaBtn;


        m_Laba_Input.onValidate = this.OnValidateInput_Laba;

        EventDelegate.Add(m_Laba_Input.onSubmit, OnEditSubmit_Laba);
        EventDelegate.Add(m_Laba_Input.onChange, this.OnInputChange_Laba);

        Game.Sig.goods.slot_GoodsUpdateOne += UpdateLaBaItem;
    }

    void DestoryLabaEvent()
    {
        Game.Sig.goods.slot_GoodsUpdateOne -= UpdateLaBaItem;
    }

    /// <summary>
    /// Both arguments are ignored; any goods update recounts the LABA item.
    /// </summary>
    void UpdateLaBaItem(byte bagType = 0, byte sortId = 0)
    {
        UpdateLabaCount();
    }

    void OnClickSendLabaBtn(GameObject go)
    {
        SendToServer_Laba();
    }


    /// <summary>
    /// Nodes are released before the list is cleared.
    /// </summary>
    void ClearData_Laba()
    {
        for (int i = 0; i < m_chatContent_Laba.Count; ++i)
        {
            m_chatContent_Laba[i].Release();
        }
        m_chatContent_Laba.Clear();
    }

    private char OnValidateInput_Laba(string text, int charIndex, char addedChar)
    {
        return addedChar;
    }

    private void OnEditSubmit_Laba()
    {
        m_Laba_Input.isSelected = false;
    }

    /// <summary>
    /// Runs the same reconciliation as OnInputChange on m_Laba_Input and m_chatContent_Laba, so a
    /// change to one should be made to both. After a structural repair, the input is rebuilt inline
    /// from the LABA nodes instead of through ResetInputValue. Removing a Person node clears the
    /// same receiver fields as in the main draft.
    /// </summary>
    private void OnInputChange_Laba()
    {
        try
        {
            bool structureChanged = false;
            if (m_chatContent_Laba.Count == 0)
            {
                if (m_Laba_Input.value.Length > 0)
                {
                    ChatNode node = ChatManager.Instance.GetTextNode(m_Laba_Input.value);
                    m_chatContent_Laba.Add(node);
                }
            }
            else
            {
                if (m_Laba_Input.value.Length == 0)
                {
                    m_chatContent_Laba.Clear();
                }
                else
                {
                    string inputValue = m_Laba_Input.value;
                    int inde = 0;
                    int displayPos = 0;
                    int spanEnd = 0;
                    for (int index = 0; index < m_chatContent_Laba.Count; ++index)
                    {
                        ChatNode curNode = m_chatContent_Laba[index];
                        ChatNode nextNode = index + 1 < m_chatContent_Laba.Count ? m_chatContent_Laba[index + 1] : null;
                        string displayText = curNode.GetDisplayText();
                        if (curNode.m_type != 0 && inde + displayText.Length <= inputValue.Length
                            && inputValue.Substring(inde, displayText.Length) == displayText)
                        {
                            spanEnd = inde + displayText.Length;
                        }
                        else if (nextNode == null || inde + 1 >= inputValue.Length)
                        {
                            spanEnd = inputValue.Length;
                        }
                        else
                        {
                            spanEnd = inputValue.IndexOf(nextNode.GetDisplayText(), inde + 1);
                        }

                        if (spanEnd >= 0)
                        {
                            if (spanEnd - inde != displayText.Length)
                            {
                                if (curNode.m_type == (int)TNodeType.Text)
                                {
                                    curNode.m_param1 = inputValue.Substring(inde, spanEnd - inde);
                                    if (curNode.m_param1.Length == 0)
                                    {
                                        m_chatContent_Laba.Remove(curNode);
                                    }
                                    inde = spanEnd;
                                    structureChanged = true;
                                    break;
                                }
                                displayPos = inputValue.IndexOf(displayText, inde);
                                if (displayPos < 0)
                                {
                                    if (curNode.m_type == (int)TNodeType.Person)
                                    {
                                        m_receiverID = 0;
                                        m_receiverName = "";
                                    }
                                    m_chatContent_Laba.Remove(curNode);
                                    structureChanged = true;
                                    break;
                                }
                                ChatNode extraNode = ChatManager.Instance.GetTextNode("");
                                if (displayPos > inde)
                                {
                                    extraNode.m_param1 = inputValue.Substring(inde, displayPos - inde);
                                    m_chatContent_Laba.Insert(index, extraNode);
                                }
                                else if (spanEnd - displayPos - displayText.Length > 0)
                                {
                                    extraNode.m_param1 = inputValue.Substring(displayPos + displayText.Length, spanEnd - displayPos - displayText.Length);
                                    m_chatContent_Laba.Insert(index + 1, extraNode);
                                }
                                structureChanged = true;
                                break;
                            }
                            if (curNode.m_type == (int)TNodeType.Text)
                            {
                                curNode.m_param1 = inputValue.Substring(inde, spanEnd - inde);
                            }
                        }
                        inde += displayText.Length;
                    }

                    if (!structureChanged && inde < inputValue.Length)    //新增文本
                    {

                        int index = m_chatContent_Laba.Count - 1;
                        if (m_chatContent_Laba[index].m_type != (int)TNodeType.Text)
                        {
                            ChatNode curNode = ChatManager.Instance.GetTextNode(inputValue.Substring(inde));
                            m_chatContent_Laba.Add(curNode);
                        }
                    }
                }
            }
            if (structureChanged)
            {
                string labaValue = "";
                for (int i = 0; i < m_chatContent_Laba.Count; ++i)
                {
                    labaValue += m_chatContent_Laba[i].GetDisplayText();
                }
                m_Laba_Input.value = labaValue;
            }
        }
        catch (Exception ex)
        {

        }
    }


    /// <summary>
    /// Sends the LABA draft. Unlike SendToServer, it has no cooldown check, takes its checks from
    /// IsValid_Laba, and sends through ChatManager.SendLabaMsg without adding to the history. Text
    /// pieces are cleaned the same way before sending, then the nodes are released and the input
    /// reset.
    /// </summary>
    private void SendToServer_Laba()
    {
        if (string.IsNullOrEmpty(m_Laba_Input.value))
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.personality_noEmpty), null, null, 0, MsgPriority.Low, true);
            return;
        }

        if (IsValid_Laba())
        {
            for (int i = 0; i < m_chatContent_Laba.Count; ++i)
            {
                if (m_chatContent_Laba[i].m_type == (int)TNodeType.Text)
                {
                    m_chatContent_Laba[i].m_param1 = Cfgoffstringingame.ReplaceKeyWords(m_chatContent_Laba[i].m_param1).Replace("<br>", "").Replace("\r", "").Replace("\n", "");
                    if (m_chatContent_Laba[i].m_param1.Length == 0)
                    {
                        m_chatContent_Laba.RemoveAt(i);
                        --i;
                    }
                }
            }

            ChatManager.Instance.SendLabaMsg(m_chatContent_Laba);

            ClearData_Laba();
            ResetLabaInput();//每次发送重置输入框内容
        }
    }

    /// <summary>
    /// Checks, in order, the LABA minimum level, the daily LABA count for VIP 0 players, the item
    /// count in the bag and the LABA word limit. It differs from IsValid's LABA branch in three
    /// ways: the count-limit notice is a popup, a missing item leads to ItemJumpPanel instead of a
    /// purchase dialog, and the item is counted with BackpackInfoManager.GetItemNum.
    /// </summary>
    private bool IsValid_Laba()
    {
        var scene = WorldState.activeScene;
        var localPlayer = scene == null ? null : scene.GetLocalPlayer();

        if (localPlayer.GetProp_Level() < m_labaMinLv)
        {
            var prompt = TextManager.GetText_S(TextDef.chat_laba_min_level_limit);
            prompt = string.Format(prompt, m_labaMinLv);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt, null, null, 0, MsgPriority.Low, true);
            return false;
        }


        uint hasUseSendCount = Singleton<DailyManager>.Instance.GetValue(Daily.DailyType.ChatLabaSendCount);
        int vip = Singleton<VipManager>.Instance.VipLevel;

        if (vip == 0 && hasUseSendCount >= m_labaUseTimeLimit)
        {
            var prompt = TextManager.GetText_S(TextDef.chat_laba_time_limit);
            prompt = string.Format(prompt, m_labaUseTimeLimit);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt, null, null, 0, MsgPriority.Low, true);
            return false;
        }

        var itemCount = BackpackInfoManager.GetItemNum(0, m_labaItemID);
        if (itemCount <= 0)
        {
            var curScene = WorldState.activeScene;
            var mapset = curScene == null ? null : Cfgmapsetting.Get(curScene.mapId);
            if (!MapUtil.MapIsInCross(mapset))
            {
                ItemJumpPanel.ItemJump(m_labaItemID);
            }
            else
            {
                string prompt = Locale.TextManager.GetText_S(TextDef.chat_laba_item_not_enought);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt, null, null, 0, MsgPriority.Low, true);
            }

            return false;
        }

        if (m_Laba_Input.value.Length > m_labaWorldLimit)
        {
            InputMoreThanValidChar(m_labaWorldLimit);
            return false;
        }

        return true;
    }

    #endregion

    /// <summary>
    /// Same value as the literal 20 used for the ring and the pools.
    /// </summary>
    private const int MaxInitNode = 20;
    private const string KCmdFlag = "$cmd";

    /// <summary>
    /// Spare item nodes parked under target. Empty at first, it fills only with item nodes
    /// displaced by system messages.
    /// </summary>
    private List<Transform> m_ItemList;
    /// <summary>
    /// Spare system nodes parked under target; all 20 start here.
    /// </summary>
    private List<Transform> m_SysList;
    /// <summary>
    /// The display ring. Each slot holds one item or system node, identified by its name prefix.
    /// </summary>
    private Transform[] m_ShowList;
    /// <summary>
    /// Slot the next insert in the preDir direction will use.
    /// </summary>
    private int m_curShowIndex;
    /// <summary>
    /// Layout height of each slot's message, gap included. It is read back as the evicted height
    /// when the slot is reused.
    /// </summary>
    private float[] m_ShowHeight;
    private CNGUIHTML m_html;
    private UIInput m_input;
    /// <summary>
    /// Running Y of the top of the content and of the next bottom position; both are 0 after
    /// ResetData.
    /// </summary>
    private float m_htmlOffsetY_Up;
    private float m_htmlOffsetY_Down;
    /// <summary>
    /// Per-channel window over the stored messages; OnDrag fetches at tail + 1 and head - 1.
    /// </summary>
    private int[] m_channelHeadIndex;
    private int[] m_channelTailIndex;
    private float[] m_dragAmounts;
    private UIDragScrollView m_dragScrollView;
    /// <summary>
    /// Node model of the main input. After OnInputChange or ResetInputValue, its concatenated
    /// display texts match m_input.value.
    /// </summary>
    public List<ChatNode> m_chatContent;
    /// <summary>
    /// Cleared together with m_receiverName when a Person node is deleted from either draft.
    /// </summary>
    private ulong m_receiverID;
    private ulong m_receiverCode;
    /// <summary>
    /// Time of the last too-long prompt, used to limit it to one every 3 seconds.
    /// </summary>
    private float m_lastMaxWorldTipsTime;
    private GameObject m_itemClone;
    private GameObject m_systemClone;
    private VoicePanel m_voicePanel;
    private GameObject m_btnNode;
    private UILabel m_noticeLab;
    /// <summary>
    /// Parent of spare ring nodes while they are not displayed.
    /// </summary>
    private UIWidget target;
    /// <summary>
    /// Invoked once from OnPreDestroy when set.
    /// </summary>
    public ChatPanelClose OnChatPanelClose;
    /// <summary>
    /// Key of the last message drawn at the bottom; UpdateMsg passes it to ChatManager.
    /// </summary>
    private ulong m_lastMsgKey;
    /// <summary>
    /// Seconds until OnUpdate's next poll.
    /// </summary>
    private float m_upMsgTime;
    private UILabel m_dayLab;
    private UILabel m_HourLab;
    private UIGrid m_channelGrid;

    private Transform m_Trans;
    private Transform m_Laba_CloseBtn;
    private Transform m_Laba_SendBtn;
    private UILabel m_Laba_Count;
    private UIInput m_Laba_Input;
    private int m_labaItemID;
    private int m_labaItemPrice;

    public int[] KChannelsLabelTextID = { 14448, 13289, 13733, 6890, 2070, 8206, 5333 };

    /// <summary>
    /// Direction of the previous ShowMessage insert, true for bottom.
    /// </summary>
    bool preDir = true;


    /// <summary>
    /// Follow mode. OnDrag sets it from the drag amount and SetItemStyle turns it on for self
    /// messages; CheckMsgShow and SetScrollAmount act on it.
    /// </summary>
    bool m_needUpdateScroll = true;
    /// <summary>
    /// Replaced from Cfgglobalsetup in InitLimitSetting.
    /// </summary>
    public int m_worldChnLevelLimit = 15;
    private String m_receiverName = String.Empty;
    /// <summary>
    /// Starts at 25, the fallback for m_chat_CD1, so with default settings the cooldown does not
    /// hold the first message.
    /// </summary>
    private float m_chatCD = 25f;


    /// <summary>
    /// Defaults until InitLimitSetting loads the configured values.
    /// </summary>
    private int KMaxInsertItems = 3;
    private int KMaxChar = 50;
    private int KMaxMsg = 50;
    private int KMaxHistoryMsg = 5;
    private String m_timeStr = "";

    //--------laba
    int m_labaMinLv = 30;   //最小使用等级
    /// <summary>
    /// Daily LABA sends allowed to VIP 0 players, loaded from horn_num.
    /// </summary>
    int m_labaUseTimeLimit = 3; //每日赠送有效
    /// <summary>
    /// LABA word limit, loaded from horn_words. It also caps the main input while the LABA channel
    /// is selected.
    /// </summary>
    int m_labaWorldLimit = 20;       //垃圾字数限制
    public List<ChatNode> m_chatContent_Laba = new List<ChatNode>();  //只存文本节点

    /// <summary>
    /// Static, so it is shared by every ChatPanel instance and outlives the panel. A reopened panel
    /// starts on the last channel, or WORLD the first time.
    /// </summary>
    private static ChatChannel m_channel = ChatChannel.WORLD;

    public delegate void ChatPanelClose();
}
