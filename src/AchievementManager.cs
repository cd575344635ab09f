/*
 * Keeps the client-side copy of the player's achievement progress and badge collection, fed by the
 * four server messages registered in Initialize. The achievement list message seeds m_dicSchedule
 * with one entry per opened achievement. Single-achievement messages then update those entries in
 * place, so updates for ids not yet in the dictionary are ignored. After each progress change
 * CachedIdIfCanRequest files the id under its tab in m_dicTypeCanRequest, which the Check methods
 * read for red points. Badge messages fill m_dicBadge per map and keep m_badgesCurrentCount in
 * step, and UI code reads ordered AchieveItem lists built from the same dictionaries.
 */
using Network;
using Network.Messages;
using System.Collections.Generic;
using Common;
using Database;
/// <summary>
/// 游戏内数据统计对象管理器
/// </summary>
public class AchievementManager : Singleton<AchievementManager>
{
    // 称号栏页签数量
    private const int TypeCount = 6;
    /// <summary>
    /// Created in Initialize with the four achievement and badge message handlers.
    /// </summary>
    private NetMessageReg m_msgReg;

    // 成就大类数据中间层
    private Dictionary<int, AchieveSchedule> m_dicSchedule;
    // 大类解锁徽章列表
    public Dictionary<int, List<int>> m_dicTypeCanRequest;

    // 已有徽章数据
    public Dictionary<int, List<uint>> m_dicBadge;
    // 徽章列表
    private List<int> m_badgeIds;
    // 徽章列表（取库）
    public List<int> BadgeIds
    {
        get
        {
            // Loaded lazily from config on first read, so the list exists even before any badge
            // message arrives.
            if (m_badgeIds == null)
            {
                m_badgeIds = new List<int>();
                var collections = Cfgachievecollection.GetAll();
                for (int i = 0; i < collections.Length; i++)
                {
                    // The config's map value is the badge id, and it doubles as the key of
                    // m_dicBadge.
                    m_badgeIds.Add(collections[i].map);
                }
            }
            return m_badgeIds;
        }
        set
        {
            m_badgeIds = value;
        }
    }
    // 称号栏页签名列表
    public string[] m_typeNames;

    // 成就的中间层
    public Dictionary<int, AchieveSchedule> DicSchedule
    {
        get{return m_dicSchedule;}
        set{m_dicSchedule = value;}
    }
    // 成就点数
    public int m_achievePoints;
    // 系统统计获得的钻石数
    public int m_diamends;

    // 玩家获得的所有徽章总数
    int m_badgesTotalCount;
    public int BadgesCurrentCount
    {
        get { return m_badgesCurrentCount; }
        set { m_badgesCurrentCount = value; }
    }
    // 玩家已获得的徽章数量
    int m_badgesCurrentCount;

    public int BadgesTotalCount
    {
        get { return m_badgesTotalCount; }
        set { m_badgesTotalCount = value; }
    }

    // 等级限制成就根据宝箱奖励弹出窗口，与徽章弹出窗口
    int m_achiLevel;
    /// <summary>
    /// Minimum local player level before OnGS2U_BadgeInfo opens the new-badge popup.
    /// </summary>
    int m_badgeLevel;

