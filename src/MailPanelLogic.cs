/*
 * Keeps the client-side mail state: a list of mail headers (MailInfo) and a small cache of opened
 * mail bodies (MailDetail), both fed by server messages bound in Initialize and released in
 * Uninitialize. Each handler first updates these lists and then, when FriendsManager returns an
 * open MailPanel, pushes the same change into its GetMailComponent, so the lists are kept current
 * even when no window is open. Tick, called with the frame delta, counts down days left on cached
 * bodies once per midnight hour and drops the whole body cache after m_mailCacheTime seconds.
 * ClearData empties both lists on either login transition.
 */
using Network;
using System;
using System.Collections.Generic;
using Network.Messages;
using Locale;
using MFSBaseCallback;
using Cfp.UI.Logic;

//职责：
//邮件容器：保存服务器发来的邮件信息，并对它进行维护
//提供对邮件信息的查找方法（根据邮件ID或者是邮件在容器中的索引等）
//对协议的反应应该在这个类，而不是在其他的邮件相关类

public partial class MailPanelLogic : Singleton<MailPanelLogic>
{ 
    //Member
    private List<MailInfo> m_mailInfo = new List<MailInfo>();		//邮件信息容器
    private List<MailDetail> m_mailContent = new List<MailDetail>();//邮件详情容器
    private int m_mailCacheTime = 600 ;                             //邮件容器的最大持续时间(秒)
    private int m_maxMailNum = 6;                                   //邮件容器的最大长度
    private bool m_mark = true;                                      //用来判断凌晨的标志
    private int m_maxReadMailNum = 50;                              //邮件阅读列表的最多邮件个数
    private bool m_isHandleMail = true;                           //判断邮件是否需要处理
    /// <summary>
    /// Seconds counted while the body cache is non-empty; -1 means counting has stopped after a
    /// clear, until SetReadMailTime sets it back to 0.
    /// </summary>
    private float m_countReadTime = 0.0f;

    /// <summary>
    /// Raised when an arriving header is unread, cleared by ClearData and by MailPanel on load;
    /// UpdateRedPoint returns it.
    /// </summary>
    public bool m_isNew = false;
    //Property
	public int maxReadMailNum{get{return m_maxReadMailNum;}}
    public List<MailInfo> mailInfo
    {
        get
        {
            return m_mailInfo;
        }
    }
    public List<MailDetail> mailContent
    {
        get { return m_mailContent; }
    }
    //Method
    private NetMessageReg m_msgReg;

