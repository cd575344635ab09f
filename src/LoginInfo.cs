/*
 * Per-session login state: the account, the selected login server, game-server lists, the current
 * and previous gateway identity and line, and flags for line changes and reconnects.
 * SyncLoginGSData and InverseLoginGSData keep a one-step history of identity and line. ClearData
 * resets the transient server and flag fields.
 */
using System;
using System.Collections.Generic;
using Network.Messages;

#pragma warning disable 0169

public class LoginInfo
{
    #region 帐号信息

    private string m_loginAccount = string.Empty;
    public string accountName = string.Empty;
    /// <summary>
    /// Each read re-fetches the ID from LoginLogic's platformUserInfo and overwrites the cached
    /// field, so a value set through the setter does not survive the next get. Only an exception,
    /// such as a null platformUserInfo, yields empty and logs; a null m_userID there is returned as
    /// null.
    /// </summary>
    public string userID
    {
        get
        {
            try
            {
                m_userID = Singleton<global::LoginLogic>.Instance.platformUserInfo.m_userID;
                return m_userID;
            }
            catch (Exception e)
            {
                LoginLogic.LogToFile(string.Format("Get userID Exception : [{0}]", e.ToString()));
            }
            m_userID = string.Empty;
            LoginLogic.LogToFile("Cant not get userID, it is NULL or EMPTY");
            return m_userID;
        }
        set
        {
            m_userID = value;
        }
    }



    #endregion

    public GameLauncher.ServerListLauncher.LSInfo selectedLSInfo;

    // 网关相关，可选
    public LS2U_GameLineServerList gameServerList;
    public GS2U_UserPlayerList tempUserPlayerList;

    public ulong accountID;
    public ReConnectGameServerData reConnData_GS = new ReConnectGameServerData();

    #region 连接服务器队列
    public string identity;
    public string identity_last;
    public string GSLineID;
    public string GSLineID_last;

    public int m_CurLineIndex = -1;
    public ChangeLineType m_ChangeType = ChangeLineType.CHANGELINENULL;
    private string m_userID;

    public bool currentLoginServerCensor;

    private bool m_isReConnToGS = false;

    private bool m_isChangeGSLine = false;

    /// <summary>
    /// isChangeGSLine and isReConnToGS are kept mutually exclusive: setting one to true clears the
    /// other, while setting one to false leaves the other unchanged.
    /// </summary>
    public bool isChangeGSLine
    {
        get { return m_isChangeGSLine; }
        set
        {
            m_isChangeGSLine = value;
            if (m_isChangeGSLine)
                m_isReConnToGS = false;
        }
    }
    public bool isReConnToGS
    {
        get { return m_isReConnToGS; }
        set 
        {
            m_isReConnToGS = value;
            if (m_isReConnToGS)
                m_isChangeGSLine = false;
        }
    }

    public bool areaInfoInited = false;

    public List<int> m_LineIndex;
    #endregion
    public bool autoLogin;
    /// <summary>
    /// true使用默认服务器
    /// </summary>
    public bool useDefaultServer;

    //false不是选择角色
    public bool isSelRole;

    public List<int[]> m_localPicNoticeVersion;
    public List<Picture_notice> m_picNotice;

    /// <summary>
    /// Shifts the current values into the _last fields; for example, with identity A,
    /// SyncLoginGSData(B, ...) gives identity B and identity_last A.
    /// </summary>
    public void SyncLoginGSData(string curIdentity, string curGSLineID)
    {
        identity_last = identity;
        identity = curIdentity;
        GSLineID_last = GSLineID;
        GSLineID = curGSLineID;
    }
    /// <summary>
    /// Swaps current and previous values, so calling it twice restores the original pair; with
    /// identity B and last A, it yields A and B.
    /// </summary>
    public void InverseLoginGSData()
    {
        string tempIdentity = identity;
        identity = identity_last;
        identity_last = tempIdentity;
        string tempGSLineID = GSLineID;
        GSLineID = GSLineID_last;
        GSLineID_last = tempGSLineID;
    }
    /// <summary>
    /// Sets the flags through the properties so both GS flags end false; identity history, account
    /// fields, selectedLSInfo and reConnData_GS are left untouched.
    /// </summary>
    public void ClearData()
    {
        gameServerList = null;
        tempUserPlayerList = null;

        currentLoginServerCensor = false;

        isReConnToGS = false;
        isChangeGSLine = false;
        if (m_LineIndex != null)
        {
            m_LineIndex.Clear();
            m_LineIndex = null;
        }

        m_ChangeType = ChangeLineType.CHANGELINENULL;
        areaInfoInited = false;
    }
}
