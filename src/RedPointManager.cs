using System;
using System.Collections.Generic;
using Common;
using UnityEngine;
using MountAndPet;
using OperationActivity;
using Welfare;

/// <summary>
/// Keeps the state of every notification badge (red point) per RedPointType. A manager whose data
/// changes marks the badge types it feeds with MarkRedPointChange; the state of each marked type is
/// then worked out again from the check its owner offers, and every screen that registered for that
/// type with AddRedPointUpdateUI is called back to redraw its badge. A type that has no check keeps
/// the state last set with SetRedPointState.
/// </summary>
public class RedPointManager : Singleton<RedPointManager>
{
    /// <summary>Called with the badge type whose state may have changed.</summary>
    public delegate void UpdateRedPointUI(RedPointType type);

    /// <summary>Sprite of the badge that AddRedPoint puts on a widget.</summary>
    public const string RedPointSpriteName = "RedPoint";
    const string RedPointChildName = "RedPoint_Auto";

    private readonly Dictionary<RedPointType, bool> m_states = new Dictionary<RedPointType, bool>();
    private readonly Dictionary<RedPointType, Func<bool>> m_checks = new Dictionary<RedPointType, Func<bool>>();
    private readonly Dictionary<RedPointType, List<UpdateRedPointUI>> m_uis = new Dictionary<RedPointType, List<UpdateRedPointUI>>();
    private readonly HashSet<RedPointType> m_toUpdate = new HashSet<RedPointType>();

    public override void Initialize()
    {
        base.Initialize();
        RegisterChecks();
    }

    public override void Uninitialize()
    {
        base.Uninitialize();
        m_states.Clear();
        m_toUpdate.Clear();
        m_uis.Clear();
    }

