/*
 * Drives a UI screen that shows and advances the refining level of eight worn-equipment slots.
 * ComponentStart runs once the UI resources have loaded: it caches widget references, wires the
 * click handlers and draws the screen. UpdatePanel recomputes everything for the slot held in
 * currentType whenever that slot changes. It reads the slot's level from EquipRefiningManager,
 * takes the next level's material cost from the level config, fills the cost, icon and level
 * labels, and then calls UpdateProperty and RefreshPartsLevel. Property rows are rebuilt by
 * cloning a hidden template, while level-bonus rows are created once and afterwards found again by
 * their level-number names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Common;
using Locale;
using Network;
using Network.Messages;
using Goods;
using UICommon;
using PelnoTra;

public class EquipRefiningPanel : UIScene
{
    private const int maxAttributeNum = 10;

    private const int nameWidth = 72;

    private const int chineseWidth = 18;

    /// <summary>
    /// Refining level of the selected slot, re-read from EquipRefiningManager on every UpdatePanel.
    /// </summary>
    private int currentLevel;

    /// <summary>
    /// Selected slot index, 0 to 7, parsed from the part button names; also used as the byte index
    /// into the dress container and in the background icon name.
    /// </summary>
    private int currentType;

    /// <summary>
    /// Material needed for the next level, or 0 at max level or when none is configured;
    /// UpdatePanel may then set it to the current level's material only so an icon can still be
    /// shown.
    /// </summary>
    private int materialId;

    private int materialCost;

    /// <summary>
    /// UpdatePanel sets this to 0 whenever it assigns it.
    /// </summary>
    private int goldCost;

    private bool bMaxLevel;

    /// <summary>
    /// Object created by ItemSet.SetEquip; UpdatePanel destroys it before creating the next one so
    /// the icon never holds two.
    /// </summary>
    private GameObject itemObj;

    private Transform equipImprove;

    private EquipInfo m_equipInfo;

    private GameObject m_selectItem;

    private GameObject m_improveBtn;

    private UILabel m_gold;

    private UILabel m_bindGold;

    private UILabel m_goldCost;

    private GameObject m_materialOneObj;

    private UISprite m_materialOneIcon;

    private UILabel m_materialOneNum;

    private Transform m_top;

    /// <summary>
    /// Id of a material the player is short of, or 0; OnClick_Improve branches on it.
    /// </summary>
    private int materialNoEnoughId;

    private bool improveLvMax = true;

    /// <summary>
    /// Result of comparing combined gold and bind gold against goldCost; drives the cost label
    /// colour.
    /// </summary>
    private bool goldEnough = true;

    private UISprite m_currentIcon;

    private UILabel m_currentName;

    private UILabel m_currentLevel;

    private UILabel m_nextLevel;

    /// <summary>
    /// Template row for the level-bonus lists; m_allBonusItemIndex is set before each clone so the
    /// clone carries its number.
    /// </summary>
    private GameObject m_allBonusTemplate;

    private UILabel m_allBonusItemIndex;

    /// <summary>
    /// Holds one row per config level; m_allBonusGridTotal holds the single summed row. Only one of
    /// the two is active at a time.
    /// </summary>
    private GameObject m_allBonusGrid;

    private GameObject m_allBonusGridTotal;

    private GameObject m_partsGrid;

    private UILabel m_propertyBeforeValue;

    private UILabel m_propertyAfterValue;

    private UILabel m_propertyName;

    private UILabel m_allBonusLab;

    private UILabel m_allBonusTotalLab;

    /// <summary>
    /// Template row for the property list; its name and before/after labels are written just before
    /// each clone, so every clone copies that text.
    /// </summary>
    private GameObject m_propertyItem;

    private Transform m_property;

    private UIScrollView m_scrollView;

    private UIScrollView m_propertyView;

    private UIScrollView m_allBonusGridScro;

    private UIGrid m_propertyGrid;

    /// <summary>
    /// Runs ComponentStart only after the base class has loaded the resources that rootGameObject
    /// points to.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        this.ComponentStart();
    }

    /// <summary>
    /// Every child path looked up here must exist in the loaded prefab, because the result is
    /// dereferenced at once.
    /// </summary>
    public void ComponentStart()
    {
        this.equipImprove = base.rootGameObject.transform;
        this.m_improveBtn = this.equipImprove.FindChild("ImproveBtn").gameObject;
        this.m_gold = this.equipImprove.FindChild("Money/Gold/Label").GetComponent<UILabel>();
        this.m_bindGold = this.equipImprove.FindChild("Money/BindGold/Label").GetComponent<UILabel>();
        this.m_scrollView = this.equipImprove.FindChild("Parts/ScrollView").GetComponent<UIScrollView>();
        Transform cost = this.equipImprove.FindChild("Cost");
        this.m_goldCost = cost.FindChild("Money/Num").GetComponent<UILabel>();
        this.m_materialOneObj = cost.FindChild("MaterialOne").gameObject;
        this.m_materialOneIcon = cost.FindChild("MaterialOne/Icon").GetComponent<UISprite>();
        this.m_materialOneNum = cost.FindChild("MaterialOne/Num").GetComponent<UILabel>();
        this.m_currentIcon = this.equipImprove.FindChild("ImproveInfo/Top/Icon").GetComponent<UISprite>();
        this.m_currentName = this.equipImprove.FindChild("ImproveInfo/Top/Name").GetComponent<UILabel>();
        this.m_currentLevel = this.equipImprove.FindChild("ImproveInfo/Top/CurrentLevel").GetComponent<UILabel>();
        this.m_nextLevel = this.equipImprove.FindChild("ImproveInfo/Top/NextLevel").GetComponent<UILabel>();
        this.m_propertyView = this.equipImprove.FindChild("ImproveInfo/PropertyInfo/Panel").GetComponent<UIScrollView>();
        this.m_propertyItem = this.equipImprove.FindChild("ImproveInfo/PropertyInfo/Panel/Template").gameObject;
        this.m_propertyBeforeValue = this.equipImprove.FindChild("ImproveInfo/PropertyInfo/Panel/Template/BeforeValue").GetComponent<UILabel>();
        this.m_propertyAfterValue = this.equipImprove.FindChild("ImproveInfo/PropertyInfo/Panel/Template/AfterValue").GetComponent<UILabel>();
        this.m_propertyName = this.equipImprove.FindChild("ImproveInfo/PropertyInfo/Panel/Template/Name").GetComponent<UILabel>();
        this.m_property = this.equipImprove.FindChild("ImproveInfo/PropertyInfo/Panel/Grid");
        this.m_propertyGrid = this.m_property.GetComponent<UIGrid>();
        this.m_allBonusLab = this.equipImprove.FindChild("AllBonus/Title/Label").GetComponent<UILabel>();
        this.m_allBonusTotalLab = this.equipImprove.FindChild("AllBonus/Title/AllLabel").GetComponent<UILabel>();
        this.m_allBonusGrid = this.equipImprove.FindChild("AllBonus/Panel/Grid").gameObject;
        this.m_allBonusGridTotal = this.equipImprove.FindChild("AllBonus/Panel/GridTwo").gameObject;
        this.m_allBonusTemplate = this.equipImprove.FindChild("AllBonus/Panel/Template").gameObject;
        this.m_allBonusItemIndex = this.equipImprove.FindChild("AllBonus/Panel/Template/Index").GetComponent<UILabel>();
        this.m_partsGrid = this.equipImprove.FindChild("Parts/ScrollView/Grid").gameObject;
        UIEventListener.Get(this.m_currentIcon.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnClick_Icon);
        UIEventListener.Get(this.m_improveBtn).onClick += new UIEventListener.VoidDelegate(this.OnClick_Improve);
        UIEventListener.Get(this.m_materialOneObj).onClick += new UIEventListener.VoidDelegate(this.OnClick_Material);
        // Part buttons are named "0" to "7"; OnClick_Part turns the clicked name back into the
        // slot index.
        for (int i = 0; i < 8; i++)
        {
            UIEventListener.Get(this.equipImprove.FindChild(string.Format("Parts/ScrollView/Grid/{0}", i)).gameObject).onClick += new UIEventListener.VoidDelegate(this.OnClick_Part);
        }
        UIEventListener.Get(this.equipImprove.FindChild("Parts/ArrowUp").gameObject).onClick += new UIEventListener.VoidDelegate(this.OnClick_Up);
        UIEventListener.Get(this.equipImprove.FindChild("Parts/ArrowDown").gameObject).onClick += new UIEventListener.VoidDelegate(this.OnClick_Down);
        // These title handlers are assigned with "=", replacing any earlier handler rather than
        // adding to it.
        UIEventListener.Get(this.m_allBonusLab.gameObject).onClick = delegate (GameObject _go)
        {
            this.ChangeShowBonusInfo(false);
        };
        UIEventListener.Get(this.m_allBonusTotalLab.gameObject).onClick = delegate (GameObject _go)
        {
            this.ChangeShowBonusInfo(true);
        };
        // UpdatePanel calls UpdateAllBonusInfo again through UpdateProperty; that second pass
        // finds the rows already built and reuses them by name instead of cloning new ones.
        this.UpdateAllBonusInfo();
        this.UpdatePanel();
        // Both templates have already been cloned by the calls above; a zero scale hides the
        // templates themselves while keeping them in place for later clones.
        this.m_propertyItem.transform.localScale = Vector3.zero;
        this.m_allBonusTemplate.transform.localScale = Vector3.zero;
        this.m_allBonusGridScro = this.equipImprove.FindChild("AllBonus/Panel").GetComponent<UIScrollView>();
        this.m_allBonusGridScro.ResetPosition();
        // The screen opens on the summed bonus view, with the per-level grid hidden.
        this.ChangeShowBonusInfo(true);
    }

    /// <summary>
    /// Each arrow click scrolls the parts list by 90 units; RestrictWithinBounds clamps the result,
    /// so repeated clicks stop at the list's ends.
    /// </summary>
    private void OnClick_Up(GameObject go)
    {
        this.m_scrollView.MoveRelative(new Vector3(0f, -90f, 0f));
        this.m_scrollView.RestrictWithinBounds(true);
    }

    private void OnClick_Down(GameObject go)
    {
        this.m_scrollView.MoveRelative(new Vector3(0f, 90f, 0f));
        this.m_scrollView.RestrictWithinBounds(true);
    }

    private void OnClick_Icon(GameObject go)
    {
        // Shows tips for whatever is worn in the selected slot; the "as" cast passes null when
        // that item is not an EquipInfo.
        GoodsInfoBase wornItem = Singleton<BackpackInfoManager>.Instance.GetGoodsByIndex(ContainerType.Item_Location_Dress, (byte)this.currentType);
        Singleton<BaseTips>.Instance.TipsPanelShow(wornItem as EquipInfo, base.rootGameObject, null, null, null, true, true);
    }

    /// <summary>
    /// Redraws only when the button name parses as a number different from the current slot. For
    /// example, clicking "3" while slot 5 is selected sets currentType to 3 and calls UpdatePanel;
    /// clicking "5" again does nothing.
    /// </summary>
    private void OnClick_Part(GameObject go)
    {
        int partIndex = -1;
        if (int.TryParse(go.name, out partIndex) && this.currentType != partIndex)
        {
            this.currentType = partIndex;
            this.UpdatePanel();
        }
    }

    private void OnClick_Improve(GameObject go)
    {
        // Zero means UpdatePanel found no material shortfall, so a refine request for the selected
        // slot is sent; panel state is not changed here.
        if (this.materialNoEnoughId == 0)
        {
            U2GS_EquipRefine request = new U2GS_EquipRefine();
            request.m_type = (byte)this.currentType;
            Networker.Instance.SendMessage(request);
        }
        else
        {
            // When material is short, opens the item jump for the missing material id and passes
            // ImprovePanel in the panel list.
            ItemJumpPanel.ItemJump(this.materialNoEnoughId, new UIPanelName[]
            {
                UIPanelName.ImprovePanel
            });
        }
    }

    private void OnClick_Material(GameObject go)
    {
        Singleton<BaseTips>.Instance.TipsPanelShow(this.materialId, go, false, null, null, null, true);
    }

    /// <summary>
    /// Recomputes costs, labels, icons, the property list and the part levels for currentType. Call
    /// it after changing currentType or after the slot's level changes.
    /// </summary>
    public void UpdatePanel()
    {
        if (this.itemObj != null)
        {
            // DestroyImmediate removes the old icon object at once, before SetEquip builds its
            // replacement under the same icon.
            UnityEngine.Object.DestroyImmediate(this.itemObj);
        }
        this.currentLevel = Singleton<EquipRefiningManager>.Instance.GetLevelByType(this.currentType);
        // The slot counts as maxed only when its level exactly equals the manager's maxLevel.
        this.bMaxLevel = (Singleton<EquipRefiningManager>.Instance.maxLevel == this.currentLevel);
        int nextLevel = this.currentLevel + 1;
        if (this.bMaxLevel)
        {
            this.materialId = 0;
            this.materialCost = 0;
            this.goldCost = 0;
        }
        else
        {
            // Costs come from the next level's config, because they are what the next refine would
            // consume.
            Database.CfgequipIntenLevel nextLevelCfg = Database.CfgequipIntenLevel.Get(nextLevel);
            if (nextLevelCfg != null)
            {
                PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
                if (nextLevelCfg.arrMaterialcost != null)
                {
                    this.materialId = nextLevelCfg.arrMaterialcost.id;
                    this.materialCost = nextLevelCfg.arrMaterialcost.needNum;
                }
                else
                {
                    this.materialId = 0;
                    this.materialCost = 0;
                }
                this.goldCost = 0;
            }
        }
        // A true result from SetMaterial records materialId as the short material, which makes
        // OnClick_Improve open the item jump; false clears it to 0.
        this.materialNoEnoughId = (UILabelTool.SetMaterial(this.m_materialOneNum, this.materialId, (long)this.materialCost, 0) ? this.materialId : 0);
        this.itemObj = ItemSet.SetEquip(this.m_currentIcon.gameObject, Singleton<BackpackInfoManager>.Instance.GetGoodsByIndex(ContainerType.Item_Location_Dress, (byte)this.currentType) as EquipInfo, false, false);
        // The background sprite name is built from the slot index; for slot 3 it is "equipback_3".
        UIResourPath.SetAllIcon(ResourceType.Public, this.m_currentIcon, "equipback_" + this.currentType);
        this.m_goldCost.text = this.goldCost.ToString();
        // The balances are added as ulong so two large int values cannot overflow. With goldCost
        // at 0, as set above, the comparison always passes and the label stays white.
        ulong gold = (ulong)((long)PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold));
        ulong bindGold = (ulong)((long)PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.BindGold));
        this.goldEnough = (gold + bindGold >= (ulong)((long)this.goldCost));
        this.m_goldCost.color = (this.goldEnough ? Color.white : Color.red);
        // At max level both the current and next labels read "MAX" instead of a formatted level.
        this.m_currentLevel.text = ((!this.bMaxLevel) ? string.Format(TextManager.GetText_S(TextDef.equip_refining_level), this.currentLevel) : "MAX");
        this.m_nextLevel.text = ((!this.bMaxLevel) ? string.Format(TextManager.GetText_S(TextDef.equip_refining_level), nextLevel) : "MAX");
        this.m_currentName.text = Singleton<EquipRefiningManager>.Instance.GetImproveNamebyType(this.currentType);
        // With no next-level material (for example at max level), the current level's material is
        // used only to choose the icon; materialCost stays 0.
        if (this.materialId == 0)
        {
            Database.CfgequipIntenLevel currentLevelCfg = Database.CfgequipIntenLevel.Get(this.currentLevel);
            if (currentLevelCfg != null)
            {
                this.materialId = currentLevelCfg.arrMaterialcost.id;
            }
        }
        Database.Cfgitem materialItem = Database.Cfgitem.GetFromDict(this.materialId);
        // The icon is set only when the material has an item config; otherwise the previous sprite
        // remains.
        if (materialItem != null)
        {
            UIResourPath.SetAllIcon(ResourceType.Item, this.m_materialOneIcon, materialItem.iconPath.ToString());
        }
        this.UpdateProperty();
        this.RefreshPartsLevel();
    }

    /// <summary>
    /// Clears and rebuilds the property rows, re-lays out the grid, scrolls to the top, and
    /// refreshes the bonus list, since a level change can move the lowest level.
    /// </summary>
    private void UpdateProperty()
    {
        this.RemoveAllChildren(this.m_property);
        this.AddExtraPropertyItems();
        this.m_propertyGrid.Reposition();
        this.m_propertyView.ResetPosition();
        this.UpdateAllBonusInfo();
    }

    /// <summary>
    /// Walks the children from last to first. Destroy takes effect only at the end of the frame, so
    /// each row is deactivated first to hide it immediately.
    /// </summary>
    private void RemoveAllChildren(Transform trans)
    {
        for (int i = trans.childCount - 1; i >= 0; i--)
        {
            trans.GetChild(i).gameObject.SetActive(false);
            UnityEngine.Object.Destroy(trans.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Shows one row per property. At max level each row shows the current value and "MAX".
    /// Otherwise it pairs each next-level property with the current value of the same id, using 0
    /// when the current level has none; for example, attack 100 now and 120 next gives a row of 100
    /// and 120.
    /// </summary>
    private void AddExtraPropertyItems()
    {
        int career = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
        Database.TProperty[] bonusInfoByType = Singleton<EquipRefiningManager>.Instance.GetBonusInfoByType(this.currentLevel, career, this.currentType);
        Database.TProperty[] nextBonusInfo = Singleton<EquipRefiningManager>.Instance.GetBonusInfoByType(this.currentLevel + 1, career, this.currentType);
        if (this.bMaxLevel)
        {
            if (bonusInfoByType == null)
            {
                return;
            }
            for (int i = 0; i < bonusInfoByType.Length; i++)
            {
                Database.CfgbattlePropInfo cfgbattlePropInfo = Database.CfgbattlePropInfo.Get(bonusInfoByType[i].id);
                this.SetLabel(this.m_propertyBeforeValue, bonusInfoByType[i].value, cfgbattlePropInfo.display);
                this.m_propertyAfterValue.text = "MAX";
                if (cfgbattlePropInfo != null)
                {
                    this.m_propertyName.text = cfgbattlePropInfo.desc + TextManager.GetText_S(TextDef.equip_refining_increase);
                }
                // The template labels were filled just above, so the clone is a finished row;
                // clones go under m_property, which RemoveAllChildren clears next time.
                GameObject row = NGUITools.AddChild(this.m_property.gameObject, this.m_propertyItem);
                row.SetActive(true);
            }
        }
        else
        {
            if (nextBonusInfo != null)
            {
                for (int j = 0; j < nextBonusInfo.Length; j++)
                {
                    Database.CfgbattlePropInfo nextPropInfo = Database.CfgbattlePropInfo.Get(nextBonusInfo[j].id);
                    float value = 0f;
                    if (bonusInfoByType != null)
                    {
                        for (int k = 0; k < bonusInfoByType.Length; k++)
                        {
                            if (bonusInfoByType[k].id == nextBonusInfo[j].id)
                            {
                                value = bonusInfoByType[k].value;
                                this.SetLabel(this.m_propertyBeforeValue, value, nextPropInfo.display);
                                break;
                            }
                        }
                    }
                    else
                    {
                        this.SetLabel(this.m_propertyBeforeValue, 0f, nextPropInfo.display);
                    }
                    value = nextBonusInfo[j].value;
                    this.SetLabel(this.m_propertyAfterValue, value, nextPropInfo.display);
                    if (nextPropInfo != null)
                    {
                        this.m_propertyName.text = nextPropInfo.desc + TextManager.GetText_S(TextDef.equip_refining_increase);
                    }
                    GameObject row = NGUITools.AddChild(this.m_property.gameObject, this.m_propertyItem);
                    row.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Formats a value by its display type through UIData.GetAttributrInfo. Passing a null label
    /// just returns the text, which is how the bonus lists build their multi-line strings.
    /// </summary>
    private string SetLabel(UILabel label, float value, int type)
    {
        string attributeText = UIData.GetAttributrInfo(type, value, false);
        if (label != null)
        {
            label.text = attributeText;
        }
        return attributeText;
    }

    /// <summary>
    /// Updates the level label of all eight part buttons, showing "MAX" for maxed slots, and shows
    /// the select flag only on the button of currentType.
    /// </summary>
    private void RefreshPartsLevel()
    {
        for (int i = 0; i < 8; i++)
        {
            GameObject part = this.m_partsGrid.transform.FindChild(string.Format("{0}", i)).gameObject;
            UILabel levelLabel = part.transform.FindChild("Level").gameObject.GetComponent<UILabel>();
            bool atMaxLevel = Singleton<EquipRefiningManager>.Instance.maxLevel == Singleton<EquipRefiningManager>.Instance.GetLevelByType(i);
            levelLabel.text = (atMaxLevel ? "MAX" : string.Format(TextManager.GetText_S(TextDef.equip_refining_level), Singleton<EquipRefiningManager>.Instance.GetLevelByType(i)));
            part.transform.FindChild("SelectFlag").gameObject.SetActive(i == this.currentType);
        }
    }

    /// <summary>
    /// Builds or refreshes the per-level bonus rows and the single summed row. Levels at or below
    /// the manager's lowest level are shown in green and added to the totals; higher ones are grey.
    /// For example, with a lowest level of 3 and configs for levels 1 to 10, rows 1 to 3 are green,
    /// and the totals sum each property id over levels 1 to 3.
    /// </summary>
    private void UpdateAllBonusInfo()
    {
        // An empty grid means the first run, so rows are cloned; later runs look rows up by the
        // level name that UpdateBonusProperty gives them.
        bool isNew = this.m_allBonusGrid.transform.childCount == 0;
        RolePropertyComponent rolePropertyComponent = PelnoTra.LPersistentData.props;
        // Falls back to career 0 when the role properties are not available yet.
        int career = (rolePropertyComponent != null) ? rolePropertyComponent.GetBaseProp<int>(RolebaseAttribute.Career) : 0;
        int lowestLevel = Singleton<EquipRefiningManager>.Instance.GetLowestLevel();
        float posy = 0f;
        List<Database.TProperty> totals = new List<Database.TProperty>();
        Database.CfgequipIntenLevel[] all = Database.CfgequipIntenLevel.GetAll();
        if (all != null)
        {
            for (int i = 0; i < all.Length; i++)
            {
                int level = all[i].Level;
                string bonusProperty = this.GetBonusProperty(level, career, totals, lowestLevel);
                // Levels with no bonus text get no row.
                if (!string.IsNullOrEmpty(bonusProperty))
                {
                    if (isNew)
                    {
                        this.UpdateBonusProperty(this.AddBonusProperty(), level, bonusProperty, (level <= lowestLevel) ? Color.green : Color.grey, false, ref posy);
                    }
                    else
                    {
                        Transform row = this.m_allBonusGrid.transform.FindChild(level.ToString());
                        this.UpdateBonusProperty(row.gameObject, level, bonusProperty, (level <= lowestLevel) ? Color.green : Color.grey, false, ref posy);
                    }
                }
            }
        }
        // Resets the vertical offset so the summed row starts at the top of its own grid.
        posy = 0f;
        StringBuilder totalText = StringUtils.newStringBuilder;
        for (int j = 0; j < totals.Count; j++)
        {
            Database.CfgbattlePropInfo cfgbattlePropInfo = Database.CfgbattlePropInfo.Get(totals[j].id);
            if (cfgbattlePropInfo != null)
            {
                totalText.Append(cfgbattlePropInfo.desc);
                totalText.AppendLine(this.SetLabel(null, totals[j].value, cfgbattlePropInfo.display));
            }
        }
        GameObject totalRow = null;
        // Only one summed row is ever created; later calls rewrite it in place.
        if (this.m_allBonusGridTotal.transform.childCount > 0)
        {
            totalRow = this.m_allBonusGridTotal.transform.GetChild(0).gameObject;
        }
        else
        {
            // Clears the index label before cloning, so the summed row carries no number.
            this.m_allBonusItemIndex.text = string.Empty;
            totalRow = NGUITools.AddChild(this.m_allBonusGridTotal, this.m_allBonusTemplate);
        }
        this.UpdateBonusProperty(totalRow, lowestLevel, totalText.ToString(), Color.green, true, ref posy);
    }

    /// <summary>
    /// Returns one "description + value" line per bonus of the given level, fetched with type 8.
    /// For levels up to lowesLevel it also merges each bonus into the running list by id, adding to
    /// an existing entry or appending a new one. A bonus whose property config is missing is left
    /// out of the text but still summed.
    /// </summary>
    private string GetBonusProperty(int level, int career, List<Database.TProperty> property, int lowesLevel)
    {
        StringBuilder builder = StringUtils.newStringBuilder;
        Database.TProperty[] bonuses = Singleton<EquipRefiningManager>.Instance.GetBonusInfoByType(level, career, 8);
        if (bonuses != null)
        {
            for (int i = 0; i < bonuses.Length; i++)
            {
                Database.CfgbattlePropInfo cfgbattlePropInfo = Database.CfgbattlePropInfo.Get(bonuses[i].id);
                if (cfgbattlePropInfo != null)
                {
                    builder.Append(cfgbattlePropInfo.desc);
                    builder.AppendLine(this.SetLabel(null, bonuses[i].value, cfgbattlePropInfo.display));
                }
                if (level <= lowesLevel)
                {
                    Database.TProperty tProperty = property.Find((Database.TProperty t) => t.id == bonuses[i].id);
                    if (tProperty == null)
                    {
                        tProperty = new Database.TProperty();
                        tProperty.id = bonuses[i].id;
                        tProperty.value = bonuses[i].value;
                        property.Add(tProperty);
                    }
                    else
                    {
                        tProperty.value += bonuses[i].value;
                    }
                }
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Lays rows out top to bottom using posy as a running offset. A row is placed at -posy, and
    /// posy then grows by the title height and the property label height. For example, starting at
    /// 0 with heights 20 and 40, this row sits at y 0 and the next at y -60. The property text sits
    /// 3 units below the title.
    /// </summary>
    private void UpdateBonusProperty(GameObject go, int level, string text, Color color, bool isAll, ref float posy)
    {
        go.transform.localPosition = new Vector3(0f, -posy, 0f);
        UILabel label = go.transform.FindChild("Level").GetComponent<UILabel>();
        if (isAll)
        {
            // The summed row's title is shifted 20 units left and uses the all-property text
            // instead of the per-level text.
            label.transform.localPosition = new Vector3(-20f, 0f, 0f);
        }
        label.text = (isAll ? string.Format(TextManager.GetText_S(TextDef.equip_refining_allproperty_activate), level) : string.Format(TextManager.GetText_S(TextDef.equip_refining_all_level_activate), level));
        posy += (float)label.height;
        Transform property = go.transform.FindChild("Property");
        property.localPosition = new Vector3(property.localPosition.x, -(float)label.height - 3f, 0f);
        label = property.GetComponent<UILabel>();
        label.text = text;
        posy += (float)label.height;
        label.color = color;
        // Naming the row after its level is what lets UpdateAllBonusInfo find it again with
        // FindChild(level.ToString()).
        go.name = level.ToString();
        go.SetActive(true);
    }

    /// <summary>
    /// Sets the index label to the current child count plus one before cloning, so rows are
    /// numbered "1.", "2.", and so on in creation order.
    /// </summary>
    private GameObject AddBonusProperty()
    {
        int childCount = this.m_allBonusGrid.transform.childCount;
        this.m_allBonusItemIndex.text = string.Format("{0}.", childCount + 1);
        return NGUITools.AddChild(this.m_allBonusGrid, this.m_allBonusTemplate);
    }

    /// <summary>
    /// Shows either the per-level grid or the summed grid, highlights the matching title in green,
    /// and scrolls the bonus panel back to its start.
    /// </summary>
    private void ChangeShowBonusInfo(bool isAll)
    {
        this.m_allBonusGrid.SetActive(!isAll);
        this.m_allBonusGridTotal.SetActive(isAll);
        this.m_allBonusLab.color = (isAll ? Color.white : Color.green);
        this.m_allBonusTotalLab.color = (isAll ? Color.green : Color.white);
        this.m_allBonusGridScro.ResetPosition();
    }

    /// <summary>
    /// Only rewrites the displayed balance; goldEnough is recomputed from the role properties in
    /// UpdatePanel, not from these values.
    /// </summary>
    public void SetGold(uint gold)
    {
        this.m_gold.text = gold.ToString();
    }

    public void SetBindGold(uint bindGold)
    {
        this.m_bindGold.text = bindGold.ToString();
    }
}
