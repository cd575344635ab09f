using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Game;
using Locale;
using Network;
using Network.Messages;
using PelnoTra;
using MapElement;
using TaskSys;

namespace Daily
{
    /// <summary>
    /// Keeps the player's daily counters (entries, purchases and uses, as the server's
    /// GS2U_SendPlayerDailyCountList reports them: a value per counter type and id), the daily
    /// activities and their state, and the state of the running activities (king city queue, king
    /// war quotas, world boss ranks, wild bosses). It answers which map belongs to which activity
    /// and takes the player to an activity when its button is pressed.
    /// </summary>
    public class DailyManager : Singleton<DailyManager>
    {
        /// <summary>Counter type of copy-map entries (the id is the map id).</summary>
        public const int CounterType_MapEnter = 1;
        /// <summary>Counter type of daily activity uses (the id is the DailyType).</summary>
        public const int CounterType_Daily = 0;

        public List<DailyInfo> m_dailyInfo = new List<DailyInfo>();
        public GS2U_QueueNumber m_QueueNumber;
        public GS2U_AttackerDefenderQuotaNumberAck m_GS2U_AttackerDefenderQuotaNumberAck;
        public GS2U_BossBattleRankResult m_bossBattleRank;
        public GS2U_BossBattleState m_bossBattleInfo;
        public List<WildBossInfo> m_wildBossInfo = new List<WildBossInfo>();
        /// <summary>NPCs of the king war maps and of the world king war.</summary>
        public List<int> m_KingWarNPCIdList = new List<int>();
        public int m_KingWarWorldNPCId;

        /// <summary>Open daily screens refreshed when the counters change.</summary>
        public ChallengePanelTemplate currentTmp;
        public MaterialCopy currentMaterialCopy;
        public DateUndergroundCity currentDateUndergroundCity;

        private readonly Dictionary<long, uint> m_counters = new Dictionary<long, uint>();
        private readonly Dictionary<int, GS2U_ActivityState> m_activityStates = new Dictionary<int, GS2U_ActivityState>();
        private ulong m_wildBossCode;
        private NetMessageReg m_msgReg;
        private bool m_isInit;

        public override void Initialize()
        {
            if (m_isInit)
            {
                return;
            }
            m_isInit = true;
            BuildDailyInfo();
            string kingWar = Cfgglobalsetup.GetString("kingwar_npc");
            if (!string.IsNullOrEmpty(kingWar))
            {
                foreach (string s in kingWar.Split(','))
                {
                    int id;
                    if (int.TryParse(s.Trim(), out id))
                    {
                        m_KingWarNPCIdList.Add(id);
                    }
                }
            }
            m_KingWarWorldNPCId = Cfgglobalsetup.GetInt("kingwar_world_npc");
            m_msgReg = new NetMessageReg(
                NetMessageReg.Bind<GS2U_SendPlayerDailyCountList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_ActivityState>(OnNetMessage),
                NetMessageReg.Bind<GS2U_QueueNumber>(OnNetMessage),
                NetMessageReg.Bind<GS2U_AttackerDefenderQuotaNumberAck>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BossBattleRankResult>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BossBattleState>(OnNetMessage),
                NetMessageReg.Bind<GS2U_InitWildBossInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MapBossInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_NoticeWildBossTarget>(OnNetMessage),
                NetMessageReg.Bind<GS2U_KillPlayerNumber>(OnNetMessage),
                NetMessageReg.Bind<GS2U_KillRank>(OnNetMessage),
                NetMessageReg.Bind<GS2U_InitWarriorTrialMissionInfo>(OnNetMessage));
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
            ClearDailyCount();
        }

        /// <summary>Forgets the counters and activity state (on returning to login).</summary>
        public void ClearDailyCount()
        {
            m_counters.Clear();
            m_activityStates.Clear();
            m_QueueNumber = null;
            m_GS2U_AttackerDefenderQuotaNumberAck = null;
            m_bossBattleRank = null;
            m_bossBattleInfo = null;
            m_wildBossInfo.Clear();
            m_wildBossCode = 0;
        }

