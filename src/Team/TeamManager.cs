using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network;
using Network.Messages;
using PelnoTra;

/// <summary>
/// The old team data that TeamPanel, TeamFasterPanel and CopyPanel read: the local player's team
/// (built from GS2U_TeamInfo and kept up to date by the member messages), the nearby players and
/// teams, and the team operations, sent as U2GS_TeamOp (TEAM_OP codes).
/// </summary>
public class TeamManager : Singleton<TeamManager>
{
    /// <summary>A team operation on a player or team; the value is its TEAM_OP code.</summary>
    public enum TTeamOpType : byte
    {
        ETeamOpType_Invite = TEAM_OP.TEAM_OP_INVITE,
        ETeamOpType_ApplyIn = TEAM_OP.TEAM_OP_APPLY,
        ETeamOpType_RemoveMember = TEAM_OP.TEAM_OP_KICK,
        ETeamOpType_AwardLeader = TEAM_OP.TEAM_OP_CHANGE_LEADER,
    }

    /// <summary>A member of the local player's team.</summary>
    public class TeamMember
    {
        public ulong m_playerID;
        public string m_playerName;
        /// <summary>Entity code of the member's player in the scene.</summary>
        public ulong m_code;
        public int m_level;
        public byte m_race;
        public byte m_sex;
        public int m_career;
        public byte m_head;
        public ulong m_force;
        /// <summary>Health in percent; 0 when dead.</summary>
        public int m_hpPC = 100;
        public bool m_isOnline = true;
    }

    /// <summary>The local player's team.</summary>
    public class TeamInfo
    {
        public ulong m_teamID;
        public ulong m_leaderID;
        public List<TeamMember> m_members = new List<TeamMember>();

        public TeamMember GetMember(ulong playerID)
        {
            for (int i = 0; i < m_members.Count; i++)
            {
                if (m_members[i] != null && m_members[i].m_playerID == playerID)
                    return m_members[i];
            }
            return null;
        }
    }

    /// <summary>Called when the team changes; whoChanged is 0 when the whole team changed.</summary>
    public delegate void TeamMemberChanged(TeamInfo data, ulong whoChanged);
    public delegate void NearbyPlayerChanged(GS2U_NearbyPlayer_Ack data);
    public delegate void NearbyTeamChanged(GS2U_NearTeamInfo data);

    public TeamMemberChanged m_onTeamMemberChanged;
    public NearbyPlayerChanged m_onNearbyPlayerChanged;
    public NearbyTeamChanged m_onNearbyTeamChanged;

    /// <summary>The local player's team; null when not in a team.</summary>
    public TeamInfo m_teamInfo;

    /// <summary>The largest team.</summary>
    public const int MaxMemberCount = 4;

    private bool m_allowBeInvite = true;
    private bool m_requireMemberPos;
    private NetMessageReg m_msgReg;

