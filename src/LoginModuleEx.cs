using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The login servers of the server list and what the player did on each: per account, the
/// servers logged into (most recent first) with their roles and the last role played, kept in
/// PlayerPrefs.
/// </summary>
public static class LoginModuleEx
{
    private const string RecordKeyPrefix = "LoginServerRecord_";

    private static List<ServerInfo> s_servers = new List<ServerInfo>();
    private static readonly List<LoginServerRecord> s_records = new List<LoginServerRecord>();
    private static string s_account = string.Empty;
    private static int s_currentServerId;

    /// <summary>
    /// The servers of the last server list read.
    /// </summary>
    public static List<ServerInfo> servers
    {
        get { return s_servers; }
    }

    public static string account
    {
        get { return s_account; }
    }

    #region server list
    /// <summary>
    /// Reads the server list JSON ({"error_code", "white_key", "data": {"list": [...]}}) into
    /// servers; servers that are closed, or hidden from this account, are left out.
    /// </summary>
    public static void ParseServerList(string text)
    {
        List<ServerInfo> result = new List<ServerInfo>();
        JSONNode root = string.IsNullOrEmpty(text) ? null : JSON.Parse(text);
        if (root != null)
        {
            string globalWhiteKey = root["white_key"] != null ? root["white_key"].Value : string.Empty;
            JSONNode data = root["data"];
            JSONNode list = data != null ? data["list"] : null;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    ServerInfo info = ReadServer(list[i], globalWhiteKey);
                    if (info != null)
                    {
                        result.Add(info);
                    }
                }
            }
        }
        s_servers = result;
    }

    private static string Field(JSONNode node, ServerAttributes key)
    {
        JSONNode value = node[key.ToString()];
        return value != null ? value.Value.Trim() : string.Empty;
    }

    private static ServerInfo ReadServer(JSONNode node, string globalWhiteKey)
    {
        if (node == null)
        {
            return null;
        }
        int id;
        if (!int.TryParse(Field(node, ServerAttributes.serverid), out id))
        {
            return null;
        }
        ServerInfo info = new ServerInfo();
        info.id = id;
        info.name = Field(node, ServerAttributes.name);
        info.version = Field(node, ServerAttributes.version);
        info.ip = Field(node, ServerAttributes.ip);
        int.TryParse(Field(node, ServerAttributes.port), out info.port);
        info.openTime = Field(node, ServerAttributes.open_time);
        string status = Field(node, ServerAttributes.status);
        info.status = ParseState(status);
        info.censorMark = status.ToLower().Contains("censor");
        info.labaels = ParseLabels(Field(node, ServerAttributes.label));
        string whiteKey = string.IsNullOrEmpty(globalWhiteKey) ? Field(node, ServerAttributes.white_key) : globalWhiteKey.Replace(";", ",");
        info.white_key = ParseWhiteKey(whiteKey, new char[] { ',' });
        if (info.status == TServerState.close)
        {
            return null;
        }
        if (info.status == TServerState.hide && !info.white_key.Contains(s_account))
        {
            return null;
        }
        return info;
    }

    /// <summary>
    /// The first state named in a comma list ("open,censor"), or a state number; close when none.
    /// </summary>
    public static TServerState ParseState(string status)
    {
        if (!string.IsNullOrEmpty(status))
        {
            string[] parts = status.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                TServerState state;
                string part = parts[i].Trim();
                if (part.Length > 0 && Enum.TryParse(part, true, out state) && Enum.IsDefined(typeof(TServerState), state))
                {
                    return state;
                }
            }
        }
        return TServerState.close;
    }

    private static List<TServerLabel> ParseLabels(string labels)
    {
        List<TServerLabel> result = new List<TServerLabel>();
        if (string.IsNullOrEmpty(labels))
        {
            return result;
        }
        string[] parts = labels.Split(',');
        for (int i = 0; i < parts.Length; i++)
        {
            string part = parts[i].Trim();
            TServerLabel label;
            if (string.Equals(part, "IsNew", StringComparison.OrdinalIgnoreCase))
            {
                result.Add(TServerLabel.New);
            }
            else if (part.Length > 0 && Enum.TryParse(part, true, out label) && Enum.IsDefined(typeof(TServerLabel), label))
            {
                result.Add(label);
            }
        }
        return result;
    }

    /// <summary>
    /// The accounts of a white list, split at the separators, blanks dropped.
    /// </summary>
    public static List<string> ParseWhiteKey(string whiteKey, char[] separators)
    {
        List<string> result = new List<string>();
        if (string.IsNullOrEmpty(whiteKey))
        {
            return result;
        }
        string[] parts = whiteKey.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < parts.Length; i++)
        {
            string part = parts[i].Trim();
            if (part.Length > 0)
            {
                result.Add(part);
            }
        }
        return result;
    }
    #endregion

    #region records
    /// <summary>
    /// The player signed in to the platform: loads that account's records.
    /// </summary>
    public static void OnPlatformLogin(string userId)
    {
        s_account = userId ?? string.Empty;
        s_records.Clear();
        string saved = PlayerPrefs.GetString(RecordKeyPrefix + s_account, string.Empty);
        if (string.IsNullOrEmpty(saved))
        {
            return;
        }
        string[] parts = saved.Split('|');
        for (int i = 0; i < parts.Length; i++)
        {
            LoginServerRecord record = LoginServerRecord.FromString(parts[i]);
            if (record != null)
            {
                s_records.Add(record);
            }
        }
    }

    private static void Save()
    {
        List<string> parts = new List<string>();
        for (int i = 0; i < s_records.Count; i++)
        {
            parts.Add(LoginServerRecord.ToString(s_records[i]));
        }
        PlayerPrefs.SetString(RecordKeyPrefix + s_account, string.Join("|", parts.ToArray()));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The record of a server, or null when the account never logged in there.
    /// </summary>
    public static LoginServerRecord GetRecord(int serverId)
    {
        for (int i = 0; i < s_records.Count; i++)
        {
            if (s_records[i].m_serverid == serverId)
            {
                return s_records[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The listed servers the account has logged into, most recent first.
    /// </summary>
    public static List<ServerInfo> GetRecordServer()
    {
        List<ServerInfo> result = new List<ServerInfo>();
        for (int i = 0; i < s_records.Count; i++)
        {
            for (int j = 0; j < s_servers.Count; j++)
            {
                if (s_servers[j].id == s_records[i].m_serverid)
                {
                    result.Add(s_servers[j]);
                    break;
                }
            }
        }
        return result;
    }

    private static LoginServerRecord Current()
    {
        return s_currentServerId != 0 ? GetRecord(s_currentServerId) : null;
    }

    /// <summary>
    /// Logged in to a server with these roles: its record moves to the front.
    /// </summary>
    public static void OnLogin(int serverId, List<ulong> roleIds)
    {
        s_currentServerId = serverId;
        LoginServerRecord record = GetRecord(serverId);
        if (record == null)
        {
            record = new LoginServerRecord();
            record.m_serverid = serverId;
        }
        s_records.Remove(record);
        s_records.Insert(0, record);
        record.m_rolesID = roleIds != null ? new List<ulong>(roleIds) : new List<ulong>();
        Save();
    }

    public static void OnSelectedRole(ulong roleId)
    {
        LoginServerRecord record = Current();
        if (record != null)
        {
            record.m_latestRoleID = roleId;
            Save();
        }
    }

    public static void OnDeleteRole(ulong roleId)
    {
        LoginServerRecord record = Current();
        if (record != null)
        {
            record.m_rolesID.Remove(roleId);
            if (record.m_latestRoleID == roleId)
            {
                record.m_latestRoleID = 0;
            }
            Save();
        }
    }

    /// <summary>
    /// Entered the game with a role: it becomes the server's last role, with its look.
    /// </summary>
    public static void OnEnterGameWithRole(ulong roleId, int level, int race, int sex, int career, int head)
    {
        LoginServerRecord record = Current();
        if (record == null)
        {
            return;
        }
        record.m_latestRoleID = roleId;
        record.m_latestRoleLevel = level;
        record.m_latestRoleRace = race;
        record.m_latestRoleSex = sex;
        record.m_latestRoleCarrer = career;
        record.m_latestRoleHead = head;
        if (!record.m_rolesID.Contains(roleId))
        {
            record.m_rolesID.Add(roleId);
        }
        Save();
    }
    #endregion
}