        private void BuildDailyInfo()
        {
            m_dailyInfo.Clear();
            CfgDailyInterface[] all = CfgDailyInterface.GetAll();
            if (all == null)
            {
                return;
            }
            for (int i = 0; i < all.Length; ++i)
            {
                if (all[i] == null)
                {
                    continue;
                }
                DailyInfo info = new DailyInfo((DailyType)all[i].id);
                info.isLimitActivity = GetActivity((DailyType)all[i].id) != null;
                info.btnType = all[i].ispvp;
                m_dailyInfo.Add(info);
                ChangeDailyInfo(info.type, -1);
            }
        }

        #region counters

        private static long Key(int type, int id)
        {
            return ((long)type << 32) | (uint)id;
        }

        private uint Counter(int type, int id)
        {
            uint value;
            return m_counters.TryGetValue(Key(type, id), out value) ? value : 0u;
        }

        /// <summary>The value of a daily counter (0 when the server sent none).</summary>
        public int GetDailyCounter(TDailyCounter type, int id = 0)
        {
            return (int)Counter((int)type, id);
        }

        /// <summary>Times the counter of this type for this map id was used today (type 1: entries).</summary>
        public int GetMapEnterCount(int mapId, int type = CounterType_MapEnter)
        {
            return (int)Counter(type, mapId);
        }

        public int GetMapEnterCount(MapType type, int id)
        {
            return (int)Counter((int)type, id);
        }

        /// <summary>Extra entries bought today for this map, counted under the purchase counter type.</summary>
        public int GetBuyMapEnterTimesCount(int mapId, int buyType)
        {
            return (int)Counter(buyType, mapId);
        }

        /// <summary>Times the activity was used today.</summary>
        public uint GetValue(DailyType type)
        {
            return Counter(CounterType_Daily, (int)type);
        }

        /// <summary>Entries today of the activity's map.</summary>
        public int GetMapEnterCountByType(DailyType type)
        {
            return GetMapEnterCount(GetMapIdByType(type));
        }

        /// <summary>Experience gained today on the experience map, and its daily cap.</summary>
        public uint GotExpValue
        {
            get { return (uint)GetDailyCounter(TDailyCounter.ExpmapEffectTime, 1); }
        }

        public uint GotExpUpperLimit
        {
            get { return (uint)Math.Max(1, Cfgglobalsetup.GetInt("expmap_exp_upperlimit")); }
        }

        #endregion

        #region activities

        public DailyInfo GetDailyInfo(DailyType type)
        {
            return m_dailyInfo.Find(d => d.type == type);
        }

        /// <summary>
        /// Works the state of an activity out again: valid once the player has its level, open
        /// while the server's last phase (else the activity table) says it runs (activities
        /// without times are always open).
        /// A state other than -1 is set as given.
        /// </summary>
        public void ChangeDailyInfo(DailyType type, int state)
        {
            DailyInfo info = GetDailyInfo(type);
            if (info == null)
            {
                return;
            }
            CfgDailyInterface cfg = CfgDailyInterface.Get((int)type);
            int level = LPersistentData.props == null ? 0 : LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            info.isValid = cfg != null && level >= cfg.level;
            if (state != -1)
            {
                info.state = state;
                return;
            }
            info.state = DailyServerActive(type) ? 1 : 0;
        }

        /// <summary>Whether the activity runs now: the server's last phase for it, else the activity table.</summary>
        public static bool DailyServerActive(DailyType type)
        {
            Cfgactivity activity = GetActivity(type);
            if (activity == null)
            {
                return true;
            }
            GS2U_ActivityState last;
            if (Instance.m_activityStates.TryGetValue(activity.id, out last))
            {
                return last.m_phase > 0; // the server's last phase outweighs the table's open column
            }
            return Cfgactivity.IsOpenActivity(activity.id);
        }

        /// <summary>
        /// The timed activity of a daily entry: the first activity row whose DailyInterfaceid is
        /// the entry (activity ids are numbered apart from the entries); null when none is.
        /// </summary>
        public static Cfgactivity GetActivity(DailyType type)
        {
            Cfgactivity[] all = Cfgactivity.GetAll();
            if (all == null)
            {
                return null;
            }
            for (int i = 0; i < all.Length; ++i)
            {
                if (all[i] != null && all[i].DailyInterfaceid == (int)type)
                {
                    return all[i];
                }
            }
            return null;
        }

