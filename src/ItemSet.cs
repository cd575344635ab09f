/*
 * Builds NGUI icon boxes for items, equipment, runes and fashions by configuring one shared
 * template box and then cloning it under a caller-supplied parent. Each public Set* method looks
 * up the config record, works out the usability, piece, gender and arrow flags, and passes them to
 * SetBaseInfo, which writes them onto the template and clones it. SetItemBg works the same way
 * with a second shared template for the slot background, its stars, gem slots and lock. Both
 * templates are created lazily on first use. Because the template is changed before every clone,
 * each call must set every flag, or the previous call's value would carry into the next clone.
 */
using UnityEngine;
using Database;
using Goods;
using Locale;
using MeshVFX;
using EquipmentDefine;
using Network.Messages;

/// <summary>
/// Stateless apart from the two static templates; every method is static and returns the new clone,
/// or null when nothing could be built.
/// </summary>
public class ItemSet
{
#region 变量
    // 默认物品
    /// <summary>
    /// 默认物品图片
    /// </summary>
    public static int defaultItemPic = 1;

    /// <summary>
    /// 默认装备图片
    /// </summary>
    public static int defaultEquipPic = 401;

    // Name
    static string[] bgName = new string[] { "", "DiamondBak_3", "DiamondBak_1", "DiamondBak_2" };

    /// <summary>
    /// Shared template, built by InitializeBox and changed in place by SetBaseInfo and SetForceSign
    /// before each clone.
    /// </summary>
    static BoxForClone m_boxPrefab = null;

    /// <summary>
    /// Keeps the template box together with handles to its child widgets, so each call can update
    /// them without searching the hierarchy again.
    /// </summary>
    private class BoxForClone
    {
        public GameObject m_cloneBox;                   // 复制源
        public UISprite m_icon;                         // 图片
        public GameObject m_new;                        // New脸
        public UILabel m_num;                           // 数量
        public UISprite m_qualityBg;                    // 品质
        public GameObject m_bind;                       // 绑定
        public GameObject m_canUse;                     // 使用权
        public UISprite m_forceSign;                    // 装备升降
        public GameObject m_isPiece;                    // 碎片
        public GameObject m_maleAndFemale;
        /// <summary>
        /// Written by SetForceSign: true only when the last arrow value given was positive.
        /// </summary>
        public bool forceUp;                            // 装备升级标记
    }

    public enum DressShowPageType 
    {
        UnDefine = 0,
        RoleBaseInfo = 1,
        Refining = 2,
        UpStar = 3,
        InlayGem = 4,
        Resovle = 5,
        Recast = 6,
        Smelt = 7
    }

    /// <summary>
    /// 物品框初始化前准备，需在使用前调用（目前是自动调用，暂时不需手动调用）
    /// </summary>
    public static bool InitializeBox()
    {
        // Returns true only when the template is built on this call; if it already exists the
        // result is false, so callers test m_boxPrefab rather than the return value.
        if (m_boxPrefab == null)
        {
            Transform trs = UIResourPath.iconBox.transform;
            if (trs == null)
            {
                return false;
            }

            // If no box is found, the template stays null and a later call tries again.
            GameObject box = ItemManagement.GetItem(trs);
            if (box != null)
            {
                Transform boxTrs = box.transform;
                m_boxPrefab = new BoxForClone();
                m_boxPrefab.m_cloneBox = box;
                m_boxPrefab.m_new = ItemManagement.GetNewObj(boxTrs);
                m_boxPrefab.m_num = ItemManagement.GetItemNum(boxTrs);
                m_boxPrefab.m_bind = ItemManagement.GetBindObj(boxTrs);
                m_boxPrefab.m_canUse = ItemManagement.GetUseObj(boxTrs);
                m_boxPrefab.m_icon = ItemManagement.GetIconUisprite(boxTrs);
                m_boxPrefab.m_qualityBg = ItemManagement.GetQualityBgUisprite(boxTrs);
                m_boxPrefab.m_forceSign = ItemManagement.GetForceSignSpr(boxTrs);
                m_boxPrefab.m_isPiece = ItemManagement.GetIsPiece(boxTrs);
                m_boxPrefab.m_maleAndFemale = ItemManagement.GetMaleAndFemale(boxTrs);

                return true;
            }
        }

        return false;
    }

