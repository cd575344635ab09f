using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Game;
using Goods;
using Locale;
using Network;
using Network.Messages;
using PelnoTra;

namespace Guild
{
    /// <summary>
    /// Keeps the player's guild as the server reports it (id, name, level, title, notice, members,
    /// resources, the player's contribution), the guild skills learnt, the guild list pages, the
    /// loop-task wishes and donations, the snowman event, the territory facilities and the guild
    /// battle sign-up, and sends the guild requests the screens ask for.
    /// </summary>
    public class GuildManager : Singleton<GuildManager>
    {
        /// <summary>Levels of a learnt guild skill: the level learnt and the level in force.</summary>
        public class GuildExchangeInfo
        {
            public uint learnLevel;
            public uint validLevel;
        }

        public ulong guildID;
        public string guildName = string.Empty;
        public int guildLevel;
        /// <summary>The player's title in the guild (TGuildTitle).</summary>
        public int guildTitle = (int)TGuildTitle.tgNormal;
        /// <summary>The level of the player's guild post, for guild features that need one: its title's number
        /// (TGuildTitle), so the vice chairman (3) and the president (9) pass GuildBossManganer's "3 upward".</summary>
        public int selfGuildLevel;
        public ulong selfContribute;
        public string notice = string.Empty;
        public int memberNumber;
        public int maxMemberNumber;
        public ulong resource;
        public uint liveness;
        public int denoter;
        public uint fightForce;

        /// <summary>Guild list paging of the other-guilds screen.</summary>
        public uint listGuildInfoCurrPage;
        public uint listGuildInfoMaxPage;
        /// <summary>The guilds of the pages received so far.</summary>
        public List<GuildInfo> listGuildInfo = new List<GuildInfo>();

        /// <summary>A pending recruit invitation and its cool-down (seconds).</summary>
        public GuildInfo recruitGuildInfo;
        public ulong recruitRoleID;
        public string recruitRoleName = string.Empty;
        public uint recruitCD;

        public Dictionary<uint, GuildExchangeInfo> guildExchangeInfo = new Dictionary<uint, GuildExchangeInfo>();

        /// <summary>The members of the player's guild, as the member page last asked for them.</summary>
        public List<GuildMemberInfo> memberList = new List<GuildMemberInfo>();

        /// <summary>Loop-task wishes: the player's own and those of the other members; donation records.</summary>
        public GuildLoopTask_Get myLoopTask_Get;
        public List<GuildLoopTask_Get> loopTask_GetList = new List<GuildLoopTask_Get>();
        public List<GuildLoopTaskGiveHistory2> loopTaskGetHistory = new List<GuildLoopTaskGiveHistory2>();
        public Dictionary<ulong, string> loopTaskGetNameHistory = new Dictionary<ulong, string>();

        /// <summary>Snowman event: the stage (1-based) and the player's materials per stage; snowman effects by id.</summary>
        public int guildSnowMaterialProcess = 1;
        public uint[] guildSnowmanResorceOnPlayer;
        public Dictionary<int, Transform> snowVfxDic = new Dictionary<int, Transform>();

        /// <summary>Territory facilities: NPC id to NPC code, and the players riding facilities by role.</summary>
        public Dictionary<int, ulong> NpcAndFacilities = new Dictionary<int, ulong>();
        public Dictionary<ulong, RidePlayerInfo> rideSetInfo = new Dictionary<ulong, RidePlayerInfo>();

        /// <summary>Guild battle: the last sign-up list and whether the matching is over.</summary>
        public GS2U_GuildBattleApply guildBattleInfo;
        public bool isBattleMatchOver;