        public bool IsDailyActive(int type)
        {
            ChangeDailyInfo((DailyType)type, -1); // the level and time as they are now, as CheckValid reads them
            DailyInfo info = GetDailyInfo((DailyType)type);
            return info != null && info.isValid && info.state >= 1;
        }

        /// <summary>A timed activity that runs now.</summary>
        public bool IsLimitActive(DailyType type)
        {
            DailyInfo info = GetDailyInfo(type);
            return info != null && info.isLimitActivity && DailyServerActive(type);
        }

        /// <summary>Whether the player may take part: the level is reached and, for a timed activity, it runs.</summary>
        public bool CheckValid(DailyType type)
        {
            ChangeDailyInfo(type, -1);
            DailyInfo info = GetDailyInfo(type);
            return info != null && info.isValid && (!info.isLimitActivity || info.state >= 1);
        }

        public string GetActivityTipsStateStr(int state)
        {
            return state >= 1 ? TextManager.GetText_S(TextDef.daily_open_time) : TextManager.GetText_S(TextDef.activity_limited_strings_5);
        }

        /// <summary>The last state the server announced for an activity (an empty state when none).</summary>
        public GS2U_ActivityState GetActivityState(ActivityType type)
        {
            GS2U_ActivityState state;
            if (!m_activityStates.TryGetValue((int)type, out state))
            {
                state = new GS2U_ActivityState();
                state.m_activityID = (int)type;
            }
            return state;
        }

        #endregion

        #region maps

        /// <summary>
        /// The map of an activity for the player's level: the activity's map list holds
        /// [lowest level, map id] pairs, and the last pair whose level is reached wins (the
        /// first pair when none is).
        /// </summary>
        public int GetMapIdByType(DailyType type)
        {
            CfgDailyInterface cfg = CfgDailyInterface.Get((int)type);
            if (cfg == null || cfg.mapid == null || cfg.mapid.Length == 0)
            {
                return 0;
            }
            int level = LPersistentData.props == null ? 0 : LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            int mapId = 0;
            for (int i = 0; i < cfg.mapid.Length; ++i)
            {
                int[] pair = cfg.mapid[i];
                if (pair == null || pair.Length == 0)
                {
                    continue;
                }
                int id = pair.Length > 1 ? pair[1] : pair[0];
                int minLevel = pair.Length > 1 ? pair[0] : 0;
                if (mapId == 0 || level >= minLevel)
                {
                    mapId = id;
                }
            }
            return mapId;
        }

        /// <summary>The team map of an activity for the player's level.</summary>
        public int GetMapIdByTypeForTeam(DailyType type)
        {
            CfgDailyInterface cfg = CfgDailyInterface.Get((int)type);
            if (cfg == null)
            {
                return 0;
            }
            int level = LPersistentData.props == null ? 0 : LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            int mapId = cfg.GetMapId(level);
            return mapId != 0 ? mapId : GetMapIdByType(type);
        }

        /// <summary>Whether a map is one of the activity's maps.</summary>
        private static bool IsMapOf(DailyType type, Cfgmapsetting map)
        {
            if (map == null)
            {
                return false;
            }
            CfgDailyInterface cfg = CfgDailyInterface.Get((int)type);
            if (cfg == null)
            {
                return false;
            }
            if (cfg.mapid != null)
            {
                for (int i = 0; i < cfg.mapid.Length; ++i)
                {
                    if (cfg.mapid[i] != null && Array.IndexOf(cfg.mapid[i], map.id) >= (cfg.mapid[i].Length > 1 ? 1 : 0))
                    {
                        return true;
                    }
                }
            }
            if (cfg.mapid_team != null)
            {
                for (int i = 0; i < cfg.mapid_team.Length; ++i)
                {
                    if (cfg.mapid_team[i] != null && Array.IndexOf(cfg.mapid_team[i], map.id) >= 0)
                    {
                        return true;
                    }
                }
            }
            return cfg.lookup_mapid == map.id;
        }

