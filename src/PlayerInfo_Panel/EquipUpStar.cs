/*
 * Drives the equipment star-upgrade panel. It shows the selected slot's star level, cost, success
 * odds and bonuses, shows the combined star tier across all slots, and sends single-slot or
 * all-slot upgrade requests to the server. Awake caches the widgets and subscribes to the upgrade
 * manager's reply event and to bag updates. OnEnable and changes to selectPart redraw the panel
 * through SetPart and SetAll. Click handlers check PanelTool.IsInCross, max level, role level and
 * materials before sending U2GS_EquipUpStar. The reply reaches UpStarRecv, which redraws, may open
 * the breakthrough page and plays one effect per click.
 */
using UnityEngine;
using Game;
using System;
using Random = UnityEngine.Random;
using Twihose;
using Common;
using System.Collections.Generic;
using UniScene;
using Database;
using Network;
using Network.Messages;
using Goods;

namespace PlayerInfo_Panel
{
    /// <summary>
    /// Most fields are widgets cached once in Awake. m_selectPart is read by both the redraw
    /// methods and the click handlers, and the redraw methods write m_costItemID, m_isEnough and
    /// m_noEnoughMaterialsID.
    /// </summary>
    public class EquipUpStar : MonoBehaviour
    {
        /// <summary>
        /// Widgets for the single-slot section, filled by SetPart.
        /// </summary>
        private Transform m_part;
        private Transform m_partAttributes;
        private Transform m_partAttributeList;
        private UILabel m_partTitle;//装备名称
        private UISprite[] m_partCurLevel;//当前等级
        private UILabel m_partNextText;//下级等级text
        private UISprite[] m_partNextLevel;//下级等级
        private GameObject m_partUpArrow;//箭头
        private Transform m_partItem;//装备图片

        /// <summary>
        /// Widgets for the all-slot section, filled by SetAll.
        /// </summary>
        private Transform m_all;
        private Transform m_allAttributes;
        private UISprite[] m_allCurLevel;//当前等级
        private UILabel m_allNextText;//下级等级text
        private UISprite[] m_allNextLevel;//下级等级
        private GameObject m_allUpArrow;//箭头

        /// <summary>
        /// Only one of m_golds and m_materials is active at a time. Materials show for a
        /// breakthrough level (isup == 1) below max, and gold shows otherwise.
        /// </summary>
        private GameObject m_golds;
        private GameObject m_materials;
        private UILabel m_costLabel;//花费
        private UISprite m_costIcon;//图标
        /// <summary>
        /// Set from the current level's cost_item by SetCost, SetPart and CheckPartMaterials,
        /// including at max level.
        /// </summary>
        private int m_costItemID;//花费材料id
        /// <summary>
        /// True at max level; otherwise true only when both the item count and the gold cover the
        /// current level's cost.
        /// </summary>
        private bool m_isEnough;//资源是否足够
        /// <summary>
        /// Written only when something falls short: the cost item if items are short, else the gold
        /// wealth item. It is left unchanged when both suffice.
        /// </summary>
        private int m_noEnoughMaterialsID;//资源所在物品id
        private UISprite m_equipQuality;
        private UISprite m_equipIcon;
        private UISprite[] m_equipStar;
        private UILabel m_equipUpOdds;
        private UILabel m_failAdd;
        private UILabel m_limitLevel;
        private UILabel m_goldCostLabel;
        /// <summary>
        /// Effects currently on screen and the timeout ids that release them; CleanVFX empties both
        /// lists.
        /// </summary>
        List<VFXffect> vfxlsit=new List<VFXffect>();
        List<int> timerlist=new List<int>();
        private Transform VFX;