    public override void Initialize()
    {
        base.Initialize();
        // Each binding turns one server message into a call below; GS2U_DeleteMail may carry
        // several IDs, and each one goes through DeleteMailAck in turn.
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_MailInfo>(msg => { if (msg.m_mailInfo != null) GetMaiInfo(msg.m_mailInfo); }),
            NetMessageReg.Bind<GS2U_Mail>(msg => GetMaiContent(msg.m_mailDetail)),
            NetMessageReg.Bind<GS2U_DelMailItem>(msg => GetMailItem(msg.m_mailID, msg.m_itemUID)),
            NetMessageReg.Bind<GS2U_DelMailCoin>(msg => GetMailIcon(msg.m_mailID)),
            NetMessageReg.Bind<GS2U_GetMailItemAll>(OnGetMailItemAll),
            NetMessageReg.Bind<GS2U_LockMail>(msg => ChangeMailLock(msg.m_mailID, true)),
            NetMessageReg.Bind<GS2U_UnlockMail>(msg => ChangeMailLock(msg.m_mailID, false)),
            NetMessageReg.Bind<GS2U_DeleteMail>(msg => { if (msg.m_mailIDs != null) msg.m_mailIDs.ForEach(DeleteMailAck); }),
            NetMessageReg.Bind<GS2U_SendMailAck>(OnSendMailAck));
    }

    public override void Uninitialize()
    {
        // The null check lets Uninitialize run twice, or before Initialize, without touching a
        // disposed registration.
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        base.Uninitialize();
    }

    /// <summary>Every attachment of a mail was taken: its coins, then its items one by one.</summary>
    void OnGetMailItemAll(GS2U_GetMailItemAll msg)
    {
        MailDetail md = SeekCacheMail(msg.m_mailID);
        if (md == null)
        {
            return;
        }
        // Coins are handled first, then each item through the same path as a single-item message.
        if (md.m_coinList != null && md.m_coinList.Count > 0)
        {
            GetMailIcon(msg.m_mailID);
        }
        if (md.m_itemList != null)
        {
            // ToArray takes a snapshot because GetMailItem removes the item from md.m_itemList;
            // iterating the live list while removing would throw InvalidOperationException.
            foreach (MailItem item in md.m_itemList.ToArray())
            {
                GetMailItem(msg.m_mailID, item.m_itemUID);
            }
        }
    }

    void OnSendMailAck(GS2U_SendMailAck msg)
    {
        AckForSendMail(msg.m_isSuccess, msg.m_toRoleName);
        MailPanel mailP = FriendsManager.Instance.GetMail();
        // The send result reaches the write component only if a mail window is open and has a
        // WriteMailComponent.
        WriteMailComponent write = mailP == null ? null : mailP.GetComponent<WriteMailComponent>();
        if (write != null)
        {
            write.SendMailTip(msg.m_isSuccess, msg.m_toRoleName);
        }
    }

    public void BackToLoginClearData()
    { 
        ClearData();  
    }

    public void EnterToLoginInitData()
    {
        ClearData();
    }

    void ClearData()
    {
        // The lists are emptied in place, so anyone holding the current lists from mailInfo or
        // mailContent sees them cleared.
        m_mailInfo.Clear();
        m_mailContent.Clear();
        m_isNew = false;
    }

    public void DealMailIcon(bool isShow)
    {
        MainPanel mainPanel = SinglePanelMgr.Instance.TryGetMainPanel();
        if (mainPanel != null)
        {
            UnityEngine.Transform mailIcon = mainPanel._rootTransform.Find("Right/NewMail");
            if (mailIcon != null)
            {
            }
        }

    }

    public void GetMaiInfo(List<MailInfo> mailInfoList)
    {
        for (int i = 0 ; i < mailInfoList.Count; i++)
        {
            // One unread header (read time 0) is enough: prompt, chat notice, sound, red point and
            // m_isNew are raised once and the loop stops.
            if (mailInfoList[i].m_mailReadTime == 0)
            {
                MainPrompt.SetPrompt(TMenuType.Mail, true, 0);
                Singleton<ChatManager>.Instance.SystemMsg(TextManager.GetText_S(TextDef.mail_newTip));
                EventSound.play(EventSound.TEvent.NewMail, false);
                DealMailIcon(true);
                m_isNew = true;
                Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Email);
                break;
            }
        }
        // Runs before the merge, so its limit check sees the old header count and only the new
        // batch is pushed into the open window.
        ReadMailInMaxNum(mailInfoList);
        if (m_mailInfo != null)
        {
            // Merge: the incoming list becomes the stored list and keeps its order, and old
            // headers are appended only when their ID is absent, so a resent ID replaces its old
            // entry. Example: old [A, B], new [B2, C] with B2 sharing B's ID gives [B2, C, A]. The
            // caller's list object is kept and grown.
            for (int i = 0; i < m_mailInfo.Count; i++)
            {
                if (!CheckIDRepeat(mailInfoList, m_mailInfo[i].m_mailID))
                {
                    mailInfoList.Add(m_mailInfo[i]);
                }
            }
            m_mailInfo = mailInfoList;
            return;
        }
        m_mailInfo = mailInfoList;
    }

    public void SortMailInfo()
    {
        if (m_mailInfo != null)
        {
            // Sorts in place with SortMail; List.Sort is not stable, so mails that compare equal
            // may change places.
            m_mailInfo.Sort(SortMail);
        }
    }

    /// <summary>
    /// Orders unread before read; among unread, newest send time first. Among read, mails with
    /// attachments come first, then newest first. Equal send times return 0.
    /// </summary>
    int SortMail(MailInfo x, MailInfo y)
    {
        // Example: an unread x sent at 200 against a read y with an attachment gives -1 from the
        // unread test before attachments matter; two read mails without attachments sent at 100
        // and 300 give 1, so the later one comes first. A null on either side returns 0.
        int k = 0;
        if (x != null && y != null)
        {
            if(x.m_mailReadTime == 0 && y.m_mailReadTime == 0)
            {
                if(x.m_mailSendTime > y.m_mailSendTime)
                {
                    k = -1;
                }
                else if (x.m_mailSendTime < y.m_mailSendTime)
                {
                    k = 1;
                }
            }
            else if (x.m_mailReadTime == 0 && y.m_mailReadTime != 0)
            {
                k = -1;
            }
            else if (x.m_mailReadTime != 0 && y.m_mailReadTime == 0)
            {
                k = 1;
            }
            else if (x.m_ishaveAttach == true && y.m_ishaveAttach == true)
            {
                if (x.m_mailSendTime > y.m_mailSendTime)
                {
                    k = -1;
                }
                else if (x.m_mailSendTime < y.m_mailSendTime)
                {
                    k = 1;
                }
            }
            else if (x.m_ishaveAttach == false && y.m_ishaveAttach == true)
            {
                k = 1;
            }
            else if (x.m_ishaveAttach == true && y.m_ishaveAttach == false)
            {
                k = -1;
            }
            else
            {
                if (x.m_mailSendTime > y.m_mailSendTime)
                {
                    k = -1;
                }
                else if (x.m_mailSendTime < y.m_mailSendTime)
                {
                    k = 1;
                }
            }
        }
        return k;
    }

    bool CheckIDRepeat(List<MailInfo> mailInfoList, UInt64 mailID)
    {
        // Linear scan, so the merge in GetMaiInfo compares every old header against the whole new
        // list.
        for (int i = 0; i < mailInfoList.Count; i++)
        {
            if (mailInfoList[i].m_mailID == mailID)
            {
                return true;
            }
        }
        return false;
    }

    private void ReadMailInMaxNum(List<MailInfo> mailInfoList)
    {
        // Nothing is pushed to the open window once m_maxReadMailNum (50) headers are already
        // stored.
        if (IsAlreadyReachMaxNum())
        {
            return;
        }
        if (IsSumLessThanMaxNum(mailInfoList.Count))
        {
            MailPanel mail = FriendsManager.Instance.GetMail();
            if (mail != null)
            {
                mail.getMailComponent.AddMail(mailInfoList, false);
            }
        }
        else
        {
            MailPanel mail = FriendsManager.Instance.GetMail();
            if (mail != null)
            {
                // Only the room left is taken, from the end of the batch. Example: 45 stored, 10
                // arriving, limit 50: room is 5, so GetRange(5, 5) passes the last five entries.
                mail.getMailComponent.AddMail(mailInfoList.GetRange(mailInfoList.Count - (m_maxReadMailNum - m_mailInfo.Count), m_maxReadMailNum - m_mailInfo.Count), false);
            }
        }
    }

    bool IsAlreadyReachMaxNum()
    {
        if (m_mailInfo != null && m_mailInfo.Count >= m_maxReadMailNum)
        {
            return true;
        }
        return false;
    }

    bool IsSumLessThanMaxNum(int newCount)
    {
        if (m_mailInfo != null)
        {
            // The limit is inclusive: 40 stored plus 10 new still counts as within it.
            return m_mailInfo.Count + newCount <= m_maxReadMailNum;
        }
        else
        {
            return newCount <= m_maxReadMailNum;
        }
    }

    /*
     * 用于：
     * 1、当删除邮件时
     */
    public bool DeleteMailInfo(UInt64 mailID)
    {
        // Removes only the header; DeleteMailAck also drops the cached body and the window row.
        MailInfo mailInfo = FindMailInfo(mailID);
        if (mailInfo != null)
        {
            m_mailInfo.Remove(mailInfo);
            return true;
        }
        return false;
    }

    public void DeleteMailAck(UInt64 delMailID)
    {
        // Order: header, cached body, then the window's row, after which ReArrangement lays out
        // the rows that remain.
        DeleteMailInfo(delMailID);
        DeleteMailCacheContent(delMailID);
        MailPanel mailP = FriendsManager.Instance.GetMail();
        if (mailP != null)
        {
            mailP.getMailComponent.DeleteMailInfo(delMailID);
            mailP.getMailComponent.ReArrangement();
            float delayTime = 0.1f;
            // After 0.1 seconds the grid is moved back to its start position; the closure checks
            // mailP again before using it.
            TimerUtil.SetTimeOut(delayTime, delegate() { if (mailP != null) 
            { 
                mailP.getMailComponent.ReSetGridPanelToStarPos(); 
            } 
            });
        }
    }

    public void GetMailItem(UInt64 mailID, UInt64 itemUID)
    {
        MailDetail md = SeekCacheMail(mailID);
        if (md != null)
        {
            // Only the first item with a matching UID is removed, then the loop breaks.
            List<MailItem> mi = md.m_itemList;
            for (int i = 0; i < mi.Count; i++)
            {
                if (mi[i].m_itemUID == itemUID)
                {
                    mi.RemoveAt(i);
					MailPanel m = FriendsManager.Instance.GetMail();
                    if(m != null)
                    {
                        GetMailComponent mc = m.getMailComponent;
                        mc.DeleteMailItem(mailID, itemUID);
                        // When the mail's last goods are gone, a single take leads to
                        // ConfirmForDel; while revcieAll is set the flag is reset instead and no
                        // confirmation is asked.
                        if(mc != null && mc.isMailGoodsClear(mailID))
                        {
                            if(mc.revcieAll == false)
                                mc.ConfirmForDel();
                            else
                            {
							    //直接删除邮件不需要比价
								mc.revcieAll = false;
                            }
                        }
                    }
                    break;
                }
            }
        }
		else
        {
            MailPanel m = FriendsManager.Instance.GetMail();
            if (m != null)
            {
                GetMailComponent mc = m.getMailComponent;
                if (mc != null && mc.isMailGoodsClear(mailID))
                {
                }
			}
		}
    }

    public void GetMailIcon(UInt64 mailID)
    {
        MailDetail md = SeekCacheMail(mailID);
        if (md != null)
        {
            List<MailCoin> mc = md.m_coinList;
            if (mc != null)
            {
                // Coins go as a whole by setting the list to null; the window still removes its
                // coin display even when the body is not cached.
                if (mc.Count > 0)
                {
                    md.m_coinList = null;
                }
            }
        }
        MailPanel m = FriendsManager.Instance.GetMail();
        if (m != null)
        {
            GetMailComponent mc = m.getMailComponent;
            if (mc != null)
            {
                mc.DeleteMailIcon(mailID);
                if (mc.isMailGoodsClear(mailID))
                {
                    mc.ConfirmForDel();
                }
            }
        }
    }

    public void ChangeMailLock(UInt64 mailID, bool isLock)
    {
        // The cached lock flag changes only if the body is still cached; the window's lock button
        // is updated either way.
        MailDetail md = SeekCacheMail(mailID);
        if (md != null)
        {
            md.m_isLocked = isLock;
        }
        MailPanel mailP = FriendsManager.Instance.GetMail();
        if (mailP != null)
        {
            mailP.getMailComponent.ChangeLockButton(mailID, isLock);
        }
    }

    public void DelMailLock(List<UInt64> mailIDs)
    {
        MailPanel mailP = FriendsManager.Instance.GetMail();
        if (mailP != null)
        {
            // Cancel has no action; only confirming sends U2GS_GetDeleteMails with the given IDs,
            // and the local lists are not changed here.
            ButtonInformation cancelButton = new ButtonInformation();
            cancelButton.buttonName = Locale.TextManager.Instance.GetTextCancel();
            cancelButton.buttonFunc = null;

            ButtonInformation confirmButton = new ButtonInformation();
            confirmButton.buttonName = Locale.TextManager.Instance.GetTextConfirm();
            confirmButton.buttonFunc +=
               () =>
               {
                   U2GS_GetDeleteMails delMails = new U2GS_GetDeleteMails();
                   delMails.m_mailIDs = mailIDs;
                   Network.Networker.Instance.SendMessage(delMails);
               };

            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, Locale.TextManager.Instance.GetText(TextDef.C_7), confirmButton, cancelButton, 0, MsgPriority.Low, true, true);
        }
    }

    public void AckForSendMail(bool isOk, string receiverName)
    {
    }
	
	public bool CheckMailItem(MailDetail mailDetail)
    {
        // Returns false for a null detail or any item whose count is zero or less; a detail with
        // no items, or a null item list, counts as valid.
        bool isValid = false;
        if(mailDetail != null)
        {
			if( mailDetail.m_itemList != null && mailDetail.m_itemList.Count >0 )
			{
				for (int i = 0; i < mailDetail.m_itemList.Count; i++)
				{
					if (mailDetail.m_itemList[i].m_itemNumber <= 0)
					{
						return isValid;
					}
				}
			}
			
			isValid = true;
        }
		return isValid;
    }
	
    public void GetMaiContent(MailDetail mailDetail)
    {
        // With m_maxMailNum 6 the oldest entry goes only when more than six are held, so the cache
        // settles at seven: at 7 one is removed and the new one brings it back to 7.
        if (!m_mailContent.Contains(mailDetail))
        {
            if (m_mailContent.Count > m_maxMailNum)
            {
                m_mailContent.RemoveAt(0);
            }
            m_mailContent.Add(mailDetail);
        }
        // The read state changes even with no window open; the window's unread count is adjusted
        // only on the first read, when ChangeMailReadState returns true.
        bool ChangeReadOne = ChangeMailReadState(mailDetail.m_mailID);
        MailPanel mailP = FriendsManager.Instance.GetMail();
        if (mailP != null)
        {
            mailP.getMailComponent.WriteMailContent(mailDetail);
            if (ChangeReadOne == true)
            {
                mailP.getMailComponent.ReadMailNumOp(FindMailInfo(mailDetail.m_mailID));
            }
        }
    }
    //每次打开邮件详情的时候，检测mail的阅读状态，将阅读的邮件标记为已读