    public override void Initialize()
    {
        base.Initialize();
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(new[]
            {
                NetMessageReg.Bind<GS2U_NearbyPlayer_Ack>(OnNetMessage),
                NetMessageReg.Bind<GS2U_NearTeamInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_AddTeamMemberInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_DelTeammateInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_TeamMemberOnline>(OnNetMessage),
                NetMessageReg.Bind<GS2U_TeamMemberOffline>(OnNetMessage),
            });
        }
    }

    public override void Uninitialize()
    {
        base.Uninitialize();
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    /// <summary>Forgets the team when the player leaves the world.</summary>
    public void ClearAllData()
    {
        m_teamInfo = null;
        m_requireMemberPos = false;
        m_allowBeInvite = true;
    }

    #region state

    public bool isInTeam()
    {
        return m_teamInfo != null && m_teamInfo.m_members.Count > 0;
    }

    /// <summary>True when the local player leads the team.</summary>
    public bool isLpLeader()
    {
        return isInTeam() && m_teamInfo.m_leaderID == LocalRoleID();
    }

    /// <summary>True when the member at this index of m_teamInfo.m_members leads the team.</summary>
    public bool IsMemberLeader(int index)
    {
        if (m_teamInfo == null || index < 0 || index >= m_teamInfo.m_members.Count || m_teamInfo.m_members[index] == null)
            return false;
        return m_teamInfo.m_members[index].m_playerID == m_teamInfo.m_leaderID;
    }

    /// <summary>True when the scene entity with this code is a teammate's player.</summary>
    public bool IsTeamMate(ulong code)
    {
        if (m_teamInfo == null)
            return false;
        for (int i = 0; i < m_teamInfo.m_members.Count; i++)
        {
            if (m_teamInfo.m_members[i] != null && m_teamInfo.m_members[i].m_code == code)
                return true;
        }
        return false;
    }

    /// <summary>True when the role with this id is in the local player's team.</summary>
    public bool IsTeamMatePlayerID(ulong playerID)
    {
        return m_teamInfo != null && m_teamInfo.GetMember(playerID) != null;
    }

    /// <summary>
    /// True when the local player can invite this role: it is not a teammate and the team (if
    /// any) has room.
    /// </summary>
    public bool IsInviteAble(ulong playerID)
    {
        if (playerID == LocalRoleID() || IsTeamMatePlayerID(playerID))
            return false;
        return m_teamInfo == null || m_teamInfo.m_members.Count < MaxMemberCount;
    }

    /// <summary>Whether other players may invite the local player.</summary>
    public bool IsAllowedBeInvite()
    {
        return m_allowBeInvite;
    }

    #endregion

    #region requests

    /// <summary>Sends a team operation on a player (invite, kick, give leader) or a team (apply).</summary>
    public void Send_TeamOperate(TTeamOpType op, ulong id)
    {
        SendTeamOp((byte)op, id, 0);
    }

    /// <summary>Leaves the team.</summary>
    public void Send_LeaveAwayTeam()
    {
        SendTeamOp((byte)TEAM_OP.TEAM_OP_QUIT, 0, 0);
    }

    /// <summary>Asks for the players nearby; GS2U_NearbyPlayer_Ack answers.</summary>
    public void Send_RequestNearbyPlayer()
    {
        SendTeamOp((byte)TEAM_OP.TEAM_OP_QUERY_NEARBY_PLAYER, 0, 0);
    }

    /// <summary>Asks for the teams nearby; GS2U_NearTeamInfo answers.</summary>
    public void Send_RequestNearbyTeam()
    {
        SendTeamOp((byte)TEAM_OP.TEAM_OP_QUERY_NEARBY_TEAM, 0, 0);
    }

    /// <summary>Asks for the teammates' strength; GS2U_TeamInfo answers.</summary>
    public void Send_RequestTeammateForce()
    {
        if (isInTeam())
            SendTeamOp((byte)TEAM_OP.TEAM_OP_QUERY_TEAMMATE_FORCE, m_teamInfo.m_teamID, 0);
    }

    /// <summary>Sets whether other players may invite the local player.</summary>
    public void Send_ChangeInviteState(bool allow)
    {
        m_allowBeInvite = allow;
        SendTeamOp((byte)TEAM_OP.TEAM_OP_SET_ALLOW_INVITE, 0, allow ? 1ul : 0ul);
    }

    /// <summary>
    /// Starts (the world map is open) or stops asking the server for the teammates' positions.
    /// </summary>
    public void RequireForTeamMemberPos(bool require)
    {
        if (m_requireMemberPos == require)
            return;
        m_requireMemberPos = require;
        SendTeamOp((byte)TEAM_OP.TEAM_OP_QUERY_MEMBER_POS, 0, require ? 1ul : 0ul);
    }

    private static void SendTeamOp(byte op, ulong id, ulong param)
    {
        U2GS_TeamOp msg = new U2GS_TeamOp();
        msg.m_operateType = op;
        msg.m_operatedID = id;
        msg.m_param1 = param;
        Networker.Instance.SendMessage(msg);
    }

    #endregion

    #region answers

    /// <summary>
    /// The whole team from the server (the scene receives GS2U_TeamInfo): rebuilds m_teamInfo; a
    /// team without members means the local player has no team.
    /// </summary>
    public void OnRecv_TeamMemberInfo(GS2U_TeamInfo msg)
    {
        if (msg == null || msg.m_members == null || msg.m_members.Count == 0)
        {
            m_teamInfo = null;
        }
        else
        {
            TeamInfo info = new TeamInfo();
            info.m_teamID = msg.m_teamID;
            info.m_leaderID = msg.m_leaderID;
            for (int i = 0; i < msg.m_members.Count; i++)
            {
                info.m_members.Add(ToMember(msg.m_members[i]));
            }
            m_teamInfo = info;
        }
        NotifyChanged(0);
    }

    void OnNetMessage(GS2U_AddTeamMemberInfo msg)
    {
        if (msg.m_member == null)
            return;
        if (m_teamInfo == null)
            m_teamInfo = new TeamInfo();
        TeamMember member = ToMember(msg.m_member);
        TeamMember old = m_teamInfo.GetMember(member.m_playerID);
        if (old != null)
            m_teamInfo.m_members[m_teamInfo.m_members.IndexOf(old)] = member;
        else
            m_teamInfo.m_members.Add(member);
        NotifyChanged(0);
    }

    void OnNetMessage(GS2U_DelTeammateInfo msg)
    {
        if (m_teamInfo == null)
            return;
        if (msg.m_playerID == LocalRoleID())
        {
            m_teamInfo = null;
        }
        else
        {
            m_teamInfo.m_members.RemoveAll(m => m != null && m.m_playerID == msg.m_playerID);
            if (m_teamInfo.m_members.Count == 0)
                m_teamInfo = null;
        }
        NotifyChanged(0);
    }

    void OnNetMessage(GS2U_TeamMemberOnline msg)
    {
        SetOnline(msg.m_playerID, true);
    }

    void OnNetMessage(GS2U_TeamMemberOffline msg)
    {
        SetOnline(msg.m_playerID, false);
    }

    void OnNetMessage(GS2U_NearbyPlayer_Ack msg)
    {
        if (m_onNearbyPlayerChanged != null)
            m_onNearbyPlayerChanged(msg);
    }

    void OnNetMessage(GS2U_NearTeamInfo msg)
    {
        if (m_onNearbyTeamChanged != null)
            m_onNearbyTeamChanged(msg);
    }

    private void SetOnline(ulong playerID, bool online)
    {
        TeamMember member = m_teamInfo == null ? null : m_teamInfo.GetMember(playerID);
        if (member == null)
            return;
        member.m_isOnline = online;
        NotifyChanged(playerID);
    }

    private void NotifyChanged(ulong whoChanged)
    {
        if (m_onTeamMemberChanged != null)
            m_onTeamMemberChanged(m_teamInfo, whoChanged);
    }

    private static TeamMember ToMember(TeamMemberInfo info)
    {
        TeamMember member = new TeamMember();
        member.m_playerID = info.m_playerID;
        member.m_playerName = info.m_playerName;
        member.m_code = info.m_code;
        member.m_level = info.m_level;
        member.m_race = (byte)info.m_race;
        member.m_sex = (byte)info.m_sex;
        member.m_career = info.m_career;
        member.m_head = (byte)info.m_head;
        member.m_force = (ulong)info.m_force;
        member.m_hpPC = (int)info.m_hpPercent;
        return member;
    }

    private static ulong LocalRoleID()
    {
        return LPersistentData.props == null ? 0 : LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
    }

    #endregion
}