        private readonly Dictionary<ulong, ulong> m_systemNpcSets = new Dictionary<ulong, ulong>();
        private readonly Dictionary<ulong, uint> m_rideItemUses = new Dictionary<ulong, uint>();
        private ulong m_ownerBaseNpc;
        private Dictionary<uint, Dictionary<uint, Cfgguildexchange>> m_allExchange;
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
                NetMessageReg.Bind<GS2U_OpenGuildForm>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GuildList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_JoinGuild_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GuildOpResult>(OnNetMessage),
                NetMessageReg.Bind<GS2U_RequestJoinGuild_Ack>(OnNetMessage),
                NetMessageReg.Bind<GS2U_Guild_FastJoin_Ack>(OnNetMessage),
                NetMessageReg.Bind<GS2U_Recruit>(OnNetMessage),
                NetMessageReg.Bind<GS2U_Guild_ExchangeAll_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_Guild_Exchange_Ack>(OnNetMessage),
                NetMessageReg.Bind<GS2U_Guild_ShopBuy_Ack>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GuildLoopTask_MyGet_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GuildLoopTask_OpenUI_Ack>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GuildLoopTask_History_Ack>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GuildLoopTask_Give_Ack>(OnNetMessage),
                NetMessageReg.Bind<GS2U_Guild_Supplicate_Ack>(OnNetMessage),
                NetMessageReg.Bind<GS2U_Guild_SnowmanPlayer_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_Guild_SnowmanBegin_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_Guild_FairgroundRide_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GuildBattleApply>(OnNetMessage),
                NetMessageReg.Bind<GS2U_RequestLookMemberList>(OnNetMessage));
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

        /// <summary>Back to login: the role's guild, the lists and wishes kept of it and its sign-up are dropped.</summary>
        public void BackToLoginClearData()
        {
            guildID = recruitRoleID = selfContribute = resource = 0;
            guildName = notice = recruitRoleName = string.Empty;
            guildLevel = selfGuildLevel = memberNumber = maxMemberNumber = denoter = 0;
            guildTitle = (int)TGuildTitle.tgNormal;
            liveness = fightForce = listGuildInfoCurrPage = listGuildInfoMaxPage = recruitCD = 0;
            listGuildInfo.Clear();
            recruitGuildInfo = null;
            guildExchangeInfo.Clear();
            memberList.Clear();
            myLoopTask_Get = null;
            loopTask_GetList.Clear();
            loopTaskGetHistory.Clear();
            loopTaskGetNameHistory.Clear();
            guildSnowMaterialProcess = 1;
            guildSnowmanResorceOnPlayer = null;
            guildBattleInfo = null;
            isBattleMatchOver = false;
        }

        #region guild data

        /// <summary>Every guild skill by id and level (the guild exchange table).</summary>
        public Dictionary<uint, Dictionary<uint, Cfgguildexchange>> AllGuildExchange
        {
            get
            {
                if (m_allExchange == null)
                {
                    m_allExchange = new Dictionary<uint, Dictionary<uint, Cfgguildexchange>>();
                    Cfgguildexchange[] all = Cfgguildexchange.GetAll();
                    if (all != null)
                    {
                        foreach (Cfgguildexchange row in all)
                        {
                            if (row == null) continue;
                            Dictionary<uint, Cfgguildexchange> levels;
                            if (!m_allExchange.TryGetValue((uint)row.id, out levels))
                            {
                                levels = new Dictionary<uint, Cfgguildexchange>();
                                m_allExchange.Add((uint)row.id, levels);
                            }
                            levels[(uint)row.level] = row;
                        }
                    }
                }
                return m_allExchange;
            }
        }

        /// <summary>The facility row of a facility id at a level.</summary>
        public Cfgguild_ride GetRideByIDAndLevel(int id, int level)
        {
            Cfgguild_ride[] all = Cfgguild_ride.GetAll();
            if (all == null) return null;
            for (int i = 0; i < all.Length; ++i)
            {
                if (all[i] != null && all[i].id == id && all[i].level == level)
                {
                    return all[i];
                }
            }
            return null;
        }

        /// <summary>Fragments a member may wish for at once, by pet quality ("guild_wish_N" setup array).</summary>
        public int GetGuildWishValueN(int quality)
        {
            float[] values = GoodsValue.GetFloatArray("guild_wish_num", new float[] { 10 });
            int index = quality;
            if (index < 0) index = 0;
            if (index >= values.Length) index = values.Length - 1;
            return (int)values[index];
        }

        public string GetLoopTaskGetNameByID(ulong roleID)
        {
            string name;
            return loopTaskGetNameHistory.TryGetValue(roleID, out name) ? name : string.Empty;
        }

        /// <summary>Whether two actors (players or their pets' owners) are in the same guild.</summary>
        public bool IsInSameGuild(ulong ownerCode, ulong targetCode)
        {
            Scene scene = WorldState.activeScene;
            if (scene == null) return false;
            Character a = scene.Find<Character>(ownerCode);
            Character b = scene.Find<Character>(targetCode);
            if (a == null || b == null || a.props == null || b.props == null) return false;
            ulong ga = a.props.GetBaseProp<ulong>(RolebaseAttribute.GuildID);
            return ga != 0 && ga == b.props.GetBaseProp<ulong>(RolebaseAttribute.GuildID);
        }

