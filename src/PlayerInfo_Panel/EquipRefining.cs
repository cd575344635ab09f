/*
 * Drives the refining panel for worn equipment. When the panel is enabled it fills in the selected
 * part's level, cost, success odds, lucky-charm slot and attribute rows, plus a set-wide bonus
 * keyed to the lowest refine level across parts. A refine click checks the level cap, the
 * player-level limit and whether materials and the charm are sufficient. It then plays timed
 * material and charm effects, and the request is sent only after a delay. When
 * EquipRefiningManager raises OnEquipRefiningBack, RefiningRecv plays a success or failure effect
 * and redraws. Pending timers and effects live in timerids and vfxlist, which CleanVFX empties.
 * The chosen charm id is saved to PlayerPrefs on destroy and restored on the first SetPart.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common;
using Network;
using PelnoTra;
using Database;
using UniScene;
using Goods;
using Locale;
using Game;

namespace PlayerInfo_Panel
{
    public class EquipRefining : MonoBehaviour
    {
        public RoleIntensify m_parent;

        /// <summary>
        /// Config row for the current level and selected part, set by SetPart. SetOddsInfo and the
        /// refine click read limit_level, odd, standard_odd and Vfx_templates from it, so SetPart
        /// must run before SetOddsInfo.
        /// </summary>
        Database.CfgequipIntenLevel curdata;
        /// <summary>
        /// Found on the parent, not under this object. It is shown when a refine animation starts
        /// and hidden one second after the result effect appears.
        /// </summary>
        GameObject shade;
        Transform m_part;
        Transform m_partAttributes;
        UILabel m_partTitle;
        UILabel m_partCurLevel;
        UILabel m_partNextLevel;
        GameObject m_partUpArrow;
        Transform m_partItem;
        Transform m_all;
        Transform m_allAttributes;
        UILabel m_allCurLevel;
        UILabel m_allNextLevel;
        GameObject m_allUpArrow;
        UILabel m_equipLevel;
        UISprite m_equipIcon;
        UISprite m_equipQuality;
        UILabel m_equipUpOdds;
        UILabel m_failAdd;
        UILabel m_limitLevel;
        UILabel m_costLabel;
        UISprite m_costIcon;
        int m_costItemID;
        int m_cost;
        /// <summary>
        /// True when the cost is covered, or when the part is at max level. Together with
        /// m_isLuckyCharmEnough it gates the refine click; when either is false, the click opens
        /// the item jump instead of refining.
        /// </summary>
        bool m_isEnough;
        bool m_isLuckyCharmEnough;
        /// <summary>
        /// Part index. It is cast to byte both for the dress-container slot lookup and for the
        /// refine message; CheckLevelLimit walks parts 0 to 7.
        /// </summary>
        int m_selectPart;
        int m_selectLevel;
        UITexture m_bg;
        UITexture m_suitTitle;
        /// <summary>
        /// Makes the PlayerPrefs charm restore in SetPart happen once per component instance.
        /// </summary>
        bool isFirstSetPart = true;
        Transform m_suitPage;
        Transform m_suitAttributeList;
        /// <summary>
        /// Set at the end of Awake and cleared first in OnDestroy. OnEnable and the async
        /// effect-load callbacks check it, so effects that finish loading after destruction are
        /// unloaded at once.
        /// </summary>
        bool m_hasLoaded;
        Transform m_luckyCharm;
        GameObject m_addLuckyCharm;
        UISprite m_luckyCharmIcon;
        UILabel m_luckyCharmNum;
        GameObject m_luckyCharmChoice;
        GameObject m_luckyCharmGet;
        GameObject m_luckyCharmChoicePanel;
        GameObject m_luckyCharmHideBtn;
        GameObject m_luckyCharmItem;
        GameObject m_luckyCharmList;
        /// <summary>
        /// False when the base odd is below standard_odd and no usable charm is chosen; that makes
        /// the refine click ask for confirmation first. With an owned, sufficient charm it is
        /// forced true.
        /// </summary>
        bool m_reachStandard = true;
        /// <summary>
        /// Rows from curdata.rune_odd, each read as [item id, cost count, odds value]. Rows 0 to 2
        /// are indexed directly, so the config must supply at least three.
        /// </summary>
        float[][] m_curLuckyCharmInfo;
        /// <summary>
        /// Item id of the charm applied to the next refine, or 0 for none. It is sent as
        /// m_goodluckCharmId and saved to PlayerPrefs in OnDestroy.
        /// </summary>
        int m_curSelectLuckyCharm;
        LuckyCharmInfo m_luckyCharmInfo;
        UILabel m_equipUpOddsEx;
        int m_lastLuckyCharmItemId;
        /// <summary>
        /// Handle of the charm-selected effect, with 0 meaning none. Each new play unloads the
        /// previous one first.
        /// </summary>
        uint m_luckyCharmVfx;
        Transform VFX;
        /// <summary>
        /// Ids of every pending timeout started for a refine animation or send, so CleanVFX can
        /// cancel them all in one pass.
        /// </summary>
        List<int> timerids = new List<int>();
        //-----------------新ui特效-----------------//
        public float type1interval = 0.1f;
        /// <summary>
        /// Each type1/type2 pair is chosen by the config's Vfx_templates: 1 selects type1 and any
        /// other value selects type2. A wave is one batch of moving effects; count is how many
        /// effects each wave spawns.
        /// </summary>
        public float type2interval = 0.1f;
        public float type1speedmode = 1.5f;
        public float type2speedmode = 1.5f;
        public float in_speedmode = 3f;
        public float type1time = 0.5f;
        public float type2time = 0.5f;
        public float type1innertime = 0.5f;
        public float type2innertime = 0.5f;
        public int type1wave = 1;
        public int type1count = 1;
        public int type2wave = 1;
        public int type2count = 1;
        /// <summary>
        /// Each waypoint gets a random x and y offset within plus or minus this value, so the
        /// moving effects don't share one path.
        /// </summary>
        public float romrange = 0.5f;
        /// <summary>
        /// Delay after an effect finishes its move before it is unloaded.
        /// </summary>
        public float waittime = 0.1f;
        /// <summary>
        /// The equipment icon's scale pulse starts this long before a wave's flight ends. With the
        /// defaults that is 0.5 - 0.1 = 0.4 seconds after the wave starts.
        /// </summary>
        public float front_scale_time = 0.1f;
        public float in_type1inwaittime = 0.1f;
        public float in_type2inwaittime = 0.1f;
        /// <summary>
        /// Delay from the click to sending the refine message, which lets the animation play first.
        /// </summary>
        public float mes_type1waittime = 0.5f;
        public float mes_type2waittime = 0.5f;
        public Vector3 m_scale = new Vector3(900, 900, 900);
        public Vector3 re_scale = new Vector3(500, 500, 500);
        public Vector3 in_scale = new Vector3(1000, 1000, 1000);
        public Vector3 item_scale = new Vector3(1.1f, 1.1f, 1.1f);
        public Vector3 item_last_scale = new Vector3(1.2f, 1.2f, 1.2f);
        /// <summary>
        /// Index 0 is the forward scale duration and index 1 is the reverse duration, as used in
        /// PlayMaterialVfx.
        /// </summary>
        public float[] item_scale_time = new float[] { 0.2f, 0.15f };
        public float[] item_last_scale_time = new float[] { 0.25f, 0.2f };
        /// <summary>
        /// Index 0 is the start point and index 1 the end point. Awake fills it, and
        /// in_startendpoint shares the same "end" node.
        /// </summary>
        public List<Transform> m_startendpoint = new List<Transform>();
        public List<Transform> in_startendpoint = new List<Transform>();
        public List<Transform> in_waypoint = new List<Transform>();
        public List<Transform> oddwaypoint = new List<Transform>();
        public List<Transform> evenwaypoint = new List<Transform>();
        /// <summary>
        /// Moving effects that have loaded and are not yet unloaded. PlayOneMoveVfx adds to it and
        /// removes on finish; CleanVFX unloads what remains.
        /// </summary>
        List<VFXBase> vfxlist = new List<VFXBase>();
        /// <summary>
        /// Parent point for the failure result effect; a success effect goes to m_startendpoint[1]
        /// instead.
        /// </summary>
        public Transform loseendpoint;
        //-----------------------------------------//
        public class LuckyCharmInfo
        {
            public int itemId;
            public float value;
            /// <summary>
            /// value is a fraction shown as a truncated percent, so 0.15 becomes "15%". itemNum is
            /// the held count taken when the object was built, and costNum is how many one refine
            /// consumes.
            /// </summary>
            public int itemNum;
            public int costNum;
            public LuckyCharmInfo(int _id, float _value, int _num = 0, int _costNum = 0)
            {
                itemId = _id;
                value = _value;
                itemNum = _num;
                costNum = _costNum;
            }
        }

        /// <summary>
        /// Setting a new value redraws the part; assigning the current value does nothing. Code
        /// that writes m_selectPart directly skips the redraw.
        /// </summary>
        public int selectPart
        {
            get
            {
                return m_selectPart;
            }
            set
            {
                if (m_selectPart != value)
                {
                    m_selectPart = value;
                    SetPart(false);
                }
            }
        }

        #region UnityFunc
        /// <summary>
        /// Caches child transforms by fixed names. Find returns null for a missing child, so a
        /// renamed node fails at the following GetComponent or Find call.
        /// </summary>
        void Awake()
        {
            m_part = transform.Find("Part");
            m_partAttributes = m_part.Find("AttributeList");
            m_partTitle = m_part.Find("Title").GetComponent<UILabel>();
            m_partCurLevel = m_part.Find("CurLevel").GetComponent<UILabel>();
            m_partNextLevel = m_part.Find("NextLevel").GetComponent<UILabel>();
            m_partUpArrow = m_part.Find("UpArrow").gameObject;
            m_partItem = m_part.Find("EquipItem");
            shade = transform.parent.FindChild("shade").gameObject;
            m_equipLevel = m_partItem.Find("Level").GetComponent<UILabel>();
            m_equipIcon = m_partItem.Find("Icon").GetComponent<UISprite>();
            m_equipQuality = m_partItem.Find("BG").GetComponent<UISprite>();
            m_all = transform.Find("All");
            m_allAttributes = m_all.Find("AttributeList");
            m_allCurLevel = m_all.Find("CurLevel").GetComponent<UILabel>();
            m_allNextLevel = m_all.Find("NextLevel").GetComponent<UILabel>();
            m_allUpArrow = m_all.Find("UpArrow").gameObject;
            m_equipUpOddsEx = transform.Find("OddEx").GetComponent<UILabel>();
            m_equipUpOdds = transform.Find("Odds").GetComponent<UILabel>();
            m_failAdd = m_equipUpOdds.transform.Find("Add").GetComponent<UILabel>();
            m_limitLevel = transform.Find("LimitLevel").GetComponent<UILabel>();
            m_costLabel = transform.Find("Cost/Value").GetComponent<UILabel>();
            m_costIcon = transform.Find("Cost/Icon").GetComponent<UISprite>();

            m_suitPage = transform.Find("Suit");
            m_suitAttributeList = m_suitPage.Find("AttributeList");
            m_suitTitle = m_suitPage.Find("Title").GetComponent<UITexture>();

            m_bg = transform.Find("BG/Texture").GetComponent<UITexture>();

            // The suit page starts hidden and is only shown by SuitSucceed.
            m_suitPage.gameObject.SetActive(false);
            m_luckyCharm = transform.Find("LuckyCharm");
            m_addLuckyCharm = m_luckyCharm.Find("Add").gameObject;
            m_luckyCharmIcon = m_luckyCharm.Find("Icon").GetComponent<UISprite>();
            m_luckyCharmNum = m_luckyCharm.Find("Num").GetComponent<UILabel>();
            m_luckyCharmChoice = m_luckyCharm.Find("Choice").gameObject;
            m_luckyCharmGet = m_luckyCharm.Find("Get").gameObject;
            m_luckyCharmChoicePanel = m_luckyCharm.Find("List").gameObject;
            m_luckyCharmHideBtn = m_luckyCharmChoicePanel.transform.Find("Hide").gameObject;
            m_luckyCharmItem = m_luckyCharmChoicePanel.transform.Find("Clone").gameObject;
            m_luckyCharmList = m_luckyCharmChoicePanel.transform.Find("List").gameObject;
            //-------------------新ui特效----------------------------//
            VFX = transform.Find("VFX");
            // Both start/end lists use the same "end" node, so material and charm effects converge
            // on one spot.
            m_startendpoint.Add(VFX.FindChild("m_start"));
            m_startendpoint.Add(VFX.FindChild("end"));
            in_startendpoint.Add(VFX.FindChild("in_start"));
            in_startendpoint.Add(VFX.FindChild("end"));
            in_waypoint.Add(VFX.FindChild("in_way0"));
            in_waypoint.Add(VFX.FindChild("in_way1"));
            oddwaypoint.Add(VFX.FindChild("odd0"));
            oddwaypoint.Add(VFX.FindChild("odd1"));
            evenwaypoint.Add(VFX.FindChild("even0"));
            evenwaypoint.Add(VFX.FindChild("even1"));
            loseendpoint = VFX.FindChild("end1");
            //---------------------------------------------------//

            InitEvent();
            // Set only after every lookup and listener is in place, so the OnEnable that follows
            // Awake can safely call InitData.
            m_hasLoaded = true;
        }

        void Start()
        {
            // Loads asynchronously; OnDestroy releases whatever textures ended up assigned.
            _LoadTexture(m_suitTitle, "Textures/UI/Base_bg_62");
            _LoadTexture(m_bg, "Textures/UI/Base_bg_0");
        }

        void OnEnable()
        {
            // Each time the panel is shown again, the part and set views are redrawn from current
            // manager data.
            if (m_hasLoaded)
            {
                InitData();
            }
        }

        void InitData()
        {
            SetPart(false);
            SetAll();
        }

        //设置成本
        void SetCost()
        {
            // The cost is read from the config row for the part's current level.
            int level = Singleton<EquipRefiningManager>.Instance.GetLevelByType(m_selectPart);
            bool isMax = Singleton<EquipRefiningManager>.Instance.maxLevel == level;
            // At max level the label shows "-/-" and m_isEnough is forced true. The icon still
            // comes from that level's row when it exists.
            if (isMax)
            {
                m_isEnough = true;
                m_costItemID = 0;
                m_costLabel.text = "-/-";
                Database.CfgequipIntenLevel costItem = Database.CfgequipIntenLevel.GetDataByLevelAndPart(level, m_selectPart);
                if (costItem != null)
                {
                    m_costItemID = costItem.arrMaterialcost.id;
                }
            }
            else
            {
                // Number of extra cost units obtainable from the conversion material, using
                // integer division. For example, holding 7 with needNum 3 gives 2.
                int count = 0;
                CfgequipIntenLevel nextItem = Database.CfgequipIntenLevel.GetDataByLevelAndPart(level, m_selectPart);
                if (nextItem != null)
                {
                    if (nextItem.arrMaterialcost != null)
                    {
                        m_costItemID = nextItem.arrMaterialcost.id;
                        m_cost = nextItem.arrMaterialcost.needNum;
                        if (nextItem.arrMaterialTransform[0] != null)
                        {
                            count = Goods.BackpackInfoManager.GetItemNum(0, nextItem.arrMaterialTransform[0].id)
                                / nextItem.arrMaterialTransform[0].needNum;
                        }
                    }
                }

                // The convertible count is passed along with the cost, and the negated result of
                // the call becomes m_isEnough.
                m_isEnough = !UILabelTool.SetMaterial(m_costLabel, m_costItemID, m_cost, count);
            }

            // The cost icon is set in both branches from whichever item id was resolved.
            Database.Cfgitem item = Database.Cfgitem.GetFromDict(m_costItemID);
            if (item != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, m_costIcon, item.iconPath.ToString());
            }
        }

        //设置部位
        void SetPart(bool succeed = false)
        {
            // Clears earlier animation timers and effects before redrawing. Because CleanVFX also
            // removes the delayed send timer and resets cdtag, switching parts while an animation
            // runs cancels the pending refine request.
            CleanVFX();

            Network.Messages.EquipRefineLevel level = Singleton<EquipRefiningManager>.Instance.GetInfoByType(m_selectPart);
            bool isMax = Singleton<EquipRefiningManager>.Instance.maxLevel == level.m_level;
            int career = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
            LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            m_selectLevel = level.m_level;
            curdata = CfgequipIntenLevel.GetDataByLevelAndPart(m_selectLevel, m_selectPart);
            m_curLuckyCharmInfo = curdata.rune_odd;
            // Restores the remembered charm only if its id matches one of the three configured
            // rows. PlayerPrefs.GetInt returns 0 when the key is missing, so nothing matches
            // unless an id was saved.
            if (isFirstSetPart)
            {
                isFirstSetPart = false;
                //检查记忆中的符文 是否满足情况
                m_lastLuckyCharmItemId = PlayerPrefs.GetInt("refiningLuckyCharm");
                for (int i = 0; i < 3; i++)
                {
                    if ((int)m_curLuckyCharmInfo[i][0] == m_lastLuckyCharmItemId)
                    {
                        int heldCount = BackpackInfoManager.GetItemNum(0, (int)m_curLuckyCharmInfo[i][0]);
                        // Row layout: [0] is the item id, [2] the odds value and [1] the cost
                        // count.
                        m_luckyCharmInfo = new LuckyCharmInfo((int)m_curLuckyCharmInfo[i][0],
                                m_curLuckyCharmInfo[i][2], heldCount, (int)m_curLuckyCharmInfo[i][1]);
                    }
                }
            }
            m_partCurLevel.text = "+" + level.m_level;
            m_partNextLevel.text = "+" + (level.m_level + 1);

            m_partTitle.text = Singleton<EquipRefiningManager>.Instance.GetImproveNamebyType(m_selectPart);
            // The up arrow hides at max level, where the next-level label is replaced with the
            // reach-top text.
            m_partUpArrow.gameObject.SetActive(!isMax); //设置是否显示升级箭头
            if (isMax)
            {
                m_cost = 0;
                m_partNextLevel.text = TextManager.GetText_S(Locale.TextDef.common_reach_top_level);
            }
            SetCost();
            m_equipLevel.text = "+" + level.m_level;
            // Looks up the item worn in the dress slot at the part index. Without one, the icon
            // shows the part's empty-slot sprite at its native atlas size on a white quality
            // frame.
            GoodsInfoBase goodsInfo = Singleton<BackpackInfoManager>.Instance.GetGoodsByIndex(ContainerType.Item_Location_Dress, (byte)m_selectPart);
            if (goodsInfo != null)
            {
                Cfgequipment cfg = Cfgequipment.GetFromDict((int)goodsInfo.m_id);
                m_equipIcon.gameObject.SetActive(true);
                UIResourPath.SetAllIcon(ResourceType.Equip, m_equipIcon, cfg.Icon.ToString());
                m_equipQuality.gameObject.SetActive(true);
                UIResourPath.SetQualityBgGrid(m_equipQuality, cfg.QualityType);
            }
            else
            {
                UIResourPath.SetQualityBgGrid(m_equipQuality, GoodsMagic.Whiteness);
                UIResourPath.SetEquipBgGrid(m_equipIcon, m_selectPart);
                UISpriteData spriteData = m_equipIcon.GetAtlasSprite();
                if (spriteData != null)
                {
                    m_equipIcon.width = spriteData.width;
                    m_equipIcon.height = spriteData.height;
                }
            }
            // At max level the odds, level-limit and charm widgets are all hidden; otherwise
            // SetOddsInfo decides which to show.
            if (isMax)
            {
                m_equipUpOdds.gameObject.SetActive(false);
                m_limitLevel.gameObject.SetActive(false);
                m_luckyCharm.gameObject.SetActive(false);
                m_equipUpOddsEx.gameObject.SetActive(false);
            }
            else
            {
                SetOddsInfo(m_luckyCharmInfo);
            }
            // Bonus arrays for the current and next level. The list is only redrawn when the
            // current level has entries, so an empty result leaves the old rows in place.
            TProperty[] _props = Singleton<EquipRefiningManager>.Instance.GetBonusInfoByType(level.m_level, career, m_selectPart);
            TProperty[] _propsNext = Singleton<EquipRefiningManager>.Instance.GetBonusInfoByType(level.m_level + 1, career, m_selectPart);
            if (_props != null && _props.Length > 0)
            {
                SetAttributeList(m_partAttributes, isMax, _props, _propsNext);
            }
        }

        /// <summary>
        /// Shows the set bonus tier based on the lowest refine level across parts. GetShowSetProps
        /// returns the current and next tier rows; a null next means the top tier, and a null
        /// current is shown as level 0. For example, cur null and next.Level 5 gives "+0" and "+5".
        /// </summary>
        void SetAll()
        {
            RolePropertyComponent comp = LPersistentData.props;
            // Career falls back to 0 when no role property component exists.
            int career = (comp != null ? comp.GetBaseProp<int>(RolebaseAttribute.Career) : 0);
            int lowestLevel = Singleton<EquipRefiningManager>.Instance.GetLowestLevel();
            CfgequipIntenLevel cur = null, next = null;
            CfgequipIntenLevel.GetShowSetProps(lowestLevel, out cur, out next);
            bool isMax = next == null;
            m_allCurLevel.text = " +" + (cur == null ? 0 : cur.Level);
            m_allNextLevel.text = isMax ? TextManager.GetText_S(Locale.TextDef.common_reach_top_level) : "+" + next.Level;
            TProperty[] _props = Singleton<EquipRefiningManager>.Instance.GetBonusInfoByType((cur == null ? 0 : cur.Level), career, 8);
            TProperty[] _propsNext = isMax ? null : Singleton<EquipRefiningManager>.Instance.GetBonusInfoByType(next.Level, career, 8);
            if (_props != null && _props.Length > 0)
            {
                SetAttributeList(m_allAttributes, isMax, _props, _propsNext);
            }
        }

        //设置列表
        void SetAttributeList(Transform parent, bool isMax, TProperty[] curArray, TProperty[] nextArray)
        {
            // Reuses existing child rows, clones extras from child 0 and hides leftovers, so the
            // parent must keep at least one template row. For example, 3 properties and 5 children
            // fill rows 0 to 2 and hide rows 3 and 4. When isMax is false, nextArray is indexed
            // alongside curArray and needs at least as many entries.
            Transform row = null;
            int i = 0;
            CfgbattlePropInfo prop = null;
            for (; i < curArray.Length; ++i)
            {
                prop = CfgbattlePropInfo.Get(curArray[i].id);
                if (i < parent.childCount)
                {
                    row = parent.GetChild(i);
                }
                else
                {
                    row = GameObject.Instantiate(parent.GetChild(0).gameObject, parent).transform;
                }
                row.Reset();
                row.gameObject.SetActive(true);
                UISprite icon = row.Find("Icon").GetComponent<UISprite>();
                // The icon sprite name is built from the property id, and the sprite is resized to
                // its atlas size when the atlas has it.
                icon.spriteName = "Attribute_" + prop.propertyId;
                UISpriteData spriteData = icon.GetAtlasSprite();
                if (spriteData != null)
                {
                    icon.width = spriteData.width;
                    icon.height = spriteData.height;
                }
                UILabel lbl = null;
                Transform childNode = row.Find("Name");
                if (childNode != null)
                {
                    lbl = childNode.GetComponent<UILabel>();
                    if (lbl != null)
                    {
                        lbl.text = prop.desc;
                    }
                }
                lbl = row.Find("CurValue").GetComponent<UILabel>();
                // prop.display selects the formatting type used to render the value.
                lbl.text = "+" + UIData.GetAttributrInfo((UIData.AttriType)prop.display, curArray[i].value);
                lbl = row.Find("NextValue").GetComponent<UILabel>();
                if (isMax)
                {
                    lbl.text = TextManager.GetText_S(Locale.TextDef.common_reach_top_level);
                }
                else if (nextArray[i] != null)
                {
                    lbl.text = "+" + UIData.GetAttributrInfo((UIData.AttriType)prop.display, nextArray[i].value);
                }

                childNode = row.Find("BG");
                if (childNode != null)
                {
                    // The background shows on odd rows only, which alternates row shading.
                    childNode.gameObject.SetActive(i % 2 == 1);
                }
            }
            for (; i < parent.childCount; ++i)
            {
                parent.GetChild(i).gameObject.SetActive(false);
            }

            // Re-layout is needed because rows may have been cloned or hidden.
            UIGrid grid = parent.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }
            UIScrollView scroll = parent.GetComponent<UIScrollView>();
            if (scroll != null)
            {
                scroll.ResetPosition();
            }
        }

        /// <summary>
        /// Button listeners are added with +=, while the charm listeners replace any existing
        /// handler. The manager events and the goods signal are removed in OnDestroy.
        /// </summary>
        void InitEvent()
        {
            UIEventListener.Get(transform.Find("RefiningOne").gameObject).onClick += OnClick_RefiningOne;
            UIEventListener.Get(transform.Find("RefiningAll").gameObject).onClick += OnClick_RefiningAll;
            UIEventListener.Get(m_suitPage.Find("OK").gameObject).onClick += OnClick_CloseSuitPage;
            Singleton<EquipRefiningManager>.Instance.OnEquipRefiningBack += RefiningRecv;
            Singleton<EquipRefiningManager>.Instance.OnSuitSucceed += SuitSucceed;
            UIEventListener.Get(m_luckyCharm.gameObject).onClick = OnClick_AddLuckyCharm;
            UIEventListener.Get(m_luckyCharmHideBtn).onClick = OnClick_HideLuckyCharmPanel;

            Sig.goods.slot_GoodsUpdateOne += OnGoodsUpdateOne;
        }

        void Update()
        {
        }
        /// <summary>
        /// Unloads every tracked moving effect, removes every pending timer and clears cdtag so a
        /// new refine can start. The charm-selected effect and the result effect are not tracked
        /// here.
        /// </summary>
        public void CleanVFX()
        {
            cdtag = false;
            for (int i = 0; i < vfxlist.Count; i++)
            {
                VFXManager.Instance.Unload(vfxlist[i]);
            }
            vfxlist.Clear();
            for(int i = 0; i < timerids.Count; i++)
            {
                TimerUtil.RemoveTimeOut(timerids[i]);
            }
            timerids.Clear();
        }
        void OnDestroy()
        {
            // Cleared first so async callbacks that complete during or after teardown unload their
            // effects instead of attaching them.
            m_hasLoaded = false;
            CleanVFX();
            if (Singleton<EquipRefiningManager>.Instance != null)
            {
                Singleton<EquipRefiningManager>.Instance.OnEquipRefiningBack -= RefiningRecv;
                Singleton<EquipRefiningManager>.Instance.OnSuitSucceed -= SuitSucceed;
            }

            Texture2D tex =  null;
            if (m_bg != null)
            {
                tex = m_bg.mainTexture as Texture2D;
                TextureLoader.UnloadTexture(ref tex);
            }
            if (m_suitTitle != null)
            {
                tex = m_suitTitle.mainTexture as Texture2D;
                TextureLoader.UnloadTexture(ref tex);
            }

            // Saves the current charm id, or 0 when none is chosen, for the next first SetPart.
            PlayerPrefs.SetInt("refiningLuckyCharm", m_curSelectLuckyCharm);
            PlayerPrefs.Save();
            if (m_luckyCharmVfx != 0)
            {
                VFXManager.Instance.Unload(m_luckyCharmVfx);
            }

            Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
        }
        #endregion

        #region LogicFunc
        /// <summary>
        /// Static, so once the player ticks the checkbox in the low-rate confirmation, every later
        /// instance skips that prompt for the rest of the process.
        /// </summary>
        private static bool m_needTip = true;

        /// <summary>
        /// Collects the distinct levels of the eight parts, sorted ascending, and returns them
        /// through levels. Returns true only if every part at the lowest level is at or above the
        /// player's level. For example, with parts at 3, 3 and 5, a player level of 3 gives
        /// lowestCount 2 and levelCount 2, so true; a player level of 4 gives false.
        /// </summary>
        bool CheckLevelLimit(out List<int> levels)
        {
            int level = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            levels = new List<int>();
            int m_level;
            for (int i = 0; i < 8; i++)
            {
                m_level = Singleton<EquipRefiningManager>.Instance.GetLevelByType(i);
                if (!levels.Contains(m_level))
                {
                    levels.Add(m_level);
                }
            }
            levels.Sort(SortLevel);

            int lowestLevel = levels[0];
            int lowestCount = 0;
            int levelCount = 0;
            for (int i = 0; i < 8; i++)
            {
                int m_currLevel = Singleton<EquipRefiningManager>.Instance.GetLevelByType(i);
                //跳过非最低的部位
                if (m_currLevel != lowestLevel)
                {
                    continue;
                }

                lowestCount++;
                if (level <= m_currLevel)
                {
                    levelCount++;
                }
            }
            return lowestCount != 0 && lowestCount == levelCount;
        }

        int SortLevel(int a, int b)
        {
            return a.CompareTo(b);
        }

        /// <summary>
        /// Walks the parts at the lowest level that are not maxed and looks up the next level's row
        /// by level only. Returns true at the first part whose cost item, held directly or added to
        /// converted units, meets needNum. For example, needing 10 while holding 6, plus 9
        /// conversion items at 2 each, gives 6 + 4 = 10, so true. needID is the last cost id
        /// examined.
        /// </summary>
        bool CheckOnekeyMaterialEnough(List<int> levels, out int needID)
        {
            int id = 0;
            int count = 0;
            int lowestLevel = levels[0];
            for (int i = 0; i < 8; i++)
            {
                int m_currLevel = Singleton<EquipRefiningManager>.Instance.GetLevelByType(i);
                if (m_currLevel != lowestLevel)
                {
                    continue;
                }
                bool isMax = Singleton<EquipRefiningManager>.Instance.maxLevel == m_currLevel;
                int nextLevel = m_currLevel + 1;
                if (!isMax)
                {
                    Database.CfgequipIntenLevel nextItem = Database.CfgequipIntenLevel.Get(nextLevel);
                    if (nextItem == null)
                    {
                        continue;
                    }

                    LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);

                    if (nextItem.arrMaterialcost != null)
                    {
                        id = nextItem.arrMaterialcost.id;
                        count = BackpackInfoManager.GetItemNum(0, id);
                        if (count >= nextItem.arrMaterialcost.needNum)
                        {
                            needID = id;
                            return true;
                        }

                        int materialId = nextItem.arrMaterialTransform[0] != null ? nextItem.arrMaterialTransform[0].id : 0;
                        int needNum = nextItem.arrMaterialTransform[0] != null ? nextItem.arrMaterialTransform[0].needNum : 0;
                        var heldCount = BackpackInfoManager.GetItemNum(0, materialId);
                        // A materialId of 0 means there is no conversion row, and needNum is then
                        // 0, so skipping the division avoids dividing by zero.
                        count += materialId == 0 ? 0 : heldCount / needNum;
                        if (count >= nextItem.arrMaterialcost.needNum)
                        {
                            needID = id;
                            return true;
                        }
                    }
                }
            }
            needID = id;
            return false;
        }

        /// <summary>
        /// True when any of the three charms is held at all, even below its cost count.
        /// </summary>
        bool CheckHasLuckyCharm()
        {
            int count = 0;
            for (int i = 0; i < 3; i++)
            {
                count += BackpackInfoManager.GetItemNum(0, (int)m_curLuckyCharmInfo[i][0]);
            }
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds one row per configured charm by cloning the template under the list.
        /// OnClick_HideLuckyCharmPanel destroys these clones, so the list is rebuilt each time it
        /// opens. The row matching m_curSelectLuckyCharm is marked selected, and each row carries a
        /// LuckyCharmInfo snapshot of its held count.
        /// </summary>
        void InitLuckyCharmPanel()
        {
            for (int i = 0; i < 3; i++)
            {
                int itemId = (int)m_curLuckyCharmInfo[i][0];
                int type = (int)m_curLuckyCharmInfo[i][1];
                float value = m_curLuckyCharmInfo[i][2];
                GameObject item = NGUITools.AddChild(m_luckyCharmList, m_luckyCharmItem);
                UISprite icon = item.transform.Find("Icon").GetComponent<UISprite>();
                Database.Cfgitem cfg = Database.Cfgitem.GetFromDict(itemId);
                item.transform.Find("Name").GetComponent<UILabel>().text = cfg.name;
                UIResourPath.SetAllIcon(ResourceType.Item, icon, cfg.iconPath.ToString());
                int heldCount = BackpackInfoManager.GetItemNum(0, itemId);
                item.transform.Find("Icon/Num").GetComponent<UILabel>().text = heldCount.ToString();
                item.transform.Find("Value").GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(Locale.TextDef.equip_inten_runeodd),
                    (int)(value * 100f) + "%");
                if (m_curSelectLuckyCharm != 0)
                {
                    item.transform.Find("Select").gameObject.SetActive(m_curSelectLuckyCharm == itemId);
                }
                else
                {
                    item.transform.Find("Select").gameObject.SetActive(false);
                }
                LuckyCharmInfo data = new LuckyCharmInfo(itemId, value, heldCount, type);
                UIEventListener.Get(item).parameter = data;
                UIEventListener.Get(item).onClick = OnChoiceLuckyCharm;
            }
            ResetGridOrScrollView(m_luckyCharmList.transform);
        }

        void SetOddsInfo(LuckyCharmInfo info = null, bool needVFX = false)
        {
            // Selection state is reset first and only re-established when the given charm is owned
            // in the cost amount, so calling without info always clears the charm.
            m_reachStandard = true;
            m_curSelectLuckyCharm = 0;
            int playerLevel = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            // Below the row's player-level limit, only the limit message shows and the odds and
            // charm widgets are hidden.
            if (curdata.limit_level <= playerLevel)
            {
                m_equipUpOdds.gameObject.SetActive(true);
                m_equipUpOddsEx.gameObject.SetActive(true);
                m_limitLevel.gameObject.SetActive(false);
                m_luckyCharm.gameObject.SetActive(true);
                string oldOdd = (int)(curdata.odd * 100f) + "%";
                m_equipUpOdds.text = oldOdd;
                // The extra-chance text and the fail hint exclude each other: the bonus shows only
                // when a charm is given and owned in the cost amount, else the hint.
                m_equipUpOddsEx.text = info == null || BackpackInfoManager.GetItemNum(0, info.itemId) < info.costNum ? "" : "+" + (int)(info.value * 100f) + "%";
                m_failAdd.text = info == null || BackpackInfoManager.GetItemNum(0, info.itemId) < info.costNum ? TextManager.GetText_S(Locale.TextDef.equip_inten_oddtext) : "";
                // Without a usable charm, the prompt flag depends on base odds alone. For example,
                // odd 0.3 against standard_odd 0.5 gives false, so the click asks for
                // confirmation.
                m_reachStandard = curdata.odd >= curdata.standard_odd ? true : false;
                // With no charm, the slot shows the "+" button, plus either the choose button when
                // any charm is held or the get button when none is.
                if (info == null)
                {
                    m_isLuckyCharmEnough = true;
                    m_luckyCharmIcon.gameObject.SetActive(false);
                    m_addLuckyCharm.gameObject.SetActive(true);
                    m_luckyCharmChoice.SetActive(true);
                    m_luckyCharmNum.gameObject.SetActive(false);
                    bool hasCharm = CheckHasLuckyCharm();
                    m_luckyCharmGet.SetActive(!hasCharm);
                    m_luckyCharmChoice.SetActive(hasCharm);
                }
                else
                {
                    m_reachStandard = true;
                    // A charm held below its cost is dropped from the selection and the slot falls
                    // back to the empty state.
                    if (BackpackInfoManager.GetItemNum(0, info.itemId) < info.costNum)
                    {
                        m_reachStandard = curdata.odd >= curdata.standard_odd;
                        m_isLuckyCharmEnough = true;
                        m_curSelectLuckyCharm = 0;
                        m_luckyCharmInfo = null;
                        m_luckyCharmIcon.gameObject.SetActive(false);
                        m_addLuckyCharm.gameObject.SetActive(true);
                        m_luckyCharmChoice.SetActive(true);
                        m_luckyCharmNum.gameObject.SetActive(false);
                        bool hasCharm = CheckHasLuckyCharm();
                        m_luckyCharmGet.SetActive(!hasCharm);
                        m_luckyCharmChoice.SetActive(hasCharm);
                    }
                    else
                    {
                        // A usable charm shows its icon and a held/needed count;
                        // m_isLuckyCharmEnough is the negated shortfall from SetMaterial.
                        m_luckyCharmIcon.gameObject.SetActive(true);
                        m_addLuckyCharm.gameObject.SetActive(false);
                        m_luckyCharmChoice.SetActive(false);
                        m_luckyCharmGet.SetActive(false);
                        Cfgitem cfg = Database.Cfgitem.GetFromDict(info.itemId);
                        UIResourPath.SetAllIcon(ResourceType.Item, m_luckyCharmIcon, cfg.iconPath.ToString());
                        m_luckyCharmNum.gameObject.SetActive(true);
                        m_isLuckyCharmEnough = !SetMaterial(m_luckyCharmNum, info.itemId, info.costNum);
                        m_curSelectLuckyCharm = info.itemId;
                        // Only a choice from the list passes needVFX. The earlier handle is
                        // unloaded first so a single highlight plays.
                        if (needVFX)
                        {
                            if (m_luckyCharmVfx != 0)
                            {
                                VFXManager.Instance.Unload(m_luckyCharmVfx);
                            }
                            m_luckyCharmVfx = VFXManager.Instance.PlayAt("ui/vfx_25_170", m_luckyCharmIcon.transform.position, LayerUtils.UITop, null, 1f, 1f, false, true);
                        }
                    }
                }
            }
            else
            {
                m_equipUpOdds.gameObject.SetActive(false);
                m_limitLevel.gameObject.SetActive(true);
                m_equipUpOddsEx.gameObject.SetActive(false);
                m_luckyCharm.gameObject.SetActive(false);
                m_limitLevel.text = string.Format(TextManager.GetText_S(Locale.TextDef.equip_inten_level), curdata.limit_level);
            }
        }

        //公共方法
        bool SetMaterial(UILabel label, int itemId, long needNum, int transformItemCount = 0)
        {
            // Held count depends on the id range. Ids 1 to 29999 use the backpack item count, ids
            // above 30000 use how many equipment entries have that id, and a negative id reads the
            // package count for -itemId. An id of exactly 0 or 30000 counts as 0. The conversion
            // count is added only in the first two cases.
            long count = 0;
            if (itemId > 0 && itemId < 30000)
            {
                count = (uint)BackpackInfoManager.GetItemNum(0, itemId) + transformItemCount;
            }
            else if (itemId > 30000)
            {
                count = (uint)(Singleton<BackpackInfoManager>.Instance.GetEquipListById(itemId).Count) + transformItemCount;
            }
            else if (itemId < 0)
            {
                count = (uint)BackpackInfoManager.GetItemNum(ContainerType.Item_Location_Package, -itemId, true);
                itemId = ItemSet.GetWealthyItemId((WealthType)(-itemId));
            }
            if (label != null)
            {
                // Held count is black and the needed count green when covered, red when not, both
                // formatted by GetStrNum with 4. For example, holding 3 of 5 shows "3/" and a red
                // "5", and the method returns true.
                label.text = string.Format("[000000]{0}/[-][{1}]{2}[-]", UIData.GetStrNum((ulong)count, 4),
                    count >= needNum ? "00ff00" : "ff0000", UIData.GetStrNum((ulong)needNum, 4));
            }
            // Returns true when the count is short, so callers negate it to get "enough".
            return count < needNum;
        }

        /// <summary>
        /// Accepts null and does nothing in that case.
        /// </summary>
        void ResetGridOrScrollView(Transform list)
        {
            if (list == null)
            {
                return;
            }
            UIGrid grid = list.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }
            UIScrollView scroll = list.GetComponent<UIScrollView>();
            if (scroll != null)
            {
                scroll.ResetPosition();
            }
        }

        void _LoadTexture(UITexture trans, string path)
        {
            TextureLoader.AsyncLoadTexture(path, delegate (UnityEngine.Object retObject)
            {
                Texture2D retTex = retObject as Texture2D;
                // Unity reports a destroyed component as null here. If the panel was destroyed
                // before the load finished, the texture is unloaded instead of assigned.
                if (this != null)
                {
                    if (trans != null && retTex != null)
                    {
                        trans.mainTexture = retTex;
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref retTex);
                }
            });
        }

        //精炼返回
        void RefiningRecv(byte part, bool succeed)
        {
            // A reply for another part only changes shared material counts, so just the cost is
            // redrawn. The set view is redrawn in both cases because the lowest level may have
            // changed.
            PlayResultVfx(succeed);
            if (part == m_selectPart)
            {
                SetPart(succeed);
            }
            else
            {
                SetCost();
            }
            SetAll();
        }

        //是否表现成功与失败
        private void PlayResultVfx(bool result)
        {
            // Success parents the effect to the end point and failure to loseendpoint. After one
            // second the shade is hidden and the effect unloaded. This effect and timer are not in
            // vfxlist or timerids, so CleanVFX does not cancel them.
            VFXBase vfx = null;
            VFXManager.Instance.LoadVFX<VFXffect>(result ? "ui/vfx_25_171" : "ui/vfx_25_172", true, delegate (VFXffect _vfx, object[] arrObj)
            {
                if (_vfx == null)
                {
                    return;
                }
                if (!m_hasLoaded)
                {
                    VFXManager.Instance.Unload(_vfx);
                    return;
                }
                vfx = _vfx;
                _vfx.transform.parent = result ? m_startendpoint[1] : loseendpoint;
                _vfx.transform.SetLayerRecursively(LayerUtils.UITop);
                _vfx.transform.localPosition = Vector3.zero;
                _vfx.transform.localScale = re_scale;
                _vfx.ResetScale();
                // Sets every local rotation axis to one degree.
                _vfx.transform.localEulerAngles = Vector3.one;
                TimerUtil.SetTimeOut(1.0f, () =>
                {
                    if (this == null)
                    {
                        return;
                    }
                    if (shade != null)
                    {
                        shade.SetActive(false);
                    }
                    if (vfx != null)
                    {
                        VFXManager.Instance.Unload(vfx);
                    }
                });
            });
        }

        void RefiningSucceed()
        {
            Debug.LogError("精炼成功特效表现添加");
        }

        /// <summary>
        /// Shows the suit page only when the config row for the new lowest level and selected part
        /// has SuitIs equal to 1. Tiers are looked up from lowesLevel - 1, so the page compares the
        /// tier before the change with the one just reached.
        /// </summary>
        void SuitSucceed(int lowesLevel)
        {
            RolePropertyComponent comp = LPersistentData.props;
            int career = (comp != null ? comp.GetBaseProp<int>(RolebaseAttribute.Career) : 0);
            CfgequipIntenLevel cur = null, next = null;
            CfgequipIntenLevel temp = CfgequipIntenLevel.GetDataByLevelAndPart(lowesLevel, m_selectPart);
            if (temp != null && temp.SuitIs == 1)
            {
                CfgequipIntenLevel.GetShowSetProps(lowesLevel - 1, out cur, out next);
                m_suitPage.gameObject.SetActive(true);
                UILabel lbl = m_suitPage.Find("Title/CurLevel").GetComponent<UILabel>();
                lbl.text = "+" + (cur == null ? 0 : cur.Level);
                lbl = m_suitPage.Find("Title/NextLevel").GetComponent<UILabel>();
                lbl.text = "+" + next.Level;
                TProperty[] _props = Singleton<EquipRefiningManager>.Instance.GetBonusInfoByType((cur == null ? 0 : cur.Level), career, 8);
                TProperty[] _propsNext = Singleton<EquipRefiningManager>.Instance.GetBonusInfoByType(next.Level, career, 8);
                if (_props != null && _props.Length > 0)
                {
                    SetAttributeList(m_suitAttributeList, false, _props, _propsNext);
                }
            }
        }
        #endregion

        #region SendMessage
        /// <summary>
        /// Set when a refine animation starts and cleared when the delayed send fires or CleanVFX
        /// runs. While set, further clicks are ignored.
        /// </summary>
        private bool cdtag = false;
        //精炼
        void OnClick_RefiningOne(GameObject go)
        {
            // Does nothing while in cross mode or before Awake has finished.
            if (PanelTool.IsInCross()) return;
            if (!m_hasLoaded) return;
            int level = Singleton<EquipRefiningManager>.Instance.GetLevelByType(m_selectPart);
            CfgequipIntenLevel intenData = Database.CfgequipIntenLevel.GetDataByLevelAndPart(level, m_selectPart);
            // A missing row for level + 1 means the part is at the top, so the click only shows a
            // prompt.
            CfgequipIntenLevel nextItem = Database.CfgequipIntenLevel.GetDataByLevelAndPart(level + 1, m_selectPart);
            if (nextItem == null)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(Locale.TextDef.common_reach_top_level), null, null);
                return;
            }
            int playerLevel = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            // The player-level limit comes from the current level's row.
            if (intenData.limit_level > playerLevel)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(Locale.TextDef.equip_inten_level), intenData.limit_level), null, null);
                return;
            }
            if (m_isEnough && m_isLuckyCharmEnough)
            {
                ConfirmWithCheckPanel.Func enoughFunc = null;
                TimerUtil.Callback enoughwayfunc = null;//精炼材料的移动回调
                int timerid = -1;
                // One message object is shared by the closures. The part and charm are written
                // into it only when the delayed send fires, so they reflect the state at that
                // moment.
                Network.Messages.U2GS_EquipRefine msg = new Network.Messages.U2GS_EquipRefine();
                // Low odds with the prompt still enabled open a confirmation. Its callback runs
                // the same animation and send sequence, and the checkbox result (notNeed) updates
                // m_needTip.
                if (m_needTip && !m_reachStandard)
                {
                    string str = TextManager.GetText_S(Locale.TextDef.equip_inten_lowrate_text);
                    if (enoughFunc == null)
                        enoughFunc = (notNeed) =>
                        {
                            if (cdtag) return;
                            cdtag = true;

                            TimerUtil.Callback sendfunc = () =>
                              {
                                  if (this == null)
                                  {
                                      return;
                                  }
                                  cdtag = false;
                                  m_needTip = !notNeed;
                                  msg.m_type = (byte)m_selectPart;
                                  msg.m_goodluckCharmId = (ushort)m_curSelectLuckyCharm;
                                  Networker.Instance.SendMessage(msg);
                              };
                            // The send waits for the template's delay so the animation leads the
                            // request.
                            timerid = TimerUtil.SetTimeOut(intenData.Vfx_templates == 1 ? mes_type1waittime : mes_type2waittime, sendfunc);
                            timerids.Add(timerid);

                            //播放视频
                            shade.SetActive(true);
                            // The charm's flight only plays when a charm is selected, after its
                            // own template delay.
                            if (m_curSelectLuckyCharm != 0)
                            {
                                TimerUtil.Callback inFunc = () =>
                                  {
                                      if (this == null)
                                      {
                                          return;
                                      }
                                      PlayRuneVfx(intenData.Vfx_templates);
                                  };
                                timerid = TimerUtil.SetTimeOut(intenData.Vfx_templates == 1 ? in_type1inwaittime : in_type2inwaittime, inFunc);
                                timerids.Add(timerid);
                            }//符文动画
                            //材料移动及播放次数表现
                            PlayMaterialVfx(intenData.Vfx_templates);
                            // Extra waves are scheduled if either template has more than one. The
                            // repeat count passed is the active template's wave count minus one.
                            // On this path every wave uses item_scale, because the last-wave flag
                            // is never passed.
                            if (type1wave > 1 || type2wave > 1)
                            {
                                // Spacing between waves. For example, 0.5 * 0.1 gives 0.05
                                // seconds.
                                float time = intenData.Vfx_templates == 1 ? type1time * type1interval : type2time * type2interval;
                                TimerUtil.Callback moveFunc = () =>
                                  {
                                      if (this == null)
                                      {
                                          return;
                                      }
                                      PlayMaterialVfx(intenData.Vfx_templates);
                                  };
                                int wavetimerid = TimerUtil.SetTimeOut(time, moveFunc, intenData.Vfx_templates == 1 ? type1wave - 1 : type2wave - 1, null);
                                timerids.Add(wavetimerid);
                            }
                        };
                    ConfirmWithCheckPanel.Open(str, null, enoughFunc, null, null, null, null, null);
                }
                else
                {
                    if (cdtag) return;
                    cdtag = true;

                    TimerUtil.Callback sendfunc = () =>
                        {
                            if (this == null)
                            {
                                return;
                            }
                            cdtag = false;
                            msg.m_type = (byte)m_selectPart;
                            msg.m_goodluckCharmId = (ushort)m_curSelectLuckyCharm;
                            Networker.Instance.SendMessage(msg);
                        };
                    timerid = TimerUtil.SetTimeOut(intenData.Vfx_templates == 1 ? mes_type1waittime : mes_type2waittime, sendfunc);
                    timerids.Add(timerid);
                    //播放视频
                    shade.SetActive(true);
                    if (m_curSelectLuckyCharm != 0)
                    {
                        TimerUtil.Callback inFunc = () =>
                        {
                            if (this == null)
                            {
                                return;
                            }
                            PlayRuneVfx(intenData.Vfx_templates);
                        };
                        timerid = TimerUtil.SetTimeOut(intenData.Vfx_templates == 1 ? in_type1inwaittime : in_type2inwaittime, inFunc);
                        timerids.Add(timerid);
                    }//符文动画

                    PlayMaterialVfx(intenData.Vfx_templates);
                    // Starts at 1 because the first wave has already played. With three waves, the
                    // repeats see 2 and then 3, and the third wave gets the larger last-wave
                    // scale.
                    int waveindex = 1;
                    if (type1wave > 1 || type2wave > 1)
                    {
                        float time = intenData.Vfx_templates == 1 ? type1time * type1interval : type2time * type2interval;
                        if (enoughwayfunc == null)
                        {
                            enoughwayfunc = () =>
                            {
                                if (this == null)
                                {
                                    return;
                                }
                                waveindex++;
                                PlayMaterialVfx(intenData.Vfx_templates, waveindex == (intenData.Vfx_templates == 1 ? type1wave : type2wave));
                            };
                        }
                        int wavetimerid = TimerUtil.SetTimeOut(time, enoughwayfunc, intenData.Vfx_templates == 1 ? type1wave - 1 : type2wave - 1, null);
                        timerids.Add(wavetimerid);
                    }
                }
            }
            else
            {
                // When a resource is short, the click jumps to where the missing charm or cost
                // item can be obtained.
                if (!m_isLuckyCharmEnough)
                {
                    ItemJumpPanel.ItemJump(m_luckyCharmInfo.itemId, UIPanelName.PlayerInfoPanel);
                }
                else
                {
                    ItemJumpPanel.ItemJump(m_costItemID, UIPanelName.PlayerInfoPanel);
                }
            }
        }
        /// <summary>
        /// Spawns one wave of count effects from the start point to the end point, with flight time
        /// shrinking as waves grow: time = typeXtime / (1 + (wave - 1) * interval). For example,
        /// 0.5 / (1 + 2 * 0.1) is about 0.417 seconds. The equipment icon then pulses, starting
        /// front_scale_time before the flight ends.
        /// </summary>
        private void PlayMaterialVfx(int type,bool islast = false)
        {
            float time = 0;
            if (type == 1)
            {
                time = type1time / ( 1 + (type1wave - 1) * type1interval);
                for (int i = 0; i < type1count; i++)
                {
                    // Odd-index effects follow the odd waypoints and even-index ones the even
                    // waypoints, which splits each wave across two paths.
                    if (i % 2 == 1)
                    {
                        PlayOneMoveVfx("ui/vfx_25_130", m_startendpoint, oddwaypoint, time,m_scale,type1speedmode);
                    }
                    else
                    {
                        PlayOneMoveVfx("ui/vfx_25_130", m_startendpoint, evenwaypoint, time, m_scale, type1speedmode);
                    }

                }
            }
            else
            {
                time = type2time / (1 + (type2wave - 1) * type2interval);
                for (int i = 0; i < type2count; i++)
                {
                    if (i % 2 == 1)
                    {
                        PlayOneMoveVfx("ui/vfx_25_130", m_startendpoint, oddwaypoint, time , m_scale, type2speedmode);
                    }
                    else
                    {
                        PlayOneMoveVfx("ui/vfx_25_130", m_startendpoint, evenwaypoint, time, m_scale, type2speedmode);
                    }

                }
            }
            // If front_scale_time exceeds the flight time, the delay passed here is negative.
            int timerid = TimerUtil.SetTimeOut(time - front_scale_time, () =>
            {
                if (this == null)
                {
                    return;
                }
                if (!m_partItem)
                {
                    return;
                }
                TweenScale ts = m_partItem.GetComponent<TweenScale>();
                ts.to = islast ? item_last_scale : item_scale;
                ts.duration = islast ? item_last_scale_time[0] : item_scale_time[0];
                ts.PlayForward();
                // The handler on the TweenScale is replaced on every wave, so only the latest
                // wave's reverse runs, with that wave's duration.
                ts.onFinished.Clear();
                // After the forward scale finishes, it plays back with the reverse duration from
                // the same array.
                ts.onFinished.Add(new EventDelegate(() =>
                {
                    ts.duration = islast ? item_last_scale_time[1] : item_scale_time[1];
                    ts.PlayReverse();
                }));
            });
            timerids.Add(timerid);
        }

        /// <summary>
        /// Plays one charm effect along the in_ path, using that template's inner flight time.
        /// </summary>
        private void PlayRuneVfx(int type)
        {
            if (type == 1)
            {
                PlayOneMoveVfx("ui/vfx_25_132", in_startendpoint, in_waypoint, type1innertime, in_scale, in_speedmode);
            }
            else
            {
                PlayOneMoveVfx("ui/vfx_25_132", in_startendpoint, in_waypoint, type2innertime, in_scale, in_speedmode);
            }
        }
        /// <summary>
        /// Loads the effect asynchronously and records it in vfxlist so CleanVFX can unload it. It
        /// is parented at the start point, then moved along a curve from start to end through two
        /// jittered waypoints over the given time. Unloading happens waittime after the move
        /// finishes. waypoints must hold at least two entries.
        /// </summary>
        private void PlayOneMoveVfx(string vfxname, List<Transform> start_endpoint, List<Transform> waypoints, float time, Vector3 Scale,float speedmode)
        {
            if (start_endpoint == null || start_endpoint.Count < 2)
            {
                return;
            }
            VFXBase temp = null;
            VFXManager.Instance.LoadVFX<VFXffect>(vfxname, true, delegate (VFXffect _vfx, object[] arrObj)
            {
                if (_vfx == null)
                {
                    return;
                }
                if (!m_hasLoaded)
                {
                    VFXManager.Instance.Unload(_vfx);
                    return;
                }
                
                if (_vfx != null)
                {
                    temp = _vfx;
                    vfxlist.Add(temp);
                    if (start_endpoint == null || start_endpoint.Count < 2)
                    {
                        VFXManager.Instance.Unload(_vfx);
                        return;
                    }
                    // With a null start point the effect stays in vfxlist unmoved until CleanVFX
                    // unloads it.
                    if (start_endpoint[0] == null)
                    {
                        return;
                    }
                    _vfx.transform.parent = start_endpoint[0];
                    _vfx.transform.SetLayerRecursively(LayerUtils.UITop);
                    _vfx.transform.localPosition = Vector3.zero;
                    _vfx.transform.localScale = Scale;
                    _vfx.transform.localEulerAngles = Vector3.one;
                }
                // Reuses a BethelMove already on the object when one exists, then restarts it
                // before setting the new path.
                BethelMove bethelMove = temp.gameObject.AddMissingComponent<BethelMove>();
                bethelMove.PlayAgain();
                bethelMove.InitBethelMove(temp.gameObject, start_endpoint[0].position, GetRomPiont(waypoints[0]), GetRomPiont(waypoints[1]), start_endpoint[1].position, time, () =>
                {
                    int timerid = TimerUtil.SetTimeOut(waittime, () =>
                    {
                        if (this == null)
                        {
                            return;
                        }
                        if (temp == null)
                        {
                            return;
                        }
                        vfxlist.Remove(temp);
                        VFXManager.Instance.Unload(temp);
                    });
                    timerids.Add(timerid);
                }, speedmode);
            });
        }

        Vector3 GetRomPiont(Transform trans)
        {
            float x = trans.position.x + UnityEngine.Random.Range(-romrange, romrange);
            float y = trans.position.y + UnityEngine.Random.Range(-romrange, romrange);
            return new Vector3(x, y, 0);
        }
        //精炼全部
        void OnClick_RefiningAll(GameObject go)
        {
            if (PanelTool.IsInCross()) return;
        }

        void OnClick_CloseSuitPage(GameObject go)
        {
            m_suitPage.gameObject.SetActive(false);
        }

        void OnClick_AddLuckyCharm(GameObject go)
        {
            // If any charm is held, the choice list opens. Otherwise the jump goes to the first
            // configured charm and the selection is cleared.
            bool hasCharm = CheckHasLuckyCharm();
            if (hasCharm)
            {
                m_luckyCharmChoicePanel.gameObject.SetActive(true);
                InitLuckyCharmPanel();
            }
            else
            {
                ItemJumpPanel.ItemJump((int)m_curLuckyCharmInfo[0][0], UIPanelName.PlayerInfoPanel);
                m_curSelectLuckyCharm = 0;
                m_luckyCharmInfo = null;
                SetOddsInfo();
            }
        }

        void OnChoiceLuckyCharm(GameObject go)
        {
            LuckyCharmInfo info = (LuckyCharmInfo)UIEventListener.Get(go).parameter;
            // Clicking the selected row deselects it; the panel stays open and only that row's
            // mark is hidden. Any other row closes the panel first.
            if (info.itemId == m_curSelectLuckyCharm)
            {
                m_curSelectLuckyCharm = 0;
                m_luckyCharmInfo = null;
                go.transform.Find("Select").gameObject.SetActive(false);
                SetOddsInfo();
            }
            else
            {
                OnClick_HideLuckyCharmPanel(null);
                // Uses the held count captured when the list was built. If it is below the cost,
                // the click jumps to the item source and clears the charm; otherwise the charm is
                // applied with its highlight effect.
                if (info.itemNum < info.costNum)
                {
                    ItemJumpPanel.ItemJump(info.itemId, UIPanelName.PlayerInfoPanel);
                    m_curSelectLuckyCharm = 0;
                    m_luckyCharmInfo = null;
                    SetOddsInfo();
                }
                else
                {
                    m_luckyCharmInfo = info;
                    SetOddsInfo(info, true);
                }
            }
        }

        void OnClick_HideLuckyCharmPanel(GameObject go)
        {
            m_luckyCharmChoicePanel.SetActive(false);
            for (int i = 0; i < m_luckyCharmList.transform.childCount; i++)
            {
                GameObject.Destroy(m_luckyCharmList.transform.GetChild(i).gameObject);
            }
        }

        #endregion

        /// <summary>
        /// Only package updates matter. Charm odds are redrawn unless the part is maxed, so a charm
        /// falling below its cost drops the selection, and the cost label always refreshes.
        /// </summary>
        void OnGoodsUpdateOne(byte bagType, byte sortId)
        {
            if(bagType != (int)ContainerType.Item_Location_Package)
            {
                return;
            }
            if (Singleton<EquipRefiningManager>.Instance.maxLevel != Singleton<EquipRefiningManager>.Instance.GetLevelByType(m_selectPart))
            {
                SetOddsInfo(m_luckyCharmInfo);
            }
            SetCost();
        }
    }
}
