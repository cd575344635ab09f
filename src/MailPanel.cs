/*
 * Runs the mail window. Once its UI resources load, it clears the new-mail flag held by the
 * MailPanelLogic singleton. It then finds the tab toggles, the reply and close buttons and the
 * title label under Anchor/Offset, wires their clicks and fills fixed labels with localized text.
 * It opens on the receive tab and sorts the shared mail list. Per-frame work and the receive tab
 * go through a GetMailComponent on the root object, and the write tab uses a WriteMailComponent
 * fetched on demand. MailPanelLogic reaches back in through getMailComponent to push data into the
 * view.
 */
using Common;
using MFSBaseCallback;
using Network;
using Network.Messages;
using UnityEngine;

public partial class MailPanel : UIScene
{
    private GameObject m_closeButton;
    private UIToggle m_getMailToggle = null;
    private UIButton m_getMailBut = null;
    private UIToggle m_writeMailToggle = null;
    /// <summary>
    /// Attached to the root object in OnUIResLoaded; OnUpdate and the tab actions use it, so it is
    /// null until resources have loaded.
    /// </summary>
    private GetMailComponent m_getMailComponent;
    private GameObject m_reply;
    /// <summary>
    /// Title label at Anchor/Offset/typeName, rewritten with the receive or send caption whenever
    /// one of the tab buttons is clicked.
    /// </summary>
    private UILabel pageLabel;

    public UIToggle writeMailToggle
    {
        get
        {
            return m_writeMailToggle;
        }
    }

    public UIToggle getMailToggle
    {
        get
        {
            return m_getMailToggle;
        }
    }

    public GetMailComponent getMailComponent
    {
        get
        {
            return m_getMailComponent;
        }
    }

    /// <summary>
    /// Lookups come first because OpenWithGetMail needs both m_getMailToggle and
    /// m_getMailComponent, and sorting comes last.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        //邮件打开时 他的新邮件状态可以标记为false
        Singleton<MailPanelLogic>.Instance.m_isNew = false;

