using System;
using System.Collections.Generic;
using Common;
using Locale;
using Network;
using Network.Messages;
using PelnoTra;

/// <summary>
/// Keeps the cross-server arena team the prepare screen shows: its members (leader, ready flags,
/// force, arena value) and whether the team is matching, from the server's team updates and the
/// echoed ready, match and leave messages; a team update opens the prepare screen, and every
/// update shows on it.
/// </summary>
public class CrossServerArenaManager : Singleton<CrossServerArenaManager>
{
    /// <summary>A member of the cross-server arena team.</summary>
    public class ArenaPlayerData
    {
        public ulong id;
        public ulong code;
        public string name = string.Empty;
        public int level;
        public int career;
        public uint force;
        public uint arenaVal;
        public bool isLeader;
        public bool isPrepare;
    }

    /// <summary>Arena value of one stage (the stage name counts stages of this size).</summary>
    public const int ArenaValuePerStage = 100;

    public bool isMatch;

    private readonly List<ArenaPlayerData> m_members = new List<ArenaPlayerData>();
    private NetMessageReg m_msgReg;
    private bool m_isInit;

    public override void Initialize()
    {
        if (m_isInit)
        {
            return;
        }
        m_isInit = true;
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_UpdateArenaTeamMember>(OnNetMessage),
            NetMessageReg.Bind<ArenaTeamMemberPrepare>(OnNetMessage),
            NetMessageReg.Bind<CrosArenaMatch>(OnNetMessage),
            NetMessageReg.Bind<DeleteArenaTeamMember>(OnNetMessage),
            NetMessageReg.Bind<GS2U_CrosArenaBattleRanks>(OnNetMessage),
            NetMessageReg.Bind<GS2U_CrosArenaBattleHighRanks>(OnNetMessage));
    }

    public override void Uninitialize()
    {
        if (!m_isInit)
        {
            return;
        }
        m_isInit = false;
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        ClearData();
    }

    public void ClearData()
    {
        m_members.Clear();
        isMatch = false;
    }

    /// <summary>
    /// The team's members. With needCreat an empty team becomes a team of the player alone, as
    /// its leader.
    /// </summary>
    public List<ArenaPlayerData> GetArenaPlayerData(bool needCreat)
    {
        if (needCreat && m_members.Count == 0 && LPersistentData.props != null)
        {
            RolePropertyComponent props = LPersistentData.props;
            ArenaPlayerData self = new ArenaPlayerData();
            self.id = LPersistentData.lpRoleId;
            self.name = props.GetBaseProp<string>(RolebaseAttribute.Name);
            self.level = props.GetBaseProp<int>(RolebaseAttribute.Level);
            self.career = props.GetBaseProp<int>(RolebaseAttribute.Career);
            self.isLeader = true;
            m_members.Add(self);
        }
        return m_members;
    }

    public ArenaPlayerData GetArenaPlayerDataById(ulong id)
    {
        return m_members.Find(m => m.id == id);
    }

    public bool LPIsLeader()
    {
        ArenaPlayerData self = GetArenaPlayerDataById(LPersistentData.lpRoleId);
        return self == null || self.isLeader;
    }

    /// <summary>Every member other than the leader is ready.</summary>
    public bool AllPlayerIsPrepare()
    {
        foreach (ArenaPlayerData member in m_members)
        {
            if (!member.isLeader && !member.isPrepare)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>The name of the arena stage an arena value lies in.</summary>
    public static string GetArenaDesc(int arenaVal)
    {
        int stage = Math.Max(0, arenaVal) / ArenaValuePerStage + 1;
        return string.Format(TextManager.GetText_S(TextDef.crossServer_Arena_RankName), stage);
    }

    /// <summary>Shows the team's state on the main screen: the prepare screen while in a team.</summary>
    public void UpdateMainPanelShowInfo()
    {
        if (m_members.Count > 1 || isMatch)
        {
            if (UIManager.Instance.FindUISceneByType<ArenaPreparePanel>(false) == null)
            {
                ArenaPreparePanel.Open();
            }
        }
    }

    private void OnNetMessage(GS2U_UpdateArenaTeamMember msg)
    {
        m_members.Clear();
        if (msg.m_members != null)
        {
            foreach (ArenaTeamMemberInfo info in msg.m_members)
            {
                ArenaPlayerData data = new ArenaPlayerData();
                data.id = info.m_roleID;
                data.code = info.m_code;
                data.name = info.m_name;
                data.level = info.m_level;
                data.career = info.m_career;
                data.force = info.m_force;
                data.arenaVal = info.m_arenaVal;
                data.isLeader = info.m_isLeader;
                data.isPrepare = info.m_isPrepare;
                m_members.Add(data);
            }
        }
        isMatch = msg.m_isMatch;
        ArenaPreparePanel panel = UIManager.Instance.FindUISceneByType<ArenaPreparePanel>(false);
        if (panel != null)
        {
            panel.UpdatePlayerInfo(null, isMatch);
        }
        UpdateMainPanelShowInfo();
    }

    private void OnNetMessage(ArenaTeamMemberPrepare msg)
    {
        ArenaPlayerData data = GetArenaPlayerDataById(msg.m_id);
        if (data != null)
        {
            data.isPrepare = Convert.ToBoolean(msg.m_isPrepare);
            ArenaPreparePanel panel = UIManager.Instance.FindUISceneByType<ArenaPreparePanel>(false);
            if (panel != null)
            {
                panel.UpdatePlayerInfo(data, isMatch);
            }
        }
    }

    private void OnNetMessage(CrosArenaMatch msg)
    {
        isMatch = Convert.ToBoolean(msg.m_isMatch);
        ArenaPreparePanel panel = UIManager.Instance.FindUISceneByType<ArenaPreparePanel>(false);
        if (panel != null)
        {
            panel.UpdateIsMatch(isMatch);
        }
    }

    private void OnNetMessage(GS2U_CrosArenaBattleRanks msg)
    {
        ArenaRankPanel.Open(msg);
    }

    private void OnNetMessage(GS2U_CrosArenaBattleHighRanks msg)
    {
        ArenaRankPanel.Open(msg);
    }

    private void OnNetMessage(DeleteArenaTeamMember msg)
    {
        if (msg.m_id == LPersistentData.lpRoleId)
        {
            ClearData();
            ArenaPreparePanel.Close(); // out of the team: its screen goes
            return;
        }
        m_members.RemoveAll(m => m.id == msg.m_id);
        ArenaPreparePanel panel = UIManager.Instance.FindUISceneByType<ArenaPreparePanel>(false);
        if (panel != null)
        {
            panel.UpdatePlayerInfo(null, isMatch);
        }
    }
}
