/*
 * Drives the mail-writing panel: a recipient, a theme and a body, with a friend list that fills in
 * the recipient. It also offers an insert panel for faces and stock phrases, a preview that
 * renders the body as HTML, and a send button. Awake finds the widgets and wires every handler.
 * InitComponent requests the friend list, InitFriend builds the rows from it, and SendMailTip is
 * fed the server's reply. Alongside the body text, m_chatContent keeps the body split into text
 * and face nodes. OnInputChange re-aligns those nodes after every edit and rewrites the input when
 * the split changes. Sending runs a chain of checks, and any failure shows a prompt instead of
 * sending the U2GS_SendMail request.
 */
using UnityEngine;
using System.Collections.Generic;
using Locale;
using Network;
using Network.Messages;
using System;
using Locale.Client;
using System.Text;
using Security;
using Common;
using Game;

public class WriteMailComponent : MonoBehaviour
{
    /// <summary>
    /// Last recipient name applied to the panel. UpdateComponent compares the typed name against it
    /// to detect edits.
    /// </summary>
    private string m_writeName = string.Empty;
    private System.Random s_rand = new System.Random();

	/// <summary>
	/// Ordered nodes for the body; their display texts joined in order are compared against the
	/// input text by OnInputChange.
	/// </summary>
	private List<ChatNode> m_chatContent = new List<ChatNode>();
    private GameObject m_selectFriend;
    private UIGrid m_writeMailGrid;
    private UIToggle m_writeMailToggle;
    private UIToggle m_firstFriend;
    private UIInput m_receiveName;
    private UIInput m_theme;
    private UIInput m_writeMailContent;
    private GameObject m_send;

    private GameObject m_Insert;
    private Transform m_insetTrans;
    private MailInsertPanel m_insertPanel;
    private GameObject m_insertCloserBut;    
    private CNGUIHTML m_html;
    private GameObject m_preview ;

    private Friend2InfoFormal m_selectFriendInfo;
    private FriendItemComponent friendItemComponent;
    private EventDelegate WordsLimit;

	/// <summary>
	/// The limit is read on each access from a per-language goods value, with 80 as the fallback.
	/// </summary>
	private int m_maxWordCount   //最大字符允许长度
    {
        get
        {
            return Goods.GoodsValue.GetInt("mail_content_max_length_" + Database.Localize.language,80);
        }
    } 

    public GameObject selectFriend
    {
        set { m_selectFriend = value; }
    }