        /// <summary>
        /// Index of the selected equipment slot. It is used both as the Dress container index and
        /// as the upgrade manager's slot key.
        /// </summary>
        private byte m_selectPart = 0;
        public int selectPart
        {
            get { return m_selectPart; }
            // Assigning the current value does nothing. Any other value is cast to byte and
            // triggers a full SetPart redraw of the single-slot section.
            set
            {
                if (m_selectPart == value) return;
                m_selectPart = (byte)value;
                SetPart();
            }
        }
        private UITexture m_bg;
        private UITexture m_breakTitle;
        private Transform m_breakPage;
        private UILabel m_breakEquipName;
        private UISprite[] m_breakLevel;
        private Transform m_breakAttributeList;
        /// <summary>
        /// Set at the end of Awake. OnEnable, UpStarRecv, the AddVFX callback, CleanVFX and
        /// SendImproMsg all do nothing until it is true.
        /// </summary>
        private bool m_hasLoaded = false;
        /// <summary>
        /// Set by the click handlers to choose which effect UpStarRecv plays; m_showedVfx limits
        /// that to one effect per click.
        /// </summary>
        private bool m_isAllUp;
        private bool m_showedVfx;
        #region mono
        /// <summary>
        /// Every path looked up here must exist in the prefab, because each result is dereferenced
        /// at once. The breakthrough page starts hidden, and events are wired before m_hasLoaded is
        /// set.
        /// </summary>
        void Awake()
        {
            VFX = transform.Find("VFX");
            m_part = transform.Find("Part");
            m_partAttributes = m_part.Find("AttributeList");
            m_partAttributeList = m_part.Find("AttributeList/List");
            m_partTitle = m_part.Find("Title").GetComponent<UILabel>();
            m_partCurLevel = LoadStars(m_part.Find("CurLevel"));
            m_partNextText = m_part.Find("NextLevel").GetComponent<UILabel>();
            m_partNextLevel = LoadStars(m_part.Find("NextLevel"));
            m_partUpArrow = m_part.Find("UpArrow").gameObject;
            m_partItem = m_part.Find("EquipItem");
            m_equipQuality = m_partItem.Find("BG").GetComponent<UISprite>();
            m_equipIcon = m_partItem.Find("Icon").GetComponent<UISprite>();
            m_equipStar = LoadStars(m_partItem.Find("Level"));
            m_equipUpOdds = transform.Find("Odds").GetComponent<UILabel>();
            m_failAdd = m_equipUpOdds.transform.Find("Add/Desc").GetComponent<UILabel>();
            m_limitLevel = transform.Find("LimitLevel").GetComponent<UILabel>();

            m_all = transform.Find("All");
            m_allAttributes = m_all.Find("AttributeList");
            m_allCurLevel = LoadStars(m_all.Find("CurLevel"));
            m_allNextText = m_all.Find("NextLevel").GetComponent<UILabel>();
            m_allNextLevel = LoadStars(m_all.Find("NextLevel"));
            m_allUpArrow = m_all.Find("UpArrow").gameObject;

            m_materials = transform.Find("Cost/Materials").gameObject;
            m_costLabel = transform.Find("Cost/Materials/Value").GetComponent<UILabel>();
            m_costIcon = transform.Find("Cost/Materials/Icon").GetComponent<UISprite>();
            m_golds = transform.Find("Cost/Gold").gameObject;
            m_goldCostLabel = transform.Find("Cost/Gold/Value").GetComponent<UILabel>();

            m_breakPage = transform.Find("Break");
            m_breakEquipName = m_breakPage.Find("Title/Name").GetComponent<UILabel>();
            m_breakLevel = LoadStars(m_breakPage.Find("Title/Level"));
            m_breakAttributeList = m_breakPage.Find("AttributeList");
            m_breakTitle = m_breakPage.Find("Title").GetComponent<UITexture>();
            m_bg = transform.Find("BG/Texture").GetComponent<UITexture>();
            #region action
            m_breakPage.gameObject.SetActive(false);
            #endregion
            InitEvent();
            // Unity runs Awake before the first OnEnable, so the first enable already sees this
            // flag and draws the data.
            m_hasLoaded = true;
        }
        void Start()
        {
            // Background textures load asynchronously; _LoadTexture handles a panel that is
            // destroyed before loading ends.
            _LoadTexture(m_bg, "Textures/UI/Base_bg_0");
            _LoadTexture(m_breakTitle, "Textures/UI/Base_bg_63");
        }

        /// <summary>
        /// Returns one UISprite per direct child, in child order, so the hierarchy order is the
        /// order in which SetLevel fills stars. A child without a UISprite yields a null entry.
        /// </summary>
        private UISprite[] LoadStars(Transform parent)
        {
            UISprite[] ary = new UISprite[parent.childCount];
            for (int i = 0; i < parent.childCount; i++)
            {
                ary[i] = parent.GetChild(i).GetComponent<UISprite>();
            }
            return ary;
        }
        /// <summary>
        /// Redraws both sections every time the panel becomes visible, so data that changed while
        /// it was hidden is shown.
        /// </summary>
        void OnEnable()
        {
            if (m_hasLoaded)
            {
                InitData();
            }
        }
        #endregion

        #region function
        void InitData()
        {
            SetPart();
            SetAll();
        }

        /// <summary>
        /// The manager event and the goods signal subscribed here are removed in OnDestroy. The
        /// button listeners sit on this panel's own children.
        /// </summary>
        void InitEvent()
        {
            UIEventListener.Get(transform.Find("UpStarOne").gameObject).onClick += OnClick_UpStarOne;
            UIEventListener.Get(transform.Find("UpStarAll").gameObject).onClick += OnClick_UpStarAll;
            UIEventListener.Get(m_breakPage.Find("OK").gameObject).onClick += OnClick_CloseSuitPage;

            Singleton<EquipUpStarManager>.Instance.OnEquipUpStarBack+=
                new EquipUpStarManager.EquipUpStarBack(UpStarRecv);

            Game.Sig.goods.slot_GoodsUpdateOne += OnGoodsUpdateOne;
        }

        #region SetUI