        public bool IsGuildSnowmanMap(Cfgmapsetting map) { return IsMapOf(DailyType.GuildSnowman, map); }
        public bool IsGuildBoss(Cfgmapsetting map) { return IsMapOf(DailyType.GuildBoss, map); }
        public bool IsGuildBattle(Cfgmapsetting map) { return IsMapOf(DailyType.GuildBattle, map); }
        public bool IsBikeRaceMap(Cfgmapsetting map) { return IsMapOf(DailyType.BikeRace, map); }
        public bool IsGoldCopyMap(Cfgmapsetting map) { return IsMapOf(DailyType.GoldCopy, map); }
        public bool IsDisorderedWorld(Cfgmapsetting map) { return IsMapOf(DailyType.DisorderedWorld, map); }
        public bool IsexperienceCopyMap(Cfgmapsetting map) { return IsMapOf(DailyType.CopyExperience, map); }
        public bool IsPetTerritoryMap(Cfgmapsetting map) { return IsMapOf(DailyType.PetTerritory, map); }
        public bool IsWeaponMaterialMap(Cfgmapsetting map) { return IsMapOf(DailyType.WeaponMaterial, map); }
        public bool IsGuildFacilitiesMap(Cfgmapsetting map) { return IsMapOf(DailyType.GuildFacilities, map); }

        /// <summary>
        /// Runs action once the scene of the map is on disk; when it is not, offers to update the
        /// resources instead.
        /// </summary>
        public void NeedUpdateResource(int mapId, Action action)
        {
            Cfgmapsetting map = Cfgmapsetting.Get(mapId);
            if (map == null || ResourcePatch.CheckSceneAssetFile(mapId, map.GetLevelName()))
            {
                if (action != null)
                {
                    action();
                }
                return;
            }
            ResourcePatch.checkWhetherCanUpdateToNextRes(null);
        }

        /// <summary>
        /// On a map change: the wild boss owner panel belongs to the map it was opened on, and
        /// the world boss state to the boss map.
        /// </summary>
        public void OpenOrCloseTemporaryPanel(Cfgmapsetting from, Cfgmapsetting to)
        {
            if (m_wildBossCode != 0)
            {
                m_wildBossCode = 0;
                WildBossBelongToPanel.Close();
            }
            if (from != null && to != null && from.id != to.id)
            {
                m_bossBattleInfo = null;
            }
        }

        #endregion

        #region taking the player there

        /// <summary>
        /// The button of an activity: the square dance applies to dance (its own level check); the
        /// battle royale opens its sign-up screen; an activity with an NPC sends the player to it;
        /// one with a map enters it (after its resources are checked).
        /// </summary>
        public void OnPanelButtonClick(DailyType type)
        {
            if (type == DailyType.SquareDance)
            {
                TimelimitedSquareDancing.Instance.ApllyForDance();
                return;
            }
            CfgDailyInterface cfg = CfgDailyInterface.Get((int)type);
            if (cfg == null)
            {
                return;
            }
            if (!CheckValid(type))
            {
                DailyInfo info = GetDailyInfo(type); // with the level reached, a timed activity that isn't running: its times
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, info != null && info.isValid
                    ? string.Format(TextManager.GetText_S(TextDef.daily_open_time), cfg.time)
                    : string.Format(TextManager.GetText_S(TextDef.daily_open_level), cfg.level), null, null, 0, MsgPriority.Low, true, true);
                return;
            }
            if (type == DailyType.BattleRoyale)
            {
                BattleRoyaleEnterPanel.Open();
                return;
            }
            if (cfg.npcid > 0)
            {
                MoveToNpcById(cfg.npcid);
                return;
            }
            int mapId = GetMapIdByType(type);
            if (mapId == 0)
            {
                return;
            }
            NeedUpdateResource(mapId, delegate
            {
                U2GS_EnterCopyMap msg = new U2GS_EnterCopyMap();
                msg.m_copyMapID = (ushort)mapId;
                Networker.Instance.SendMessage(msg);
            });
        }