    /// <summary>
    /// The check of each badge type, from the managers that own its data.
    /// </summary>
    private void RegisterChecks()
    {
        m_checks.Clear();
        m_checks[RedPointType.Achievement] = () => Singleton<AchievementManager>.Instance.CheckComlateAchievement();
        m_checks[RedPointType.BraveRoad] = () => Singleton<AchievementManager>.Instance.CheckbraveRoad();
        m_checks[RedPointType.EndlessWealth] = () => Singleton<AchievementManager>.Instance.CheckendlessWealth();
        m_checks[RedPointType.Peak_of_perfection] = () => Singleton<AchievementManager>.Instance.Checkpeak_of_perfection();
        m_checks[RedPointType.Sociality] = () => Singleton<AchievementManager>.Instance.Checksociality();
        m_checks[RedPointType.Welfare] = () => Singleton<WelfareManager>.Instance.GetAllVfxState();
        m_checks[RedPointType.FoodsGets] = () => Singleton<WelfareManager>.Instance.IsCanGetsFoods();
        m_checks[RedPointType.Copy] = () => Singleton<CopyManager>.Instance.UpdateRedPoint();
        m_checks[RedPointType.SevenDayTarget] = () => Singleton<ThirtyDaysLandingManager>.Instance.CheckSevenTagertRedPiont();
        m_checks[RedPointType.ThirtyDayTarget] = () => Singleton<ThirtyDaysLandingManager>.Instance.CheckThirtyDayRedPiontHandler();
        m_checks[RedPointType.FirstRecharge] = OperationActivityManager.CRS_FirstRecharge;
        m_checks[RedPointType.OperationAction] = OperationActivityManager.CRS_OperationAction;
        m_checks[RedPointType.GrowMoney] = OperationActivityManager.CRS_GrowMoney;
        m_checks[RedPointType.CumulativeRecharge] = OperationActivityManager.CRS_CumulativeRecharge;
        m_checks[RedPointType.RechargeRebate] = OperationActivityManager.CRS_RechargeRebate;
        m_checks[RedPointType.DialDiamond] = OperationActivityManager.CRS_DialDiamond;
        m_checks[RedPointType.DailySuperGift] = OperationActivityManager.CRS_DailySuperGift;
        m_checks[RedPointType.GloryPraise] = OperationActivityManager.CRS_GloryPraise;
        m_checks[RedPointType.CollectFont] = () => Singleton<CollectFontManager>.Instance.CheckRedPointCollectFont();
        m_checks[RedPointType.Email] = () => Singleton<MailPanelLogic>.Instance.UpdateRedPoint();
        m_checks[RedPointType.Friend] = () => Singleton<FriendsManager>.Instance.UpdateRedPoint();
        m_checks[RedPointType.ApplayFriend] = () => Singleton<FriendsManager>.Instance.UpdateApplayRedPoint();
        m_checks[RedPointType.PushFirend] = () => Singleton<FriendsManager>.Instance.pushListInfo != null && Singleton<FriendsManager>.Instance.pushListInfo.Count > 0;
        m_checks[RedPointType.EquipRefining] = () => Singleton<EquipRefiningManager>.Instance.EquipStrengthRedPoint();
        m_checks[RedPointType.EquipUpStar] = () => Singleton<EquipUpStarManager>.Instance.CheckCanEquipStar();
        m_checks[RedPointType.EquipInlay] = () => Singleton<InlayGemManager>.Instance.CheckRedPointShow();
        m_checks[RedPointType.EquipRecast] = () => Singleton<EquipRecastManager>.Instance.CheckRedPoint();
        m_checks[RedPointType.FloatStone] = () => Singleton<FloatingStoneManager>.Instance.CheckStoneRedPoint();
        m_checks[RedPointType.ResourceMake] = () => Singleton<ResourceMakeManager>.Instance.UpdateRedPointHandler() || Singleton<ResourceMakeManager>.Instance.UpdateEquipRedPoint();
        m_checks[RedPointType.HomeLevelUp] = () => Singleton<HomeManager>.Instance.CanLevelUp();
        m_checks[RedPointType.Home_Pick] = () => Singleton<HomeManager>.Instance.CheckPlantPick();
        m_checks[RedPointType.Home_Insert] = () => Singleton<HomeManager>.Instance.CheckPlantInsert();
        m_checks[RedPointType.PetRebron] = () => Singleton<MAndPManager>.Instance.HasPetCanRebron();
        m_checks[RedPointType.PetWeaponUp] = () => Singleton<MAndPManager>.Instance.HasPetCanWeaponUp();
        m_checks[RedPointType.PetLand] = () => Singleton<MAndPManager>.Instance.ExploitPetlandId > 0;
        m_checks[RedPointType.WeaponImprove] = () => Singleton<WeaponImproveManager>.Instance.SomeWeaponLevelUpAble();
        m_checks[RedPointType.MonsterHandbook] = () => Singleton<MonsterHandbook.Model.MonsterHandbookMgr>.Instance.HaveUnlockObject();
        m_checks[RedPointType.LifeSkill] = () => Singleton<LifeSkillManager>.Instance.CheckRedPointShow();
        m_checks[RedPointType.MarriageRingUpgrade] = () => Singleton<NewMarriageManager>.Instance.CanRingUpgrade();
        m_checks[RedPointType.MarriageSkillUpgrade] = () => Singleton<NewMarriageManager>.Instance.CanSkillUpgrade();
        m_checks[RedPointType.RunePlayer] = () => Singleton<Rune.RuneManager>.Instance.HasRuneCanEmbed(false);
        m_checks[RedPointType.RunePet] = () => Singleton<Rune.RuneManager>.Instance.HasRuneCanEmbed(true);
        m_checks[RedPointType.Package] = () => Singleton<Goods.BackpackInfoManager>.Instance.HaveNewGoods(Goods.ContainerType.Item_Location_Bag) || Singleton<Goods.BackpackInfoManager>.Instance.HaveNewGoods(Goods.ContainerType.Item_Location_Equip_Bag) || Singleton<Goods.BackpackInfoManager>.Instance.HaveNewGoods(Goods.ContainerType.Item_Location_Pet_Bag) || Singleton<Goods.BackpackInfoManager>.Instance.HaveNewGoods(Goods.ContainerType.Item_Location_Material_Bag);
    }

    /// <summary>
    /// Sets the state of a badge type that has no check of its own and calls its screens back.
    /// </summary>
    public void SetRedPointState(RedPointType type, bool state)
    {
        m_states[type] = state;
        NotifyUI(type);
    }

    /// <summary>
    /// Works the state of each type out again and calls back the screens registered for it.
    /// </summary>
    public void MarkRedPointChange(params RedPointType[] types)
    {
        if (types == null)
            return;
        for (int i = 0; i < types.Length; i++)
        {
            RedPointType type = types[i];
            if (type == RedPointType.Count)
            {
                SetAllRedPointIsUpdate();
                continue;
            }
            m_toUpdate.Remove(type);
            m_states[type] = Check(type);
            NotifyUI(type);
        }
    }