        #endregion

        #region loop tasks

        /// <summary>A loop task the player may ask the guild's help for: in a guild, with no request open (none, or the server's empty record, id 0).</summary>
        public bool CanLoopTaskGet(Cfgtask cfg)
        {
            return cfg != null && guildID != 0 && (myLoopTask_Get == null || myLoopTask_Get.m_id == 0);
        }

        /// <summary>Whether the player may still ask for help today: the claims used (daily counter 6) are fewer than guild_claim_times.</summary>
        public bool LoopTaskGetCountEngouh()
        {
            return Singleton<Daily.DailyManager>.Instance.GetDailyCounter(Daily.TDailyCounter.LoopTaskNum, 6) < Cfgglobalsetup.GetInt("guild_claim_times");
        }

        public void GuildLoopTask_WantGet_Request(ushort taskID)
        {
            U2GS_GuildLoopTask_WantGet_Request msg = new U2GS_GuildLoopTask_WantGet_Request();
            msg.m_taskID = taskID;
            Networker.Instance.SendMessage(msg);
        }

        public void GuildLoopTask_Give_Request(ulong roleID, ushort id, uint count)
        {
            U2GS_GuildLoopTask_Give_Request msg = new U2GS_GuildLoopTask_Give_Request();
            msg.m_roleID = roleID;
            msg.m_id = id;
            msg.m_count = count;
            Networker.Instance.SendMessage(msg);
        }

        public void GuildLoopTask_History_Request()
        {
            Networker.Instance.SendMessage(new U2GS_GuildLoopTask_History_Request());
        }

        public void RequestGuildSupplicate(ushort itemID)
        {
            U2GS_Guild_Supplicate_Request msg = new U2GS_Guild_Supplicate_Request();
            msg.m_itemID = itemID;
            Networker.Instance.SendMessage(msg);
        }

        #endregion

        #region shop and skills

        public void RequestGuildShopBuy(uint shopID, uint count)
        {
            U2GS_Guild_ShopBuy_Request msg = new U2GS_Guild_ShopBuy_Request();
            msg.m_shopID = shopID;
            msg.m_count = count;
            Networker.Instance.SendMessage(msg);
        }

        public void RequestGuildExchange(uint id, uint level)
        {
            U2GS_Guild_Exchange_Request msg = new U2GS_Guild_Exchange_Request();
            msg.m_id = id;
            msg.m_level = level;
            Networker.Instance.SendMessage(msg);
        }

        #endregion

        #region territory, snowman and facilities

        public void RequestFairgroundEnter(ulong id)
        {
            U2GS_Guild_FairgroundEnter_Request msg = new U2GS_Guild_FairgroundEnter_Request();
            msg.m_guildID = id;
            Networker.Instance.SendMessage(msg);
        }

        public void RequestDonateSnowmanResorce(uint process, uint index)
        {
            U2GS_Guild_SnowmanDonate_Request msg = new U2GS_Guild_SnowmanDonate_Request();
            msg.m_process = process;
            msg.m_index = index;
            Networker.Instance.SendMessage(msg);
        }

        /// <summary>Near a snowman: its donate button (the snowman screen) shows; away from it, it closes.</summary>
        public void ShowSnowManSubmitBtn(bool show, int snowID)
        {
            if (show)
            {
                GuildActivityPanel.Open((uint)snowID);
            }
            else
            {
                GuildActivityPanel.Close();
            }
        }

        /// <summary>The 0-based index of a snowman among the snowmen of the map, by its id.</summary>
        public int GetSnowIndexByID(uint id)
        {
            List<int> ids = new List<int>(snowVfxDic.Keys);
            ids.Sort();
            int index = ids.IndexOf((int)id);
            return index < 0 ? 0 : index;
        }

        /// <summary>A snowman NPC came into view; its effect is shown at its stage.</summary>
        public void SetSnowModel(LookInfoNpc npc)
        {
            Transform vfx;
            if (npc != null && snowVfxDic.TryGetValue((int)npc.m_id, out vfx) && vfx != null)
            {
                vfx.gameObject.SetActive(true);
            }
        }

