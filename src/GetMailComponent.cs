using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network;
using Network.Messages;

/// <summary>
/// The received-mail page of the mail screen: a row per mail (title, sender, read and attachment
/// marks; the pop-up lists all mails, the system's or the players'), and the selected mail's content with its attachments. Selecting a mail reads it
/// (asking the server when its content is not cached); the take button takes its attachments,
/// the lock button keeps it from deletion, Delete deletes it and "Delete read" deletes every read
/// mail with nothing left to take.
/// </summary>
public class GetMailComponent : MonoBehaviour
{
    private readonly List<MailInfoEx> m_mails = new List<MailInfoEx>();
    private MailInfoEx m_selected;
    private Transform m_grid;
    private GameObject m_template;
    private Transform m_content;
    /// <summary>The mails listed: 0 all, 1 the system's, 2 the players'.</summary>
    private int m_filter;

    /// <summary>True while "take all" runs, so a mail emptied by it is not offered for deletion one by one.</summary>
    public bool revcieAll;

    public MailInfoEx selecetMailInfo
    {
        get { return m_selected; }
    }

    /// <summary>How many mails the page lists.</summary>
    public int Count
    {
        get { return m_mails.Count; }
    }

    public void InitComponent()
    {
        Transform page = transform.Find("Anchor/Offset/Get_Mail");
        if (page == null) page = transform;
        m_grid = page.Find("Content/Left_Content/Grid");
        Transform template = page.Find("Content/Left_Content/Item");
        if (template != null)
        {
            m_template = template.gameObject;
            m_template.SetActive(false);
        }
        // The list's pop-up picks which mails it shows: all, the system's or the players'.
        Transform pop = page.Find("Content/Left_List/Pop_Panel");
        if (pop != null && pop.Find("Show_Select") != null)
        {
            GameObject select = pop.Find("Show_Select").gameObject;
            select.SetActive(false);
            Transform show = pop.Find("Show_Button");
            if (show != null) UIEventListener.Get(show.gameObject).onClick = delegate { select.SetActive(!select.activeSelf); };
            string[] choices = { "All", "System", "Player" };
            for (int i = 0; i < choices.Length; ++i)
            {
                int filter = i;
                Transform choice = select.transform.Find(choices[i]);
                if (choice == null) continue;
                UIEventListener.Get(choice.gameObject).onClick = delegate
                {
                    m_filter = filter;
                    select.SetActive(false);
                    UILabel value = pop.Find("Show_Button/Num/Value") == null ? null : pop.Find("Show_Button/Num/Value").GetComponent<UILabel>();
                    UILabel label = choice.Find("Label") == null ? null : choice.Find("Label").GetComponent<UILabel>();
                    if (value != null && label != null) value.text = label.text;
                    ReArrangement();
                };
            }
        }
        m_content = page.Find("Content/Right_Content");
        if (m_content != null)
        {
            Transform take = m_content.Find("Get_Button");
            if (take != null) UIEventListener.Get(take.gameObject).onClick = delegate { TakeAll(); };
            // The delete button is the one MailPanel labels, beside the mail's goods.
            Transform del = m_content.Find("Mail_Content/Goods/Delete_Button");
            if (del != null) UIEventListener.Get(del.gameObject).onClick = delegate { ConfirmForDel(); };
            Transform delRead = m_content.Find("DeleteAll_Button");
            if (delRead != null) UIEventListener.Get(delRead.gameObject).onClick = delegate { ConfirmForDelRead(); };
            Transform lockBtn = m_content.Find("Lock_Button");
            if (lockBtn != null) UIEventListener.Get(lockBtn.gameObject).onClick = delegate { ToggleLock(); };
        }
        FromGet();
    }

    /// <summary>Lists the mails MailPanelLogic holds.</summary>
    public void FromGet()
    {
        m_mails.Clear();
        List<MailInfo> infos = Singleton<MailPanelLogic>.Instance.mailInfo;
        if (infos != null)
        {
            Singleton<MailPanelLogic>.Instance.SortMailInfo(); // unread and newest first, as MailPanel orders them
            AddMail(infos, true);
        }
        else
        {
            ReArrangement();
        }
    }

