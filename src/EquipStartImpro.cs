/// <summary>
/// Drives an equipment star-upgrade panel. ComponentStart caches widgets, wires the buttons, builds
/// up to eight part slots, selects the first slot and fills the bonus lists. Selecting a part
/// through OnClick_PartsInfo sets curPartInfo, and RefreshEquipInfo redraws the item, the level
/// texts, the property rows, the progress pips, the success rate and the costs. It also stores in
/// materialNoEnoughId the first resource that falls short. SendImproMsg sends an upgrade request
/// for curPartInfo only while that id is zero. Server replies enter through EquipImproStartRes,
/// which updates the part's level label, rewrites the bonus rows in place and redraws the selected
/// part.
/// </summary>
public class EquipStartImpro : UIScene
{
    /// <summary>
    /// ComponentStart runs after the base handling, so the path lookups it makes resolve against
    /// the loaded rootTransform hierarchy.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        ComponentStart();
    }

    /// <summary>
    /// Local position for the next record row. AddRecord moves y down by the row label height plus
    /// 10 on each call, so a reused ring slot is placed below the latest row.
    /// </summary>
    UnityEngine.Vector3 recordPos = UnityEngine.Vector3.zero;

    UnityEngine.GameObject propsParent;
    UnityEngine.GameObject propsCloneObj;
    UnityEngine.GameObject itemParent;
    UnityEngine.GameObject itemObj;
    UISprite itemBg;
    UILabel itemName;
    UILabel curLevel;
    UILabel nextLevel;
    UISprite blessValue;
    UILabel successValue;
    /// <summary>
    /// Pip objects named "0", "1", … under the progress node, in name order. RefreshEquipInfo shows
    /// pip i while the current star config's progress is greater than i.
    /// </summary>
    System.Collections.Generic.List<UnityEngine.GameObject> progressInfo = new System.Collections.Generic.List<UnityEngine.GameObject>();
    UnityEngine.Transform progressVfxTrs;
    /// <summary>
    /// Attribute rows that SetBaseProps creates on demand; attributes beyond the tenth are not
    /// displayed.
    /// </summary>
    PropsInfo[] propsInfo = new PropsInfo[10];
    /// <summary>
    /// Indexed by part number 0–7. The index is also the part byte sent in the upgrade request and
    /// the key passed to GetInfoByType.
    /// </summary>
    PartsInfo[] partInfos = new PartsInfo[8];
    UILabel allBonusItemIndex;
    UnityEngine.GameObject propertyItem;
    UnityEngine.GameObject recordParent;
    UnityEngine.GameObject recordCloneObj;
    UnityEngine.GameObject allBonusParent;
    UnityEngine.GameObject curBonusParent;
    /// <summary>
    /// Ring of reusable record rows, handed out by GetRecordInfo.
    /// </summary>
    RecordInfo[] recordInfos = new RecordInfo[maxRecord];
    const int maxRecord = 15;
    /// <summary>
    /// Zero means no shortfall; otherwise it holds the item id of the first cost found lacking.
    /// RefreshEquipInfo clears it on every call.
    /// </summary>
    int materialNoEnoughId = 0;
    MaterialInfo itemMaterial;
    MaterialInfo moneyMaterial;
    UnityEngine.GameObject improBtn;
    UnityEngine.GameObject improOneKeyBtn;
    UIScrollView propertyView;
    UIScrollView dropView;
    UILabel allBonusTitleLab;
    UILabel curBonusTitleLab;
    /// <summary>
    /// Currently selected slot; it stays null until the first OnClick_PartsInfo.
    /// </summary>
    PartsInfo curPartInfo;
    /// <summary>
    /// Next ring slot GetRecordInfo will hand out; it may reach maxRecord and is wrapped on the
    /// next call.
    /// </summary>
    int recordIndex = 0;

    /// <summary>
    /// One slot per equipment part. progress caches the last known server progress, so
    /// EquipImproStartRes can tell whether progress rose.
    /// </summary>
    class PartsInfo
    {
        public byte part;
        public int progress;
        public UnityEngine.GameObject selectObj;
        public UILabel levelLab;

        public PartsInfo(byte part, UnityEngine.GameObject go)
        {
            this.part = part;
            // The slot prefab must have "SelectFlag" and "Level" children.
            selectObj = go.transform.FindChild("SelectFlag").gameObject;
            levelLab = go.transform.FindChild("Level").GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// One attribute row: name, current value, and the current→next star ratio.
    /// </summary>
    class PropsInfo
    {
        public UnityEngine.GameObject obj;
        public UILabel nameLab;
        public UILabel befValueLab;
        public UILabel afterValueLab;

        public PropsInfo(UnityEngine.GameObject go)
        {
            obj = go;
            UnityEngine.Transform trs = go.transform;
            nameLab = trs.FindChild("Name").GetComponent<UILabel>();
            befValueLab = trs.FindChild("BeforeValue").GetComponent<UILabel>();
            afterValueLab = trs.FindChild("AfterValue").GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// One cost display (icon plus amount). The value label is public so RefreshEquipInfo can pass
    /// it to UILabelTool.SetMaterial.
    /// </summary>
    class MaterialInfo
    {
        UnityEngine.GameObject obj;
        public UILabel value;
        UISprite icon;
        public MaterialInfo(UnityEngine.Transform trs)
        {
            obj = trs.gameObject;
            value = trs.FindChild("Num").GetComponent<UILabel>();
            icon = trs.FindChild("Icon").GetComponent<UISprite>();
        }

        /// <summary>
        /// Hides the whole entry when the id is not in the item table. Otherwise it sets the icon
        /// and points the click tip at that item.
        /// </summary>
        public void SetMaterialInfo(int itemId)
        {
            Database.Cfgitem item = Database.Cfgitem.GetFromDict(itemId);

            obj.SetActive(item != null);
            if (item != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, icon, item.iconPath.ToString());

                // Plain assignment rather than +=, so repeated calls replace the tip handler
                // instead of stacking handlers for earlier items.
                UIEventListener.Get(obj).onClick = (goDefault) =>
                {
                    Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(item, obj);
                };
            }
        }
    }

    class RecordInfo
    {
        public UnityEngine.Transform trs;
        public UILabel lab;
        public RecordInfo(UnityEngine.GameObject obj)
        {
            // Each copy is made active as it is created.
            obj.SetActive(true);
            trs = obj.transform;
            lab = trs.FindChild("Label").GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// 组件初始化
    /// </summary>
    public void ComponentStart()
    {
        rootGameObject.SetActive(true);
        propsParent = rootTransform.FindChild("ImproveInfo/PropertyInfo/Panel/Grid").gameObject;
        propsCloneObj = propsParent.transform.FindChild("Clone").gameObject;
        // The template row stays hidden; only the copies made by SetBaseProps are shown.
        propsCloneObj.SetActive(false);
        propertyView = rootTransform.FindChild("ImproveInfo/PropertyInfo/Panel").GetComponent<UIScrollView>();

        #region 数值信息界面
        UnityEngine.Transform topTrs = rootTransform.FindChild("ImproveInfo/Top");
        itemParent = topTrs.FindChild("Item").gameObject;
        itemBg = itemParent.GetComponent<UISprite>();
        itemName = topTrs.FindChild("Name").GetComponent<UILabel>();
        curLevel = topTrs.FindChild("CurrentLevel").GetComponent<UILabel>();
        nextLevel = topTrs.FindChild("NextLevel").GetComponent<UILabel>();
        blessValue = rootTransform.FindChild("States/Bless/Bar").GetComponent<UISprite>();
        successValue = rootTransform.FindChild("States/SuccessValue/Value").GetComponent<UILabel>();
        #endregion

        #region 强化记录信息
        dropView = rootTransform.FindChild("Record/Panel").GetComponent<UIScrollView>();
        recordParent = rootTransform.FindChild("Record/Panel/Grid").gameObject;
        recordCloneObj = recordParent.transform.FindChild("Clone").gameObject;
        // The record grid stays hidden until AddRecord writes its first line.
        recordParent.SetActive(false);
        propertyItem = rootTransform.FindChild("Record/Panel/Template").gameObject;
        allBonusItemIndex = rootTransform.FindChild("Record/Panel/Template/Index").GetComponent<UILabel>();
        // The template is hidden by zero scale rather than deactivated. Its Index label is set
        // just before each copy, so the copy carries that number.
        propertyItem.transform.localScale = UnityEngine.Vector3.zero;
        allBonusParent = rootTransform.FindChild("Record/Panel/GridTwo").gameObject;
        curBonusParent = rootTransform.FindChild("Record/Panel/GridThree").gameObject;
        #endregion
        #region 材料 按钮
        itemMaterial = new MaterialInfo(rootTransform.FindChild("Cost/Item"));
        moneyMaterial = new MaterialInfo(rootTransform.FindChild("Cost/Money"));

        improBtn = rootTransform.FindChild("Buttons/ImproveBtn").gameObject;
        UIEventListener.Get(improBtn).onClick = (_go) =>
        {
            // Both buttons funnel into SendImproMsg and differ only in the upgrade type byte.
            SendImproMsg((byte)Goods.EquipUpStarType.UPSTARTYPE_NORMAL);
        };
        improOneKeyBtn = rootTransform.FindChild("Buttons/ImproveOneKeyBtn").gameObject;
        UIEventListener.Get(improOneKeyBtn).onClick = (_go) =>
        {
            SendImproMsg((byte)Goods.EquipUpStarType.UPSTARTYPE_ONEKEY);
        };
        #endregion

        #region 两种显示类型的标题
        allBonusTitleLab = rootTransform.FindChild("Record/Title/LabelOne").GetComponent<UILabel>();
        curBonusTitleLab = rootTransform.FindChild("Record/Title/LabelTwo").GetComponent<UILabel>();

        UIEventListener.Get(allBonusTitleLab.gameObject).onClick = (_go) =>
        {
            ChangeShowBonusInfo(false);
        };
        UIEventListener.Get(curBonusTitleLab.gameObject).onClick = (_go) =>
        {
            ChangeShowBonusInfo(true);
        };

        // Starts with the current-totals grid shown. The calls that follow must keep their order:
        // InitPartInfo selects the first part, and that redraw loops over progressInfo, which
        // InitProgressInfo fills first.
        ChangeShowBonusInfo(true);
        #endregion

        //初始化强化进度
        InitProgressInfo();
        //初始化部件信息
        InitPartInfo();
        //刷新强化属性信息
        RefreshAllBonusInfo(true);
    }

    /// <summary>
    /// 初始化部件信息
    /// </summary>
    void InitPartInfo()
    {
        // Only the first slot that is actually created gets auto-selected.
        bool isFirst = true;

        UIScrollView scrollView = rootTransform.FindChild("Parts/ScrollView").GetComponent<UIScrollView>();
        UIEventListener.Get(rootTransform.FindChild("Parts/ArrowUp").gameObject).onClick = (_go) =>
        {
            // Each arrow scrolls 90 units; RestrictWithinBounds then pulls the list back inside
            // its bounds.
            scrollView.MoveRelative(new UnityEngine.Vector3(0, -90, 0));
            scrollView.RestrictWithinBounds(true);
        };
        UIEventListener.Get(rootTransform.FindChild("Parts/ArrowDown").gameObject).onClick = (_go) =>
        {
            scrollView.MoveRelative(new UnityEngine.Vector3(0, 90, 0));
            scrollView.RestrictWithinBounds(true);
        };

        UnityEngine.GameObject partsParent = rootTransform.FindChild("Parts/ScrollView/Grid").gameObject;
        UnityEngine.GameObject partsClone = partsParent.transform.FindChild("Clone").gameObject;
        UISprite partSprite = partsClone.GetComponent<UISprite>();
        // The template is active while it is copied, so copies start active; it is hidden again
        // after the loop.
        partsClone.SetActive(true);
        for (byte i = 0; i < partInfos.Length; i++)
        {
            // The sprite is set on the template before each copy, so copy i carries "equipback_" +
            // i.
            UIResourPath.SetAllSprite(ResourceType.Public, partSprite, "equipback_" + i);
            UnityEngine.GameObject partObj = NGUITools.AddChild(partsParent, partsClone);
            if (partObj != null)
            {
                partObj.name = i.ToString();
                partInfos[i] = new PartsInfo(i, partObj);
                Network.Messages.EquipUpStarInfo itemInfo = Singleton<EquipUpStarManager>.Instance.GetInfoByType(i);
                // A part with no server info is labelled with the level-0 config, if one exists.
                RefreshEquipPartLv(i, itemInfo != null ? itemInfo.m_level : 0);

                UIEventListener listener = UIEventListener.Get(partObj);
                listener.parameter = partInfos[i];
                // parameter carries the PartsInfo that OnClick_PartsInfo reads back from the
                // clicked object.
                listener.onClick += OnClick_PartsInfo;

                if(isFirst)
                {
                    OnClick_PartsInfo(partObj);
                    isFirst = false;
                }
            }
        }

        partsClone.SetActive(false);
    }

    void InitProgressInfo()
    {
        UnityEngine.Transform progressTrs = rootTransform.FindChild("States/Progress/Progress");
        progressVfxTrs = progressTrs;
        // Stops at the first missing name. With children "0", "1", "2" and "4", only three pips
        // are collected.
        for (int i = 0; ; i++)
        {
            UnityEngine.Transform trs = progressTrs.FindChild(i.ToString());
            if (trs != null)
                progressInfo.Add(trs.gameObject);
            else break;
        };
    }

    /// <summary>
    /// Replies without upgrade info are ignored. The level label and bonus lists update for any
    /// part; the detail panel updates only when the reply is for the selected part.
    /// </summary>
    public void EquipImproStartRes(Network.Messages.GS2U_EquipUpStarRes info)
    {
        if (info == null)
            return;

        if (info.m_equipUpStarInfo == null)
            return;

        RefreshEquipPartLv(info.m_equipUpStarInfo.m_pos, info.m_equipUpStarInfo.m_level);

        // With false, the bonus rows are found by level name, so this relies on the initial pass
        // having created one row for each level that has bonus text.
        RefreshAllBonusInfo(false);
        if (curPartInfo != null && info.m_equipUpStarInfo.m_pos == curPartInfo.part)
        {
            RefreshEquipInfo(info.m_equipUpStarInfo);
            // The old cached progress is compared before it is overwritten below. For example,
            // cached 2 and reply 3 plays the effect; a level-up that resets progress to 0 does
            // not.
            if (curPartInfo.progress < info.m_equipUpStarInfo.m_prog)
            {
                // Any exception from playing the effect is swallowed, so the cached progress is
                // still updated afterwards.
                try
                {
                    Singleton<UniScene.VFXManager>.Instance.PlayAt("ui/vfx_25_47", progressVfxTrs.position, UniScene.LayerUtils.UITop);
                }
                catch
                {
                }
            }
            curPartInfo.progress = info.m_equipUpStarInfo.m_prog;
        }
    }

    /// <summary>
    /// Clears the previous slot's flag, sets the new one and redraws. Clicking the same slot again
    /// just redraws it.
    /// </summary>
    void OnClick_PartsInfo(UnityEngine.GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener != null)
        {
            PartsInfo info = listener.parameter as PartsInfo;
            if (info != null)
            {
                if (curPartInfo != null)
                {
                    curPartInfo.selectObj.SetActive(false);
                }

                info.selectObj.SetActive(true);
                Network.Messages.EquipUpStarInfo itemInfo = Singleton<EquipUpStarManager>.Instance.GetInfoByType(info.part);
                curPartInfo = info;
                // When the manager has no info, the slot keeps its previously cached progress.
                curPartInfo.progress = itemInfo == null ? curPartInfo.progress : itemInfo.m_prog;
                RefreshEquipInfo(itemInfo);
            }
        }
    }

    /// <summary>
    /// The shortfall id is cleared before the null check. With null info the method returns there,
    /// leaving the earlier widgets unchanged.
    /// </summary>
    void RefreshEquipInfo(Network.Messages.EquipUpStarInfo info)
    {
        materialNoEnoughId = 0;
        if (info == null)
            return;

        // The previous equipment icon is destroyed before ItemSet.SetEquip builds a new one under
        // itemParent.
        if (itemObj != null)
            UnityEngine.Object.DestroyImmediate(itemObj);

        Database.Cfgequipstar curStarInfo = Database.Cfgequipstar.GetStarByLvAndPart(info.m_level, info.m_pos);
        Database.Cfgequipstar nextStarInfo = Database.Cfgequipstar.GetStarByLvAndPart(info.m_level + 1, info.m_pos);

        itemName.text = Goods.GoodsValue.GetEquipTypeName(info.m_pos) + Locale.TextManager.GetText_S(Locale.TextDef.improveStar);
        // "MAX" is shown whenever no config exists for that level; for the next level this marks
        // the top star.
        curLevel.text = curStarInfo == null ? "MAX" : curStarInfo.desc;
        nextLevel.text = nextStarInfo == null ? "MAX" : nextStarInfo.desc;

        Goods.EquipInfo equipInfo = Singleton<Goods.BackpackInfoManager>.Instance.GetGoodsByIndex(Goods.ContainerType.Item_Location_Dress, info.m_pos) as Goods.EquipInfo;
        itemObj = ItemSet.SetEquip(itemParent, equipInfo, false, false);
        UIResourPath.SetAllSprite(ResourceType.Public, itemBg, "equipback_" + info.m_pos);

        SetBaseProps(equipInfo, curStarInfo, nextStarInfo);

        if (curStarInfo != null)
        {
            for (int i = 0; i < progressInfo.Count; i++)
            {
                // Example: config progress 5 and server progress 2 shows pips 0–4, with sprites
                // enabled on pips 0 and 1 only.
                progressInfo[i].SetActive(curStarInfo.progress > i);
                progressInfo[i].GetComponent<UISprite>().enabled = info.m_prog > i;
            }

            // odd is a fraction truncated to a whole percent; for example, 0.355 shows "35%".
            successValue.text = (int)(curStarInfo.odd * 100) + "%";

            int bindMoneyId = ItemSet.GetWealthyItemId(WealthType.BindGold);
            moneyMaterial.SetMaterialInfo(bindMoneyId);
            itemMaterial.SetMaterialInfo(curStarInfo.cost_item);

            if (nextStarInfo != null)
            {
                // A true return from SetMaterial is treated as a shortfall. Bind gold is checked
                // first, so its id wins when both costs fall short.
                if (UILabelTool.SetMaterial(moneyMaterial.value, WealthType.BindGold, curStarInfo.cost_coin) && materialNoEnoughId == 0)
                {
                    materialNoEnoughId = bindMoneyId;
                }
                if (UILabelTool.SetMaterial(itemMaterial.value, curStarInfo.cost_item, curStarInfo.cost_num) && materialNoEnoughId == 0)
                {
                    materialNoEnoughId = curStarInfo.cost_item;
                }
            }
            else
            {
                // At the top star the costs are shown as zero. A true return is still recorded as
                // a shortfall.
                if (UILabelTool.SetMaterial(moneyMaterial.value, 0, 0) && materialNoEnoughId == 0)
                {
                    materialNoEnoughId = bindMoneyId;
                }
                if (UILabelTool.SetMaterial(itemMaterial.value, 0, 0) && materialNoEnoughId == 0)
                {
                    materialNoEnoughId = curStarInfo.cost_item;
                }
            }
        }
    }

    //设置装备基础属性
    void SetBaseProps(Goods.EquipInfo equipInfo, Database.Cfgequipstar curInfo, Database.Cfgequipstar nextInfo)
    {
        // Only entries with a non-zero key and value, of Prop type, and with a battle-prop config
        // become rows. These are filled from row 0 upward, and the remaining rows are hidden
        // afterwards.
        int propsIndex = 0;
        if (equipInfo != null && curInfo != null)
        {
            for (int i = 0; i < equipInfo.info.Count && propsIndex < propsInfo.Length; i++)
            {
                Goods.Info val = equipInfo.info[i];
                if (val != null && val.m_propKey != 0 && val.m_propValue != 0 && val.m_propType == (int)Goods.InfoType.Prop)
                {
                    Database.CfgbattlePropInfo propCfg = Database.CfgbattlePropInfo.Get(val.m_propKey);
                    if (propCfg != null)
                    {
                        PropsInfo p = propsIndex < propsInfo.Length ? propsInfo[propsIndex] : null;
                        if (p == null)
                        {
                            propsInfo[propsIndex] = p = new PropsInfo(NGUITools.AddChild(propsParent, propsCloneObj));
                            // The y offset uses the row index propsIndex, so rows stack without
                            // gaps in the layout.
                            p.obj.transform.localPosition = new UnityEngine.Vector3(0, -50 * propsIndex, 0);
                        }
                        p.obj.SetActive(true);
                        p.nameLab.text = propCfg.desc;
                        p.befValueLab.text = UIData.GetAttributrInfo(propCfg.display, val.m_propValue, val.m_calcType);
                        // Shows the current and next star ratio, formatted by the attribute's
                        // display type, for example "+( 5% → 8% )", or MAX at the top star.
                        p.afterValueLab.text = string.Format("+( {0} → {1} )", UIData.GetAttributrInfo(propCfg.display, curInfo.ratio, true), nextInfo == null ? "MAX" : UIData.GetAttributrInfo(propCfg.display, nextInfo.ratio, true));
                        propsIndex++;
                    }
                }
            }
        }

        for (int i = propsIndex; i < propsInfo.Length; i++)
        {
            if (propsInfo[i] != null)
                propsInfo[i].obj.SetActive(false);
        }
        // Resets the scroll after the row count may have changed.
        propertyView.ResetPosition();
    }

    /// <summary>
    /// Does nothing when the level has no config, or when the part is outside partInfos or its slot
    /// was never created.
    /// </summary>
    void RefreshEquipPartLv(int type, int lv)
    {
        Database.Cfgequipstar starInfo = Database.Cfgequipstar.GetStarByLvAndPart(lv, type);

        if (starInfo != null)
        {
            if (type < partInfos.Length)
            {
                if (partInfos[type] != null)
                    partInfos[type].levelLab.text = starInfo.desc;
            }
        }
    }

    /// <summary>
    /// Builds one row per star level listing that level's bonuses. Levels at or below GetStarMinLv
    /// are green; higher levels are grey. The levels at or below it are summed into a single
    /// current-totals row. posy is the running downward offset for rows in each grid.
    /// </summary>
    void RefreshAllBonusInfo(bool isInit)
    {
        int lowestLevel = Singleton<EquipUpStarManager>.Instance.GetStarMinLv();

        //累计强化
        float posy = 0;
        System.Collections.Generic.List<Database.TProperty> bonusInfo = new System.Collections.Generic.List<Database.TProperty>();
        Database.Cfgequipstar[] starCfg = Database.Cfgequipstar.GetAll();
        if (starCfg != null)
        {
            for (int i = 0; i < starCfg.Length; i++)
            {
                int lv = starCfg[i].level;
                // Besides returning the text, this adds the level's bonuses into bonusInfo when lv
                // is at or below lowestLevel.
                string bonusText = GetBonusProperty(lv, bonusInfo, lowestLevel);
                if (!string.IsNullOrEmpty(bonusText))
                {
                    if (isInit)
                    {
                        // On first build, a new row is added for each level with text. Later calls
                        // rewrite those same rows in place.
                        UpdateBonusProperty(AddBonusProperty(), lv, bonusText, lv > lowestLevel ? UnityEngine.Color.grey : UnityEngine.Color.green, false, ref posy);
                    }
                    else
                    {
                        UnityEngine.Transform trs = allBonusParent.transform.FindChild(lv.ToString());
                        UpdateBonusProperty(trs.gameObject, lv, bonusText, lv > lowestLevel ? UnityEngine.Color.grey : UnityEngine.Color.green, false, ref posy);
                    }
                }
            }
        }

        //当前强化属性
        posy = 0;
        System.Text.StringBuilder curStr = Common.StringUtils.newStringBuilder;
        for (int i = 0; i < bonusInfo.Count; i++)
        {
            Database.CfgbattlePropInfo cfg = Database.CfgbattlePropInfo.Get(bonusInfo[i].id);
            if (cfg != null)
            {
                curStr.Append(cfg.desc);
                curStr.AppendLine(SetLabel(null, bonusInfo[i].value, cfg.display));
            }
        }
        UnityEngine.GameObject curObj = null;
        // The totals row is created once and reused afterwards. Its index text is cleared before
        // copying, so it shows no number.
        if (curBonusParent.transform.childCount > 0)
        {
            curObj = curBonusParent.transform.GetChild(0).gameObject;
        }
        else
        {
            allBonusItemIndex.text = string.Empty;
            curObj = NGUITools.AddChild(curBonusParent, propertyItem);
        }
        UpdateBonusProperty(curObj, lowestLevel, curStr.ToString(), UnityEngine.Color.green, true, ref posy);
    }

    UnityEngine.GameObject AddBonusProperty()
    {
        // The number comes from the current child count: with 3 rows present, the new row is
        // labelled "4.".
        int index = allBonusParent.transform.childCount;
        allBonusItemIndex.text = string.Format("{0}.", index + 1);
        return NGUITools.AddChild(allBonusParent, propertyItem);
    }

    /// <summary>
    /// The text lists every bonus of that level, whatever the level. Accumulation into property
    /// only happens for levels at or below lowesLevel, merging by id. For example, attack 10 at
    /// level 1 and attack 15 at level 2, with lowest level 2, gives one entry of 25.
    /// </summary>
    string GetBonusProperty(int level, System.Collections.Generic.List<Database.TProperty> property, int lowesLevel)
    {
        System.Text.StringBuilder builder = Common.StringUtils.newStringBuilder;
        Database.Cfgequipstar cfg = Database.Cfgequipstar.Get(level);
        Database.TProperty[] bonusList = cfg == null ? null : cfg.improInfo;
        if (bonusList != null)
        {
            for (int i = 0; i < bonusList.Length; i++)
            {
                Database.CfgbattlePropInfo propCfg = Database.CfgbattlePropInfo.Get(bonusList[i].id);
                if (propCfg != null)
                {
                    builder.Append(propCfg.desc);
                    builder.AppendLine(SetLabel(null, bonusList[i].value, propCfg.display));
                }
                if (level <= lowesLevel)
                {
                    Database.TProperty tp = property.Find(t => t.id == bonusList[i].id);
                    if (tp == null)
                    {
                        // A fresh TProperty is added, so the later += changes the copy rather than
                        // the config's own entry.
                        tp = new Database.TProperty();
                        tp.id = bonusList[i].id;
                        tp.value = bonusList[i].value;
                        tp.calcType = bonusList[i].calcType;
                        property.Add(tp);
                    }
                    else
                    {
                        tp.value += bonusList[i].value;
                    }
                }
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Formats a value by display type and writes it to the label only when one is given.
    /// </summary>
    string SetLabel(UILabel label, float value, int type)
    {
        string attributeText = UIData.GetAttributrInfo(type, value, false);
        if (label != null)
        {
            label.text = attributeText;
        }
        return attributeText;
    }

    /// <summary>
    /// Places the row at -posy. The Property label sits 3 units below the Level label, and posy
    /// grows by both label heights. For example, heights 20 and 60 place the next row at -80. The
    /// row is named by level so that refreshes can find it.
    /// </summary>
    void UpdateBonusProperty(UnityEngine.GameObject go, int level, string text, UnityEngine.Color color, bool isAll, ref float posy)
    {
        go.transform.localPosition = new UnityEngine.Vector3(0, -posy, 0);
        UILabel label = go.transform.FindChild("Level").GetComponent<UILabel>();
        if (isAll)
        {
            label.transform.localPosition = new UnityEngine.Vector3(-20, 0, 0);
        }
        // isAll picks the totals caption and shifts the Level label 20 units left; otherwise the
        // per-level caption is used.
        label.text = isAll ? string.Format(Locale.TextManager.GetText_S(Locale.TextDef.equip_start_improProps), level) : string.Format(Locale.TextManager.GetText_S(Locale.TextDef.equip_start_improLv), level);
        posy += label.height;

        UnityEngine.Transform trs = go.transform.FindChild("Property");
        trs.localPosition = new UnityEngine.Vector3(trs.localPosition.x, -label.height - 3, 0);
        label = trs.GetComponent<UILabel>();
        label.text = text;
        posy += label.height;
        label.color = color;
        go.name = level.ToString();
        go.SetActive(true);
    }

    /// <summary>
    /// isAll shows the totals grid and highlights the second title in green; false shows the
    /// per-level grid and highlights the first title.
    /// </summary>
    void ChangeShowBonusInfo(bool isAll)
    {
        allBonusParent.SetActive(!isAll);
        curBonusParent.SetActive(isAll);
        allBonusTitleLab.color = isAll ? UnityEngine.Color.white : UnityEngine.Color.green;
        curBonusTitleLab.color = isAll ? UnityEngine.Color.green : UnityEngine.Color.white;
        dropView.ResetPosition();
    }

    /// <summary>
    /// Maps an upgrade result to a record line. Normal upgrades write a line per result, with a
    /// level-up line using the new level's description. One-key results write no line.
    /// </summary>
    void AddRecord(Network.Messages.GS2U_EquipUpStarRes info)
    {
        switch (info.m_type)
        {
            case (byte)Goods.EquipUpStarType.UPSTARTYPE_NORMAL:
                switch (info.m_res)
                {
                    case (byte)Goods.EquipUpStarResult.UPSTAR_RES_NOTENOUGH_ITEM:
                    case (byte)Goods.EquipUpStarResult.UPSTAR_RES_NOTENOUGH_MONEY:
                        AddRecord(Locale.TextManager.GetText_S(Locale.TextDef.upStar_NoMaterial));
                        break;
                    case (byte)Goods.EquipUpStarResult.UPSTAR_RES_SUCCESS_PROG:
                        AddRecord(Locale.TextManager.GetText_S(Locale.TextDef.upStar_AddProgress));
                        break;
                    case (byte)Goods.EquipUpStarResult.UPSTAR_RES_SUCCESS_LEVEL:
                        Database.Cfgequipstar cfg = Database.Cfgequipstar.GetStarByLvAndPart(info.m_equipUpStarInfo.m_level, info.m_equipUpStarInfo.m_pos);
                        if (cfg != null)
                            AddRecord(string.Format(Locale.TextManager.GetText_S(Locale.TextDef.upStar_AddLevel), cfg.desc));
                        break;
                    case (byte)Goods.EquipUpStarResult.UPSTAR_RES_FAILED:
                        AddRecord(Locale.TextManager.GetText_S(Locale.TextDef.upStar_Fail));
                        break;
                }
                break;
            case (byte)Goods.EquipUpStarType.UPSTARTYPE_ONEKEY:
                switch (info.m_res)
                {
                    case (byte)Goods.EquipUpStarResult.UPSTAR_RES_NOTENOUGH_ITEM:
                    case (byte)Goods.EquipUpStarResult.UPSTAR_RES_NOTENOUGH_MONEY:
                    case (byte)Goods.EquipUpStarResult.UPSTAR_RES_SUCCESS_PROG:
                    case (byte)Goods.EquipUpStarResult.UPSTAR_RES_FAILED:
                        break;
                    case (byte)Goods.EquipUpStarResult.UPSTAR_RES_SUCCESS_LEVEL:
                        Database.Cfgequipstar cfg = Database.Cfgequipstar.GetStarByLvAndPart(info.m_equipUpStarInfo.m_level, info.m_equipUpStarInfo.m_pos);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Builds the gold label, a colon, the amount and a comma. The item name and count follow only
    /// when itemNum is not negative and the item exists.
    /// </summary>
    string GetMaterialStr(uint coinNum, int itemId, int itemNum)
    {
        System.Text.StringBuilder builder = Common.StringUtils.newStringBuilder;
        if (coinNum >= 0)
        {
            builder.Append(Locale.TextManager.GetText_S(Locale.TextDef.role_gold));
            builder.Append(":");
            builder.Append(coinNum);
            builder.Append(",");
        }
        if (itemNum >= 0)
        {
            Database.Cfgitem cfg = Database.Cfgitem.GetFromDict(itemId);
            if (cfg != null)
            {
                builder.Append(cfg.name);
                builder.Append(":");
                builder.Append(itemNum);
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Empty text is ignored. When the content overflows the view, it is pinned to the bottom so
    /// the newest line shows; otherwise the view is dragged to the top.
    /// </summary>
    void AddRecord(string record)
    {
        if (!string.IsNullOrEmpty(record))
        {
            recordParent.SetActive(true);
            RecordInfo info = GetRecordInfo();
            info.lab.text = record;
            info.trs.localPosition = recordPos;
            recordPos.y -= info.lab.height + 10;

            if (dropView.shouldMoveVertically)
            {
                dropView.contentPivot = UIWidget.Pivot.BottomLeft;
                dropView.ResetPosition();
            }
            else
            {
                dropView.SetDragAmount(0, 0, false);
            }
        }
    }

    RecordInfo GetRecordInfo()
    {
        // The index wraps only when it is read. For example, the 16th record reuses slot 0 and
        // overwrites its text.
        recordIndex = recordIndex >= maxRecord ? 0 : recordIndex;
        RecordInfo info = recordInfos[recordIndex];
        if (info == null)
        {
            info = new RecordInfo(NGUITools.AddChild(recordParent, recordCloneObj));
            recordInfos[recordIndex] = info;
        }
        recordIndex++;
        return info;
    }

    /// <summary>
    /// Sends the request only when nothing is short and a part is selected. Otherwise it shows the
    /// no-material prompt and jumps to a source for materialNoEnoughId.
    /// </summary>
    void SendImproMsg(byte type)
    {
        if (materialNoEnoughId == 0 && curPartInfo != null)
        {
            Network.Messages.U2GS_EquipUpStar sendInfo = new Network.Messages.U2GS_EquipUpStar();
            sendInfo.m_pos = curPartInfo.part;
            sendInfo.m_type = type;
            Network.Networker.Instance.SendMessage(sendInfo);
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.upStar_NoMaterial), null, null, 0, MsgPriority.Low, true, true);
            ItemJumpPanel.ItemJump(materialNoEnoughId, Common.UIPanelName.ImprovePanel);
        }
    }
}