    void Awake()
    {
        // The added FriendItemComponent is what InitFriend uses to build one grid row per friend.
        friendItemComponent = gameObject.AddComponent<FriendItemComponent>();

        Transform offsetTrans = NGUITools.FindChild(this.transform, "Anchor/Offset");
        Transform contentTrans = NGUITools.FindChild(offsetTrans, "Write_Mail/Content");

        m_writeMailGrid = NGUITools.FindChildComponent<UIGrid>(contentTrans, "Left_List/Panel/Grid");
        m_writeMailToggle = NGUITools.FindChildComponent<UIToggle>(offsetTrans, "MailButton/Write_Mail");

        Transform rightContentTrans = NGUITools.FindChild(contentTrans, "Right_Content");
        m_Insert = rightContentTrans.Find("Insert_Button").gameObject;
        m_insertCloserBut = (contentTrans.Find("InsertPanel/Anchor/Close")).gameObject;
        m_receiveName = NGUITools.FindChildComponent<UIInput>(rightContentTrans, "Describel/Name/Value");
        m_theme = NGUITools.FindChildComponent<UIInput>(rightContentTrans, "Describel/Theme/Value");
        m_writeMailContent = NGUITools.FindChildComponent<UIInput>(rightContentTrans, "Mail_Content/Input");
        // m_input is the same UIInput as m_writeMailContent. OnInputChange, ResetInputValue,
        // OnEditSubmit and the send path use it under this name.
        m_input = m_writeMailContent;
        EventDelegate.Add(m_writeMailContent.onSubmit, OnEditSubmit);
        EventDelegate.Add(m_writeMailContent.onChange, OnInputChange);

        m_send = (rightContentTrans.Find("Send_Button")).gameObject;
        m_insetTrans = contentTrans.Find("InsertPanel");

        m_insertPanel = Common.UnityUtils.RequireComponent<MailInsertPanel>(m_insetTrans.gameObject);
        // Face icons and stock phrases picked in the insert panel are routed to InsertFace and
        // OnPickUseful.
        m_insertPanel.voidDelegateFace = InsertFace;
        m_insertPanel.voidDelegateUseful = OnPickUseful;

        m_html = rightContentTrans.FindChild("PreView/Html/Text").GetComponent<CNGUIHTML>();
        m_preview = rightContentTrans.FindChild("PreView").gameObject;
        m_preview.SetActive(false);
        Transform  tempShowContent = rightContentTrans.FindChild("PreViewBtn");
        if(tempShowContent != null)
        {
            UIEventListener.Get(tempShowContent.gameObject).onClick = delegate(GameObject o)
            {
                if(m_preview != null)
                {
                    m_preview.SetActive(true);
                }
                if(m_html != null)
                {
                    // Each child is detached before Destroy because Unity defers destruction to
                    // the end of the frame. Without detaching, childCount would never drop and the
                    // loop would not end.
                    while (m_html.transform.childCount > 0)
                    {
                        Transform item = m_html.transform.GetChild(0);
                        item.parent = null;
                        GameObject.Destroy(item.gameObject);
                    }
                    // The body is parsed into content nodes and then face nodes, drawn in a fixed
                    // text colour, and released once drawn.
                    List<ChatNode> contentNode = HTMLUtilities.ParseFaceInTextNode(HTMLUtilities.ParseContent(m_writeMailContent.value));
                    
                    HTMLUtilities.Draw(m_html.transform, contentNode, m_html.maxLineWidth, 0, null, false, false, "5f3e21");
                    for(int i = 0;i<contentNode.Count;i++)
                    {
                        contentNode[i].Release();
                    }
                    contentNode.Clear();
                }
            };
        }
        Transform tempCloseBtn = rightContentTrans.FindChild("PreView/Bg");
        if (tempCloseBtn != null)
        {
            UIEventListener.Get(tempCloseBtn.gameObject).onClick = delegate(GameObject o)
            {
                if (m_preview != null)
                {
                    m_preview.SetActive(false);
                }
            };
        }

        WordsLimit = new EventDelegate(OnWriteMaillWordsLimit);

        // The button handlers and submit limits are only wired when both the send and close
        // buttons are found.
        if (m_send != null && m_insertCloserBut!=null)
        {
            UIEventListener.Get(m_send.gameObject).onClick += OnClick_SendButton;
            UIEventListener.Get(m_Insert.gameObject).onClick += OnClick_InsertButton;
            UIEventListener.Get(m_insertCloserBut.gameObject).onClick += OnClick_CloseInsert;

            m_receiveName.onSubmit.Add(WordsLimit);
            m_theme.onSubmit.Add(WordsLimit);
            m_writeMailContent.onSubmit.Add(WordsLimit);
        }
        if (m_writeMailContent!=null)
        {
            // The character limit is set once here, so a later change to the goods value is not
            // picked up until the next Awake.
            m_writeMailContent.characterLimit = m_maxWordCount;

            UILabel tempWriteMailLabel = m_writeMailContent.transform.FindChild("Label").GetComponent<UILabel>();
            tempWriteMailLabel.maxLineCount = 0;
        }
    }

    private void OnWriteMaillWordsLimit()
    {
    }

    /// <summary>
    /// Shows the stored recipient and asks for the friend list before trying to highlight the
    /// matching row. If that row does not exist yet, SetSelectFriend clears the current selection.
    /// </summary>
    public void InitComponent()
    {
        m_receiveName.value = m_writeName;
        Singleton<FriendsManager>.Instance.RequestAllFriend();
        SetSelectFriend(m_writeName);
    }

    //选中某一个好友
    public GameObject SetSelectFriend(string writeMailName)
    {
        GameObject friendObj = null;
        m_writeName = writeMailName;

        if (!string.IsNullOrEmpty(writeMailName))
        {
            Transform selectFriend = m_writeMailGrid.transform.FindChild(writeMailName);

            if (selectFriend != null)
            {
                // Skips re-checking the row that is already selected.
                if (m_selectFriend == null || (m_selectFriend != null && !m_selectFriend.name.Equals(writeMailName)))
                {
                    UIToggle check = NGUITools.GetComponent<UIToggle>(selectFriend);
                    check.value = true;
                    GameObject findCheckMark = NGUITools.FindChild(selectFriend, "Checkmark").gameObject;
                    findCheckMark.SetActive(true);

                    friendObj = selectFriend.gameObject;

                    m_selectFriend = friendObj;
                }
            }
            else
            {
                UnSelectFriend();
            }
        }

        return friendObj;
    }

