using System;
using Network.Messages;

/// <summary>
/// A mail of the mail box list: its header (MailInfo) and, once read, its detail.
/// </summary>
public class MailInfoEx
{
    public MailInfo m_mailInfo;
    public MailDetail m_mailDetail;
}