        /// <summary>
        /// Redraws only the cost area and the cost state fields for the selected slot; levels, odds
        /// and attributes are left alone. It is used when a different slot was upgraded or when the
        /// bag changes. When no config row exists for the current level, it returns early and keeps
        /// the previous display.
        /// </summary>
        void SetCost()
        {
            //取得信息
            EquipUpStarInfo info = Singleton<EquipUpStarManager>.Instance.GetInfoByType(m_selectPart);
            Cfgequipstar curLevel = Cfgequipstar.GetStarByLvAndPart(info.m_level, info.m_pos);

            if (curLevel == null)
            {
                return;
            }
            //设置升级所需资源
            bool isMaxLevel = CheckPartMaxLevel(info.m_pos);
            // The material row shows only for a breakthrough level that is not the last; the gold
            // row shows in every other case.
            m_materials.SetActive(curLevel.isup == 1 && !isMaxLevel);
            m_golds.SetActive(curLevel.isup != 1 || isMaxLevel);
            if (isMaxLevel)
            {
                m_costItemID = curLevel.cost_item;
                m_isEnough = true;
                m_goldCostLabel.text = "-/-";//充满的话显示为横线
                m_costLabel.text = "-/-";//充满的话显示为横线
            }
            else
            {
                m_costItemID = curLevel.cost_item;
                // SetMaterial fills the label, and its result is negated, so a true return counts
                // as a shortfall.
                bool coinEnough = !UILabelTool.SetMaterial(m_goldCostLabel, WealthType.Gold,
                                                           curLevel.cost_coin);
                int transform_item = curLevel.transform_item;
                int transform_num = curLevel.transform_num;
                int itemnum = Goods.BackpackInfoManager.GetItemNum(ContainerType.Item_Location_Bag,
                 transform_item);
                // The bag count of transform_item is turned into units by integer division: with 7
                // items and transform_num 3, the player counts as holding 2. A transform_num of 0
                // or less uses the raw count.
                itemnum = transform_num > 0 ? itemnum / transform_num : itemnum;

                bool itemEnough = !UILabelTool.SetMaterial(m_costLabel,
                curLevel.cost_item, curLevel.cost_num, itemnum);

                // Items are checked before gold, so when both are short the item id is recorded.
                if (!itemEnough)
                {
                    m_noEnoughMaterialsID = curLevel.cost_item;
                }
                else if (!coinEnough)
                {
                    m_noEnoughMaterialsID = ItemSet.GetWealthyItemId(WealthType.Gold);
                }
                m_isEnough = itemEnough && coinEnough;
            }
            #region 材料Icon
            //升级所需要资源的图标
            Cfgitem item = Cfgitem.GetFromDict(curLevel.cost_item);
            // The icon is set even at max level, from the current row's cost_item. An unknown item
            // id leaves the previous icon in place.
            if (item != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, m_costIcon, item.iconPath.ToString());
            }
            #endregion
        }

        /// <summary>
        /// Full redraw of the single-slot section: name, current and next star rows, cost (the same
        /// steps as SetCost), the equipped item's icon, odds or level requirement, and the
        /// attribute list. Nothing is drawn when the current level has no config row.
        /// </summary>
        void SetPart()
        {
            EquipUpStarInfo info = Singleton<EquipUpStarManager>.Instance.GetInfoByType(m_selectPart);
            Cfgequipstar curLevel = Cfgequipstar.GetStarByLvAndPart(info.m_level, info.m_pos);
            if (curLevel == null)
            {
                return;
            }
            bool isMaxLevel = CheckPartMaxLevel(info.m_pos);
            // isup == 1 marks the current level as a breakthrough step. It switches the cost row
            // to materials and the odds note to the breakthrough text.
            bool isBreak = curLevel.isup == 1;
            //设置升级所需资源
            //1. 名称
            m_partTitle.text = Singleton<EquipUpStarManager>.Instance.GetUpStarNamebyType(m_selectPart);

            //2. 强化等级
            SetLevel(curLevel.level, m_partCurLevel);
            // The same level is drawn on the header stars and on the stars over the equipment
            // icon.
            SetLevel(curLevel.level, m_equipStar);

            m_materials.SetActive(isBreak && !isMaxLevel);
            m_golds.SetActive(!isBreak || isMaxLevel);
            #region 材料
            if (isMaxLevel)
            {
                m_partNextText.text = Locale.TextManager.GetText_S(Locale.TextDef.common_reach_top_level);
                // At max level the next-level stars are hidden through SetLevel(-1), and the label
                // shows the top-level text instead.
                SetLevel(-1, m_partNextLevel);
                m_costItemID = curLevel.cost_item;
                m_isEnough = true;
                m_goldCostLabel.text = "-/-";//充满的话显示为横线
                m_costLabel.text = "-/-";//充满的话显示为横线
            }
            else
            {
                m_partNextText.text = "";
                // Otherwise the next row previews one level up; for example, current level 9 shows
                // 10.
                SetLevel(curLevel.level + 1, m_partNextLevel);
                m_costItemID = curLevel.cost_item;
                bool coinEnough = !UILabelTool.SetMaterial(m_goldCostLabel, WealthType.Gold,
                                                           curLevel.cost_coin);
                int transform_item = curLevel.transform_item;
                int transform_num = curLevel.transform_num;
                int itemnum = Goods.BackpackInfoManager.GetItemNum(ContainerType.Item_Location_Bag,
                 transform_item);
                itemnum = transform_num > 0 ? itemnum / transform_num : itemnum;
                bool itemEnough = !UILabelTool.SetMaterial(m_costLabel,
                curLevel.cost_item, curLevel.cost_num, itemnum);
                if (!itemEnough)
                {
                    m_noEnoughMaterialsID = curLevel.cost_item;
                }
                else if (!coinEnough)
                {
                    m_noEnoughMaterialsID = ItemSet.GetWealthyItemId(WealthType.Gold);
                }
                m_isEnough = itemEnough && coinEnough;
            }
            #region 材料Icon
            //升级所需要资源的图标
            Cfgitem item = Cfgitem.GetFromDict(curLevel.cost_item);
            if (item != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, m_costIcon, item.iconPath.ToString());
            }
            #endregion
            #endregion
            #region 装备
            //4. 装备
            //看看专家替换的面板上的装备图片
            Goods.EquipInfo equip = Singleton<BackpackInfoManager>.Instance.
                GetGoodsByIndex(ContainerType.Item_Location_Dress, m_selectPart) as EquipInfo;
            // An empty slot shows quality 0 and the slot's placeholder sprite, resized to the
            // sprite's own atlas size.
            if (equip == null)
            {
                UIResourPath.SetQualityBgGrid(m_equipQuality, 0);
                UIResourPath.SetEquipBgGrid(m_equipIcon, m_selectPart);
                UISpriteData spdata = m_equipIcon.GetAtlasSprite();
                #region 自适应图片大小
                if (spdata != null)
                {
                    m_equipIcon.width = spdata.width;
                    m_equipIcon.height = spdata.height;
                }
                #endregion
            }
            else
            {
                Cfgequipment goodsInfo = Cfgequipment.GetFromDict((int)equip.m_id);
                UIResourPath.SetQualityBgGrid(m_equipQuality, equip.m_quality);
                // The icon comes from the Cfgequipment row for equip.m_id, so the equipped item
                // needs such a row.
                UIResourPath.SetAllIcon(ResourceType.Equip,m_equipIcon,goodsInfo.Icon.ToString());
            }
            #endregion
            #region 几率
            // The role level is compared with the row's limit_level to choose between showing odds
            // and showing the requirement.
            int level = PelnoTra.LPersistentData.props.GetBaseProp<int>
                            (RolebaseAttribute.Level);
            // There are three states. At max, both labels hide. When the role level is at least
            // limit_level, the odds show. Otherwise only the requirement text shows.
            if (isMaxLevel)
            {
                m_equipUpOdds.gameObject.SetActive(false);
                m_limitLevel.gameObject.SetActive(false);
            }
            else if (curLevel.limit_level <= level)
            {
                m_equipUpOdds.gameObject.SetActive(true);
                m_limitLevel.gameObject.SetActive(false);
                // odd is a fraction: odd 0.5 gives "50%". A bless of 10 appends a green "+10%"
                // using NGUI color markup, and a bless of 0 is still appended.
                string upOdd = (int)(curLevel.odd * 100) + "%";
                if (info.m_bless >= 0)
                {
                    upOdd = upOdd + " [6fbf00]+" + info.m_bless + "%[-]";
                }
                m_equipUpOdds.text = upOdd;
                // A breakthrough level shows the breakthrough note. Other levels show fail_odd as
                // a percent inside the equip_faildodd text.
                if (isBreak)
                {
                    m_failAdd.text =
                        Locale.TextManager.GetText_S(Locale.TextDef.equip_star_breakthrough_success);
                }
                else
                {
                    m_failAdd.text =
                    string.Format(Locale.TextManager.GetText_S(Locale.TextDef.equip_faildodd),
                    (int)(curLevel.fail_odd * 100) + "%");
                }

            }
            else
            {
                m_equipUpOdds.gameObject.SetActive(false);
                m_limitLevel.gameObject.SetActive(true);
                m_limitLevel.text =
                    string.Format(Locale.TextManager.GetText_S(Locale.TextDef.equip_inten_level),
                    curLevel.limit_level);
            }
            #endregion