    /// <summary>Adds mails to the list (replace: the list is built again from them).</summary>
    public void AddMail(List<MailInfo> infos, bool replace)
    {
        if (replace)
        {
            m_mails.Clear();
        }
        foreach (MailInfo info in infos)
        {
            if (info == null || m_mails.Exists(m => m.m_mailInfo.m_mailID == info.m_mailID)) continue;
            MailInfoEx ex = new MailInfoEx();
            ex.m_mailInfo = info;
            ex.m_mailDetail = Singleton<MailPanelLogic>.Instance.SeekCacheMail(info.m_mailID);
            m_mails.Add(ex);
        }
        if (!replace)
        {
            m_mails.Sort(NewerFirst); // a mail come while the box is open takes its place, as a new opening lists it
        }
        // The mail shown is the list's new entry of its id, so the answers about it (lock, taken goods) reach the screen.
        MailInfoEx shown = m_selected == null ? null : m_mails.Find(m => m.m_mailInfo.m_mailID == m_selected.m_mailInfo.m_mailID);
        if (shown != null)
        {
            if (shown.m_mailDetail == null) shown.m_mailDetail = m_selected.m_mailDetail;
            m_selected = shown;
        }
        ReArrangement();
    }

    /// <summary>MailPanelLogic's order: unread first and newest first; among read, with attachments first.</summary>
    private static int NewerFirst(MailInfoEx x, MailInfoEx y)
    {
        MailInfo a = x.m_mailInfo, b = y.m_mailInfo;
        bool ra = a.m_mailReadTime != 0, rb = b.m_mailReadTime != 0;
        if (ra != rb) return ra ? 1 : -1;
        if (ra && a.m_ishaveAttach != b.m_ishaveAttach) return a.m_ishaveAttach ? -1 : 1;
        return b.m_mailSendTime.CompareTo(a.m_mailSendTime);
    }

    public void UpdateComponent()
    {
    }

    /// <summary>Draws the mail rows again.</summary>
    public void ReArrangement()
    {
        if (m_grid == null || m_template == null)
        {
            return;
        }
        for (int i = m_grid.childCount - 1; i >= 0; --i)
        {
            Destroy(m_grid.GetChild(i).gameObject);
        }
        foreach (MailInfoEx mail in m_mails)
        {
            MailInfoEx m = mail;
            bool fromSystem = string.IsNullOrEmpty(m.m_mailInfo.m_senderName);
            if ((m_filter == 1 && !fromSystem) || (m_filter == 2 && fromSystem)) continue;
            GameObject go = NGUITools.AddChild(m_grid.gameObject, m_template);
            go.SetActive(true);
            go.name = m.m_mailInfo.m_mailID.ToString();
            SetLabel(go.transform, "Title", m.m_mailInfo.m_mailTitle);
            // An empty sender is the system, named as MailItemComponent.WriteTitle names it.
            SetLabel(go.transform, "Sender", m.m_mailInfo.m_senderName == "" ? Locale.TextManager.GetText_S(Locale.TextDef.CnTextLuckyCoinSystem) : m.m_mailInfo.m_senderName);
            SetActive(go.transform, "Unread", m.m_mailInfo.m_mailReadTime == 0);
            SetActive(go.transform, "Attach", m.m_mailInfo.m_ishaveAttach);
            UIEventListener.Get(go).onClick = delegate { Select(m); };
        }
        UIGrid grid = m_grid.GetComponent<UIGrid>();
        if (grid != null) grid.Reposition();
        ShowButtons();
    }

    /// <summary>
    /// The content side's buttons show what they can act on: a mail's (take, lock, delete, reply)
    /// while a mail is shown, Reply only on a mail with a sender (MailPanel's Reply takes no other),
    /// "Delete read" while the box holds mails.
    /// </summary>
    private void ShowButtons()
    {
        if (m_content == null)
        {
            return;
        }
        bool shown = m_selected != null && m_selected.m_mailDetail != null;
        string[] mailParts = { "Get_Button", "Lock_Button", "Mail_Content", "Reply_Button", "RemainDayName" };
        foreach (string part in mailParts)
        {
            SetActive(m_content, part, shown);
        }
        SetActive(m_content, "Reply_Button", shown && !string.IsNullOrEmpty(m_selected.m_mailInfo.m_senderName));
        SetActive(m_content, "DeleteAll_Button", m_mails.Count > 0);
    }

    public void ReSetGridPanelToStarPos()
    {
        UIScrollView scroll = m_grid == null ? null : m_grid.GetComponentInParent<UIScrollView>();
        if (scroll != null) scroll.ResetPosition();
    }