//服务器邮件详情这组协议不会通知频繁改变阅读状态的通知，因此由客户端标记，比如阅读一封邮件，获取邮件池的状态，显示是否是新邮件
    bool ChangeMailReadState(UInt64 mailID)
    {
        // Writes 1 as a non-zero read time, so SortMail and GetMaiInfo treat the mail as read;
        // returns true only for the change from 0.
        bool isReadFlag = false;
        MailInfo mailIF = FindMailInfo(mailID);
        if (mailIF != null)
        {
            if (mailIF.m_mailReadTime == 0)
            {
                isReadFlag = true;
            }
            mailIF.m_mailReadTime = 1;
        }
        return isReadFlag;
    }

    public MailInfo FindMailInfo(UInt64 mailID)
    {
        if (m_mailInfo != null)
        {
            for (int i = 0; i < m_mailInfo.Count; i++)
            {
                if (m_mailInfo[i].m_mailID == mailID)
                {
                    return m_mailInfo[i];
                }
            }
        }
        return null;
    }

    public void Tick(float deltaTime)
    {
        // m_mark makes the day countdown run once per midnight hour: it is cleared on the first
        // tick in hour 0 and set again on any tick in another hour. DateTime.Now follows the
        // device's local clock.
        if (DateTime.Now.Hour == 0)
        {
            if (m_mark == true)
            {
                m_mark = false;
                if (m_mailContent != null)
                {
                    // Walks the cache from the end: a body with more than one day left is
                    // decremented, and the first with one day or less is removed with its header
                    // and window row. The loop then ends, so lower-indexed entries are left as
                    // they are on that pass.
                    for (int i = m_mailContent.Count - 1; i >= 0; i--)
                    {
                        if (m_mailContent[i].m_remainDay > 1)
                        {
                            m_mailContent[i].m_remainDay--;
                        }
                        else
                        {
                            if (m_mailInfo != null && m_mailInfo.Count > 0)
                            {
                                for (int k = m_mailInfo.Count - 1; k >= 0; k--)
                                {
                                    if (mailContent[i].m_mailID == m_mailInfo[k].m_mailID)
                                    {
                                        MailPanel mailP = FriendsManager.Instance.GetMail();
                                        if (mailP != null)
                                        {
                                            {
                                                mailP.getMailComponent.DeleteMailInfo(m_mailInfo[k].m_mailID);
                                                mailP.getMailComponent.ReArrangement();
                                            }
                                        }
                                        m_mailInfo.RemoveAt(k);
                                        break;
                                    }
                                }
                            }
                            m_mailContent.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            m_mark = true;
        }
        // The timed cache clear runs on every tick, midnight or not.
        ClearCaheMail(deltaTime);
    }
    
    public void SetReadMailTime()
    {
        m_countReadTime = 0.0f;
    }
    
    void ClearCaheMail(float deltaTime)
    {
        // Example: with the 600 second limit and 0.5 s ticks, the counter reaches 600.5 on the
        // 1201st tick that sees a non-empty cache, and the next such tick clears it. Counting
        // pauses while the cache is empty and stays at -1 until SetReadMailTime.
        if (m_countReadTime != -1 && m_mailContent.Count > 0)
        {
            if (m_countReadTime > m_mailCacheTime)
            {
                m_mailContent.Clear();
                m_countReadTime = -1;
            }
            else
            {
                m_countReadTime += deltaTime;
            }
        }
    }

    /// <summary>
    /// Returns null when the body was never opened or has since been evicted, expired or deleted.
    /// </summary>
    public MailDetail SeekCacheMail(UInt64 mailID)
    {
        if (m_mailContent != null)
        {
            for (int i = 0; i < m_mailContent.Count; i++)
            {
                if (m_mailContent[i].m_mailID == mailID)
                {
                    return m_mailContent[i];
                }
            }
        }
        return null;
    }

    public bool DeleteMailCacheContent(UInt64 mailID)
    {
        MailDetail deletemMailInfo = SeekCacheMail(mailID);
        if (deletemMailInfo != null)
        {
            m_mailContent.Remove(deletemMailInfo);
            return true;
        }
        return false;
    }

    public bool GetMailLocal(UInt64 mailID)
    {
        // True means the body is cached and, if a window is open, it has been shown; false means
        // the body is not cached.
        if (m_mailContent != null && m_mailContent.Count > 0)
        {
            for (int i = 0; i < m_mailContent.Count; i++)
            {
                if (m_mailContent[i].m_mailID == mailID)
                {
                    MailPanel mailP = FriendsManager.Instance.GetMail();
                    if (mailP != null)
                    {
                        mailP.getMailComponent.WriteMailContent(m_mailContent[i]);
                    }
                    return true;
                }
            }
        }
        return false;
    }

    public void InitFromWrite(string name)
    {
        // Acts only when FriendsManager returns an open mail window; InitDefault below follows the
        // same rule.
        MailPanel tipGuide = null;
        tipGuide = FriendsManager.Instance.GetMail();
        if (tipGuide != null)
        {
            tipGuide.OpenWriteWithName(name);
        }
    }

    public void InitDefault()
    {
        MailPanel tipGuide = null;
        tipGuide = FriendsManager.Instance.GetMail();
        if (tipGuide != null)
        {
            tipGuide.OpenWithGetMail();
        }
    }

    public bool UpdateRedPoint()
    {
        return m_isNew;
    }
}
