/*
 * Holds the platform account fields and fills them from a single info string in Set.
 */
using System;
using UnityEngine;

#pragma warning disable 0169

public class PlatformUserInfo
{
    public string m_userID;
    public string m_userName;
    public string m_token;

    public string m_sessionID;

    public void Clear()
    {
        m_userID = "";
        m_userName = "";
        m_token = "";
        m_sessionID = "";
    }

    /// <summary>
    /// Clears first, so fields missing from info end as empty. PC info is used whole as both ID and
    /// name. Otherwise it is split on ';' as token;userID;userName: "t;u;n" gives token t, ID u and
    /// name n, while "t" gives only a token. A null info on the non-PC path throws in Split, is
    /// logged and uploaded, and leaves the cleared fields.
    /// </summary>
    public void Set(string info, bool isPc)
    {
        Clear();
        if (isPc)
        {
            m_userID = info;
            m_userName = info;
            return;
        }
        try
        {
            string[] infos = info.Split(';');
            m_userID = infos.Length > 1 ? infos[1] : "";
            m_userName = infos.Length > 2 ? infos[2] : "";
            m_token = infos.Length > 0 ? infos[0] : "";
            m_sessionID = "";
        }
        catch (Exception e)
        {
            Common.ULogFile.sharedInstance.Log("Parse platform account:{0}; info error: ", info, e.ToString());
            LogUploader.LogHandler("Exception", string.Format("Parse platform account:{0}; \ninfo error:{1} ", info, e.ToString()), LogType.Exception);
        }

    }
}