    private void Select(MailInfoEx mail)
    {
        m_selected = mail;
        if (mail.m_mailDetail != null)
        {
            ShowContent(mail.m_mailDetail);
            return;
        }
        U2GS_ReadMail_Request msg = new U2GS_ReadMail_Request();
        msg.m_mailID = mail.m_mailInfo.m_mailID;
        Networker.Instance.SendMessage(msg);
    }

    /// <summary>The server sent a mail's content; it shows when that mail is selected.</summary>
    public void WriteMailContent(MailDetail detail)
    {
        if (detail == null)
        {
            return;
        }
        MailInfoEx mail = m_mails.Find(m => m.m_mailInfo.m_mailID == detail.m_mailID);
        if (mail != null)
        {
            mail.m_mailDetail = detail;
        }
        if (m_selected != null && m_selected.m_mailInfo.m_mailID == detail.m_mailID)
        {
            ShowContent(detail);
        }
    }

    /// <summary>A mail was read: its unread mark goes.</summary>
    public void ReadMailNumOp(MailInfo info)
    {
        if (info != null && info.m_mailReadTime == 0)
        {
            info.m_mailReadTime = (uint)GameTime.GetCurServeTime;
        }
        ReArrangement();
    }

    private void ShowContent(MailDetail detail)
    {
        if (m_content == null)
        {
            return;
        }
        SetLabel(m_content, "Text", detail.m_mailContent);
        SetLabel(m_content, "RemainDay", detail.m_remainDay.ToString());
        Transform items = m_content.Find("Items");
        if (items != null)
        {
            for (int i = items.childCount - 1; i >= 0; --i)
            {
                Destroy(items.GetChild(i).gameObject);
            }
            if (detail.m_coinList != null)
            {
                foreach (MailCoin coin in detail.m_coinList)
                {
                    GameObject cell = new GameObject("Coin" + coin.m_coinType);
                    cell.transform.parent = items;
                    cell.transform.localScale = Vector3.one;
                    ItemSet.SetWealthyItem(cell, (WealthType)coin.m_coinType, coin.m_coinNum);
                }
            }
            if (detail.m_itemList != null)
            {
                foreach (MailItem item in detail.m_itemList)
                {
                    GameObject cell = new GameObject("Item" + item.m_itemUID);
                    cell.transform.parent = items;
                    cell.transform.localScale = Vector3.one;
                    // Ids below 30000 are items; 30000 to 99999 are equipment pieces; 100000 and up
                    // are runes. A tap shows the attachment's tip; a rune's or a piece's cell shows its
                    // count as an item's does (above 1).
                    GameObject box = null;
                    if (item.m_itemID < 30000)
                    {
                        ItemSet.SetTipsItem(cell, item.m_itemID, item.m_itemCount, false);
                    }
                    else if (item.m_itemID >= 100000)
                    {
                        Database.Cfgrune rune = Database.Cfgrune.Get(item.m_itemID);
                        box = ItemSet.SetRune(cell, item.m_itemID, true, false, rune == null ? 0 : rune.quality);
                    }
                    else
                    {
                        Database.Cfgequipment equip = Database.Cfgequipment.GetFromDict(item.m_itemID);
                        box = ItemSet.SetEquip(cell, item.m_itemID, true, false, equip == null ? 0 : equip.QualityType, true);
                    }
                    UILabel num = box == null ? null : ItemManagement.GetItemNum(box.transform);
                    if (num != null && item.m_itemCount > 1) { num.enabled = true; num.text = item.m_itemCount.ToString(); }
                }
            }
            UIGrid grid = items.GetComponent<UIGrid>();
            if (grid != null) grid.Reposition();
        }
        ChangeLockButton(detail.m_mailID, detail.m_isLocked);
        ShowButtons();
    }

    private void TakeAll()
    {
        if (m_selected == null)
        {
            return;
        }
        revcieAll = true;
        U2GS_GetMailItem_Request msg = new U2GS_GetMailItem_Request();
        msg.m_mailID = m_selected.m_mailInfo.m_mailID;
        msg.m_itemUID = 0;
        Networker.Instance.SendMessage(msg);
    }

    private void ToggleLock()
    {
        if (m_selected == null || m_selected.m_mailDetail == null)
        {
            return;
        }
        U2GS_LockMail_Request msg = new U2GS_LockMail_Request();
        msg.m_mailID = m_selected.m_mailInfo.m_mailID;
        msg.m_isLock = !m_selected.m_mailDetail.m_isLocked;
        Networker.Instance.SendMessage(msg);
    }

