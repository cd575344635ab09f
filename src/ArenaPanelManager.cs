using System;
using System.Collections.Generic;
using Common;
using Database;
using Locale;
using Network;
using Network.Messages;
using PelnoTra;

/// <summary>
/// Keeps the ladder arena state for the arena screens: the player's own rank record, the
/// opponents and their models, the battle record and the arena kings with the worships left,
/// and sends the arena requests (refresh, challenge, record, kings, worship, give up).
/// </summary>
public class ArenaPanelManager : Singleton<ArenaPanelManager>
{
    /// <summary>An opponent: its ladder record and, once the server sent it, its model data.</summary>
    public class ChallengerInfo
    {
        public LadderTargetInfo battleInfo;
        public GS2U_SendPropList modelInfo;
    }

    /// <summary>An arena king: its record and, once the server sent it, its model data.</summary>
    public class KingInfo
    {
        public KingRole baseInfo;
        public GS2U_SendPropList modelInfo;
    }

    /// <summary>Role ids up to this value are the arena's robot opponents.</summary>
    public const ulong MaxRobotRoleID = 100000;

    public SelfBattleInfo localBattleInfo;
    public List<ChallengerInfo> challengers;
    public List<KingInfo> kingList;
    public int kingWorshipCount;

    public Action<SelfBattleInfo> selfBattleInfoCallBack;
    public Action<List<ChallengerInfo>> challengersInfoCallBack;
    public Action<GS2U_SendPropList> updatePlayerModel;
    public Action<GS2U_BattleNotes> recordCallBack;
    public Action<List<KingInfo>> kingsInfoCallBack;
    public Action<int> kingWorshipCountChanged;

    private readonly HashSet<ulong> m_worshipped = new HashSet<ulong>();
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
            NetMessageReg.Bind<GS2U_LadderTargetList>(OnNetMessage),
            NetMessageReg.Bind<GS2U_SendPropList>(OnNetMessage),
            NetMessageReg.Bind<GS2U_BattleNotes>(OnNetMessage),
            NetMessageReg.Bind<GS2U_ReturnKingList>(OnNetMessage));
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
    }

    /// <summary>Back to login: the role's rank record, opponents and kings are dropped.</summary>
    public void BackToLoginClearData()
    {
        localBattleInfo = null;
        challengers = null;
        kingList = null;
        kingWorshipCount = 0;
        m_worshipped.Clear();
    }

    /// <summary>True while the player is on an arena map.</summary>
    public bool isArena
    {
        get { return WorldState.activeScene != null && MapUtil.MapIsArena(WorldState.activeScene.mapId); }
    }

    /// <summary>Robots (the arena's own opponents) have small role ids; players do not.</summary>
    public bool CheckRoleIDIsPlayer(ulong roleID)
    {
        return roleID > MaxRobotRoleID;
    }

    public void RequestLadderTargetList()
    {
        Networker.Instance.SendMessage(new U2GS_RequestLadderTargetList());
    }

    public void RequestRecord()
    {
        Networker.Instance.SendMessage(new U2GS_RequestRecord());
    }

    public void RequestKingList()
    {
        Networker.Instance.SendMessage(new U2GS_RequestKingList());
    }

    public void ChallengeByRoleID(ulong roleID)
    {
        U2GS_ChallengeByRoleID msg = new U2GS_ChallengeByRoleID();
        msg.m_roleID = roleID;
        Networker.Instance.SendMessage(msg);
    }

    public void ChallengeByRank(int rank, string name)
    {
        U2GS_ChallengeByRank msg = new U2GS_ChallengeByRank();
        msg.m_rank = rank;
        msg.m_name = name;
        Networker.Instance.SendMessage(msg);
    }

    /// <summary>A king may be worshipped while no worship was used today (kingWorshipCount counts the used ones), and not twice.</summary>
    public bool canWorshipTarget(ulong roleID)
    {
        return kingWorshipCount == 0 && !m_worshipped.Contains(roleID);
    }

    public void WorshipTarget(ulong roleID, string name)
    {
        if (!canWorshipTarget(roleID))
        {
            return;
        }
        U2GS_WorshipTarget msg = new U2GS_WorshipTarget();
        msg.m_roleID = roleID;
        Networker.Instance.SendMessage(msg);
        m_worshipped.Add(roleID);
        kingWorshipCount++;
        if (kingWorshipCountChanged != null)
        {
            kingWorshipCountChanged(kingWorshipCount);
        }
    }

    /// <summary>Gives up the running challenge by leaving the arena map.</summary>
    public void OnClick_GiveUpChallenge()
    {
        Networker.Instance.SendMessage(new U2GS_LeaveCopyMap());
    }

    private void RequestModel(ulong roleID)
    {
        if (!CheckRoleIDIsPlayer(roleID))
        {
            return;
        }
        U2GS_RequestPropList msg = new U2GS_RequestPropList();
        msg.m_roleID = roleID;
        Networker.Instance.SendMessage(msg);
    }

    private void OnNetMessage(GS2U_LadderTargetList msg)
    {
        localBattleInfo = msg.m_selfInfo;
        challengers = new List<ChallengerInfo>();
        if (msg.m_targetList != null)
        {
            for (int i = 0; i < msg.m_targetList.Count; ++i)
            {
                ChallengerInfo challenger = new ChallengerInfo();
                challenger.battleInfo = msg.m_targetList[i];
                challengers.Add(challenger);
                RequestModel(challenger.battleInfo.m_roleID);
            }
        }
        if (selfBattleInfoCallBack != null && localBattleInfo != null)
        {
            selfBattleInfoCallBack(localBattleInfo);
        }
        if (challengersInfoCallBack != null)
        {
            challengersInfoCallBack(challengers);
        }
    }

    private void OnNetMessage(GS2U_SendPropList msg)
    {
        if (challengers != null)
        {
            foreach (ChallengerInfo challenger in challengers)
            {
                if (challenger.battleInfo != null && challenger.battleInfo.m_roleID == msg.m_roleID)
                {
                    challenger.modelInfo = msg;
                }
            }
        }
        if (kingList != null)
        {
            foreach (KingInfo king in kingList)
            {
                if (king.baseInfo != null && king.baseInfo.m_roleID == msg.m_roleID)
                {
                    king.modelInfo = msg;
                }
            }
        }
        // Every screen that shows players' figures (arena, king worship, team) picks its own.
        if (updatePlayerModel != null)
        {
            updatePlayerModel(msg);
        }
    }

    private void OnNetMessage(GS2U_BattleNotes msg)
    {
        if (recordCallBack != null)
        {
            recordCallBack(msg);
        }
    }

    private void OnNetMessage(GS2U_ReturnKingList msg)
    {
        kingList = new List<KingInfo>();
        if (msg.m_kingList != null)
        {
            for (int i = 0; i < msg.m_kingList.Count; ++i)
            {
                KingInfo king = new KingInfo();
                king.baseInfo = msg.m_kingList[i];
                kingList.Add(king);
                RequestModel(king.baseInfo.m_roleID);
            }
        }
        kingWorshipCount = msg.m_worshipCount;
        m_worshipped.Clear();
        if (kingsInfoCallBack != null)
        {
            kingsInfoCallBack(kingList);
        }
        if (kingWorshipCountChanged != null)
        {
            kingWorshipCountChanged(kingWorshipCount);
        }
    }
}