        /// <summary>
        /// Walks the player to an NPC on this map; an NPC on another map is reached by teleporting
        /// to its map first.
        /// </summary>
        public void MoveToNpcById(int npcId)
        {
            LocalPlayer player = GameUtil.GetLocalPlayer();
            if (player == null)
            {
                return;
            }
            string mapName = TaskSys.TaskUtil.Instance.GetMapName(npcId, eTaskItemType.Npc);
            MapInfoData.MapBody body = TaskSys.TaskUtil.Instance.GetBriefMapInfo(npcId, eTaskItemType.Npc);
            NpcStubData npc = body == null || body.mapNpcStubs == null ? null : body.mapNpcStubs.Find(n => n.m_id == npcId);
            MoveTo(player, mapName, npc == null ? (Vector3?)null : npc.m_pos);
        }

        /// <summary>Walks the player to a monster's spawn point, teleporting to its map first when needed.</summary>
        public void MoveToMonsterById(int monsterId)
        {
            LocalPlayer player = GameUtil.GetLocalPlayer();
            if (player == null)
            {
                return;
            }
            string mapName = TaskSys.TaskUtil.Instance.GetMapName(monsterId, eTaskItemType.Monster);
            MapInfoData.MapBody body = TaskSys.TaskUtil.Instance.GetBriefMapInfo(monsterId, eTaskItemType.Monster);
            MonsterStubData monster = body == null || body.mapMonsterStubs == null ? null : body.mapMonsterStubs.Find(m => m.m_id == monsterId);
            MoveTo(player, mapName, monster == null ? (Vector3?)null : monster.m_pos);
        }

        private static void MoveTo(LocalPlayer player, string mapName, Vector3? pos)
        {
            if (string.IsNullOrEmpty(mapName))
            {
                return;
            }
            if (WorldState.activeScene != null && WorldState.activeScene.name != mapName)
            {
                GameUtil.TeleportToMap(Cfgmapsetting.Get(mapName));
                return;
            }
            if (pos.HasValue)
            {
                player.Action_MoveTo(pos.Value, 1f, true);
            }
        }

        #endregion

        #region wild bosses

        /// <summary>
        /// A monster appeared (appear) or left the view: for a wild boss the server is asked who
        /// owns it, and the owner panel closes when it leaves.
        /// </summary>
        public void IsWildBossBelongto(int monsterId, ulong code, bool appear)
        {
            if (appear)
            {
                if (Cfgwildboss.Get(monsterId) == null)
                {
                    return;
                }
                m_wildBossCode = code;
                U2GS_QueryMapBossInfo msg = new U2GS_QueryMapBossInfo();
                msg.m_targetCode = code;
                Networker.Instance.SendMessage(msg);
            }
            else if (m_wildBossCode != 0 && Cfgwildboss.Get(monsterId) != null)
            {
                m_wildBossCode = 0;
                WildBossBelongToPanel.Close();
            }
        }

        /// <summary>An actor died: when it is the tracked wild boss, its owner panel closes.</summary>
        public void CheckIsWildBossBelongTo(ulong deadCode)
        {
            if (m_wildBossCode != 0 && m_wildBossCode == deadCode)
            {
                m_wildBossCode = 0;
                WildBossBelongToPanel.Close();
            }
        }

        #endregion

        #region server messages

        private void OnNetMessage(GS2U_SendPlayerDailyCountList msg)
        {
            if (msg.m_playerDailyCountList == null)
            {
                return;
            }
            for (int i = 0; i < msg.m_playerDailyCountList.Count; ++i)
            {
                PlayerDailyCount c = msg.m_playerDailyCountList[i];
                m_counters[Key((int)c.m_dailyType, (int)c.m_dailyID)] = (uint)c.m_dailyValue;
            }
            if (currentTmp != null) currentTmp.UpdateCount();
            if (currentMaterialCopy != null) currentMaterialCopy.UpdateCount();
            if (currentDateUndergroundCity != null) currentDateUndergroundCity.UpdateCount();
            // The open copy, entry, goddess, team and daily list screens redraw their entries left and bought.
            CopyPanel copy = UIManager.Instance.FindUISceneByType<CopyPanel>(false);
            if (copy != null) copy.UpdateRemainCount();
            DailyEnterPanel enter = UIManager.Instance.FindUISceneByType<DailyEnterPanel>(false);
            if (enter != null && DailyEnterPanel.ActivityInfo != null && CfgDailyInterface.Get(DailyEnterPanel.ActivityInfo.id) != null) enter.SetCount();
            GuardGoddessPanel goddess = UIManager.Instance.FindUISceneByType<GuardGoddessPanel>(false);
            if (goddess != null) goddess.UpdateTimeCount();
            NewTeamPanel team = UIManager.Instance.FindUISceneByType<NewTeamPanel>(false);
            if (team != null && Singleton<NewTeamManager>.Instance.myTeamInfo != null) team.UpdateEnterCount();
            NewDailyPanel daily = UIManager.Instance.FindUISceneByType<NewDailyPanel>(false);
            if (daily != null && daily.dailyListPanel != null) daily.dailyListPanel.UpdateList();
        }