            #region 属性
            // Bonuses for this slot's current and next star level, from the upgrade manager.
            Database.TProperty[] curArray =
                Singleton<EquipUpStarManager>.Instance.GetBonusInfoByType(info.m_level, info.m_pos);
            Database.TProperty[] nextArray =
                Singleton<EquipUpStarManager>.Instance.GetBonusInfoByType(info.m_level + 1, info.m_pos);


            if (curArray != null && curArray.Length > 0)
            {
                m_partAttributes.gameObject.SetActive(true);
                // Every child of m_partAttributes except the last gets a name built from the slot
                // type plus the base or random attribute text. It also gets the first bonus
                // entry's value1 as a percent with one decimal; for example, 0.125 shows "+12.5%".
                for (int i = 0; i < m_partAttributes.childCount - 1; i++)
                {
                    Transform t = m_partAttributes.GetChild(i);
                    {
                        Database.CfgbattlePropInfo get_curArray_i_id = Database.CfgbattlePropInfo.Get(curArray[0].id);
                        UILabel label = t.Find("Name").GetComponent<UILabel>();
                        label.text = GoodsValue.GetEquipTypeName(m_selectPart) + (i == 0 ? Locale.TextManager.GetText_S(Locale.TextDef.tips_baseAttribute) : Locale.TextManager.GetText_S(Locale.TextDef.randomattribute));
                        label = t.Find("CurValue").GetComponent<UILabel>();
                        label.text = "+" + (curArray[0].value1 * 100).ToString("0.0") + "%";
                        label = t.Find("NextValue").GetComponent<UILabel>();
                        if (isMaxLevel)
                        {
                            label.text = Locale.TextManager.GetText_S(Locale.TextDef.common_reach_top_level);
                        }
                        else if (nextArray[i] != null)
                        {
                            label.text = "+" + (nextArray[0].value1 * 100).ToString("0.0") + "%";
                        }
                    }
                }
                // The full bonus list then goes into the nested list, and the scroll view returns
                // to its start.
                SetAttributeList(m_partAttributeList, isMaxLevel, curArray, nextArray, true);
                UIScrollView sv = m_partAttributes.GetComponent<UIScrollView>();
                if (sv != null)
                {
                    sv.ResetPosition();
                }
            }
            else
            {
                // With no bonus at this level, the whole attribute block is hidden.
                m_partAttributes.gameObject.SetActive(false);
            }
            #endregion
        }

        /// <summary>
        /// Redraws the overall section from the manager's combined level. Bonuses are read with
        /// slot index 8 for the all-slot table. A nextLevel of 0 is read as max, which hides the
        /// next stars and shows the top-level text.
        /// </summary>
        void SetAll()
        {
            int curLevel = 0; int nextLevel = 0;
            Singleton<EquipUpStarManager>.Instance.GetAllUpLevel(out curLevel, out nextLevel);
            Database.TProperty[] curArray = Singleton<EquipUpStarManager>.Instance.GetBonusInfoByType(curLevel, 8);
            Database.TProperty[] nextArray = Singleton<EquipUpStarManager>.Instance.GetBonusInfoByType(nextLevel, 8);
            bool isMaxLevel = nextLevel == 0;
            SetLevel(curLevel, m_allCurLevel);
            if (isMaxLevel)
            {
                m_allNextText.text = Locale.TextManager.GetText_S(Locale.TextDef.common_reach_top_level);
                SetLevel(-1, m_allNextLevel);
            }
            else
            {
                m_allNextText.text = "";
                SetLevel(nextLevel, m_allNextLevel);
            }
            if (curArray != null && curArray.Length > 0)
            {
                m_allAttributes.gameObject.SetActive(true);
                SetAttributeList(m_allAttributes, isMaxLevel, curArray, nextArray);
                UIScrollView sv = m_allAttributes.GetComponent<UIScrollView>();
                if (sv != null)
                {
                    sv.ResetPosition();
                }
            }
            else
            {
                m_allAttributes.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Binds one row per bonus entry by reusing the parent's children in order. When there are
        /// more entries than children, it clones child 0, so the parent needs at least one child as
        /// a template. Rows past the last entry are hidden, and a UIGrid, if present, is laid out
        /// again. An entry whose id has no CfgbattlePropInfo row leaves its slot as it was.
        /// </summary>
        void SetAttributeList(Transform parent, bool isMax, Database.TProperty[] curArray, Database.TProperty[] nextArray, bool isPart = false)
		{
			Transform t = null;
			CfgbattlePropInfo attribute = null;
			int i = 0;
			for (; i < curArray.Length; i++) {
				attribute = CfgbattlePropInfo.Get (curArray [i].id);
                if (attribute != null) {
					if (i < parent.childCount) {
						t = parent.GetChild (i);
					} else {
						t = GameObject.Instantiate (parent.GetChild (0).gameObject, parent).transform;
					}
					t.Reset ();
					t.gameObject.SetActive (true);
					{
						UISprite icon = t.Find ("Icon").GetComponent<UISprite> ();
						// The icon sprite name is built from propertyId, then resized to the atlas
						// sprite's own size when the sprite is found.
						icon.spriteName = "Attribute_" + attribute.propertyId;
						UISpriteData spdata = icon.GetAtlasSprite ();
						#region 自适应图片大小
						if (spdata != null) {
							icon.width = spdata.width;
							icon.height = spdata.height;
						}
						#endregion
						UILabel label = null;

                        // The Name child is optional; rows without it show only the icon and
                        // values.
                        Transform descTrans = t.Find("Name");
                        if (descTrans != null)
                        {
                            label = descTrans.GetComponent<UILabel>();
                        }
                        if(label != null)
                        {
                            label.text = attribute.desc;
                        }
                        label = t.Find ("CurValue").GetComponent<UILabel> ();
						// Values are formatted by UIData.GetAttributrInfo according to the
						// attribute's display kind.
						label.text = "+" + UIData.GetAttributrInfo (attribute.display,curArray [i].value, false);
						label = t.Find ("NextValue").GetComponent<UILabel> ();
                        // isMax shows the top-level text. Otherwise a next value is written only
                        // when that entry exists, and a null entry keeps the row's old text.
                        if (isMax)
                        {
                            label.text = Locale.TextManager.GetText_S(Locale.TextDef.common_reach_top_level);
                        }
                        else if (nextArray[i] != null)
                        {
                            label.text = "+" + UIData.GetAttributrInfo(attribute.display, nextArray[i].value, false);
                        }

                        Transform bg = t.Find("BG");
                        if (bg != null)
                        {
                            // BG shows only on rows with an odd index, which gives alternating
                            // stripes.
                            bg.gameObject.SetActive(i % 2 == 1);
                        }
					}
				}
			}

			// i continues from the binding loop, so only children beyond the last entry are
			// hidden.
			for (; i < parent.childCount; i++) {
				parent.GetChild (i).gameObject.SetActive (false);
			}

			UIGrid g = parent.GetComponent<UIGrid> ();
			if (g != null) {
				g.Reposition ();
			}
		}

        /// <summary>
        /// Draws a star level on a row of sprites, and -1 disables every sprite. Every five levels
        /// fill one row of five stars. Each row uses the next of five gem colors (index), and every
        /// 25 levels move to the next gem type.
        /// </summary>
        void SetLevel(int lv, UISprite[] Level)
        {
            for (int i = 0; i < Level.Length; i++)
            {
                Level[i].enabled = lv != -1;
            }
            if (lv == -1)
                return;


            #region 改变宝石图标颜色
            // For lv 7: index = (6 / 5 % 5) + 1 = 2 and type = 6 / 25 % 5 = 0, so filled stars use
            // Gem_0_2. For lv 26: index = (25 / 5 % 5) + 1 = 1 and type = 1, giving Gem_1_1.
            int index = ((lv - 1) / 5 % 5) + 1;
            int type = (lv - 1) / 5 / 5 % 5;
            string starImage = "Gem_" + type + "_" + index;

            int starNum = 0;
            // Level 7 fills 7 % 5 = 2 stars. A multiple of five such as 25 fills all 5 rather than
            // 0. Level 0 fills none, and its empty sprites use Gem_0_Bg, because C# integer
            // division truncates -1 / 5 to 0.
            if (lv % 5 == 0 && lv != 0)
            {
                starNum = 5;
            }
            else
            {
                starNum = lv % 5;
            }
            // Stars past starNum show the empty background of the same gem type. A row with more
            // than five sprites always leaves the extra ones empty.
            for (int i = 0; i < Level.Length; i++)
            {
                if (i < starNum)
                {
                    Level[i].spriteName = starImage;
                }
                else
                {
                    Level[i].spriteName = "Gem_" + type + "_Bg";
                }
            }
            #endregion
        }

        void Update()
        {
        }

        /// <summary>
        /// Releases effects and pending timers. It unsubscribes from the manager only while that
        /// singleton still exists, then unloads both background textures and removes the bag
        /// listener.
        /// </summary>
        void OnDestroy()
        {
            CleanVFX();
            if (Singleton<EquipUpStarManager>.Instance != null)
            {
                Singleton<EquipUpStarManager>.Instance.OnEquipUpStarBack -=
                new EquipUpStarManager.EquipUpStarBack(UpStarRecv);
            }
            #region 卸载
            Texture2D t = null;
            if (m_bg != null)
            {
                t = m_bg.mainTexture as Texture2D;
                TextureLoader.UnloadTexture(ref t);
            }
            if (m_breakTitle != null)
            {
                t = m_breakTitle.mainTexture as Texture2D;
                TextureLoader.UnloadTexture(ref t);
            }
            #endregion
            Game.Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
        }
        /// <summary>
        /// The callback may run after this component is destroyed. Unity's overloaded null check on
        /// this detects that, and the loaded texture is then unloaded instead of assigned.
        /// </summary>
        private void _LoadTexture(UITexture trans, string path)
        {
            TextureLoader.AsyncLoadTexture(path, (UnityEngine.Object retObject) =>
            {
                Texture2D t = retObject as Texture2D;

                //判断物体是否已经销毁
                if (this != null)
                {
                    if (trans != null && t != null)
                    {
                        trans.mainTexture = t;
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref t);
                }
            });
        }

        /// <summary>
        /// level is the level the breakthrough started from. The page shows stars for level + 1 and
        /// lists the bonuses of level beside those of level + 1, never in the max state. Nothing
        /// opens when level has no bonuses.
        /// </summary>
        void BreakSucceed(int level, int part)
        {
            //1. 属性
            Database.TProperty[] curBonus = Singleton<EquipUpStarManager>.Instance.GetBonusInfoByType(level, part);
            Database.TProperty[] nextBonus = Singleton<EquipUpStarManager>.Instance.GetBonusInfoByType(level + 1, part);
            if (curBonus != null && curBonus.Length > 0)
            {
                m_breakPage.gameObject.SetActive(true);
                m_breakEquipName.text = GoodsValue.GetEquipTypeName(part);
                SetLevel(level + 1, m_breakLevel);
                SetAttributeList(m_breakAttributeList, false, curBonus, nextBonus, true);
                UIScrollView sv = m_breakAttributeList.GetComponent<UIScrollView>();
                if (sv != null)
                {
                    sv.ResetPosition();
                }
            }
        }
        #region net
        /// <summary>
        /// true表示强化成功
        /// </summary>
        private void UpStarRecv(int part, bool isSucceed)
        {
            // Reply handler for the manager's upgrade event. A reply for the selected slot redraws
            // the whole slot section. A reply for another slot refreshes only the cost, which
            // reads bag and gold. The overall section is redrawn in both cases.
            if (!m_hasLoaded) return;
            //强化成功
            if (part == this.m_selectPart)
                SetPart();
            else
                SetCost();
            SetAll();
            if (isSucceed)
            {
                //突破成功
                EquipUpStarInfo upInfo = Singleton<EquipUpStarManager>.Instance.GetInfoByType((byte)part);
                // The manager's info already holds the new level, so level - 1 is the row just
                // passed. For example, a reply at level 10 reads row 9, and if row 9 is a
                // breakthrough, the break page opens for it.
                Cfgequipstar curLevel = Cfgequipstar.GetStarByLvAndPart(upInfo.m_level - 1, upInfo.m_pos);
                if (curLevel.isup == 1)
                {
                    BreakSucceed(curLevel.level, part);
                }
                //播放特效
                if (m_isAllUp && !m_showedVfx)
                {
                    UpStarAllFVX();
                    m_showedVfx = true;
                }
                else if (!m_isAllUp && !m_showedVfx)
                {
                    UpStarOneFVX();
                    m_showedVfx = true;
                }
            }

        }
        /// <summary>
        /// 检查突破
        /// </summary>
        /// <returns>Bool</returns>
        private bool CheckPartIsBreak(int part)
        {
            // True when the slot's current level row is a breakthrough (isup == 1), meaning the
            // next upgrade is a breakthrough. False when no row exists.
            EquipUpStarInfo partinfo = Singleton<EquipUpStarManager>.Instance.GetInfoByType((byte)part);
            Cfgequipstar nextLevel = Cfgequipstar.GetStarByLvAndPart(partinfo.m_level,
                partinfo.m_pos);
            return nextLevel != null && nextLevel.isup == 1;
        }
        /// <summary>
        /// 检查消耗
        /// </summary>
        /// <returns>Bool</returns>
        private bool CheckPartCoin(EquipUpStarInfo partinfo)
        {
            //根据装备强化等级和位置取得此装备的静态信息
            Cfgequipstar nextLevel = Cfgequipstar.GetStarByLvAndPart(partinfo.m_level + 1,
                partinfo.m_pos);
            // Compares the next level's cost_coin with the role's gold; gold equal to the cost
            // passes. A missing next row counts as enough.
            if (nextLevel != null)
            {
                return !(nextLevel.cost_coin >
                PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold));
            }
            return true;
        }
        /// <summary>
        /// 检索最大强化等级
        /// </summary>
        /// <returns>Bool</returns>
        private bool CheckPartMaxLevel(int part)
        {
            // A slot is at max when no config row exists for level + 1. A slot the manager does
            // not return is reported as not at max.
            EquipUpStarInfo partinfo = Singleton<EquipUpStarManager>.Instance.GetInfoByType((byte)part);
            if (partinfo == null)
                return false;
            Cfgequipstar nextLevel = Cfgequipstar.GetStarByLvAndPart(partinfo.m_level + 1,
                partinfo.m_pos);
            return nextLevel == null;
        }
        /// <summary>
        /// 检索等级限制
        /// </summary>
        /// <returns>Bool</returns>
        private bool CheckPartFitLevel(int part)
        {
            //根据部位类型取得有效的强化等级信息
            EquipUpStarInfo partinfo = Singleton<EquipUpStarManager>.Instance.GetInfoByType((byte)part);
            // Returns true when the role is too low, that is, when the next level's limit_level is
            // above the role level; false means the upgrade may proceed. A slot the manager does
            // not return gives false.
            if (partinfo == null)
                return false;
            //角色当前等级
            int curLevel = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            //根据装备强化等级和位置取得此装备的静态信息
            Cfgequipstar nextLevel = Cfgequipstar.GetStarByLvAndPart(partinfo.m_level + 1,
                partinfo.m_pos);
            // OnClick_UpStarOne checks max level first, so the level + 1 row exists when this runs
            // from there.
            return nextLevel.limit_level > curLevel;
        }
        #endregion
        #region net-msg

        private void OnClick_UpStarOne(GameObject go)
        {
            // Checks run in order: PanelTool.IsInCross, max level (prompt), then the role level
            // requirement (prompt with the needed level). Only then does SendImproMsg type 0 go
            // out for the selected slot, and that method checks materials itself.
            if (PanelTool.IsInCross(true)) return;
            if (CheckPartMaxLevel(m_selectPart))
            {
                Singleton<SinglePanelMgr>.Instance.
                    MessagePanel(MsgType.SystemPrompt,
                    Locale.TextManager.GetText_S(Locale.TextDef.common_reach_top_level));
                return;
            }
            if (CheckPartFitLevel(m_selectPart))
            {
                EquipUpStarInfo upInfo = Singleton<EquipUpStarManager>.Instance.GetInfoByType(m_selectPart);
                Cfgequipstar nextLevel = Cfgequipstar.GetStarByLvAndPart(upInfo.m_level + 1, upInfo.m_pos);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                    string.Format(Locale.TextManager.GetText_S(Locale.TextDef.equip_inten_level),
                    nextLevel.limit_level));
                return;
            }

            if (CheckPartIsBreak(m_selectPart))
            {
                SendImproMsg(0, m_selectPart);
            }
            else
            {
                SendImproMsg(0, m_selectPart);
            }
            #region 播放相关特效
            // Reset here so the next successful reply plays the single-slot effect once.
            m_showedVfx = false;//action
            m_isAllUp = false;//action
            #endregion
        }

        private void OnClick_UpStarAll(GameObject go)
        {
            if (PanelTool.IsInCross(true)) return;
            //检索位置等级最低的那个
            EquipUpStarInfo lowInfo = Singleton<EquipUpStarManager>.Instance.GetLowestLevelPartInfo();
            // When the lowest-level slot stands at a breakthrough level below max, that slot is
            // upgraded alone with type 0. Otherwise a type 2 all-slot request is sent. The effect
            // flags are set either way, so a successful reply plays the all-slot effect.
            if (lowInfo != null && CheckPartIsBreak(lowInfo.m_pos) && !CheckPartMaxLevel(lowInfo.m_pos))
            {
                SendImproMsg(0, lowInfo.m_pos);
            }
            else
            {
                SendImproMsg(2);
            }
            #region 播放特效
            m_showedVfx = false;//播放特效
            m_isAllUp = true;//播放特效
            #endregion
        }

        /// <summary>
        /// 单个强化特效
        /// </summary>
        private void UpStarOneFVX()
        {
            // Effects attach under named children of the VFX node, at scale 200.
            AddVFX ("ui/vfx_25_173", VFX.FindChild("onevfx"),new Vector3(200, 200,200));
        }

        /// <summary>
        /// 多个强化特效
        /// </summary>
        private void UpStarAllFVX()
        {
            AddVFX ("ui/vfx_25_174", VFX.FindChild("listvfx"),new Vector3(200, 200,200));
        }

        /// <summary>
        /// Loads an effect asynchronously. If the panel is gone or not initialized when the effect
        /// arrives, it is unloaded at once. Otherwise it is parented, put on the UI layer, tracked
        /// in vfxlsit and released by a 3-second timeout. The timeout id goes into timerlist so
        /// CleanVFX can cancel it.
        /// </summary>
        void AddVFX(string vfxname,Transform parent,Vector3 scale)
        {
            Singleton<VFXManager>.Instance.LoadVFX<VFXffect>(vfxname, true, (_vfx, arrObj) =>
            {
                if (_vfx == null)
                {
                    return;
                }
                if(!m_hasLoaded || this == null)
                {
                    Singleton<VFXManager>.Instance.Unload(_vfx);
                    return;
                }

                vfxlsit.Add(_vfx);
                _vfx.transform.parent = parent;
                _vfx.transform.SetLayerRecursively(LayerUtils.UI, true);
                _vfx.transform.localPosition = Vector3.zero;
                _vfx.transform.localScale = scale;
                
                _vfx.ResetScale();
                _vfx.transform.localEulerAngles = Vector3.one;
                #region 特效延迟自动释放

                int timer = TimerUtil.SetTimeOut(3F, () =>
                {
                    // The timeout may fire after the panel is destroyed; in that case it does
                    // nothing.
                    if (this == null || _vfx == null )
                    {
                        return;
                    }

                    Singleton<VFXManager>.Instance.Unload(_vfx);
                    vfxlsit.Remove(_vfx);
                });
                timerlist.Add(timer);
                #endregion
            });
        }
        public void CleanVFX()
        {
            // Unloads every tracked effect and cancels every pending timeout, so none of them
            // fires later; OnDestroy calls this.
            if(!m_hasLoaded)return;
            for(int i = 0;i < vfxlsit.Count;i++)
            {
                Singleton<VFXManager>.Instance.Unload(vfxlsit[i]);
            }
            vfxlsit.Clear();
            for(int i = 0;i < timerlist.Count;i++)
            {
                TimerUtil.RemoveTimeOut(timerlist[i]);
            }
            timerlist.Clear();
        }

        /// <summary>
        /// 0表示单个强化、2表示全部
        /// </summary>
        public void SendImproMsg(byte type, int part = 0)
        {
            // type 0 upgrades one slot and type 2 upgrades all slots. Materials are checked first:
            // for type 2 against the lowest-level slot, for type 0 against part. On a shortfall no
            // request is sent, and ItemJumpPanel opens for the short item with PlayerInfoPanel as
            // the return target. With no lowest slot, the id passed is 0. A type 2 request carries
            // part, which defaults to 0.
            if(!m_hasLoaded)return;
            int materialId = 0;
            EquipUpStarInfo info = Singleton<EquipUpStarManager>.Instance.GetLowestLevelPartInfo();
            if (type == 2)
            {
                if(info != null && CheckPartMaterials(info.m_pos, out materialId))
                {
                    U2GS_EquipUpStar request = new U2GS_EquipUpStar();
                    request.m_pos = (byte)part;
                    request.m_type = type;
                    // 通知强化部位
                    Networker.Instance.SendMessage(request);
                }
                else
                {
                    ItemJumpPanel.ItemJump(materialId, new UIPanelName[1] { UIPanelName.PlayerInfoPanel });
                }
            }
            else
            {
                if (CheckPartMaterials(part, out materialId))
                {
                    U2GS_EquipUpStar request = new U2GS_EquipUpStar();
                    request.m_pos = (byte)part;
                    request.m_type = type;
                    // 通知强化部位
                    Networker.Instance.SendMessage(request);
                }
                else
                {
                    ItemJumpPanel.ItemJump(materialId, new UIPanelName[1] { UIPanelName.PlayerInfoPanel });
                }
            }
        }
        /// <summary>
        /// Repeats SetCost's calculation without labels, passing null to SetMaterial, and also
        /// overwrites m_costItemID. Returns true only when both items and gold suffice. materialsID
        /// is the cost item when items are short, else the gold item when gold is short, else it
        /// stays 0.
        /// </summary>
        bool CheckPartMaterials(int part, out int materialsID)
        {
            materialsID = 0;
            EquipUpStarInfo partinfo = Singleton<EquipUpStarManager>.Instance.GetInfoByType((byte)part);
            Cfgequipstar curLevel = Cfgequipstar.GetStarByLvAndPart(partinfo.m_level, partinfo.m_pos);

            m_costItemID = curLevel.cost_item;
            bool coinEnough = !UILabelTool.SetMaterial(null, WealthType.Gold,
                                                        curLevel.cost_coin);
            int transform_item = curLevel.transform_item;
            int transform_num = curLevel.transform_num;
            int itemnum = Goods.BackpackInfoManager.GetItemNum(ContainerType.Item_Location_Bag,
                transform_item);
            itemnum = transform_num > 0 ? itemnum / transform_num : itemnum;
            bool itemEnough = !UILabelTool.SetMaterial(null,
            curLevel.cost_item, curLevel.cost_num, itemnum);
            if (!itemEnough)
            {
                materialsID = curLevel.cost_item;
            }
            else if (!coinEnough)
            {
                materialsID = ItemSet.GetWealthyItemId(WealthType.Gold);
            }

            return itemEnough ? coinEnough : false;
        }
        #endregion
        #endregion

        /// <summary>
        /// The breakthrough page's OK button only hides the page.
        /// </summary>
        private void OnClick_CloseSuitPage(GameObject go)
        {
            m_breakPage.gameObject.SetActive(false);
        }
        /// <summary>
        /// Only bag changes affect the cost counts, so other containers are ignored, and only the
        /// cost area is redrawn.
        /// </summary>
        private void OnGoodsUpdateOne(byte bagType,byte sortId)
        {
            if ((ContainerType)bagType != ContainerType.Item_Location_Bag)
            {
                return;
            }
            SetCost();
        }
        #endregion
    }
}