        /// <summary>Whether an NPC is a guild facility (it has a facility row).</summary>
        public bool NpcIsSet(int npcId)
        {
            return Cfgride.GetCfgride(npcId) != null;
        }

        public void SetSetNpcs(LookInfoNpc npc, Cfgnpc cfg)
        {
            if (npc != null && cfg != null)
            {
                NpcAndFacilities[cfg.id] = npc.m_code;
            }
        }

        public void SetSystemNPCSet(ulong code, Cfgride_system cfg)
        {
            if (cfg != null)
            {
                m_systemNpcSets[code] = (ulong)cfg.id;
            }
        }

        /// <summary>On the guild battle map: the base NPC (30027 or 30028) named after the player's guild.</summary>
        public void SetOwnerBaseNpc(LookInfoNpc npc)
        {
            if (npc != null && (npc.m_id == 30027u || npc.m_id == 30028u) && !string.IsNullOrEmpty(guildName) && npc.m_name == guildName)
            {
                m_ownerBaseNpc = (ulong)npc.m_id;
            }
        }

        public ulong GetOwnerBaseNpc
        {
            get { return m_ownerBaseNpc; }
        }

        /// <summary>The sign-in marks of the two guild battle bases (the base NPC ids).</summary>
        public int[] GetT_Oguildsignid()
        {
            return new int[] { 30027, 30028 };
        }

        /// <summary>The name shown on the world map for a guild mark (the NPC's name).</summary>
        public string GetMapStringById(uint id)
        {
            Cfgnpc cfg = Cfgnpc.Get((int)id);
            return cfg == null ? string.Empty : cfg.name;
        }

        /// <summary>Talking to a facility NPC: a rider is shown the ride, anyone else the facility.</summary>
        public void TalkToNpc(ulong code, Cfgnpc cfgnpc, Cfgride ride)
        {
            RidePlayerInfo info;
            if (rideSetInfo.TryGetValue(LPersistentData.lpRoleId, out info))
            {
                GuildFacilitiesPlayPanel.Open(info);
                return;
            }
            GoodsInfoBase goods = null;
            foreach (GoodsInfoBase g in BackpackInfoManager.Instance.GetBaseInfo(ContainerType.Item_Location_Bag))
            {
                if (ride != null && g.m_id == (uint)ride.id)
                {
                    goods = g;
                    break;
                }
            }
            GuildFacilitiesPanel.Open(goods);
        }

        /// <summary>Whether the player rides a facility now.</summary>
        public bool IsPlayingSet()
        {
            return rideSetInfo.ContainsKey(LPersistentData.lpRoleId);
        }

