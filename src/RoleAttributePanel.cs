/*
 * Drives the main HUD's player frame. It reads the local player's data through
 * LPersistentData.props and draws the HP, MP, energy and experience bars, the level, name and head
 * picture, the VIP badge, total force, world-experience text, a buff list and a PK-mode switcher.
 * OnUIResLoaded finds every widget, subscribes to the Game.Sig signals through GetBroadcast, then
 * runs Initialize and the other init methods, and Destroy removes the same handlers. Buff signals
 * edit m_userInfoAry, and UpdateIconPos rebuilds bufnumList and the row objects from it each time.
 * Once loaded, OnUpdate runs once a second to try an auto-heal item and tick the buff countdowns.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Goods;
using PelnoTra;
using Common;
using Locale;
using Database;
using MountAndPet;
using Friends;
using Common.CommonHelper;

using Vector3 = UnityEngine.Vector3;

public class RoleAttributePanel : UIScene
{
    /// <summary>
    /// Reads expFactor from the role panel held by the open MainPanel, or returns 1 when MainPanel
    /// or its m_roleAttribute is absent. The expFactor field starts at 0, so a live panel that was
    /// never given a factor yields 0, not 1.
    /// </summary>
    public static float getExpFactor
    {
        get
        {
            MainPanel panel = UIManager.Instance.FindUISceneByType<MainPanel>();
            RoleAttributePanel mainAttribute = panel == null ? null : panel.m_roleAttribute;
            if (mainAttribute != null)
                return mainAttribute.expFactor;
            return 1f;
        }
    }
    /// <summary>
    /// Data for one buff row. m_uid matches the delete and update signals, m_id is the Cfgbuff id
    /// used for every lookup, and m_remainTime is in milliseconds (UpdateBuffTime divides it by
    /// 1000), with -1 marking a buff that never ends.
    /// </summary>
    private class BuffIconNode
    {
        public ulong m_uid;
        public int m_id;
        public double m_remainTime;
        public double m_runTime;
    }
    /// <summary>
    /// Node for the experience-factor buff, filled by ChangeExpIcon rather than taken from the buff
    /// cache, and appended by UpdateIconPos while expBuffEndTime is positive.
    /// </summary>
    private BuffIconNode expbuf = new BuffIconNode();
    /// <summary>
    /// Buffs currently drawn, rebuilt by UpdateIconPos from m_userInfoAry nodes with a positive id.
    /// Its indices line up with m_buffList, and UpdateBuffTime relies on that.
    /// </summary>
    private List<BuffIconNode> bufnumList = new List<BuffIconNode>();
    /// <summary>
    /// Vertical spacing in UI units between buff rows; it also sizes the clip panel and the
    /// background in UpdateIconPos.
    /// </summary>
    float buffheight = 86f;
    /// <summary>
    /// Holds every buff node received by signal. The add, delete and update handlers edit only this
    /// list, and bufnumList is derived from it.
    /// </summary>
    private List<BuffIconNode> m_userInfoAry = new List<BuffIconNode>();
    private Vector3 ibuffpos = new Vector3(-144, 23, 0);
    private Vector3 buffpos = new Vector3(-108, 23, 0);
    /// <summary>
    /// OnUpdate acts when at least waitTime seconds have passed since curTime, the Time.time of the
    /// last tick.
    /// </summary>
    private const float  waitTime = 1;
    private float curTime = 0;

    /// <summary>
    /// Overwritten in OnUIResLoaded from the GoodsValue key worldlevel_exp, default 35; while still
    /// 0, every level qualifies.
    /// </summary>
    int worldMinLevel = 0; // 多少级开始拿世界经验

    /// <summary>
    /// Server setting SST_HpUse is read as a percentage, defaulting to 60 when absent, and returned
    /// as a fraction: 60 gives 0.6. AddHpPc multiplies it back by 100 to compare with HpPerecnt.
    /// </summary>
    private float useHp
    {
        get
        {
            uint hpUse = 0;
            Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)SystemSettingType.SST_HpUse, ref hpUse, 60u);
            return hpUse / 100f;
        }
    }

    /// <summary>
    /// Uses one auto-heal item when the local player's HP percent is below the useHp threshold.
    /// With a threshold of 60, HpPerecnt 45 triggers a use and 60 does not. The item comes from
    /// BackpackInfoManager.GetUseItemInfo, and nothing is sent when that returns null.
    /// </summary>
    void AddHpPc()
    {
        // 死亡顺便切场景都不加血
        Character curchar = localPlayer;

        RolePropertyComponent curprop = getProps;

        //战神赛场景里面血量要保持满的
        if (WorldState.activeScene != null)
        {
            // Map 7002 and battle-royale maps skip the auto-heal entirely.
            if (WorldState.activeScene.mapId == 7002 || MapUtil.MapIsBattleRoyale(WorldState.activeScene.mapId))
            {
                return;
            }
        }

        if (curprop != null)
        {
            // HpPerecnt is an integer percent of max HP, the same unit the HpPerecnt handler
            // converts with value / 100f * m_maxHP.
            int curHp = curprop.GetBaseProp<int>(RolebaseAttribute.HpPerecnt);

            // 死亡不加血
            Scene curScene = WorldState.activeScene;
            Database.Cfgmapsetting curMapInfo = curScene == null ? null : Database.Cfgmapsetting.Get(curScene.mapId);

            // Also skipped with no player, a dead player or an arena map. With no active scene,
            // curMapInfo is null and that null goes to MapIsArena.
            if (curHp < useHp * 100f && curchar != null && !curchar.IsDead() && !MapUtil.MapIsArena(curMapInfo))
            {
                GoodsInfoBase iteminfo = Singleton<BackpackInfoManager>.Instance.GetUseItemInfo();
                if (iteminfo != null)
                {
                    // Requests use of a single unit of the chosen item, identified by its uid and
                    // id.
                    BackpackInfoManager.SendPlayerUseItem(iteminfo.m_uid, (int)iteminfo.m_id, 1, false, 0.5f);
                }
            }
        }

    }
    
    public override void OnUpdate()
    {
        // Widgets are found only in OnUIResLoaded, so nothing runs before loading has finished.
        if (!base.hasLoaded) return;

        if (UnityEngine.Time.time - curTime >= waitTime)
        {
            AddHpPc();                  // 回血
            // The timestamp is reset after the heal attempt, which keeps checks about one second
            // apart whatever the frame rate.
            curTime = UnityEngine.Time.time;
            UpdateBuffTime();           // 刷新buff
        }
    }

    Character localPlayer
    {
        get
        {
            Scene curScene = WorldState.activeScene;
            // Returns null between scenes, and AddHpPc then skips the heal.
            if (curScene != null) return curScene.GetLocalPlayer();

            return null;
        }
    }

    RolePropertyComponent getProps
    {
        // Every property read in this class goes through here. It is null before player data
        // exists, which most methods check first.
        get { return LPersistentData.props; }
    }

    /// <summary>
    /// Cached maxima used as bar denominators. They stay zero until InitMaxHpMp or a
    /// battle-property signal fills them.
    /// </summary>
    private int m_maxHP;
    private int m_maxMP;
    private int m_maxEnergy;
    private int m_race;
    private int m_sex;
    private int m_career;
    private int m_headID;
    private int m_curLevel;
    private int m_maxExp;

    #region [UI变量]
    private UnityEngine.Transform headOffset;
    private UIProgressBar m_bloodChange;
    private HeadBloodEff m_bloodChangeEffect;
    private UIProgressBar m_blueChange;
    private UISprite m_energyChange;
    private UIWidget m_blueChangeEffect;
    private UISprite m_headPicture;
    private UILabel m_level;
    private UILabel m_name;
    private GameObject m_roleButton;
    private UnityEngine.Transform expOffset;
    private UIProgressBar m_curExp;
    private UILabel m_expLabel;
    private UILabel m_expFactor;
    private GameObject m_expFactorIcon;
    private UILabel m_worldExp;
    private UISprite m_vipIcon;
    private UILabel m_vipName;
    private GameObject m_buffPool;
    private UILabel m_totalForce;
    private UITexture m_roletexture;
    private UnityEngine.Transform m_buffPanel;
    private UISprite m_buffBg;
    private UIGrid m_buffGrid;
    private GameObject m_buff;
    /// <summary>
    /// Instantiated buff row objects, one per bufnumList entry in the same order, destroyed and
    /// rebuilt by UpdateIconPos.
    /// </summary>
    private List<GameObject> m_buffList;
    #endregion

	/// <summary>
	/// Unsubscribes every handler added in GetBroadcast, so the panel stops receiving signals once
	/// torn down. The RoleHeadPicManager instance is checked for null before its event is touched.
	/// </summary>
	public void Destroy()
	{
		Game.Sig.scene.slot_RoleDead -= OnRoleDead;
		Game.Sig.property.slot_AttributeChange_int  -= OnAttributeChangeInt;
		Game.Sig.property.slot_BattleProp -= OnBattlePropChange;
		Game.Sig.property.slot_AllBattlePropInit -= InitBattleInfo;
		Game.Sig.GameData.slot_LPersistentData_Cleared -= InitBuffIcon;

        Game.Sig.skill.slot_AddBuff -= OnAddBuff;
        Game.Sig.skill.slot_DeleteBuff -= OnDeleteBuff;
        Game.Sig.skill.slot_UpdateBuff -= OnUpdateBuff;
        Game.Sig.property.slot_AttributeChange_UInt64 -= OnAttributeChangeUInt64;
        Game.Sig.property.slot_AllBattlePropInit -= OnInitForce;
        Game.Sig.scene.slot_EnterScene -= InitEnterSceneForce;
        if (Singleton<RoleHeadPicManager>.Instance != null)
        {
            Singleton<RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
        }
    }

    /// <summary>
    /// Runs once a second from OnUpdate. It refreshes remaining times through UpdateBuff, then
    /// writes a countdown into each row's time label, and only while rows exist.
    /// </summary>
    private void UpdateBuffTime()
    {
        if (m_buffList != null && m_buffList.Count > 0)
        {
            UpdateBuff();

            for (int i = 0; i < bufnumList.Count; i++)
            {
                string remainText = null;
                // A positive time is split from milliseconds into units. For example, 90,061,000
                // ms is 90,061 s, which gives day 1, hour 1, minute 1 and second 1, so the
                // day-and-hour format buff_1 is chosen. Only the two largest units are shown.
                if (bufnumList[i].m_remainTime > 0)   
                {
                    int day = (int)(bufnumList[i].m_remainTime / 1000f / 60 / 60) / 24;
                    int hour = (int)((bufnumList[i].m_remainTime / 1000f % 86400) / 60 / 60);
                    int minute = (int)((bufnumList[i].m_remainTime / 1000f / 60) % 60);
                    int second = (int)((bufnumList[i].m_remainTime / 1000f) % 60);

                    if (day > 0)
                    {
                        remainText = string.Format(TextManager.GetText_S(TextDef.buff_1), day, hour);
                    }
                    else if (hour > 0)
                    {
                        remainText = string.Format(TextManager.GetText_S(TextDef.buff_2), hour, minute);
                    }
                    else if (minute > 0)
                    {
                        remainText = string.Format(TextManager.GetText_S(TextDef.buff_3), minute, second);
                    }
                    else if (second >= 0)
                    {
                        remainText = string.Format(TextManager.GetText_S(TextDef.buff_4), second);
                    }
                }
                else if (bufnumList[i].m_remainTime == -1)
                {
                    remainText = TextManager.GetText_S(TextDef.buff_eternal);
                }

                // Index i is valid in m_buffList because UpdateIconPos fills both lists in one
                // loop.
                if (m_buffList[i] != null)
                {
                    m_buffList[i].transform.FindChild("time").GetComponent<UILabel>().text = remainText;
                }
            }
        }       
    }

    /// <summary>
    /// Syncs each drawn node with the live buff cache by buff id, walking backwards so removals do
    /// not shift unvisited entries. A node whose buff is not in the cache counts down locally by
    /// 1000 ms per call, about one call a second. Each such step also decrements expBuffEndTime and
    /// increments runTime, and the node is dropped, with a rebuild of the rows, once its time is at
    /// or below zero.
    /// </summary>
    private void UpdateBuff()
    {
        if (getProps != null && getProps.owner.buffCache != null)
        {
            for (int i = bufnumList.Count - 1; i >= 0; i--)
            {
                BuffIconNode node = bufnumList[i];
                Buff buff = getProps.owner.buffCache.FindBuffByID(node.m_id);
                if (buff != null && node != null)
                {
                    node.m_remainTime = buff.m_remainTime;
                    node.m_runTime = buff.m_runTime;
                }
                else
                {
                    if (node.m_remainTime > 0)
                    {
                        node.m_remainTime -= 1000;
                        expBuffEndTime--;
                        node.m_runTime++;
                    }
                    else
                    {
                        bufnumList.Remove(node);
                        UpdateIconPos();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the world-level experience bonus. The gap between LPersistentData.worldLevel and the
    /// player's level selects a Cfgworldlevel_exp row whose exp, times 100, goes into the text. For
    /// example, world level 60 and player level 50 look up row 10. A gap of zero or less gives 0,
    /// and below worldMinLevel the label is emptied.
    /// </summary>
    public void UpdateWorldExp()
    {
        // m_worldExp is assigned only in OnUIResLoaded, so calls made before loading return early.
        if (!base.hasLoaded) return;

        int level = ItemCheck.GetLevel;
        int worldlevel = LPersistentData.worldLevel - level;

        int worldexp = 0;

        if (worldlevel > 0 && level >= worldMinLevel)
        {
            Cfgworldlevel_exp worldinfo = Cfgworldlevel_exp.Get(worldlevel);
            if (worldinfo != null)
            {
                worldexp = worldinfo.exp * 100;
            }
        }

        m_worldExp.text = (level >= worldMinLevel) ? string.Format(TextManager.GetText_S(TextDef.role_WorldExp), worldexp, LPersistentData.worldLevel) : string.Empty;
    }

    #region [UI事件]
    // 点击Role
    void OnClick_Role(GameObject go)
    {
        // Opens the player info panel on its attribute page unless one of the map checks below is
        // true. With no active scene, curMapInfo is null and goes to each check as null.
        Scene curScene = WorldState.activeScene;
        Database.Cfgmapsetting curMapInfo = curScene == null ? null : Database.Cfgmapsetting.Get(curScene.mapId);
        if (MapUtil.MapIsArena(curMapInfo) ||
			MapUtil.MapIsInCross(curMapInfo) ||
            MapUtil.MapIsWedding(curMapInfo) ||
			MapUtil.MapIsDate(curMapInfo) ||
            MapUtil.MapIsArena(curMapInfo) ||
            MapUtil.MapIsRace(curMapInfo) ||
            MapUtil.MapIsBattleRoyale(curMapInfo))
        {
            return;
        }
        PlayerInfo_Panel.PlayerInfoPanel.Open(PlayerInfo_Panel.PlayerInfoPanel.PageType.Attribute, PlayerInfo_Panel.RoleIntensify.IntensifyPage.Refining);
    }

    // 点击Vip
    void OnClick_Vip(GameObject go)
    {
        // Opens the VIP panel unless MapIsArena, MapIsInCross or MapIsWedding is true for the
        // current map.
        Scene curScene = WorldState.activeScene;
        Database.Cfgmapsetting curMapInfo = curScene == null ? null : Database.Cfgmapsetting.Get(curScene.mapId);
        if (MapUtil.MapIsArena(curMapInfo) ||
			MapUtil.MapIsInCross(curMapInfo) ||
            MapUtil.MapIsWedding(curMapInfo))
        {
            return;
        }
        VipPanel.Open();
    }
    #endregion

    #region [初始化人物属性]
    // 初始化人物属性
	// relativeValue : 是否伤害人物
    void ChangeBlood(int cur, int full, bool relativeValue)
    {
        // Skipped when full is zero, which avoids dividing by zero, and when no property data
        // exists. The ratio is clamped to [-1, 1], so 300 of 1200 gives 0.25, and HeadBloodEff
        // then gets the new bar value with relativeValue.
        if (getProps != null && full != 0)
        {
            m_bloodChange.value =  Mathf.Clamp((float)cur / full, -1, 1);
            m_bloodChangeEffect.SetCurValueEffect(m_bloodChange.value, relativeValue);
        }
    }
    void ChangeBlue(int currentNum, int fullNum)
    {
        // Unlike ChangeBlood there is no zero check here; how a zero maximum is treated is left to
        // MathLib.CalculateRatio.
        float fillAmount = Common.MathLib.CalculateRatio(currentNum, fullNum);
        m_blueChange.value = fillAmount;
    }
    void ChangeExp(int currentNum, int fullNum)
    {
        float fillAmount = Common.MathLib.CalculateRatio(currentNum, fullNum);
        // The label shows raw numbers such as 450/1000, while the bar gets the ratio.
        m_expLabel.text = string.Format("{0}/{1}", currentNum, fullNum);
        m_curExp.value = fillAmount;
    }
    void ChangeLevel(int currentLevel)
    {
        m_level.text = currentLevel.ToString();
    }
    void ChangeEnergy(int currentNum, int fullNum)
    {
        // The energy sprite is optional, and without it the call changes nothing.
        if (m_energyChange != null)
        {
            float fillAmount = Common.MathLib.CalculateRatio(currentNum, fullNum);
            m_energyChange.fillAmount = fillAmount;
        }
    }

	private void UpdateVipIcon()
	{
	    // The knighted-level row is looked up with -1 when the VIP level is 0. The icon takes its
	    // show sprite, and MakePixelPerfect runs only when the sprite name actually changes. The
	    // name label is written only for levels above 0, so at level 0 it keeps whatever text it
	    // had.
	    int levle = Singleton<VipManager>.Instance.VipLevel;
        Database.Cfgknighted_level info = Database.Cfgknighted_level.Get(levle == 0 ? -1 : levle);
        if (info != null)
        {
            if (m_vipIcon.spriteName != info.show)
            {
                m_vipIcon.spriteName = info.show;
                m_vipIcon.MakePixelPerfect();
            }

            if (levle > 0)
            {
			    m_vipName.text = info.txt;
            }
        }
	}
	#endregion

    #region [接收属性变化的通知]
    // 接收战斗属性变化的通知
    void OnBattlePropChange(Character character, AllBattleProp type, float value)
    {
        // Only local-player changes are handled. An HP change caches the new maximum and redraws
        // the bar from HpPerecnt, so max 2000 at 35 percent gives 700. Each resource maximum is
        // taken only for the career that uses it; a Warrior, for example, ignores Maxmagicpower.
        if (character != null && character.IsLocalPlayer())
        {
            RolePropertyComponent props = getProps;
            switch (type)
            {
                // 暂时血量层下面的加特效效果还是通过这个函数来设置的
                case AllBattleProp.PriProp_HP:
                    m_maxHP = (int)value;
                    if (props != null)
                    {
                        // Refills whichever cached maximum is still zero before the ratio is
                        // taken.
                        InitMaxHpMp();
                        int hpPercent = props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt);
                        int hp = (int)(hpPercent / 100f * m_maxHP);
                        ChangeBlood(hp, m_maxHP, false);
                    }
                    break;
                case AllBattleProp.Maxholypower:
                    if (props != null)
                    {
                        Career career = (Career)props.GetBaseProp<int>(RolebaseAttribute.Career);
                        if (career == Career.Warrior)
                        {
                            m_maxMP = (int)value;
                            int curmp = props.GetBaseProp<int>(RolebaseAttribute.Sp);
                            ChangeBlue(curmp, (int)value);
                        }
                    }
                    break;
                case AllBattleProp.Maxmagicpower:
                    if (props != null)
                    {
                        Career career = (Career)props.GetBaseProp<int>(RolebaseAttribute.Career);
                        if (career == Career.Magician)
                        {
                            m_maxMP = (int)value;
                            int curmp = props.GetBaseProp<int>(RolebaseAttribute.Sp);
                            ChangeBlue(curmp, (int)value);
                        }
                    }
                    break;
                case AllBattleProp.Maxragepower:
                    if (props != null)
                    {
                        Career career = (Career)props.GetBaseProp<int>(RolebaseAttribute.Career);
                        if (career == Career.SoulReaper)
                        {
                            m_maxMP = (int)value;
                            int curmp = props.GetBaseProp<int>(RolebaseAttribute.Sp);
                            ChangeBlue(curmp, (int)value);
                        }
                    }
                    break;
                case AllBattleProp.Maxshadowpower:
                    if (props != null)
                    {
                        Career career = (Career)props.GetBaseProp<int>(RolebaseAttribute.Career);
                        if (career == Career.Bravo)
                        {
                            m_maxMP = (int)value;
                            int curmp = props.GetBaseProp<int>(RolebaseAttribute.Sp);
                            ChangeBlue(curmp, (int)value);
                        }
                    }
                    break;
                case AllBattleProp.MaxMechanicPower:
                    if (props != null)
                    {
                        Career career = (Career)props.GetBaseProp<int>(RolebaseAttribute.Career);
                        if (career == Career.Mechanic)
                        {
                            m_maxMP = (int)value;
                            int curmp = props.GetBaseProp<int>(RolebaseAttribute.Sp);
                            ChangeBlue(curmp, (int)value);
                        }
                    }
                    break;
            }
        }
    }

	// 接收数值属性变化的通知
    void OnAttributeChangeInt(Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        // Routes a local-player integer attribute change to the matching bar or label.
        if (character != null && character.IsLocalPlayer())
        {
            switch (type)
            {
                case RolebaseAttribute.Level:
                    // A level change brings a new MaxExp, so it is reread before experience is
                    // redrawn. ItemCheck.UnInitialize runs before UpdateWorldExp reads
                    // ItemCheck.GetLevel.
                    m_maxExp = character.props.GetBaseProp<int>(RolebaseAttribute.MaxExp);
                    ItemCheck.UnInitialize();
                    ChangeExp(character.props.GetBaseProp<int>(RolebaseAttribute.Exp), m_maxExp);
                    ChangeLevel(value);
                    UpdateWorldExp();
                    break;
                case RolebaseAttribute.Exp:
                    // Uses the cached m_maxExp, which is set in Initialize and on each level
                    // change.
                    ChangeExp(value, m_maxExp);
                    break;
                case RolebaseAttribute.Sp:
                    InitMaxHpMp();
                    ChangeBlue(value, m_maxMP);
                    break;
                case RolebaseAttribute.CurCourage:
                    ChangeEnergy(value, m_maxEnergy);
                    break;
				// 暂时血量层下面的加特效效果还是通过这个函数来设置的
                case RolebaseAttribute.HpPerecnt:
                    InitMaxHpMp();
                    // value is a percent, so 80 with a max of 2500 draws 2000 HP.
                    int hp = (int)(value / 100f * m_maxHP);
                    ChangeBlood(hp, m_maxHP, relativeValue);
                    break;
            }
        }
    }

	// 初始化人物属性
    void InitBattleInfo(Character character)
    {
        // Fires on AllBattlePropInit and redraws the frame from the current properties.
        Initialize();
    }

    // 相关属性(需放在初始化人物属性之前)
    void InitMaxHpMp()
    {
        // The maxima are filled only while one of them is zero, so values already set by signals
        // are kept otherwise. When it runs, max HP is reread and max MP comes from the battle
        // property for the career. A career not listed leaves m_maxMP unchanged.
        if (m_maxHP == 0 || m_maxMP == 0)
        {
            RolePropertyComponent props = getProps;
            if (props != null)
            {
                m_maxHP = (int)props.GetBattleProp(AllBattleProp.PriProp_HP);
                Career career = (Career)props.GetBaseProp<int>(RolebaseAttribute.Career);
                switch (career)
                {
                    case Career.Warrior: m_maxMP = (int)props.GetBattleProp(AllBattleProp.Maxholypower); break;
                    case Career.Magician: m_maxMP = (int)props.GetBattleProp(AllBattleProp.Maxmagicpower); break;
                    case Career.SoulReaper: m_maxMP = (int)props.GetBattleProp(AllBattleProp.Maxragepower); break;
                    case Career.Bravo: m_maxMP = (int)props.GetBattleProp(AllBattleProp.Maxshadowpower); break;
                    case Career.Mechanic: m_maxMP = (int)props.GetBattleProp(AllBattleProp.MaxMechanicPower); break;

                }
            }
        }
    }
    #endregion

    #region [人物死亡回调]
    void OnRoleDead(Character character, Character.DeadInfo deadMsg)
    {
        // On the local player's death both bars are drawn empty, while the cached maxima stay for
        // later updates.
        if (character != null && character.IsLocalPlayer())
        {
            ChangeBlood(0, m_maxHP, false);
            ChangeBlue(0, m_maxMP);
        }
    }
    #endregion

    #region [UI回调]
    /// <summary>
    /// 资源加载完成后调用，初始化UI控件引用
    /// </summary>
    protected override void OnUIResLoaded()
    {

        // Set first because UpdateWorldExp, called below, compares the level with it.
        worldMinLevel = GoodsValue.GetInt("worldlevel_exp", 35);

        // Head widgets live under this panel's root, while the experience widgets live under the
        // parent MainPanel's BottomLeft/ExpOffset.
        headOffset = rootTransform;
        #region [head]
        m_roleButton = headOffset.FindChild("Head").gameObject;
        m_headPicture = m_roleButton.transform.FindChild("Sprite").GetComponent<UISprite>();
        m_bloodChange = headOffset.FindChild("BloodChange/Change").GetComponent<UIProgressBar>();
        m_bloodChangeEffect = UnityUtils.RequireComponent<HeadBloodEff>(headOffset.FindChild("BloodChange/Effect").gameObject);
        m_blueChange = headOffset.FindChild("BlueChange/Change").GetComponent<UIProgressBar>();
        m_energyChange = headOffset.FindChild("Energy").GetComponent<UISprite>();
        m_blueChangeEffect = headOffset.FindChild("BlueChange/Effect").GetComponent<UIWidget>();
        m_level = headOffset.FindChild("Level").GetComponent<UILabel>();
        m_name = headOffset.FindChild("Name").GetComponent<UILabel>();
        #endregion

        expOffset = UnityUtils.GetParentTrans(rootTransform, "MainPanel").FindChild("BottomLeft/ExpOffset");
        #region [Exp]
        m_curExp = expOffset.FindChild("ExpPanel/CurExp").GetComponent<UIProgressBar>();
        m_expLabel = expOffset.FindChild("ExpLabel").GetComponent<UILabel>();
        m_expFactor = expOffset.FindChild("ExpFactor").GetComponent<UILabel>();
        m_worldExp = expOffset.FindChild("WorldExpFactor").GetComponent<UILabel>();
        #endregion

        m_buffPool = headOffset.FindChild("buff").gameObject;
        m_roletexture = headOffset.FindChild("HeadTexture").GetComponent<UITexture>();
        m_buffPanel = headOffset.FindChild("buff/buffpanel");
        m_buffBg = headOffset.FindChild("buff/BuffBg").GetComponent<UISprite>();

        m_buffGrid = headOffset.FindChild("buff/Grid").GetComponent<UIGrid>();

        m_buff = headOffset.FindChild("buff/Buff").gameObject;
        // Each fixed grid slot toggles the expanded buff list when clicked.
        for (int i = 0; i < m_buffGrid.transform.childCount; i++)
        {
            UIEventListener.Get(m_buffGrid.transform.GetChild(i).gameObject).onClick += BufNumOnClick;
        }
        // Created before InitBuffIcon runs below, because UpdateIconPos calls Clear on this list
        // without a null check.
        m_buffList = new List<GameObject>();

        m_totalForce = headOffset.FindChild("totalFroce/Label").GetComponent<UILabel>();

        if (m_roleButton != null) UIEventListener.Get(m_roleButton).onClick += OnClick_Role;

        #region [Vip]
        m_vipName = base.rootTransform.FindChild("VIPName").GetComponent<UILabel>();
        m_vipIcon = base.rootTransform.FindChild("VIPIcon").GetComponent<UISprite>();
        UIEventListener.Get(m_vipIcon.gameObject).onClick += OnClick_Vip;
        #endregion 

        // Order matters here. Signals are subscribed before Initialize draws, and InitBuffIcon
        // needs m_buffList and the buff widgets found above.
        UpdateVipIcon();
        UpdateWorldExp();
        GetBroadcast();
        Initialize();
        InitExpSprite();
        InitBuffIcon();
        InitPKModeUI();
        ChangeTotalFroce();
    }

    /// <summary>
    /// 初始化人物属性
    /// </summary>
    void Initialize()
    {
        // Without property data nothing is drawn, and the widgets keep their prefab state.
        RolePropertyComponent props = getProps;
        if (props != null)
        {
            // Maxima are cached first because ChangeBlood and ChangeBlue divide by them.
            InitMaxHpMp();

            m_curLevel = props.GetBaseProp<int>(RolebaseAttribute.Level);
            int hp = props.GetBaseProp<int>(RolebaseAttribute.Hp);
            int mp = props.GetBaseProp<int>(RolebaseAttribute.Sp);
            int exp = props.GetBaseProp<int>(RolebaseAttribute.Exp);
            int energy = props.GetBaseProp<int>(RolebaseAttribute.CurCourage);
            m_race = props.GetBaseProp<int>(RolebaseAttribute.Race);
            m_sex = props.GetBaseProp<int>(RolebaseAttribute.Sex);
            m_career = props.GetBaseProp<int>(RolebaseAttribute.Career);
            m_headID = props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);
            m_maxExp = props.GetBaseProp<int>(RolebaseAttribute.MaxExp);
            m_maxEnergy = props.GetBaseProp<int>(RolebaseAttribute.MaxCourage);

            // Sets the career-based head sprite; OnPicDownloadHandler below swaps in a downloaded
            // texture when one exists.
            PlayerCareer.SetHeadIcon(m_race, m_sex, m_career, m_headID, m_headPicture);

            m_level.text = m_curLevel.ToString();
            m_name.text = props.GetBaseProp<string>(RolebaseAttribute.Name);
            ChangeBlood(hp, m_maxHP, false);
            ChangeBlue(mp, m_maxMP);
            ChangeExp(exp, m_maxExp);
            ChangeEnergy(energy, m_maxEnergy);

            OnPicDownloadHandler(props.GetBaseProp<UInt64>(RolebaseAttribute.RoleID));
        }
    }

    /// <summary>
    /// On entering a scene, shows GetForce(false) plus MAndPManager's current battle value.
    /// ChangeTotalFroce shows GetForce(true) alone, so the label holds whichever of the two ran
    /// last.
    /// </summary>
    void InitEnterSceneForce(int force)
    {
        Scene curScene = WorldState.activeScene;
        LocalPlayer lp = curScene == null ? null : curScene.GetLocalPlayer();
        // Unity's object truth test is false for an unassigned or destroyed label.
        if (m_totalForce && lp != null)
        {
            UInt64 roleForece = lp.GetForce(false);
            UInt64 equipForce = (UInt64)(Singleton<MAndPManager>.Instance.GetCurBattleValue());
            m_totalForce.text = (roleForece + equipForce).ToString();
        }
    }

    /// <summary>
    /// Stretches the experience bar to the screen width in UI units, where rate converts pixels to
    /// the UIRoot's virtual height. For example, activeHeight 720 on a 1920 by 1080 screen gives
    /// rate 0.667, a background 1280 - 46 = 1234 wide, and a clip rectangle 1280 wide and 16 high
    /// centred at x 640.
    /// </summary>
    void InitExpSprite()
    {
        float rate = (float)Common.UIManager.Instance.root.GetComponent<UIRoot>().activeHeight / ScreenTool.height;
        UISprite backSprite = expOffset.FindChild("BackGround").GetComponent<UISprite>();
        backSprite.width = (int)(ScreenTool.width * rate - 46f);

        UIPanel panel = expOffset.FindChild("ExpPanel").GetComponent<UIPanel>();
        panel.SetRect(ScreenTool.width * rate / 2, 2, ScreenTool.width * rate, 16);
    }

    void BufNumOnClick(GameObject obj)
    {
        // Hides the panel and background when both are showing; otherwise it shows both and
        // rebuilds the rows.
        if (m_buffPanel.gameObject.activeSelf && m_buffBg.gameObject.activeSelf)
        {
            m_buffPanel.gameObject.SetActive(false);
            m_buffBg.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_buffPanel.gameObject.SetActive(true);
            m_buffBg.gameObject.SetActive(true);
        }

        UpdateIconPos();
    }

    public void CloseBufShowPanel()
    {
        // Hides the expanded list only when both parts are showing. UpdateIconPos calls it once no
        // buff is left.
        if (m_buffPanel.gameObject.activeSelf && m_buffBg.gameObject.activeSelf)
        {
            m_buffPanel.gameObject.SetActive(false);
            m_buffBg.gameObject.SetActive(false);
        }
    }

    void OnAttributeChangeUInt64(Character character, RolebaseAttribute type, UInt64 value)
    {
        // Any 64-bit attribute change of the local player refreshes force, whatever the attribute
        // is.
        if (character != null && character.IsLocalPlayer())
        {
            ChangeTotalFroce();
        }
    }

    public void OnInitForce(Character character)
    {
        ChangeTotalFroce();
    }

    void ChangeTotalFroce()
    {
        // Does nothing when the scene, the local player or the label is missing.
        Scene scene = WorldState.activeScene;
        LocalPlayer lp = scene == null ? null : scene.GetLocalPlayer();
        if (lp != null && m_totalForce != null)
        {
            UInt64 roleForece = lp.GetForce(true);
            m_totalForce.text = roleForece.ToString();
        }
    }

    void GetBroadcast()
    {
        // InitBattleInfo and OnInitForce both listen to slot_AllBattlePropInit. Each call adds
        // another subscription, and Destroy removes one of each.
        Game.Sig.scene.slot_RoleDead += OnRoleDead;
        Game.Sig.property.slot_AttributeChange_int += OnAttributeChangeInt;
        Game.Sig.property.slot_BattleProp += OnBattlePropChange;
        Game.Sig.property.slot_AllBattlePropInit += InitBattleInfo;

        Game.Sig.skill.slot_AddBuff += OnAddBuff;
        Game.Sig.skill.slot_DeleteBuff += OnDeleteBuff;
        Game.Sig.skill.slot_UpdateBuff += OnUpdateBuff;
        Game.Sig.GameData.slot_LPersistentData_Cleared += InitBuffIcon;
        Game.Sig.property.slot_AttributeChange_UInt64 += OnAttributeChangeUInt64;
        Game.Sig.property.slot_AllBattlePropInit += OnInitForce;
        Game.Sig.scene.slot_EnterScene += InitEnterSceneForce;

        Singleton<RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
    }
    #endregion


    #region  Buff
    /// <summary>
    /// 获取经验系数(为Claw_Package做的,不可修改)
    /// </summary>
    public float expBuffEndTime = 0;
    /// <summary>
    /// ChangeExpIcon recognises the factors 150, 200 and 300. expBuffEndTime is in seconds
    /// (ChangeExpIcon multiplies it by 1000), must be positive for the experience node to show, and
    /// is counted down in UpdateBuff.
    /// </summary>
    public float expFactor = 0;
    void OnAddBuff(Character owner, UInt64 uid, int id, float during, bool isRotate)
    {
        // Only the local player's buffs are listed. Remaining and run times come from the buff
        // cache entry, not from the during argument.
        if (owner.code == LPersistentData.playerCode)
        {
            Buff curbuff = owner.buffCache.FindBuffByID(id);
            AddBuff(uid, id,(float)curbuff.m_remainTime,(float)curbuff.m_runTime, isRotate);
        }
    }

    void OnDeleteBuff(Character owner, UInt64 uid)
    {
        if (owner.code == LPersistentData.playerCode)
        {
            // Removes the first node with a matching uid, rebuilds the rows and returns at once.
            for (int i = 0; i < m_userInfoAry.Count; ++i)
            {
                BuffIconNode node = m_userInfoAry[i];
                if (node != null)
                {
                    if (node.m_uid == uid)
                    {
                        m_userInfoAry.Remove(node);
                        UpdateIconPos();
                        return;
                    }
                }
            }
        }
            // Reached when no node matched or the owner is another character; it hides the list if
            // no buff is drawn.
            updatebufLabel();
    }

    void OnUpdateBuff(Character owner, UInt64 uid, int id, float during, bool isRotate)
    {
        if (owner.code == LPersistentData.playerCode)
        {
            // An update is a remove followed by an add, so the refreshed node moves to the end of
            // the list, which puts it in the top row.
            for (int i = 0; i < m_userInfoAry.Count; ++i)
            {
                BuffIconNode node = m_userInfoAry[i];
                if (node != null)
                {
                    if (node.m_uid == uid)
                    {
                        m_userInfoAry.Remove(node);
                        break;
                    }
                }
            }

            Buff curbuff = owner.buffCache.FindBuffByID(id);
            AddBuff(uid, id, (float)curbuff.m_remainTime, (float)curbuff.m_runTime, isRotate);
        }
    }

    void AddBuff(UInt64 uid, int id, float during, float runtime, bool isRotate)
    {
        Database.Cfgbuff cfg = Cfgbuff.Get(id);
        // Buffs whose config has isdisplay 0 are never listed. Ids of 0 or below are also not
        // added, but the label check after them still runs.
        if (cfg.isdisplay == 0)
        {
            return;
        }
        if (id > 0)
        {
            BuffIconNode node = new BuffIconNode();
            node.m_uid = uid;
            node.m_id = id;
            node.m_remainTime = during;
            node.m_runTime = runtime;
            m_userInfoAry.Add(node);
            UpdateIconPos();
        }
        updatebufLabel();
    }

    void OnPicDownloadHandler(UInt64 id)
    {
        RolePropertyComponent props = getProps;
        if (props != null)
        {
            // Reacts only to the local role's id. A downloaded texture replaces the career sprite;
            // otherwise the sprite is shown and the texture hidden.
            if (props.GetBaseProp<UInt64>(RolebaseAttribute.RoleID) == id)
            {
                Texture2D tex = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(id, true, true);
                if (tex != null)
                {
                    m_headPicture.gameObject.SetActive(false);
                    m_roletexture.gameObject.SetActive(true);
                    m_roletexture.mainTexture = tex;
                }
                else
                {
                    m_headPicture.gameObject.SetActive(true);
                    m_roletexture.gameObject.SetActive(false);
                }         
            }
        }
    }

    void updatebufLabel()
    {
        // Hides the list and its background once no buff is drawn, and leaves visibility alone
        // while buffs remain.
        if (bufnumList.Count > 0)
        {
            return;
        }
        m_buffPanel.gameObject.SetActive(false);
        m_buffBg.gameObject.SetActive(false);
    }

    public void UpdateIconPos()
    {
        // Rebuilds all buff UI from m_userInfoAry. It destroys the old rows, refills bufnumList
        // with the nodes that have a positive id, and creates one row per node. It then fills the
        // six grid slots from the first six nodes. Rows stack upward so the last node sits at y 0;
        // with three nodes and height 86, indices 0, 1 and 2 land at -172, -86 and 0.
        int i = 0;
        if (m_buffList != null)
        {
            for (i = 0; i < m_buffList.Count; i++)
            {
                GameObject.Destroy(m_buffList[i]);
            }
        }
        m_buffList.Clear();
        bufnumList.Clear();
        for (i = 0; i < m_userInfoAry.Count; ++i)
        {
            BuffIconNode node = m_userInfoAry[i];
            if (node != null)
            {
                if (node.m_id > 0)
                {
                    bufnumList.Add(node);
                }
            }
        }
        // The experience node is appended only while expBuffEndTime is positive and ChangeExpIcon
        // has given expbuf a positive id.
        if (expBuffEndTime > 0)
        {
            if (!object.ReferenceEquals(bufnumList, expbuf))
            {
                if (expbuf.m_id > 0)
                {
                    bufnumList.Add(expbuf);
                }
            }
        }
        else
        {
            if (object.ReferenceEquals(bufnumList,expbuf))
            {
                bufnumList.Remove(expbuf);
            }

            
        }

        for (i = 0; i < bufnumList.Count; ++i)
        {
            BuffIconNode node = bufnumList[i];
            // Every drawn id needs a Cfgbuff row, because db is used directly for the icon, name
            // and description.
            Database.Cfgbuff db = Cfgbuff.Get(node.m_id);

            // Each row is a clone of the m_buff template placed under m_buffPanel.
            Transform t = NGUITools.AddChild(m_buffPanel.gameObject, m_buff.gameObject).transform;
            t.gameObject.SetActive(true);
            t.localPosition = new Vector3(0, -((bufnumList.Count >0 ? bufnumList.Count - i - 1 : 0) * buffheight), 0);
            m_buffList.Add(t.gameObject);

            UISprite front = t.FindChild("bufficon/buffFront").GetComponent<UISprite>();
            UISprite spr = t.FindChild("bufficon/buffIcon").GetComponent<UISprite>();

            UIResourPath.SetAllIcon(ResourceType.Skill, spr, db.BuffICON.ToString());
            UIResourPath.SetAllIcon(ResourceType.Skill, front, db.BuffICON.ToString());

            Buff Buffq = null;
            if (LPersistentData.localPlayer != null && LPersistentData.localPlayer.buffCache != null)
            {
                    Buffq = LPersistentData.localPlayer.buffCache.FindBuffByID(node.m_id);
            }

            double time = 0;
            // Full duration in seconds. With two BuffDuration entries it grows with buff level, so
            // [10000, 2000] at level 3 gives (10000 + 4000) / 1000 = 14 s. Otherwise the first
            // entry alone is used.
            if (db != null && db.BuffDuration.Length == 2 && Buffq != null)
            {
                time = (db.BuffDuration[0] + db.BuffDuration[1] * (Buffq.m_level - 1)) / 1000f;
            }
            else if (db != null)
            {
                time = db.BuffDuration[0] / 1000f;
            }
            float remainTime = (float)(node.m_remainTime / 1000f);
            // The fill tween gets the remaining seconds and the fraction left, so 7 s of 14 gives
            // 0.5. With no positive remaining time or no known duration, the overload with 1, 1 is
            // used instead.
            if (node.m_remainTime > 0 && (time != 0))
            {
                TweenSpriteFillAmount.Begin(spr, remainTime, (float)(remainTime / time));
            }
            else
            {
                TweenSpriteFillAmount.Begin(spr, remainTime, 1, 1);
            }
            UILabel name = t.FindChild("name").GetComponent<UILabel>();
            name.text = db.BuffName;
            UILabel des = t.FindChild("describe").GetComponent<UILabel>();
            des.text = db.BuffDescribe.ToString();

            UILabel timeLabel = t.FindChild("time").GetComponent<UILabel>();
            // BuffType 0 is drawn green and any other type red.
            if (db.BuffType == 0)
            {
                name.color = Color.green;
                timeLabel.color = Color.green;
            }
            else
            {
                name.color = Color.red;
                timeLabel.color = Color.red;
            }
        }


        // Slots are named 0 to 5 in the grid; one with no node is hidden by scaling it to zero.
        for (i = 0; i < 6; i++)
        {
            Transform buffSlot = m_buffGrid.transform.FindChild(i.ToString());
            if (bufnumList != null && bufnumList.Count >= (i + 1))
            {
                BuffIconNode node = bufnumList[i];

                Database.Cfgbuff db = Cfgbuff.Get(node.m_id);

                buffSlot.localScale = Vector3.one;
                UISprite Spr1 = buffSlot.FindChild("Icon").GetComponent<UISprite>();
                UISprite Spr = buffSlot.FindChild("BG").GetComponent<UISprite>();
                UIResourPath.SetAllIcon(ResourceType.Skill , Spr , db.BuffICON.ToString());
                UIResourPath.SetAllIcon(ResourceType.Skill , Spr1 , db.BuffICON.ToString());

                Buff Buffq = null;
                if (LPersistentData.localPlayer != null && LPersistentData.localPlayer.buffCache != null)
                {
                    Buffq = LPersistentData.localPlayer.buffCache.FindBuffByID(node.m_id);
                }

                double time = 0;
                if (db != null && db.BuffDuration.Length == 2 && Buffq != null)
                {
                    time = (db.BuffDuration[0] + db.BuffDuration[1] * (Buffq.m_level-1)) / 1000f;
                }
                else if (db != null)
                {
                    time = db.BuffDuration[0] / 1000f;
                }
                float remainTime = (float)(node.m_remainTime / 1000f);
                if (node.m_remainTime > 0 && (time != 0))
                {
                    TweenSpriteFillAmount.Begin(Spr1, remainTime, (float)(remainTime / time));
                }
                else
                {
                    TweenSpriteFillAmount.Begin(Spr1, remainTime, 1, 1);
                }
            }
            else
            {
                buffSlot.localScale = Vector3.zero;
            }

        }

        updatebufLabel();

        // The clip rectangle and background are resized only for up to four rows; with more, they
        // keep the size last set. For example, three rows give a clip centred at y -86 and 258
        // high, and a background 278 high.
        if (bufnumList.Count <= 4)
        {
            UIPanel view = m_buffPanel.GetComponent<UIPanel>();
            if (view != null)
            {
                view.SetRect(0, -((bufnumList.Count > 0 ? bufnumList.Count - 1 : 0) * buffheight / 2f), 360, bufnumList.Count * buffheight);
                m_buffBg.height = 20 + bufnumList.Count * (int)buffheight;
            }
        }
        if (bufnumList == null || bufnumList.Count == 0)
        {
            CloseBufShowPanel();
        }
    }

    public void ChangeExpIcon()
    {
        // Builds a fresh experience node only while expBuffEndTime is positive. Factors 150, 200
        // and 300 pick ids 60002, 60003 and 60004, and any other factor leaves the id at 0, so
        // UpdateIconPos skips the node. Remaining time becomes milliseconds, so 120 s gives
        // 120000.
        if (expBuffEndTime > 0)
        {
            expbuf = new BuffIconNode();
            if (expFactor == 150)
            {
                expbuf.m_id = 60002;
                expbuf.m_remainTime = expBuffEndTime * 1000f;
                expbuf.m_runTime = expBuffEndTime;
            }
            else if (expFactor == 200)
            {
                expbuf.m_id = 60003;
                expbuf.m_remainTime = expBuffEndTime * 1000f;
                expbuf.m_runTime = expBuffEndTime;
            }
            else if (expFactor == 300)
            {
                expbuf.m_id = 60004;
                expbuf.m_remainTime = expBuffEndTime * 1000f;
                expbuf.m_runTime = expBuffEndTime;
            }
        }
        
        UpdateIconPos();
    }

    void InitBuffIcon()
    {
        // Clears every node, then rebuilds from the local player's buff cache, adding only buffs
        // with a positive icon. The cache is walked from its end, so its first buff is added last
        // and appears in the top row.
        m_userInfoAry.Clear();
        UpdateIconPos();
        Scene curScene = WorldState.activeScene;
        if (curScene != null)
        {
            LocalPlayer localPlayer = curScene.GetLocalPlayer();
            if (localPlayer != null)
            {
                if (localPlayer.buffCache != null)
                {
                    if (localPlayer.buffCache.BuffAry != null)
                    {
                        List<Buff> buffAry = localPlayer.buffCache.BuffAry;
                        for (int i = buffAry.Count - 1; i >= 0; --i)
                        {
                            Buff e = buffAry[i];
                            if (e.m_icon > 0)
                            {
                                AddBuff(e.m_uid, e.m_id,(float)e.m_remainTime,(float)e.m_runTime,true);
                            }
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region [联动IDGFwModal]

    public void ReSetOnClickFunc(UIEventListener.VoidDelegate func = null)
    {
        // Drops every click handler on the head button, then attaches func, or OnClick_Role when
        // func is null.
        UIEventListener.Get(m_roleButton).onClick = null;
        if (func != null)
            UIEventListener.Get(m_roleButton).onClick += func;
        else
            UIEventListener.Get(m_roleButton).onClick += OnClick_Role;
    }

    #endregion

    #region [PKMode]
    private PKFlag lpPKFlag { get { return CommonHelper.EntityHelps.GetLocalPlayerPKMode(); } }

    /// <summary>
    /// Static, so one timer is shared across instances and created only on the first InitPKModeUI
    /// call.
    /// </summary>
    static Clocks m_playermode_button_timer;

    Transform playermode_button;    // 按钮

    /// <summary>
    /// Wires the PK-mode toggle and its three option buttons, each of which stores its PKFlag in
    /// the listener parameter. The onClick handlers are assigned with =, so repeated calls replace
    /// them rather than stack.
    /// </summary>
    void InitPKModeUI()
    {
        if (m_playermode_button_timer == null)
        {
            m_playermode_button_timer = new Clocks(1f);
            m_playermode_button_timer.SetAlarm();
        }
        playermode_button = base.rootTransform.FindChild("SwitchNode/playermode_button");
        if (playermode_button != null)
            UIEventListener.Get(playermode_button.gameObject).onClick = (GameObject go) => { OnClick_ChangePKMode(); };

        playermodeLabel = UIHelps.GetComponentInChild<UILabel>(rootTransform, "SwitchNode/playermode_button/mode_label");
        playermodeSpr = playermode_button.GetComponent<UISprite>();

        playerModeChange = base.rootTransform.FindChild("SwitchNode/ModeChange").GetComponent<TweenWidth>();

        // When the option strip finishes closing, it is deactivated and MainPanel's power-up
        // button is shown again; OnClick_ChangePKMode hides that button on opening.
        EventDelegate.Add(playerModeChange.onFinished, delegate ()
        {
            if (playerModeChange.direction == AnimationOrTween.Direction.Reverse)
            {
                playerModeChange.gameObject.SetActive(false);
                MainPanel panel = UIManager.Instance.FindUISceneByType<MainPanel>();
                if (panel != null)
                    panel.ShowPowerUpBtn(true);
            }
        });

        GameObject btn1 = base.rootTransform.FindChild("SwitchNode/ModeChange/mode_button_1").gameObject;
        UIEventListener.Get(btn1).parameter = PKFlag.PeaceMode;
        UIEventListener.Get(btn1).onClick = OnClick_ChangeMode;

        GameObject btn2 = base.rootTransform.FindChild("SwitchNode/ModeChange/mode_button_2").gameObject;
        UIEventListener.Get(btn2).parameter = PKFlag.TeamMode;
        UIEventListener.Get(btn2).onClick = OnClick_ChangeMode;

        GameObject btn3 = base.rootTransform.FindChild("SwitchNode/ModeChange/mode_button_3").gameObject;
        UIEventListener.Get(btn3).parameter = PKFlag.GuildMode;
        UIEventListener.Get(btn3).onClick = OnClick_ChangeMode;

        AdjustPKModeUIByFlag(CommonHelper.EntityHelps.GetLocalPlayerPKMode());
    }

    void OnClick_ChangeMode(GameObject go)
    {
        // Requests the chosen mode through CharacterAttributePLogic, then toggles the strip, which
        // is open at click time, so it closes. The toggle's label is not changed here.
        PKFlag tarFlag = (PKFlag)UIEventListener.Get(go).parameter;
        RequestTargetPKMode(tarFlag);
        OnClick_ChangePKMode();
    }
    UILabel playermodeLabel;
    UISprite playermodeSpr;

    public void AdjustPKModeUIByFlag(PKFlag flag)
    {
            // Sets the toggle's label and sprite for the given mode. Flags other than the three
            // listed get the default text and an empty sprite name. Nothing happens before
            // InitPKModeUI has found the label.
            if (playermodeLabel != null)
            {
                string markName = TextManager.GetText_S(TextDef.skill_defaultMode);
                string modeSpr = "";
                switch (flag)
                {
                    case PKFlag.PeaceMode:
                        markName = TextManager.GetText_S(TextDef.skill_peaceMode);
                        modeSpr = "RoleState_2";
                        break;
                    case PKFlag.GuildMode:
                        markName = TextManager.GetText_S(TextDef.C_5);
                        modeSpr = "RoleState_3";
                        break;
                    case PKFlag.TeamMode:
                        markName = TextManager.GetText_S(TextDef.skill_sSlaughteMode);
                        modeSpr = "RoleState_1";
                        break;
                }

                playermodeLabel.text = markName;
                playermodeSpr.spriteName = modeSpr;
            }
    }
  
    void RequestTargetPKMode(PKFlag tagFlag)
    {
        Singleton<CharacterAttributePLogic>.Instance.RequestChangePKMode(tagFlag);
    }

    TweenWidth playerModeChange;        // 界面动画

    public void OnClick_ChangePKMode(GameObject go = null, bool otherClose = true)
    {
        // With otherClose true it toggles the strip, activating it before PlayForward when it is
        // closed; with false it always plays the closing animation.
        if (playerModeChange == null) return;

        if (otherClose)
        {
            if (playerModeChange.gameObject.activeSelf)
                playerModeChange.PlayReverse();
            else
            {
                playerModeChange.gameObject.SetActive(true);
                MainPanel panel = UIManager.Instance.FindUISceneByType<MainPanel>();
                if (panel != null)
                    panel.ShowPowerUpBtn(false);
                playerModeChange.PlayForward();
            }
        }
        else
        {
            playerModeChange.PlayReverse();
        }
    }
    #endregion
}