    /// <summary>
    /// Marks every badge state to be worked out again when it is next read (the world is entered
    /// while the local player is still loading) and refreshes every screen.
    /// </summary>
    public void SetAllRedPointIsUpdate()
    {
        for (int i = 0; i < (int)RedPointType.Count; i++)
        {
            m_toUpdate.Add((RedPointType)i);
        }
        for (int i = 0; i < (int)RedPointType.Count; i++)
        {
            NotifyUI((RedPointType)i);
        }
    }

    /// <summary>
    /// True when any of the given badge types is on.
    /// </summary>
    public bool GetRedPointState(params RedPointType[] types)
    {
        if (types == null)
            return false;
        for (int i = 0; i < types.Length; i++)
        {
            bool state;
            if (m_toUpdate.Remove(types[i]))
                m_states[types[i]] = Check(types[i]);
            if (m_states.TryGetValue(types[i], out state) && state)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Registers a screen's badge callback for the given types; it is called on later changes
    /// only (screens draw the current state themselves). RedPointType.Count stands for every type.
    /// </summary>
    public void AddRedPointUpdateUI(UpdateRedPointUI callback, params RedPointType[] types)
    {
        if (callback == null || types == null)
            return;
        foreach (RedPointType type in Expand(types))
        {
            List<UpdateRedPointUI> list;
            if (!m_uis.TryGetValue(type, out list))
            {
                list = new List<UpdateRedPointUI>();
                m_uis.Add(type, list);
            }
            if (!list.Contains(callback))
                list.Add(callback);
        }
    }

    /// <summary>
    /// Removes a screen's badge callback from the given types.
    /// </summary>
    public void RemoveRedPointUpdateUI(UpdateRedPointUI callback, params RedPointType[] types)
    {
        if (callback == null || types == null)
            return;
        foreach (RedPointType type in Expand(types))
        {
            List<UpdateRedPointUI> list;
            if (m_uis.TryGetValue(type, out list))
                list.Remove(callback);
        }
    }

    /// <summary>
    /// Puts a badge sprite on the top right corner of a widget, drawn depthOffset above it. A
    /// widget that has one already keeps it.
    /// </summary>
    public void AddRedPoint(UIWidget target, int depthOffset)
    {
        if (target == null)
            return;
        Transform old = target.transform.Find(RedPointChildName);
        if (old != null)
        {
            old.gameObject.SetActive(true);
            return;
        }
        GameObject go = new GameObject(RedPointChildName);
        go.layer = target.gameObject.layer;
        go.transform.parent = target.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(target.width * 0.5f, target.height * 0.5f, 0f);
        UISprite sprite = go.AddComponent<UISprite>();
        UISprite source = target as UISprite;
        if (source != null)
            sprite.atlas = source.atlas;
        sprite.spriteName = RedPointSpriteName;
        sprite.depth = target.depth + depthOffset;
    }

    /// <summary>
    /// Takes away the badge sprite that AddRedPoint put on a widget.
    /// </summary>
    public void DeletRedPoint(UIWidget target)
    {
        if (target == null)
            return;
        Transform old = target.transform.Find(RedPointChildName);
        if (old != null)
        {
            old.parent = null;
            UnityEngine.Object.Destroy(old.gameObject);
        }
    }

    private bool Check(RedPointType type)
    {
        Func<bool> check;
        if (m_checks.Count == 0)
            RegisterChecks();
        if (m_checks.TryGetValue(type, out check))
        {
            try
            {
                return check();
            }
            catch (Exception ex)
            {
                Debug.LogWarning("RedPointManager: check of " + type + " failed: " + ex.Message);
                return false;
            }
        }
        bool state;
        return m_states.TryGetValue(type, out state) && state;
    }

    private void NotifyUI(RedPointType type)
    {
        List<UpdateRedPointUI> list;
        if (!m_uis.TryGetValue(type, out list) || list.Count == 0)
            return;
        // A callback may remove itself or register others while it runs.
        UpdateRedPointUI[] copy = list.ToArray();
        for (int i = 0; i < copy.Length; i++)
        {
            copy[i](type);
        }
    }

    private static IEnumerable<RedPointType> Expand(RedPointType[] types)
    {
        for (int i = 0; i < types.Length; i++)
        {
            if (types[i] == RedPointType.Count)
            {
                for (int j = 0; j < (int)RedPointType.Count; j++)
                    yield return (RedPointType)j;
            }
            else
            {
                yield return types[i];
            }
        }
    }
}