    public override void Initialize()
    {
        // Holds four tab names, and CheckComlateAchievement loops over this length, so it checks
        // only keys 0 to 3 even though six lists are created below.
        m_typeNames = new string[]{
            Locale.TextManager.GetText_S(Locale.TextDef.common_braveRoad),
            Locale.TextManager.GetText_S(Locale.TextDef.common_endlessWealth),
            Locale.TextManager.GetText_S(Locale.TextDef.common_peak_of_perfection),
            Locale.TextManager.GetText_S(Locale.TextDef.common_sociality)
                };
        m_dicSchedule = new Dictionary<int, AchieveSchedule>();
        m_dicBadge = new Dictionary<int, List<uint>>();
        m_dicTypeCanRequest = new Dictionary<int, List<int>>();
        // Taken from config once and not reset in Uninitialize, since it does not depend on the
        // player.
        m_badgesTotalCount = Cfgachievecollection.GetTotalItemsCount();
        // Keys 0 to TypeCount-1 are created up front so that CachedIdIfCanRequest finds a list for
        // config types 1 to 6.
        for (int i = 0; i < TypeCount; i++)
        {
            m_dicTypeCanRequest.Add(i, new List<int>());
        }
        m_achievePoints = 0;
        m_diamends = 0;
        m_msgReg = new NetMessageReg(
            NetMessageReg.MakePair(MessageType.MSG_GS2U_AchieveScheduleList, OnGS2U_AchieveScheduleList),
            NetMessageReg.MakePair(MessageType.MSG_GS2U_AchieveSchedule, OnGS2U_AchieveSchedule),
            NetMessageReg.MakePair(MessageType.MSG_GS2U_BadgeInfoList, OnGS2U_BadgesList),
            NetMessageReg.MakePair(MessageType.MSG_GS2U_BadgeInfo, OnGS2U_BadgeInfo)
        );

        var probe = Cfgglobalsetup.GetInt("achievement_level");
        // A config value of 0 is treated as unset, so both thresholds fall back to level 20.
        m_achiLevel = probe == 0 ? 20 : probe;
        probe = Cfgglobalsetup.GetInt("badge_level");
        m_badgeLevel = probe == 0 ? 20 : probe;

        // Keeps m_achievePoints in sync with the local player's attribute whenever any attribute
        // changes.
        Game.Sig.property.slot_AttributeChange_int += OnPointsChanged;
    }

    /// <summary>
    /// Empties the per-tab and per-map lists but keeps their keys, so a later list message can
    /// refill them without rebuilding the dictionaries.
    /// </summary>
    public override void Uninitialize()
    {
        m_achievePoints = 0;
        m_diamends = 0;
        m_dicSchedule.Clear();
        m_badgesCurrentCount = 0;
        foreach (var item in m_dicTypeCanRequest.Values)
        {
            item.Clear();
        }
        foreach (var item in m_dicBadge.Values)
        {
            item.Clear();
        }
    }

    void OnPointsChanged(PelnoTra.Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        // Rereads the achievement attribute for any attribute change, but only for the local
        // player.
        if (character != null && character.IsLocalPlayer())
            m_achievePoints = character.props.GetBaseProp<int>(RolebaseAttribute.PriProp_Achieve);
    }

    /// <summary>
    /// 客户端请求更新成就
    /// </summary>
    /// <param name="id">成就ID</param>
    public void RequestAchieveValue(int id)
    {
        // The id is narrowed to ushort, so it must fit in 0 to 65535.
        U2GS_ReceiveAchieveValue sche = new U2GS_ReceiveAchieveValue()
        {
            m_achieveID = (ushort)id
        };
        Networker.Instance.SendMessage(sche);
    }