        private void OnNetMessage(GS2U_ActivityState msg)
        {
            m_activityStates[(int)msg.m_activityID] = msg;
            Cfgactivity activity = Cfgactivity.Get((int)msg.m_activityID);
            DailyInfo info = activity == null ? null : GetDailyInfo((DailyType)activity.DailyInterfaceid);
            if (info != null)
            {
                ChangeDailyInfo(info.type, msg.m_phase > 0 ? 1 : 0);
            }
        }

        private void OnNetMessage(GS2U_QueueNumber msg)
        {
            m_QueueNumber = msg;
            if (currentTmp != null) currentTmp.UpdateCount();
        }

        private void OnNetMessage(GS2U_AttackerDefenderQuotaNumberAck msg)
        {
            m_GS2U_AttackerDefenderQuotaNumberAck = msg;
            if (currentTmp != null) currentTmp.UpdateCount();
        }

        /// <summary>The boss battle's ranks: an open rank panel shows them.</summary>
        private void OnNetMessage(GS2U_BossBattleRankResult msg)
        {
            m_bossBattleRank = msg;
            BossBattleRankPanel panel = UIManager.Instance.FindUISceneByType<BossBattleRankPanel>(false);
            if (panel != null && panel.hasLoaded) panel.SetData();
        }

        /// <summary>The boss battle starts or ends: on its map (TBattleType.WildBoss) the rank panel opens or closes.</summary>
        private void OnNetMessage(GS2U_BossBattleState msg)
        {
            m_bossBattleInfo = msg;
            MainPanel main = UIManager.Instance.FindUISceneByType<MainPanel>(false);
            if (main != null && main.activityPanel != null) main.activityPanel.UpdateBossBattleState();
        }

        private void OnNetMessage(GS2U_InitWildBossInfo msg)
        {
            m_wildBossInfo = msg.m_bossInfoList ?? new List<WildBossInfo>();
            foreach (WildBossInfo info in m_wildBossInfo) WildBossPanel.UpdateBossInfo(info);
        }

        /// <summary>The battlefield's kill and gather counts show on its battle panel.</summary>
        private void OnNetMessage(GS2U_KillPlayerNumber msg)
        {
            Singleton<SinglePanelMgr>.Instance.battlePanel.SetData(msg);
        }

        /// <summary>The battlefield's kill rank (asked by a tap on its battle panel) shows the ranks and the player's own place and kills.</summary>
        private void OnNetMessage(GS2U_KillRank msg)
        {
            BattleRankPanel panel = Singleton<SinglePanelMgr>.Instance.battleRankPanel;
            panel.SetRankInfo(msg.m_rankList);
            panel.UpdateBattleInfo(msg.m_rankPos, msg.m_killCount);
        }

        /// <summary>A brave trial floor starts: its countdown panel shows the floor and time.</summary>
        private void OnNetMessage(GS2U_InitWarriorTrialMissionInfo msg)
        {
            WarriorTrialCountdownPanel.Open().OnNetMessage(msg);
        }

        private void OnNetMessage(GS2U_MapBossInfo msg)
        {
            if (msg.m_code != 0 && msg.m_code == m_wildBossCode)
            {
                WildBossBelongToPanel.Open(msg);
            }
        }

        /// <summary>The field boss's target shows on its panel (a tap selects it) while the player is in the fight.</summary>
        private void OnNetMessage(GS2U_NoticeWildBossTarget msg)
        {
            WildBossTarget.OPen(msg);
        }

        #endregion
    }
}
