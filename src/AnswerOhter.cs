using System;
using Network.Messages;

/// <summary>
/// Another player's answer in the all-server quiz chat: the server's answer message, when it
/// arrived, and whether the player has looked at it (for voice answers, listened to it).
/// </summary>
public class AnswerOhter
{
    public GS2U_PlayerAnswer m_answer;
    public DateTime m_time;
    public bool isRead;

    public AnswerOhter()
    {
        m_time = DateTime.Now;
    }

    public AnswerOhter(GS2U_PlayerAnswer answer)
    {
        m_answer = answer;
        m_time = DateTime.Now;
    }
}