    /// <summary>Shows whether the mail is locked.</summary>
    public void ChangeLockButton(ulong mailID, bool isLock)
    {
        MailInfoEx mail = m_mails.Find(m => m.m_mailInfo.m_mailID == mailID);
        if (mail != null && mail.m_mailDetail != null)
        {
            mail.m_mailDetail.m_isLocked = isLock;
        }
        if (m_content != null && m_selected == mail)
        {
            SetActive(m_content, "Lock_Button/Locked", isLock);
        }
    }

    /// <summary>An attachment was taken.</summary>
    public void DeleteMailItem(ulong mailID, ulong itemUID)
    {
        MailInfoEx mail = m_mails.Find(m => m.m_mailInfo.m_mailID == mailID);
        if (mail == null || mail.m_mailDetail == null || mail.m_mailDetail.m_itemList == null)
        {
            return;
        }
        mail.m_mailDetail.m_itemList.RemoveAll(i => i.m_itemUID == itemUID);
        if (m_selected == mail) ShowContent(mail.m_mailDetail);
    }

    /// <summary>The coins of a mail were taken.</summary>
    public void DeleteMailIcon(ulong mailID)
    {
        MailInfoEx mail = m_mails.Find(m => m.m_mailInfo.m_mailID == mailID);
        if (mail != null && mail.m_mailDetail != null)
        {
            if (mail.m_mailDetail.m_coinList != null) mail.m_mailDetail.m_coinList.Clear();
            if (m_selected == mail) ShowContent(mail.m_mailDetail);
        }
    }

    /// <summary>Whether a mail has neither attachments nor coins left.</summary>
    public bool isMailGoodsClear(ulong mailID)
    {
        MailInfoEx mail = m_mails.Find(m => m.m_mailInfo.m_mailID == mailID);
        if (mail == null || mail.m_mailDetail == null)
        {
            return mail != null && !mail.m_mailInfo.m_ishaveAttach;
        }
        MailDetail d = mail.m_mailDetail;
        return (d.m_itemList == null || d.m_itemList.Count == 0) && (d.m_coinList == null || d.m_coinList.Count == 0);
    }

    /// <summary>Offers to delete the selected mail (its attachments being taken).</summary>
    public void ConfirmForDel()
    {
        if (m_selected == null)
        {
            return;
        }
        Singleton<MailPanelLogic>.Instance.DelMailLock(new List<ulong> { m_selected.m_mailInfo.m_mailID });
    }

    /// <summary>Offers to delete every read, unlocked mail whose attachments are taken.</summary>
    private void ConfirmForDelRead()
    {
        List<ulong> ids = new List<ulong>();
        foreach (MailInfoEx mail in m_mails)
        {
            bool read = mail.m_mailInfo.m_mailReadTime != 0 || mail.m_mailDetail != null;
            bool locked = mail.m_mailDetail != null && mail.m_mailDetail.m_isLocked;
            if (read && !locked && isMailGoodsClear(mail.m_mailInfo.m_mailID))
            {
                ids.Add(mail.m_mailInfo.m_mailID);
            }
        }
        if (ids.Count > 0)
        {
            Singleton<MailPanelLogic>.Instance.DelMailLock(ids);
        }
    }

    /// <summary>A mail was deleted; when it was the one shown, its content goes with it.</summary>
    public void DeleteMailInfo(ulong mailID)
    {
        m_mails.RemoveAll(m => m.m_mailInfo.m_mailID == mailID);
        if (m_selected != null && m_selected.m_mailInfo.m_mailID == mailID)
        {
            m_selected = null;
            ClearContent();
        }
    }

    /// <summary>Empties the content side, as it is before a mail is selected.</summary>
    private void ClearContent()
    {
        if (m_content == null)
        {
            return;
        }
        SetLabel(m_content, "Text", string.Empty);
        SetLabel(m_content, "RemainDay", string.Empty);
        Transform items = m_content.Find("Items");
        if (items != null)
        {
            for (int i = items.childCount - 1; i >= 0; --i)
            {
                Destroy(items.GetChild(i).gameObject);
            }
        }
        ShowButtons();
    }

    private static void SetLabel(Transform parent, string path, string text)
    {
        Transform t = parent.Find(path);
        UILabel label = t == null ? null : t.GetComponent<UILabel>();
        if (label != null) label.text = text ?? string.Empty;
    }

    private static void SetActive(Transform parent, string path, bool active)
    {
        Transform t = parent.Find(path);
        if (t != null) t.gameObject.SetActive(active);
    }
}