    private class ItemBg
    {
        public GameObject itemBg;
        public UISprite lockBg;
        public UISprite dressBg;
        public UILabel dressLv;
        public UILabel refiningLv;
        public UISprite[] starts;
        public Transform gems;
    }

    /// <summary>
    /// Shared background template, built by InitializeItemBg and changed by SetItemBg before each
    /// clone.
    /// </summary>
    private static ItemBg m_itemBg = null;

    /// <summary>
    /// SetItemBg shows the lock tinted white for CanOpenLock, gray for CanNotOpenLock, and hides it
    /// for NoLock or any other value.
    /// </summary>
    public enum LockState
    {
        NoLock = 0,
        CanOpenLock = 1,
        CanNotOpenLock = 2,
    }

    /// <summary>
    /// 物品框初始化前准备，需在使用前调用（目前是自动调用，暂时不需手动调用）
    /// </summary>
    public static bool InitializeItemBg()
    {
        // Follows the same return rule as InitializeBox: false both on failure and when the
        // template already exists.
        if (m_itemBg == null)
        {
            Transform trs = UIResourPath.iconBox.transform;
            if (trs == null)
            {
                return false;
            }

            GameObject bg = trs.FindChild("ItemBG").gameObject;
            if (bg != null)
            {
                Transform bgTrs = bg.transform;
                m_itemBg = new ItemBg();
                m_itemBg.itemBg = bg;
                m_itemBg.lockBg = ItemManagement.GetLockBg(bgTrs);
                m_itemBg.dressBg = ItemManagement.GetDressBg(bgTrs);
                m_itemBg.dressLv = ItemManagement.GetDressLv(bgTrs);
                m_itemBg.refiningLv = ItemManagement.GetImproLv(bgTrs);
                // Exactly five star sprites, found as children named "0" to "4" under "Starts";
                // this matches the five stars per tier used by SetStar.
                m_itemBg.starts = new UISprite[5];
                Transform stars = bgTrs.FindChild("Starts");
                for (int i = 0; i < m_itemBg.starts.Length; ++ i )
                {
                    m_itemBg.starts[i] = stars.FindChild(i.ToString()).GetComponent<UISprite>();
                }
                m_itemBg.gems = ItemManagement.GetGemTrans(bgTrs);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 设置箭头的显示和方向
    /// </summary>
    /// <param name="spr">箭头sprite</param>
    /// <param name="value">value等于0为不显示，大于0则为向上箭头，小于0为向下箭头</param>
    public static void SetForceSign(UISprite spr, int value)
    {
        if (spr != null)
        {
            if (value == 0)
            {
                spr.enabled = false;
            }
            else
            {
                spr.enabled = true;
                spr.spriteName = value > 0 ? "Arrow_LevelUp" : "Arrow_RankDown";
            }

            m_boxPrefab.forceUp = (value > 0 ? true : false);
        }
    }

    private static Vector3 upAngles = new Vector3(0, 0, 90);
    private static Vector3 downAngles = new Vector3(0, 180, 270);

    /// <summary>
    /// Quality 3, 4 and 5 select "ui/gg1", "ui/gg2" and "ui/gg3"; any other quality returns before
    /// a container is created.
    /// </summary>
    static void AddVfx(Transform trs, int quality)
    {
        string vfx = "ui/gg";

        switch (quality)
        {
            case 3:
                vfx += "1";
                break;

            case 4:
                vfx += "2";
                break;

            case 5:
                vfx += "3";
                break;

            default:
                return;
        }

        UniScene.VFX. BindVFXContainer vis = new UniScene.VFX.BindVFXContainer();
        vis.Bind(trs);

        if (vis != null)
        {
            // Passes the target's own layer so the effect is placed on the same layer as the box
            // it is bound to.
            vis.Play(vfx, true, trs, null, trs.gameObject.layer);
        }
    }
#endregion

#region 物品相关
    /// <summary>
    /// 设置物品
    /// </summary>
    /// <param name="parent">父类GameObject</param>
    /// <param name="item">物品配置</param>
    /// <param name="num">数量</param>
    /// <returns></returns>
    public static GameObject SetItem(GameObject parent, Cfgitem item, uint num, bool isBind = false, bool isNew = false,
                                        bool useDefaultPic = false, bool canUse = false)
    {
        if (item != null)
        {
			// The male/female marker is shown only for fashion or special-fashion items whose
			// useParam4 equals Male_Female.
			bool isMaleAndFamale = (item.itemType == (int)ItemType.Fashion || item.itemType == (int)ItemType.Fashion_Special) && item.useParam4 == (int)FashionMaleAndFemale.Male_Female;
            // If the player passes the level and class check, the item counts as usable; otherwise
            // the caller's canUse decides. So canUse can only grant usability, never deny it.
            bool canUseRight = EquipmentDefine.ItemCheck.CheckItem(item.level, item.usePlayerClass) ? true : canUse;
			// Material and role-debris items get the piece marker; the force arrow is always 0 for
			// items.
			return SetBaseInfo(parent, item.iconPath, num, item.quality, isBind,
                                    canUseRight, isNew, ResourceType.Item, 0, item.itemType == (int)ItemType.Item_Material || item.itemType == (int)ItemType.Item_RoleDebris, isMaleAndFamale);
        }
        else if(useDefaultPic)
        {
            // item is null in this branch, so the piece expression always evaluates false and
            // quality is 0.
            return SetBaseInfo(parent, ItemSet.defaultItemPic, num, 0, isBind, canUse, isNew, ResourceType.Item, 0, 
                                        ((item != null) && (item.itemType == (int)ItemType.Item_Material || item.itemType == (int)ItemType.Item_RoleDebris)));
        }

        return null;
    }

    /// <summary>
    /// 设置物品
    /// </summary>
    /// <param name="parent">父类GameObject</param>
    /// <param name="itemId">物品id</param>
    /// <param name="num">数量</param>
    /// <returns></returns>
    public static GameObject SetItem(GameObject parent, int itemId, uint num, bool isBind = false, bool isNew = false)
    {
        // Ids at 30000 or above are not looked up as items and give a null config, so the call
        // returns null. SetEquip(int) uses the opposite range; for example, 29999 is read as an
        // item and 30000 as equipment.
        Cfgitem tmpitem = (itemId < 30000) ? Cfgitem.GetFromDict(itemId) : null;
        return SetItem(parent, tmpitem, num, isBind, isNew);
    }

    /// 设置物品(战报用)
    /// </summary>
    /// <param name="parent">父类GameObject</param>
    /// <param name="item">物品数据 Goods命名空间下</param>
    /// <param name="isNew">是否是新物品</param>
    /// <returns></returns>
    public static GameObject SetItem(GameObject parent, ItemInfo item, bool isNew = false)
    {
        // Skips the 30000 range check and reads count and bind state from the message; item must
        // not be null.
        Cfgitem tmpitem = Cfgitem.GetFromDict((int)item.m_id);
        return SetItem(parent, tmpitem, item.m_count, item.isBind, isNew);
    }

    /// <summary>
    /// 设置物品带tip的展示
    /// </summary>
    /// <param name="parent">父类GameObject</param>
    /// <param name="itemId">物品id</param>
    /// <param name="num">数量</param>
    /// <returns></returns>
    public static GameObject SetTipsItem(GameObject parent, int itemId, uint num, bool isBind = false, bool needTips = true, bool canUse = false)
    {
        // Uses the same 30000 split as SetItem(int), and passes useDefaultPic false, so an unknown
        // id gives null and no tip is attached.
        Cfgitem tmpitem = (itemId < 30000) ? Cfgitem.GetFromDict(itemId) : null;

        GameObject itemObj = SetItem(parent, tmpitem, num, isBind, false, false, canUse);

        if (needTips && itemObj != null)
        {
            // The 90x90 collider goes on the clone, not the template, so it receives NGUI clicks
            // while the template stays without a collider.
            itemObj.AddComponent<BoxCollider>().size = new Vector3(90.0f, 90.0f, 0.0f);
            // The handler captures itemId, so the tip is looked up by id rather than read from the
            // clicked object.
            UIEventListener.Get(itemObj).onClick = delegate(GameObject _go)
            {
                UICommon.BaseTips.Instance.TipsPanelShow(itemId, _go); 
            };
        }

        return itemObj;
    }

    /// <summary>
    /// 获取财富类型对应的物品id
    /// </summary>
    /// <param name="type">财富类型</param>
    /// <returns></returns>
    public static int GetWealthyItemId(WealthType type)
    {
        // Any wealth type not listed below keeps 0.
        int itemId = 0;

        switch (type)
        {
            case WealthType.Gold:
                itemId = 4;
                break;

            case WealthType.BindGold:
                itemId = 5;
                break;

            case WealthType.Diamond:
                itemId = 2;
                break;

            case WealthType.Prestige:
                itemId = 60;
                break;

            case WealthType.Honor:
                itemId = 61;
                break;

            case WealthType.BindDiamond:
                itemId = 3;
                break;

            case WealthType.PurpleEssence:
                itemId = 63;
                break;

            case WealthType.GoldenEssence:
                itemId = 64;
                break;

            case WealthType.Exploit:
                itemId = 73;
                break;

            case WealthType.MagicCrystal:
                itemId = 81;
                break;

            case WealthType.GuildContribution:
                itemId = 13;
                break;
        }

        return itemId;
    }

    /// <summary>
    /// 设置财富物品带tip的展示
    /// </summary>
    /// <param name="parent">父类GameObject</param>
    /// <param name="type">财富类型</param>
    /// <param name="num">数量</param>
    /// <returns></returns>
    public static GameObject SetWealthyItem(GameObject parent, WealthType type, uint num)
    {
        int itemId = GetWealthyItemId(type);

        // Passes isBind true, though SetBaseInfo hides the bind marker for every box.
        GameObject itemObj = SetItem(parent, itemId, num, true, false);

        if (itemObj != null)
        {
            itemObj.AddComponent<BoxCollider>().size = new Vector3(90.0f, 90.0f, 0.0f);
            UIEventListener.Get(itemObj).onClick = delegate(GameObject _go)
            {
                UICommon.BaseTips.Instance.TipsPanelShow(itemId, _go);
            };
        }

        return itemObj;
    }
#endregion

#region 装备

#region 装备
    /// <summary>
    /// 设置装备（Equip命名空间下的数据）
    /// </summary>
    /// <param name="parent">父亲</param>
    /// <param name="equip">装备（Equip命名空间下的数据）</param>
    /// <param name="useDefaultPic">默认图</param>
    /// <returns></returns>
    public static GameObject SetEquip(GameObject parent, EquipInfo equip, bool isNew = false, bool useDefaultPic = false)
    {
        // 如果设置了equip则以equip为主
        if (equip != null)
        {
            // The equipment record is looked up by the equipment's id; the equipment's own quality
            // and bind state are used instead of config values.
            Cfgequipment item = Cfgequipment.GetFromDict((int)equip.m_id);

            if (item != null)
            {
                bool canUse = EquipmentDefine.ItemCheck.CheckEquip(item.EquipLevel, item.iconclass);

                // The arrow value is this piece's force minus the force recorded for its equipment
                // type; for example, 1200 − 1000 = 200 gives an up arrow. SetBaseInfo shows the
                // arrow only when canUse is true. num is 0, so the count label is hidden.
                return SetBaseInfo(parent, item.Icon, 0, equip.m_quality, equip.isBind, canUse
                                        , isNew, ResourceType.Equip, equip.equipForce - BackpackInfoManager.equipForce[item.Type], false);
            }
            else if (useDefaultPic)
            {
                // Fallback box with canUse false, so the can't-use marker shows and the arrow
                // stays hidden.
                return SetBaseInfo(parent, ItemSet.defaultEquipPic, 0, equip.m_quality, equip.isBind, false, isNew, ResourceType.Equip, 0, false);
            }
        }

        return null;
    }

    public static GameObject SetEquip(GameObject parent, int id, bool needTips = false, bool isBind = false, int quality = 0, bool isEquip = false)
    {
        // Only ids at 30000 or above are read as equipment. quality comes from the argument, not
        // the config.
        Cfgequipment item = (id < 30000) ? null : Cfgequipment.GetFromDict(id);

        if (item != null)
        {
            bool canUse = EquipmentDefine.ItemCheck.CheckEquip(item.EquipLevel, item.iconclass);

            GameObject equipObj = SetBaseInfo(parent, item.Icon, 0, quality, isBind, canUse, false, ResourceType.Equip, 0, false);

            if (needTips && equipObj != null)
            {
                equipObj.AddComponent<BoxCollider>().size = new Vector3(90.0f, 90.0f, 0.0f);
                UIEventListener.Get(equipObj).onClick = delegate(GameObject _go) 
                { 
                    // isEquip selects the tip overload that also receives the quality.
                    if (isEquip)
                    {
                        UICommon.BaseTips.Instance.TipsPanelShow(id, quality, true, _go);
                    }
                    else
                    {
                        UICommon.BaseTips.Instance.TipsPanelShow(id, _go); 
                    }
                };
            }

            return equipObj;
        }

        return null;
    }
#endregion

#region 符文
    /// <summary>
    /// 设置符文
    /// </summary> 
    public static GameObject SetRune(GameObject parent, int id, bool needTips, bool isBind, int quality = 0)
    {
        Cfgrune item = Cfgrune.Get(id);

        if (item != null)
        {
            // canUse is always true, so runes never show the can't-use marker; the arrow is 0.
            GameObject RuneObj = SetBaseInfo(parent, item.Icon, 0, quality, isBind, true, false, ResourceType.Rune, 0, false);

            if (needTips && RuneObj != null)
            {
                RuneObj.AddComponent<BoxCollider>().size = new Vector3(90.0f, 90.0f, 0.0f);
                UIEventListener.Get(RuneObj).onClick = delegate(GameObject _go) 
                {
                    // The tip receives a RuneInfo carrying only the rune id.
                    RuneInfo rune = new RuneInfo();
                    rune.m_runeID = (uint)id;
                    UICommon.BaseTips.Instance.RuneTipsShow(_go, rune); 
                };
            }

            return RuneObj;
        }

        return null;
    }
#endregion

#endregion

#region 其他

    /// <summary>
    /// 设置装备栏背景
    /// </summary>
    /// <param name="parent">父类GameObject</param>
    /// <param name="index">装备部位，小于0不显示装备栏背景</param>
    /// <param name="level">等级</param>
    /// <param name="starLv">星级</param>
    /// <param name="refiningLv">精炼等级</param>
    /// <param name="gemInfo">宝石信息</param>
    /// <param name="lockState">锁状态</param>
    /// <returns></returns>
    public static GameObject SetItemBg(GameObject parent, int index = -1, int level = 0, int starLv = 0, int refiningLv = 0,
                                        InlayGemManager.GemInfo[] gemInfo = null, LockState lockState = LockState.NoLock)
    {
        // If initialization fails, m_itemBg stays null and the method returns null.
        if (m_itemBg == null)
        {
            InitializeItemBg();
        }

        if (m_itemBg != null && parent != null)
        {
            // For example, index 2 shows the sprite "equipback_2", sized to its atlas entry.
            if (index >= 0)
            {
                m_itemBg.dressBg.spriteName = "equipback_" + index;
                UISpriteData sprData = m_itemBg.dressBg.GetAtlasSprite();
                if (sprData != null)
                {
                    m_itemBg.dressBg.width = sprData.width;
                    m_itemBg.dressBg.height = sprData.height;
                }
                m_itemBg.dressBg.MakePixelPerfect();
                // Level number followed by the localized level suffix; the label is shown only
                // when level > 0.
                m_itemBg.dressLv.text = level + TextManager.GetText_S(TextDef.level);
                m_itemBg.refiningLv.text = "+" + refiningLv;
                m_itemBg.dressBg.enabled = true;
                m_itemBg.dressLv.enabled = level > 0;
                m_itemBg.refiningLv.enabled = refiningLv > 0;
            }
            else
            {
                // All three are hidden explicitly so values from a previous call on the shared
                // template do not reach this clone.
                m_itemBg.dressBg.enabled = false;
                m_itemBg.dressLv.enabled = false;
                m_itemBg.refiningLv.enabled = false;
            }

            SetStar(m_itemBg.starts, starLv);
            // Receives the raw index; SetGems hides the gem row only for -1 or a null gemInfo.
            SetGems(index, m_itemBg.gems, gemInfo);

            switch (lockState)
            {
                case LockState.CanOpenLock:
                    m_itemBg.lockBg.color = Color.white;
                    m_itemBg.lockBg.enabled = true;
                    break;

                case LockState.CanNotOpenLock:
                    m_itemBg.lockBg.color = Color.gray;
                    m_itemBg.lockBg.enabled = true;
                    break;

                default:
                    m_itemBg.lockBg.enabled = false;
                    break;
            }

            // The clone copies the template as it is configured at this moment.
            return NGUITools.AddChild(parent, m_itemBg.itemBg);
        }

        return null;
    }

    /// <summary>
    /// 升星星星图
    /// </summary>
    /// <param name="stars">图片</param>
    /// <param name="lv">等级</param>
    static void SetStar(UISprite[] stars, int lv)
    {
        // Stars are all shown when lv > 0 and all hidden otherwise.
        for (int i = 0; i < stars.Length; ++ i )
        {
            stars[i].GetComponent<UISprite>().enabled = lv > 0;
        }

        if (lv <= 0)
        {
            return;
        }

        // Every 5 levels the sprite variant (remainder) advances through 1..5, and every 25 levels
        // the tier (quotient) advances through 0..4. For example, lv 7 gives remainder 2 and
        // quotient 0; lv 26 gives remainder 1 and quotient 1. The pattern repeats after 125.
        int remainder = (lv - 1) / 5 % 5 + 1;
        int quotient = (lv - 1) / 5 / 5 % 5;
        string prefabName = "Gem_" + quotient + "_" + remainder;
        int completeStarCount = 0;
        // A multiple of 5 fills all five stars; otherwise lv % 5 stars are filled. For example, lv
        // 7 fills 2 stars with "Gem_0_2" and sets 3 to "Gem_0_Bg", while lv 10 fills all 5 with
        // "Gem_0_2".
        if (lv % 5 == 0 && lv != 0)
        {
            completeStarCount = 5;
        }
        else
        {
            completeStarCount = lv % 5;
        }

        for (int i = 0; i < stars.Length; ++i)
        {
            if (i < completeStarCount)
            {
                stars[i].spriteName = prefabName;
            }
            else
            {
                stars[i].spriteName = "Gem_" + quotient + "_Bg";
            }
        }
    }

    /// <summary>
    /// 设置宝石
    /// </summary>
    /// <param name="info"></param>
    static void SetGems(int part, Transform parent, InlayGemManager.GemInfo[] info)
    {
        // Only -1 or a null info hides the gem row; other negative parts continue into the lookups
        // below.
        bool isInlay = part != -1 && info != null;
        parent.gameObject.SetActive(isInlay);

        // 判断该位置是否可以装备需要装备等级
        if (!isInlay)
        {
            return;
        }

        // Slot availability depends on the backpack's equipment for that equipment type.
        EquipInfo eInfo = BackpackInfoManager.Instance.GetEquipInfoByType((EquipmentType)part) as EquipInfo;
        Cfgequipment eCfg = eInfo != null ? Cfgequipment.GetFromDict((int)eInfo.m_id) : null;

        // Child i of the gem container shows gem position i + 1; only the first five children are
        // used.
        for (int i = 0; i < 5; ++ i )
        {
            int gemPos = i + 1;
            Cfggembox_info cfgInfo = Cfggembox_info.GetFromDict(part, gemPos);
            // A slot is shown only when equipment is present and its EquipLevel is at least the
            // slot's configured level.
            if (eInfo != null && cfgInfo != null && eCfg != null && eCfg.EquipLevel >= cfgInfo.level)
            {
                parent.GetChild(i).gameObject.SetActive(true);

                UISprite spr = parent.GetChild(i).GetComponent<UISprite>();
                spr.spriteName = bgName[cfgInfo.color];
                spr = spr.transform.Find("Icon").GetComponent<UISprite>();
                // info is indexed by position 1..5, so info[0] is never read; showing position 5
                // needs an array of length 6. A gem id of 0 means the slot is empty.
                if (info != null && info.Length > gemPos && info[gemPos] != null && info[gemPos].m_info.m_gemID != 0)
                {
                    spr.gameObject.SetActive(true);
                    Cfgitem tmpitem = Cfgitem.GetFromDict(info[gemPos].m_info.m_gemID);
                    if (tmpitem != null)
                    {
                        UIResourPath.SetAllIcon(ResourceType.Item, spr, tmpitem.iconPath.ToString());
                    }
                }
                else
                {
                    spr.gameObject.SetActive(false);
                }
            }
            else
            {
                parent.GetChild(i).gameObject.SetActive(false);
            }
        }

        // Repositions the grid after slots are switched on or off, so the visible slots sit
        // together without gaps.
        parent.GetComponent<UIGrid>().Reposition();
    }


    /// <summary>
    /// 设置物品基础信息
    /// </summary>
    /// <param name="parent">GameObject</param>
    /// <param name="num">数量</param>
    private static GameObject SetBaseInfo(GameObject parent, int icon, uint num, int quality, bool isBind,
                                                bool canUse, bool isNew, ResourceType type, int forceSign, bool isPiece, bool isMaleAndFemaleForFashion = false)
    {
        // If InitializeBox fails, m_boxPrefab stays null and the method returns null.
        if (m_boxPrefab == null)
        {
            InitializeBox();
        }
        
        if (m_boxPrefab != null && parent != null)
        {
            UIResourPath.SetAllIcon(type, m_boxPrefab.m_icon, icon.ToString());

            // Items show their count only above 1; equipment and runes show it above 0. For
            // example, an item with num 1 shows no label, while an equipment box with num 1 shows
            // "1".
            if (num > 1 || (type != ResourceType.Item && num > 0))
            {
                m_boxPrefab.m_num.enabled = true;
                m_boxPrefab.m_num.text = num.ToString();
            }
            else
            {
                m_boxPrefab.m_num.enabled = false;
            }

            // Every marker is set on each call because the template is shared between calls.
            m_boxPrefab.m_maleAndFemale.SetActive(isMaleAndFemaleForFashion);
            m_boxPrefab.m_isPiece.SetActive(isPiece);
            m_boxPrefab.m_new.SetActive(isNew);
            m_boxPrefab.m_bind.SetActive(false);
            // The can't-use overlay is shown when the box is not usable.
            m_boxPrefab.m_canUse.SetActive(!canUse);

            // The upgrade arrow is shown only for usable items, and it is hidden for the others.
            if (canUse)
            {
                SetForceSign(m_boxPrefab.m_forceSign, forceSign);
            }
            else
            {
                SetForceSign(m_boxPrefab.m_forceSign, 0);
            }

            UIResourPath.SetQualityBgGrid(m_boxPrefab.m_qualityBg, quality);

            // NGUITools.AddChild instantiates the configured template under parent and returns the
            // new object.
            return NGUITools.AddChild(parent, m_boxPrefab.m_cloneBox);
        }

        return null;
    }

    /// <summary>
    /// 设置时装
    /// </summary>
    /// <param name="parent">物体父节点</param>
    /// <param name="data">时装数据</param>
    /// <returns></returns>
    public static GameObject SetFashion(GameObject parent, Fashion.FashionData data, int career)
    {
        if (data != null)
        {
            // Maps the fashion id to its item id so the item config can decide the male/female
            // marker.
            int itemid = Cfgfashion.GetItemIDByFashion(data.ID);
            Cfgitem cfgfashion = Cfgitem.Get(itemid);
			bool isMaleAndFemaleForFashion = (cfgfashion != null && (cfgfashion.itemType == (int)ItemType.Fashion || cfgfashion.itemType == (int)ItemType.Fashion_Special)
            									&& cfgfashion.useParam4 == (int)FashionMaleAndFemale.Male_Female);
            // Icon and quality come from the fashion data; num 1 with the Item type leaves the
            // count label hidden.
            return SetBaseInfo(parent, data.Icon, 1, data.Quality, false, true,
                                    false, ResourceType.Item, 0, false, isMaleAndFemaleForFashion);
        }

        return null;
    }

#endregion
}