        /// <summary>Whether a facility item is built (in use) now.</summary>
        public bool IsPlaying(GoodsInfoBase goods)
        {
            if (goods == null) return false;
            foreach (RidePlayerInfo info in rideSetInfo.Values)
            {
                if (info.m_itemUID == goods.m_uid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Uses left of a facility item: the ride row's uses less the uses the server reported.</summary>
        public int GetRideItemLeftTime(ulong uid, int itemId)
        {
            Cfgride ride = Cfgride.Get(itemId);
            int max = ride == null ? 0 : ride.maxTimes;
            uint used;
            m_rideItemUses.TryGetValue(uid, out used);
            return Math.Max(0, max - (int)used);
        }

        /// <summary>A facility may be built where no other facility stands within distance.</summary>
        public bool CanBuildSet(int distance)
        {
            LocalPlayer player = GameUtil.GetLocalPlayer();
            Scene scene = WorldState.activeScene;
            if (player == null || scene == null) return true;
            foreach (ulong code in NpcAndFacilities.Values)
            {
                Character npc = scene.Find<Character>(code);
                if (npc != null && Vector3.Distance(npc.position, player.position) < distance)
                {
                    return false;
                }
            }
            return true;
        }

        public void RequestUseRideSet(ulong uid, byte change)
        {
            U2GS_Guild_FairgroundRide_Request msg = new U2GS_Guild_FairgroundRide_Request();
            msg.m_itemUID = uid;
            msg.m_change = change;
            Networker.Instance.SendMessage(msg);
        }

        public void RequestDownRideSet()
        {
            Networker.Instance.SendMessage(new U2GS_Guild_FairgroundRideDown_Request());
        }

        /// <summary>The player left the facility: the ride screen closes.</summary>
        public void RideSetDown()
        {
            rideSetInfo.Remove(LPersistentData.lpRoleId);
            GuildFacilitiesPlayPanel.Close();
        }

        #endregion

        #region guild battle

        /// <summary>Asks for the sign-up list; its answer opens the guild battle screen.</summary>
        public void OpenGuildBattleSignUpPanel()
        {
            Networker.Instance.SendMessage(new U2GS_GuildBattleApply_Request());
        }

        #endregion

        #region server messages

        /// <summary>
        /// A guild's details: with the guild list open, another guild's details only show at its
        /// top; the player's own guild form is kept and opens the guild screen (a level raised
        /// plays the upgrade effect).
        /// </summary>
        private void OnNetMessage(GS2U_OpenGuildForm msg)
        {
            OtherGuildPanel other = UIManager.Instance.FindUISceneByType<OtherGuildPanel>(false);
            if (other != null)
            {
                other.UpdateTopUI(msg);
                if (msg.m_guildID != guildID) return;
            }
            bool levelUp = guildID == msg.m_guildID && guildLevel > 0 && msg.m_guildLevel > guildLevel;
            guildID = msg.m_guildID;
            guildName = msg.m_guildName ?? string.Empty;
            guildLevel = msg.m_guildLevel;
            guildTitle = msg.m_guildTitle;
            selfGuildLevel = msg.m_guildTitle;
            notice = msg.m_notice ?? string.Empty;
            memberNumber = msg.m_memberNumber;
            maxMemberNumber = msg.m_maxMemberNumber;
            resource = (ulong)msg.m_resource;
            liveness = (uint)msg.m_liveness;
            denoter = msg.m_denoter;
            fightForce = msg.m_fightForce;
            selfContribute = msg.m_selfContribute;
            if (other != null) return;
            MyGuildPanel panel = MyGuildPanel.Open();
            panel.UpdateUI();
            if (levelUp) panel.ShowImproveVfx();
        }

        private void OnNetMessage(GS2U_GuildList msg)
        {
            listGuildInfoCurrPage = msg.m_pageNumber;
            listGuildInfoMaxPage = msg.m_maxPageNumber;
            if (listGuildInfoCurrPage <= 1)
            {
                listGuildInfo.Clear();
            }
            if (msg.m_guildList != null)
            {
                listGuildInfo.AddRange(msg.m_guildList);
            }
            OtherGuildPanel.Open().UpdateUI();
        }

        private void OnNetMessage(GS2U_JoinGuild_Sync msg)
        {
            guildID = msg.m_guildID;
            guildName = msg.m_guildName ?? string.Empty;
            if (guildID == 0)
            {
                guildTitle = (int)TGuildTitle.tgNormal;
                selfGuildLevel = 0;
                selfContribute = 0;
                guildExchangeInfo.Clear();
                guildBattleInfo = null;
                isBattleMatchOver = false;
                MyGuildPanel.Close();
                MyGuildMemberPanel.Close();
                DonateConfirmPanel.Close();
                GuildGodPanel.Close();
                UIManager.Instance.CloseScene(UIManager.Instance.FindUISceneByType<GuildWishItemPanel>());
                UIManager.Instance.CloseScene(UIManager.Instance.FindUISceneByType<GuildShopPanel>());
                UIManager.Instance.CloseScene(UIManager.Instance.FindUISceneByType<GuildBattlePanel>());
                UIManager.Instance.CloseScene(UIManager.Instance.FindUISceneByType<ChangeGuildNoticePanel>());
                UIManager.Instance.CloseScene(UIManager.Instance.FindUISceneByType<GuildBossPanel>());
                UIManager.Instance.CloseScene(UIManager.Instance.FindUISceneByType<GuildBossRankPanel>());
                UIManager.Instance.CloseScene(UIManager.Instance.FindUISceneByType<GuildBossBuyBuffPanel>());
                GuildActivityEnterPanel.Close();
                GuildDonateMsgPanel.Close();
            }
            OtherGuildPanel other = UIManager.Instance.FindUISceneByType<OtherGuildPanel>(false);
            if (other != null) other.UpdateUI();
        }

        /// <summary>A guild operation (create, upgrade) went through: the guild form is asked for again.</summary>
        private void OnNetMessage(GS2U_GuildOpResult msg)
        {
            if (guildID == 0) return;
            CreateGuildPanel create = UIManager.Instance.FindUISceneByType<CreateGuildPanel>(false);
            if (create != null) UIManager.Instance.CloseScene(create);
            OtherGuildPanel other = UIManager.Instance.FindUISceneByType<OtherGuildPanel>(false);
            if (other != null) UIManager.Instance.CloseScene(other);
            Networker.Instance.SendMessage(new U2GS_OpenGuildForm());
        }

        /// <summary>The application went in: its row on the guild list shows it applied.</summary>
        private void OnNetMessage(GS2U_RequestJoinGuild_Ack msg)
        {
            OtherGuildPanel other = UIManager.Instance.FindUISceneByType<OtherGuildPanel>(false);
            if (other != null) other.UpdateGuildList(msg.m_guildID, msg.m_rvGuildID);
        }

        /// <summary>Quick join answered: once in a guild, its form is asked for as after joining.</summary>
        private void OnNetMessage(GS2U_Guild_FastJoin_Ack msg)
        {
            OnNetMessage(new GS2U_GuildOpResult());
        }

        private void OnNetMessage(GS2U_Recruit msg)
        {
            recruitGuildInfo = msg.m_guildInfo;
            recruitRoleID = msg.m_roleID;
            recruitRoleName = msg.m_roleName ?? string.Empty;
            MainPanel main = UIManager.Instance.FindUISceneByType<MainPanel>(false);
            if (main != null && recruitGuildInfo != null)
            {
                main.ShowGuildRecruited(true);
            }
        }

        private void OnNetMessage(GS2U_Guild_ExchangeAll_Sync msg)
        {
            guildExchangeInfo.Clear();
            if (msg.m_list == null) return;
            for (int i = 0; i < msg.m_list.Count; ++i)
            {
                GuildExchangeInfo info = new GuildExchangeInfo();
                info.learnLevel = msg.m_list[i].m_learnLevel;
                info.validLevel = msg.m_list[i].m_validLevel;
                guildExchangeInfo[msg.m_list[i].m_id] = info;
            }
        }

        private void OnNetMessage(GS2U_Guild_Exchange_Ack msg)
        {
            if (msg.m_result != 0) return;
            GuildExchangeInfo info;
            if (!guildExchangeInfo.TryGetValue(msg.m_id, out info))
            {
                info = new GuildExchangeInfo();
                guildExchangeInfo.Add(msg.m_id, info);
            }
            info.learnLevel = msg.m_learnLevel;
            info.validLevel = msg.m_validLevel;
            GuildShopPanel shop = UIManager.Instance.FindUISceneByType<GuildShopPanel>(false);
            if (shop != null && shop.skillPanel != null) shop.skillPanel.UpdateSkill(msg.m_id, msg.m_validLevel);
        }

        private void OnNetMessage(GS2U_Guild_ShopBuy_Ack msg)
        {
            selfContribute = msg.m_contribute;
            GuildShopPanel shop = UIManager.Instance.FindUISceneByType<GuildShopPanel>(false);
            if (shop != null) shop.UpdateAfterBuy(msg);
        }

        private void OnNetMessage(GS2U_GuildLoopTask_MyGet_Sync msg)
        {
            // An empty record (m_id 0) is the server's way of saying she has no wish: kept as none.
            myLoopTask_Get = msg.m_info != null && msg.m_info.m_id != 0 ? msg.m_info : null;
            GuildDonatePanel donate = UIManager.Instance.FindUISceneByType<GuildDonatePanel>(false);
            if (donate != null) donate.SetMyself();
            // The task screen draws its ask strip from this record: its page is drawn again, as the task manager's refresh does.
            TaskSys.TaskPanel taskPanel = TaskSys.TaskPanel.GetExistingTaskPanel();
            TaskSys.sGuildTaskState doing = TaskManager.GetInstance().GetGuildTaskHeap().Find(t => t.mTaskState == TaskSys.eGuildTaskState.Doing);
            if (taskPanel != null && doing != null) taskPanel.SendMessage("Updatepanel", doing.mTask.ID);
        }

        /// <summary>A gift or a wish went through: the wishes are asked for again.</summary>
        private void OnNetMessage(GS2U_GuildLoopTask_Give_Ack msg)
        {
            DonateConfirmPanel.Close();
            if (UIManager.Instance.FindUISceneByType<GuildDonatePanel>(false) != null)
                Networker.Instance.SendMessage(new U2GS_GuildLoopTask_OpenUI_Request());
        }

        private void OnNetMessage(GS2U_Guild_Supplicate_Ack msg)
        {
            GuildWishItemPanel wish = UIManager.Instance.FindUISceneByType<GuildWishItemPanel>(false);
            if (wish != null) wish.ClosePanel(null);
            OnNetMessage(new GS2U_GuildLoopTask_Give_Ack());
        }

        private void OnNetMessage(GS2U_GuildLoopTask_OpenUI_Ack msg)
        {
            // An empty own record (m_id 0) means no wish of her own: kept as none.
            myLoopTask_Get = msg.m_myInfo != null && msg.m_myInfo.m_id != 0 ? msg.m_myInfo : null;
            loopTask_GetList.Clear();
            if (msg.m_list != null)
            {
                loopTask_GetList.AddRange(msg.m_list);
            }
            GuildDonatePanel donate = UIManager.Instance.FindUISceneByType<GuildDonatePanel>(false);
            if (donate != null) donate.UpdateUI();
        }

        private void OnNetMessage(GS2U_GuildLoopTask_History_Ack msg)
        {
            loopTaskGetHistory.Clear();
            if (msg.m_list == null) return;
            for (int i = 0; i < msg.m_list.Count; ++i)
            {
                GuildLoopTaskGiveHistory2 h = msg.m_list[i];
                loopTaskGetHistory.Add(h);
                if (h.m_history != null)
                {
                    loopTaskGetNameHistory[h.m_history.m_roleID] = h.m_history.m_roleName;
                    loopTaskGetNameHistory[h.m_history.m_tarRoleID] = h.m_history.m_tarRoleName;
                }
            }
            GuildDonatePanel donate = UIManager.Instance.FindUISceneByType<GuildDonatePanel>(false);
            if (donate != null) donate.SetRecordPanel();
        }

        private void OnNetMessage(GS2U_Guild_SnowmanPlayer_Sync msg)
        {
            guildSnowMaterialProcess = Math.Max(1, (int)msg.m_process);
            guildSnowmanResorceOnPlayer = msg.m_resources == null ? null : msg.m_resources.ToArray();
            // The open snowman screen is opened again on the new count (the no-snowball view at 0).
            GuildActivityPanel snowman = UIManager.Instance.FindUISceneByType<GuildActivityPanel>(false);
            if (snowman != null)
            {
                GuildActivityPanel.Close();
                GuildActivityPanel.Open(snowman.SnowID);
            }
        }

        /// <summary>The guild's snowman copy opens: its notice offers to enter.</summary>
        private void OnNetMessage(GS2U_Guild_SnowmanBegin_Sync msg)
        {
            GuildActivityEnterPanel.Open();
        }

        private void OnNetMessage(GS2U_Guild_FairgroundRide_Sync msg)
        {
            if (msg.m_info == null) return;
            if (msg.m_isDown)
            {
                rideSetInfo.Remove(msg.m_info.m_roleID);
                if (msg.m_info.m_roleID == LPersistentData.lpRoleId)
                {
                    GuildFacilitiesPlayPanel.Close();
                }
            }
            else
            {
                rideSetInfo[msg.m_info.m_roleID] = msg.m_info;
                m_rideItemUses[msg.m_info.m_itemUID] = msg.m_usedTimes;
                if (msg.m_info.m_roleID == LPersistentData.lpRoleId)
                {
                    GuildFacilitiesPlayPanel.Open(msg.m_info);
                }
            }
        }

        private void OnNetMessage(GS2U_RequestLookMemberList msg)
        {
            memberList.Clear();
            if (msg.m_memberList != null)
            {
                memberList.AddRange(msg.m_memberList);
            }
            MyGuildMemberPanel panel = UIManager.Instance.FindUISceneByType<MyGuildMemberPanel>(false);
            if (panel != null) panel.UpdateMembers();
        }

        private void OnNetMessage(GS2U_GuildBattleApply msg)
        {
            guildBattleInfo = msg;
            isBattleMatchOver = msg.m_targetGuildID > 0;
            GuildBattlePanel panel = GuildBattlePanel.Open(msg);
            // A screen already drawn (before the sign-up) draws this one.
            if (panel != null && panel.hasLoaded) panel.SignUpCallBack(msg);
        }

        #endregion
    }
}