    void OnGS2U_AchieveSchedule(BaseMessage msg)
    {
        GS2U_AchieveSchedule resp = msg as GS2U_AchieveSchedule;
        AchieveSchedule sche = null;
        // Updates for achievements not seeded by the list message find no entry and are skipped
        // entirely.
        m_dicSchedule.TryGetValue(resp.m_achieveID, out sche);
        if (sche != null)
        {
            // Same reward step but a new complete step means a new step was reached without
            // claiming, which is the case that may show the new-achievement popup.
            if (sche.m_scheduleRewardID == resp.m_scheduleRewardID && sche.m_scheduleCompleteID != resp.m_scheduleCompleteID)
            {
                sche.m_scheduleCompleteID = resp.m_scheduleCompleteID;
                sche.m_scheduleCompleteNum = resp.m_scheduleCompleteNum;
                sche.m_scheduleRewardID = resp.m_scheduleRewardID;
                if(MainMenuPanel.IsMenuActive(TMenuType.Achievement)){
                    var ach = Cfgachievement.Get(sche.m_achieveID);
                    // Achievements whose config type is 999 never trigger the popup.
                    if (ach.type != 999)
                    {
                        NewAchievementPanel newPanel = Singleton<SinglePanelMgr>.Instance.GetNewAchievementPanel();
                        // The popup is built only when none is already showing, so a burst of
                        // completions shows one panel.
                        if (newPanel == null)
                        {
                            newPanel = Singleton<SinglePanelMgr>.Instance.NewAchievementPanel;
                            var achiItem = GenAchiItem(sche);
                            if (achiItem != null)
                            {
                                newPanel.m_achi = achiItem;
                                newPanel.OnStartData();
                            }
                        }
                    }
                }
            }
            else if (sche.m_scheduleRewardID != resp.m_scheduleRewardID && sche.m_scheduleCompleteID == resp.m_scheduleCompleteID)
            {
                // A changed reward step with an unchanged complete step means a reward was
                // claimed. For example, a reward step going to 3 adds the diamonds of step index
                // 2, and the clamp keeps index 0 when the reward step is 0.
                var ach = Cfgachievement.Get(resp.m_achieveID);
                // 宝石数目加
                m_diamends += ach.GetDiamendCurrentStep(UnityEngine.Mathf.Clamp(resp.m_scheduleRewardID - 1, 0, int.MaxValue));
            }
            // Fields are written unconditionally so that updates matching neither branch above
            // still reach the cached schedule.
            sche.m_scheduleCompleteID = resp.m_scheduleCompleteID;
            sche.m_scheduleCompleteNum = resp.m_scheduleCompleteNum;
            sche.m_scheduleRewardID = resp.m_scheduleRewardID;

            // 0. cached id if can request.
            CachedIdIfCanRequest(sche);

            // Resetting an open panel replays its update animations with the new data.
            AchievementPanel panel = Common.UIManager.Instance.FindUISceneByType<AchievementPanel>(false);
            if (panel != null)
            {
                // 1. play update animations.
                panel.Reset();
            }

            // 0. new red point update 
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Achievement);
            // Marks every tab red point, because the changed achievement can belong to any of
            // them.
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.BraveRoad);
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.EndlessWealth);
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Peak_of_perfection);
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Sociality);
            // The message is recycled only after a known achievement id has been handled.
            MessageFactory.RecycleMessage(msg);
        }
    }

    /// <summary>
    /// True when the achievement menu is enabled and any tab has a finished but unclaimed
    /// achievement.
    /// </summary>
    public bool CheckComlateAchievement()
    {
        if (!MainMenuPanel.IsMenuActive(TMenuType.Achievement))
            return false;
        if (m_typeNames != null)
        {
            for (int typeIndex = 0; typeIndex < m_typeNames.Length; typeIndex++)
            {
                if (CheckCanRequest(typeIndex))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tab index 0 corresponds to config type 1 through the minus-one mapping in
    /// CachedIdIfCanRequest. A null m_typeNames means Initialize has not run, so false is returned.
    /// </summary>
    public bool CheckbraveRoad()
    {
        if (m_typeNames == null)
        {
            return false;
        }
        else
        {
            if (CheckCanRequest(0))
                return true;
            return false;
        }
    }

    public bool CheckendlessWealth()
    {
        if (m_typeNames == null)
        {
            return false;
        }
        else
        {
            if (CheckCanRequest(1))
                return true;
            return false;
        }
    }

    public bool Checkpeak_of_perfection()
    {
        if (m_typeNames == null)
        {
            return false;
        }
        else
        {
            if (CheckCanRequest(2))
                return true;
            return false;
        }
    }

    public bool Checksociality()
    {
        if (m_typeNames == null)
        {
            return false;
        }
        else
        {
            if (CheckCanRequest(3))
                return true;
            return false;
        }
    }

    /// <summary>
    /// 创建一个成就结构（本地）
    /// </summary>
    /// <param name="id">成就id</param>
    /// <returns>新的紧Id数据</returns>
    AchieveSchedule NewAchieveSchedule(int id)
    {
        // All progress fields start at zero, meaning nothing is completed or claimed.
        return new AchieveSchedule()
        {
            m_achieveID = (ushort)id,
            m_scheduleCompleteID = 0,
            m_scheduleRewardID = 0,
            m_scheduleCompleteNum = 0
        };
    }
    /// <summary>
    /// cached id if can request if finish achievement but nor request yet.
    /// </summary>
    /// <param name="schedule"></param>
    void CachedIdIfCanRequest(AchieveSchedule schedule)
    {
        var ach = Cfgachievement.Get(schedule.m_achieveID);
        List<int> list = null;
        // Config types are 1-based while the tab keys are 0-based, so type 1 goes to key 0. Type
        // 999 maps to key 998, which does not exist, so such achievements are never tracked.
        if (m_dicTypeCanRequest.TryGetValue(ach.type - 1, out list))
        {
            // A complete step ahead of the reward step means at least one reward is waiting to be
            // claimed. Once they are equal, the id leaves the list.
            if (schedule.m_scheduleCompleteID > schedule.m_scheduleRewardID)
            {
                if (!list.Contains(schedule.m_achieveID))
                    list.Add(schedule.m_achieveID);
            }
            else
            {
                list.Remove(schedule.m_achieveID);
            }
        }
    }
    /// <summary>
    /// Rebuilds m_dicBadge from config order, using the server's entries where they exist.
    /// </summary>
    void OnGS2U_BadgesList(BaseMessage msg)
    {
        GS2U_BadgeInfoList resp = msg as GS2U_BadgeInfoList;

        // new game account doesnt have a badge info list, so return directly and init for data table
        if(resp.m_badgeInfoList == null){
            for (int i = 0; i < BadgeIds.Count; i++)
            {
                var ach = Cfgachievecollection.Get(BadgeIds[i]);
                if(ach != null)
                {
                    CommonHelper.ContainerUtils.DictionaryAdd(m_dicBadge, ach.map, new List<uint>());
                }
            }
            return;
        }

        BadgeInfo tmpItem = null;
        // Walks the configured badges rather than the server list, so server entries for maps
        // missing from config are ignored.
        for (int i = 0; i < BadgeIds.Count; i++)
        {
            var badgeInfo = Cfgachievecollection.Get(BadgeIds[i]);
            tmpItem = resp.m_badgeInfoList.Find((t) =>
            {
                return t.m_mapID == badgeInfo.map;
            });
            if (tmpItem != null)
            {
                CommonHelper.ContainerUtils.DictionaryAdd(m_dicBadge, tmpItem.m_mapID, tmpItem.m_itemList);
                // Adds the number of owned items in this map to the running owned total.
                m_badgesCurrentCount += tmpItem.m_itemList.Count;
            }
            else
            {
                // Maps with no server entry still get an empty list, so OnGS2U_BadgeInfo can add
                // to them later.
                CommonHelper.ContainerUtils.DictionaryAdd(m_dicBadge, BadgeIds[i], new List<uint>());
            }
        }
    }
    int GetLPLevel()
    {
        // Returns 0 when no scene is active, which keeps level-gated popups hidden.
        var curScene = WorldState.activeScene;
        if (curScene == null)
            return 0;

        var lp = curScene.GetLocalPlayer();
        return lp.props.GetBaseProp<int>(RolebaseAttribute.Level);
    }

    void OnGS2U_BadgeInfo(BaseMessage msg)
    {
        GS2U_BadgeInfo resp = msg as GS2U_BadgeInfo;
        List<uint> tmpList = null;
        // Items for maps without a list are not recorded, and an already owned item is not counted
        // twice.
        m_dicBadge.TryGetValue(resp.m_mapID, out tmpList);

        if (tmpList != null && !tmpList.Contains(resp.m_itemID))
        {
            tmpList.Add(resp.m_itemID);
            m_badgesCurrentCount++;
        }

        // The popup and chat prompt show whenever the level is high enough, even for an item
        // already owned.
        if (GetLPLevel() >= m_badgeLevel)
        {
            NewBadgeItemPanel.Open(resp.m_mapID);
            var itemData = Cfgitem.GetFromDict((int)resp.m_itemID);
            if (itemData != null)
                SimpleChatPanel.GoodsPrompt(itemData, 1);
        }
    }
    public List<AchieveSchedule> GetAchieveScheduleByType(int type)
    {
        List<AchieveSchedule> list = null;
        // Type is the 1-based config type, unlike the 0-based keys of m_dicTypeCanRequest. Null
        // means the config has no such type.
        List<Cfgachievement> achievements = Cfgachievement.GetAchievementByType(type);
        if (achievements != null)
        {
            list = new List<AchieveSchedule>();
            for (int i = 0; i < achievements.Count; i++)
            {
                AchieveSchedule schedule = null;
                m_dicSchedule.TryGetValue(achievements[i].id, out schedule);
                if (schedule != null)
                    list.Add(schedule);
            }
        }
        return list;
    }
    /// <summary>
    /// Returns null when the achievement id has no config entry.
    /// </summary>
    public AchieveItem GenAchiItem(AchieveSchedule achiSch)
    {
        Cfgachievement Ach = Cfgachievement.Get(achiSch.m_achieveID);
        AchieveItem Achi = null;
        if (Ach != null)
        {
            Achi = new AchieveItem(achiSch);
        }
        return Achi;
    }
    public List<AchieveItem> ScheduleToItem(List<AchieveSchedule> list)
    {
        List<AchieveItem> achiList = null;
        if (list != null)
        {
            achiList = new List<AchieveItem>();
            for (int i = 0; i < list.Count; i++)
            {
                achiList.Add(GenAchiItem(list[i]));
            }
        }
        return achiList;
    }
    /// <summary>
    /// Splits schedules into claimable, in progress and fully finished, sorts each group by config
    /// subtype ascending, and concatenates them in that order.
    /// </summary>
    public List<AchieveSchedule> GetOrderdSchedule(List<AchieveSchedule> list)
    {
        List<AchieveSchedule> finishList = new List<AchieveSchedule>();
        List<AchieveSchedule> finishListOver = new List<AchieveSchedule>();
        List<AchieveSchedule> NotFinishList = new List<AchieveSchedule>();
        List<AchieveSchedule> returnList = new List<AchieveSchedule>();

        for (int i = 0; i < list.Count; i++)
        {
            Cfgachievement sche = Cfgachievement.Get(list[i].m_achieveID);

            // Claimable means the reward step trails the complete step.
            if (list[i].m_scheduleRewardID < list[i].m_scheduleCompleteID)
            {
                finishList.Add(list[i]);
            }
            else
            {
				// Reaching the config step count means every step is done and claimed.
				if (list [i].m_scheduleCompleteID >= sche.GetStepCount ()) {
					finishListOver.Add (list [i]);
				} else {
					NotFinishList.Add (list [i]);
				}
            }
        }

        finishList.Sort((a, b) =>
        {
            return Cfgachievement.Get(a.m_achieveID).subtype >= Cfgachievement.Get(b.m_achieveID).subtype ? 1 : -1;
        });
        NotFinishList.Sort((a, b) =>
        {
			return Cfgachievement.Get(a.m_achieveID).subtype >= Cfgachievement.Get(b.m_achieveID).subtype ? 1 : -1;
        });
        finishListOver.Sort((a, b) =>
        {
			return Cfgachievement.Get(a.m_achieveID).subtype >= Cfgachievement.Get(b.m_achieveID).subtype ? 1 : -1;
        });

        // Claimable entries come first, then unfinished ones, and finished ones last.
        returnList.AddRange(finishList);
        returnList.AddRange(NotFinishList);
        returnList.AddRange(finishListOver);

        return returnList;
    }
    /// <summary>
    /// Returns null when the config has no achievements of this type.
    /// </summary>
    public List<AchieveItem> GetOrdedSchedulesByType(int index)
    {
        List<AchieveSchedule> scheList = GetAchieveScheduleByType(index);
        if (scheList != null)
            return ScheduleToItem(GetOrderdSchedule(scheList));
        else
            return null;
    }
    /// <summary>
    /// Wraps one badge config row for the badge list UI.
    /// </summary>
    public class BadgeItem
    {
        public Database.Cfgachievecollection m_badgeInfo;
        public BadgeItem(Database.Cfgachievecollection info)
        {
            m_badgeInfo = info;
        }
    }
    void OnGS2U_AchieveScheduleList(BaseMessage msg)
    {
        GS2U_AchieveScheduleList resp = msg as GS2U_AchieveScheduleList;
        if (resp == null)
            return;

        // Only achievements opened in config are seeded, and each one gets an entry even if the
        // server sent nothing for it.
        List<int> dataList = Cfgachievement.GetOpenedAchievements();

        if (resp.m_scheduleList != null && dataList != null)
        {
            #region processing
            AchieveSchedule sche = null;
            for (int i = 0; i < dataList.Count; i++)
            {
                // Matches the server entry by achievement id, so server entries for achievements
                // not opened in config are dropped.
                sche = resp.m_scheduleList.Find((t) =>
                {
                    return t.m_achieveID == dataList[i];
                });
                if (sche != null)
                {
                    // Adds up the diamonds of all steps already claimed, giving the running total
                    // before any single-message updates.
                    m_diamends += Cfgachievement.Get(dataList[i]).GetTotalDiamendUntilCurrentStep(sche.m_scheduleRewardID);
                    CommonHelper.ContainerUtils.DictionaryAdd(m_dicSchedule, sche.m_achieveID, sche);
                    CachedIdIfCanRequest(sche);
                }
                else
                {
                    // Achievements without server progress get a zeroed schedule, so later single
                    // updates find an entry.
                    AchieveSchedule schedule = NewAchieveSchedule(dataList[i]);
                    CommonHelper.ContainerUtils.DictionaryAdd(m_dicSchedule, schedule.m_achieveID, schedule);
                }
            }
            #endregion

        }
        else
        {
            // With no server list, every opened achievement is reset to a zeroed schedule,
            // overwriting existing entries.
            for (int i = 0; i < dataList.Count; i++)
            {
                var achiSche = NewAchieveSchedule(dataList[i]);
                if (m_dicSchedule.ContainsKey(achiSche.m_achieveID))
                    m_dicSchedule[achiSche.m_achieveID] = achiSche;
                else
                    m_dicSchedule.Add(achiSche.m_achieveID, achiSche);
            }
        }
        // 3. achieve list red point update.
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Achievement);
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.BraveRoad);
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.EndlessWealth);
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Peak_of_perfection);
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Sociality);
    }
    public void OpenAchievePanel()
    {
        var panel = AchievementPanel.Open();
        if (panel != null)
        {
            // The panel opens on config type 1, the first tab.
            panel.m_achieveList = GetOrdedSchedulesByType(1);
        }
    }
    public bool IsOwnedBadgeItem(int mapId, int itemId)
    {

		bool result=false;
		List<uint> list = null;
		uint uintItemId = (uint)itemId;
		m_dicBadge.TryGetValue ((ushort)mapId, out list);
		// Find returns 0u when nothing matches, so a match counts only when the stored item id is
		// nonzero.
		if (list != null)
			result = list.Find (t => t == uintItemId) != 0u;
		
        return result;
    }
    public List<BadgeItem> GetAllBadgeItems()
    {
        List<BadgeItem> list = null;
        if (BadgeIds != null)
        {
            list = new List<BadgeItem>();
            for (int i = 0; i < BadgeIds.Count; i++)
            {
                var badgeConfig = Cfgachievecollection.Get(BadgeIds[i]);
                list.Add(new BadgeItem(badgeConfig));
            }
        }

        // Sorted by the config rank ascending for display.
        list.Sort((x, y) =>
        {
            return x.m_badgeInfo.rank.CompareTo(y.m_badgeInfo.rank);
        });

        return list;
    }
    /// <summary>
    /// 判断某一个成就是否已完成
    /// </summary>
    /// <param name="achieveId"></param>
    /// <returns></returns>
    public bool AchieveIsComplete(int achieveId)
    {
        bool result = false;
        AchieveSchedule sche = null;
        if (m_dicSchedule != null && m_dicSchedule.TryGetValue(achieveId, out sche))
        {
            var ach = Cfgachievement.Get(achieveId);
            if (ach != null)
            {
                // The achievement counts as complete when the config returns -1 for the current
                // complete step.
                if (ach.GetTargetNum(sche.m_scheduleCompleteID) == -1)
                {
                    result = true;
                }
            }
        }
        return result;
    }
    public bool CheckCanRequest(int type)
    {
        List<int> achievements = null;
        m_dicTypeCanRequest.TryGetValue(type, out achievements);
        // True when the tab key has at least one finished but unclaimed achievement. Unknown keys
        // return false.
        if (achievements != null && achievements.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Display wrapper around a schedule, with name, reward and description cached from config when
    /// it is constructed.
    /// </summary>
    public class AchieveItem
    {
        public AchieveItem(AchieveSchedule sche)
        {
            m_schedule = sche;
            GenProperty();
        }
        public AchieveSchedule m_schedule;
        public int Id
        {
            get
            {
                return m_schedule.m_achieveID;
            }
        }
        public int CompleteID
        {
            get
            {
                return m_schedule.m_scheduleCompleteID;
            }
        }
        public uint CompleteNum
        {
            get
            {
                return m_schedule.m_scheduleCompleteNum;
            }
        }
        public int TargetNum
        {
            get
            {
                Cfgachievement ach = Cfgachievement.Get(m_schedule.m_achieveID);
                // Looked up on every read, using the reward step rather than the complete step.
                return ach.GetTargetNum(m_schedule.m_scheduleRewardID);
            }
        }
        public int RewardStep
        {
            get
            {
                return m_schedule.m_scheduleRewardID;
            }
        }

        public string m_name;
        public string m_description;
        public int m_point;

        public int m_diamend;
        public int m_totalStep;
        public bool hadClick;

        /// <summary>
        /// Swaps the schedule only. The cached name, reward and step fields are recomputed by
        /// GenProperty.
        /// </summary>
        public void UpdateSchedule(AchieveSchedule sche)
        {
            m_schedule = sche;
        }
        public void GenProperty()
        {
            Cfgachievement ach = Cfgachievement.Get(Id);

            if (ach != null)
            {
                m_name = ach.name;

                // Once every reward is claimed, the last step is shown. For example, with 5 steps
                // a reward step of 5 uses index 4, while a reward step of 2 uses index 2.
                int stepInd = (ach.GetStepCount() == m_schedule.m_scheduleRewardID) ? (m_schedule.m_scheduleRewardID - 1) : m_schedule.m_scheduleRewardID;
                var reward = ach.GetReward(stepInd);

                if(reward != null)
                {
                    // Reward entries are read by position: index 2 is the diamond amount and index
                    // 1 is the point amount.
                    m_diamend = reward[2];
                    m_point = reward[1];
                    m_description = ach.Getdescription(stepInd);
                }
                m_totalStep = ach.GetStepCount();
            }
        }
    }
}