    private void UnSelectFriend()
    {
        if (m_selectFriend != null)
        {
            UIToggle unSelectFriend = NGUITools.GetComponent<UIToggle>(m_selectFriend.transform);
            unSelectFriend.value = false;
            GameObject findCheckMark = NGUITools.FindChild(m_selectFriend.transform, "Checkmark").gameObject;
            findCheckMark.SetActive(false);
            m_selectFriend = null;
        }
    }

    /// <summary>
    /// Re-syncs the friend highlight when the recipient field was edited by hand.
    /// </summary>
    public void UpdateComponent()
    {
        if (m_receiveName.value != m_writeName)
        {
            SetSelectFriend(m_receiveName.value);
        }
    }

    /// <summary>
    /// Builds one row per friend from the manager's cached list and then asks the grid to lay the
    /// rows out again.
    /// </summary>
    public void InitFriend()
    {
        if (Singleton<FriendsManager>.Instance.friendListInfo != null && Singleton<FriendsManager>.Instance.friendListInfo.m_listInfo!=null)
        {
            for (int i = 0; i < Singleton<FriendsManager>.Instance.friendListInfo.m_listInfo.Count; i++)
            {
                friendItemComponent.CreatFriendItem("UI/Panel/MailPanel/Friend_Item", Singleton<FriendsManager>.Instance.friendListInfo.m_listInfo[i], m_writeMailGrid, OnClick_Friend);
            }

            m_writeMailGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Makes the clicked row the recipient, using the row's object name as the role name.
    /// </summary>
    public void OnClick_Friend(GameObject go)
    {
        m_selectFriend = go;
        m_selectFriendInfo = Singleton<FriendsManager>.Instance.GetFriendInfo(go.name);
        m_receiveName.value = go.name;
        m_writeName = go.name;
        GameObject findCheckMark = NGUITools.FindChild(go.transform, "Checkmark").gameObject;
        findCheckMark.SetActive(true);
    }

    private void OnClick_InsertButton(GameObject go)
    {
        if (m_insetTrans.gameObject.activeInHierarchy)
        {
            m_insetTrans.gameObject.SetActive(false);
        }
        else
        {
            m_insetTrans.gameObject.SetActive(true);
        }
    }

    private void OnClick_CloseInsert(GameObject go)
    {
        m_insetTrans.gameObject.SetActive(false);
    }

    /// <summary>
    /// Checks run in this order: the mail cooldown, empty recipient, sending to oneself, empty
    /// body, sensitive words, and a blacklisted recipient. Only when all pass is the mail sent.
    /// </summary>
    private void OnClick_SendButton(GameObject go)
    {
        // If the cooldown has not elapsed, the click is ignored with no prompt.
        if (!OperateCD.OpCdHandle((int)OpFuncType.MailOp))
        {
            return;
        }
        //收件人不存在
        if (m_receiveName.value == string.Empty)
        {
            ButtonInformation buttonInfo2 = new ButtonInformation();
            buttonInfo2.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            buttonInfo2.buttonFunc = null;
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,Singleton<TextManager>.Instance.GetText(TextDef.E_7), buttonInfo2, null,0,MsgPriority.Low,true,true);
            return;
        }


        //不能发送给自己
        if (m_receiveName.value == PelnoTra.LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.Name))
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,  TextManager.GetText_S(TextDef.mail_sendToMyself), null, null, 0, MsgPriority.Low, true, true);
            return;
        }

        //发送内容为空
        if (m_writeMailContent.value == string.Empty)
        {
            ButtonInformation buttonInfo2 = new ButtonInformation();
            buttonInfo2.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            buttonInfo2.buttonFunc = null;
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Singleton<TextManager>.Instance.GetText(TextDef.F_7), buttonInfo2,null,0,MsgPriority.Low,true,true);
            return;
        }

        // Keyword replacement doubles as detection: any difference from the raw text means
        // sensitive words were found.
        string themeText = Database.Cfgoffstringingame.ReplaceKeyWords(m_theme.value);
        string contentText = (Database.Cfgoffstringingame.ReplaceKeyWords(m_writeMailContent.value));

        if (themeText != m_theme.value || contentText != m_writeMailContent.value)
        {
            // The replaced text is written back and sending stops, so the user sees the edited
            // mail and must press send again.
            m_theme.value = themeText;
            m_writeMailContent.value = contentText;
            var desc = new ButtonInformation();
            desc.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            desc.buttonFunc = null;
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.sensitiveWord), desc, null, 0, MsgPriority.Low, true, true);
            return;
        }
        
        // A name found in the black list blocks sending and shows a tip instead.
        if (!IsBlockFriend(m_receiveName.value))
        {
            var req = new U2GS_SendMail();
            req.m_toRoleName = m_receiveName.value;
            req.m_mailTitle = themeText;
            req.m_mailContent = contentText;

            Networker.Instance.SendMessage(req);
            // Only the body and its node list are cleared here. Recipient and theme stay until
            // SendMailTip reports success.
            m_input.value = "";
            m_chatContent.Clear();
        }
        else
        {
            ButtonInformation buttonInfo2 = new ButtonInformation();
            buttonInfo2.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            buttonInfo2.buttonFunc = null;
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.mail_sendTip), buttonInfo2, null, 0, MsgPriority.Low, true, true);
        }
    }

    private bool IsBlockFriend(string name)
    {
        var friendInfo = Singleton<FriendsManager>.Instance.GetBlackInfo(name);
        if (friendInfo == null)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Only a successful send shows a prompt and clears the form; a failure leaves everything as
    /// typed.
    /// </summary>
    public void SendMailTip(bool isSuceess, string senderName)
    {
        ButtonInformation buttonInfo2 = new ButtonInformation();
        buttonInfo2.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
        buttonInfo2.buttonFunc = null;
        if (isSuceess)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Singleton<TextManager>.Instance.GetText(TextDef.G_7), buttonInfo2, null, 0, MsgPriority.Low, true, true);
            ClearContent();
        }
    }

    private void ClearContent()
    {
        m_theme.value = string.Empty;
        m_receiveName.value = string.Empty;
        m_writeMailContent.value = string.Empty;

        if (m_selectFriend != null)
        {
            UnSelectFriend();
        }

        m_selectFriendInfo = null;
    }
    //插入表情处理
    private void InsertFace(GameObject go)
    {
        List<ChatNode> lstChat = new List<ChatNode>();
        UIEventListener lisener = go.GetComponent<UIEventListener>();
        HTMLUtilities.TFace faceAlias = (HTMLUtilities.TFace)lisener.parameter;
        ChatNode imageNode = Singleton<ChatManager>.Instance.GetFramesImage(faceAlias);
        lstChat.Add(imageNode);
        string transferText = GetTransferContent(lstChat);

        // The limit is checked against the length of the face's transfer text, which is the text
        // appended.
        if (IsCanInsertToContent(transferText.Length))
        {
            m_writeMailContent.value += transferText;
        }
    }

    //插入前判断长度,是否越界
    private bool IsCanInsertToContent(int insertCount)
    {
        if (m_writeMailContent.value.Length + insertCount < m_maxWordCount)
        {
            return true;
        }

        return false;
    }

    //插入字符
    private void OnPickUseful(GameObject go)
    {
        UILabel content = go.GetComponentInChildren<UILabel>();
        string contentString = content.text;

        if (IsCanInsertToContent(contentString.Length))
        {
            m_writeMailContent.value += contentString;
        }
    }

    public string GetWriteContent()
    {
        return m_writeMailContent.value;
    }

    public void SetWriteName(string name)
    {
        m_writeName = name;
        m_receiveName.value = name;
    }

    public string GetWriteName()
    {
        return m_writeName;
    }

    //输入按回车
    private void OnEditSubmit()
    {
        m_input.isSelected = false;
    }

    private UIInput m_input;
    /// <summary>
    /// Walks the nodes with pos as a cursor into the new text and finds where each node's span ends
    /// (ep). A face still present at pos ends after its display text. Otherwise the span ends at
    /// the end of text for the last node, or where the next node's display text appears after pos.
    /// On the first span whose length differs, a text node takes the new substring, or a face is
    /// moved or removed, and the input is rebuilt.
    /// </summary>
    private void OnInputChange()
    {
        try
        {
            bool modify = false;
            if (m_chatContent.Count == 0)
            {
                if (m_input.value.Length > 0)
                {
                    ChatNode node = Singleton<ChatManager>.Instance.GetTextNode(m_input.value);
					m_chatContent.Add(node);
                }
            }
            else if(m_input.value.Length == 0)
            {
                m_chatContent.Clear();
            }
            else
            {
                string text = m_input.value;
                int pos = 0, ep = 0, sp = 0;
                for (int i = 0; i < m_chatContent.Count; ++i)
                {
                    ChatNode cn = m_chatContent[i];
                    ChatNode next_cn = i + 1 < m_chatContent.Count ? m_chatContent[i+1] : null;
                    string display_str = cn.GetDisplayText();
                    // 检查上一个表情文本相等
                    if(cn.m_type != ChatNode.Type.TEXT && (pos + display_str.Length <= text.Length) && text.Substring(pos, display_str.Length) == display_str)
                    {
                        ep = pos + display_str.Length;
                    }
                    // 检查上一个表情到下一个表情之间相等
                    else if (next_cn == null || pos + 1 >= text.Length)
                    {
                        ep = text.Length;
                    }
                    else
                    {
                        // Example: nodes are a text node of display "ab" and a face "#1", and the
                        // new text is "abc#1". Here ep is 3, which differs from length 2, so the
                        // text node takes "abc" and the loop stops.
                        ep = text.IndexOf(next_cn.GetDisplayText(), pos + 1);
                    }
                    if (ep >= 0)
                    {
                        if(ep - pos != display_str.Length)
                        {
                            if (cn.m_type == ChatNode.Type.TEXT)
                            {
                                cn.m_param1 = text.Substring(pos, ep - pos);
                                if(cn.m_param1.Length == 0)
                                {
									m_chatContent.Remove(cn);
                                }
                                pos = ep;
                                modify = true;
                            }
                            else
                            {
                                // The face was displaced. If its display text is gone, the node is
                                // dropped. If text now sits before it, as in "x#1" against a lone
                                // face "#1" where sp is 1, the text "x" is inserted before the
                                // face. Text found after the face is inserted after it instead.
                                sp = text.IndexOf(display_str, pos);
                                if (sp < 0)
                                {
                                    if (cn.m_type != ChatNode.Type.TEXT)
                                    {
										m_chatContent.Remove(cn);
                                    }
                                    modify = true;
                                    break;
                                }
                                ChatNode new_cn = Singleton<ChatManager>.Instance.GetTextNode("");
                                if (sp > pos)
                                {
                                    new_cn.m_param1 = text.Substring(pos, sp - pos);
									m_chatContent.Insert(i, new_cn);
                                }
                                else if (ep - sp - display_str.Length > 0)
                                {
                                    new_cn.m_param1 = text.Substring(sp + display_str.Length, ep - sp - display_str.Length);
									m_chatContent.Insert(i + 1, new_cn);
                                }
                                modify = true;
                            }
                            break;
                        }
                        else if (cn.m_type == ChatNode.Type.TEXT)
                        {
                            cn.m_param1 = text.Substring(pos, ep - pos);
                        }
                    }
                    pos += display_str.Length;
                }
                // When nothing changed but text remains past the last node, the rest becomes a new
                // text node, but only if the last node is a face.
                if (!modify && pos < text.Length)
                {
                    var node_index = m_chatContent.Count - 1;
                    if (m_chatContent[node_index].m_type != ChatNode.Type.TEXT)
                    {
                        ChatNode node = Singleton<ChatManager>.Instance.GetTextNode(text.Substring(pos));
						m_chatContent.Add(node);
                    }
                }
            }
            if(modify)
            {
                ResetInputValue();
            }
        }
        catch(Exception)
        {
        }
    }

    /// <summary>
    /// Rebuilds the input from the nodes' display texts so the field matches the corrected node
    /// list.
    /// </summary>
    private void ResetInputValue()
    {
        StringBuilder builder = Common.StringUtils.newStringBuilder;
		for (int i = 0; i < m_chatContent.Count; ++i)
        {
            builder.Append(m_chatContent[i].GetDisplayText());
        }
        m_input.value = builder.ToString();
    }

	/// <summary>
	/// Joins each node's transfer text, the form that is written into the body, as opposed to the
	/// display text used in OnInputChange.
	/// </summary>
	string GetTransferContent(List< ChatNode > msg)
	{
        string text = "";
        for(int i = 0; i < msg.Count; ++i)
        {
            text += msg[i].GetTransferText();
        }
        return text;
	}
}