        // The flag is cleared first so it already reads false when the email red point is marked
        // as changed and the mail prompt is switched off.
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Email);
        Singleton<MailPanelLogic>.Instance.DealMailIcon(false);
        MainPrompt.SetPrompt(TMenuType.Mail, false);

        m_getMailComponent = UnityUtils.RequireComponent<GetMailComponent>(rootGameObject);
        Transform offSetTransform = NGUITools.FindChild(this.rootTransform, "Anchor/Offset");
        Transform menuTransform = NGUITools.FindChild(offSetTransform, "MailButton");
        m_reply = offSetTransform.Find("Get_Mail/Content/Right_Content/Reply_Button").gameObject;
        m_closeButton = offSetTransform.Find("Close_Button").gameObject;

        m_writeMailToggle = NGUITools.FindChildComponent<UIToggle>(menuTransform, "Write_Mail");
        if (m_writeMailToggle != null)
        {
            // Assigned with = rather than +=, so this replaces any click handler already set on
            // the write toggle.
            UIEventListener.Get(m_writeMailToggle.gameObject).onClick = ClickWriteBtn;
        }

        m_getMailBut = NGUITools.FindChildComponent<UIButton>(menuTransform, "Get_Mail");
        m_getMailToggle = NGUITools.FindChildComponent<UIToggle>(menuTransform, "Get_Mail");

        pageLabel = offSetTransform.Find("typeName").GetComponent<UILabel>();

        // The close, reply and receive handlers are attached only when both the close and reply
        // objects were found.
        if (m_closeButton != null && m_reply != null)
        {
            UIEventListener.Get(m_closeButton.gameObject).onClick += OnClick_CloseButton;
            UIEventListener.Get(m_reply.gameObject).onClick += OnClick_ReplyButton;
            UIEventListener.Get(m_getMailBut.gameObject).onClick += OnClick_GetMailButton;
        }

        OpenWithGetMail();

        FillArtFontLabel();
        
        //按邮件等级对邮件排序
        Singleton<MailPanelLogic>.Instance.SortMailInfo();
    }

    void FillArtFontLabel()
    {
        Transform offSetTransform = NGUITools.FindChild(this.rootTransform, "Anchor/Offset");

        // Each lookup path must match the prefab hierarchy under Anchor/Offset; the text comes
        // from localization keys, so the labels follow the active language.
        NGUITools.FindChildComponent<UILabel>(offSetTransform.transform, "BG/Title").text = Locale.TextManager.GetText_S(Locale.TextDef.A_7);
        NGUITools.FindChildComponent<UILabel>(offSetTransform.transform, "MailButton/Get_Mail/Checkmark/Label").text = Locale.TextManager.GetText_S(Locale.TextDef.mail_receiveMail_show);
        NGUITools.FindChildComponent<UILabel>(offSetTransform.transform, "MailButton/Write_Mail/Checkmark/Label").text = Locale.TextManager.GetText_S(Locale.TextDef.mail_sendMail_show);

        Transform Get_Mail = NGUITools.FindChild(offSetTransform, "Get_Mail/Content");
        Transform popPanel = NGUITools.FindChild(Get_Mail, "Left_List/Pop_Panel");
        Transform rightContent = NGUITools.FindChild(Get_Mail, "Right_Content");

        // The drop-down's value label and its first option share the K_7 text, so the button
        // starts out showing that option's caption.
        NGUITools.FindChildComponent<UILabel>(popPanel, "Show_Button/Num/Value").text = Locale.TextManager.GetText_S(Locale.TextDef.K_7);
        NGUITools.FindChildComponent<UILabel>(popPanel, "Show_Select/All/Label").text = Locale.TextManager.GetText_S(Locale.TextDef.K_7);
        NGUITools.FindChildComponent<UILabel>(popPanel, "Show_Select/System/Label").text = Locale.TextManager.GetText_S(Locale.TextDef.L_7);
        NGUITools.FindChildComponent<UILabel>(popPanel, "Show_Select/Player/Label").text = Locale.TextManager.GetText_S(Locale.TextDef.M_7);
        NGUITools.FindChildComponent<UILabel>(rightContent, "Mail_Content/Goods/Delete_Button/Label").text = Locale.TextManager.GetText_S(Locale.TextDef.mail_delete_show);       
        NGUITools.FindChildComponent<UILabel>(rightContent, "DeleteAll_Button/Label").text = Locale.TextManager.GetText_S(Locale.TextDef.mail_deleteAllRead_show);
        NGUITools.FindChildComponent<UILabel>(rightContent, "Reply_Button/Label").text = Locale.TextManager.GetText_S(Locale.TextDef.mail_reply_show);

        Transform write_Mail = NGUITools.FindChild(offSetTransform, "Write_Mail/Content/Right_Content");

        NGUITools.FindChildComponent<UILabel>(write_Mail, "Insert_Button/Label").text = Locale.TextManager.GetText_S(Locale.TextDef.mail_insert_show);
        NGUITools.FindChildComponent<UILabel>(write_Mail, "Send_Button/Label").text = Locale.TextManager.GetText_S(Locale.TextDef.mail_send_show);
    }

    void OnClick_CloseButton(GameObject go)
    {
    }

    public override void OnUpdate()
    {
        // Forwards the scene's per-frame update to the receive component, which exists only after
        // OnUIResLoaded has run.
        m_getMailComponent.UpdateComponent();
    }

    void CloseMailPanel()
    {
        UIManager.Instance.CloseScene(this, true);
    }

    public void OpenWriteWithName(string name)
    {
    }

    public void OpenWithGetMail()
    {
        // Marks the receive tab as active at start and then initializes its component.
        m_getMailToggle.startsActive = true;
        InitComponent();
    }

    public void InitComponent()
    {
        m_getMailComponent.InitComponent();
    }

    #region 数据收发

    void OnClick_GetMailButton(GameObject go)
    {
        pageLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.mail_receiveMail_show);
        getMailComponent.FromGet();
    }

    void ClickWriteBtn(GameObject go)
    {
        pageLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.mail_sendMail_show);
        // RequireComponent reuses the WriteMailComponent on the root if present and adds one
        // otherwise; InitComponent is called again on every click.
        UnityUtils.RequireComponent<WriteMailComponent>(rootGameObject).InitComponent();
    }

    void OnClick_ReplyButton(GameObject go)
    {
        MailInfoEx mailIF = m_getMailComponent.selecetMailInfo;
        // The write tab is turned on only when a mail is selected and that mail has a non-empty
        // sender name.
        if(mailIF!=null && !string.IsNullOrEmpty(mailIF.m_mailInfo.m_senderName))
        {
            writeMailToggle.value = true;
        }
    }

    #endregion
}
