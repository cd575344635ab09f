/*
 * Builds and lays out an NGUI tooltip for one equipment item: a header with icon, name, type,
 * level and lock mark, a scrolling list of attribute rows, the equip-force value, a price, up to
 * three action buttons and a background sized to fit. SetInfo drives a fixed order: the previous
 * cloned rows are destroyed, SetMes and SetAttribute append rows by cloning hidden template
 * objects, SetPanel clips the list and places the money and force rows, then SetButton and
 * SetBackground size the frame before TipsSet.SetPos places it. Every row helper reads the shared
 * running offset panelY for its y position and then advances it, while posy and topy carry
 * vertical positions from SetInfo through SetPanel, SetButton and SetBackground. When the item is
 * not in the player's worn container, a second tip for the worn item in the same slot can be
 * opened through BaseTips for comparison.
 */
using UnityEngine;
using System.Collections.Generic;
using Database;
using Goods;
using Common;
using Locale;
using UICommon;
using Network.Messages;

public class EquipTips : UIScene
{
    #region UI
    /// <summary>
    /// Gap added under the equip-force background when SetEquipForce grows the reserved height.
    /// </summary>
    [HideInInspector]
    const float space = 5f;

    /// <summary>
    /// Unique id of the equipment last shown; set in SetMes only when the model carries equipInfo.
    /// </summary>
    ulong m_uid;
    public ulong getUid { get { return m_uid; } }
    /// <summary> 是否锁定 </summary>
    bool isLock = false;
    /// <summary> 根据小面板动态变化的高度，背景的高度用 </summary>
    float posy = 0f;
    /// <summary> 面板高度 </summary>
    float panelY = 0f;
    /// <summary> 缩放 -- 计算Tips高度用 </summary>
    float size = 0f;
    /// <summary> 背景的顶端y坐标</summary>
    float topy = 0f;
    /// <summary> 背景宽度</summary>
    int backWidth = 0;
    /// <summary> 按钮高度 </summary>
    float buttonHeight = 0;
    /// <summary> 文字高度 </summary>
    float flontHeight;

    /// <summary>
    /// Root of every node found in OnUIResLoaded; TipsSet.SetPos moves this transform to place the
    /// tip on screen.
    /// </summary>
    Transform m_offset;
    Transform topTrans;

    GameObject m_picture;
    UISprite m_lockSign;
    UILabel m_name;
    UILabel m_type;
    UILabel m_level;
    UILabel m_timeDesc;
    /// <summary>
    /// The label colors from the prefab, saved so SetMes can restore them after a failed career or
    /// level check has turned the text red.
    /// </summary>
    Color m_typeColor;
    Color m_levelColor;

    /// <summary>
    /// Node whose CurLv label is filled with localized text in SetName.
    /// </summary>
    Transform m_improve;
    UILabel m_curImproLv;
    
    Transform m_moneyObj;
    UILabel m_moneyValue;
    UISprite m_moneySign;

    UISprite m_background;
    UISprite m_picBackground;
    Transform m_dragPanel;
    Transform m_panel;
    /// <summary>
    /// Parent under which all cloned attribute rows, headers and bonus rows are created.
    /// </summary>
    GameObject m_baseAttribute;
    /// <summary>
    /// Hidden template row; helpers set or clone it and place the copy under m_baseAttribute.
    /// </summary>
    GameObject m_baseInfo;
    UILabel m_baseInfoDesc;
    UILabel m_baseInfoValue;
    UISprite m_baseInfoSign;

    /// <summary>
    /// Hidden section-header template; m_pagePos keeps its prefab x and z so only y changes per
    /// clone.
    /// </summary>
    GameObject m_pageName;
    Vector3 m_pagePos = Vector3.zero;
    UILabel m_pageLabel;
    

    /// <summary>
    /// Right and left button columns; ShowBtnLeft makes exactly one of them visible.
    /// </summary>
    GameObject btnRight;
    GameObject btnLeft;
    Transform m_buttonOne;
    UILabel m_buttonOneText;
    Transform m_buttonTwo;
    UILabel m_buttonTwoText;
    Transform m_buttonOne_left;
    UILabel m_buttonOneText_left;
    Transform m_buttonTwo_left;
    UILabel m_buttonTwoText_left;

    Transform m_line;
    GameObject m_closeBtn;
    Transform m_changeInfo;
    UILabel m_defense;
    UILabel m_hurt;
    UILabel m_hpRes;
    Transform m_equipForce;
    /// <summary>
    /// Label of the Lock-type button, null until SetNormalBtn meets a Lock button; SetLock only
    /// updates it when set.
    /// </summary>
    UILabel m_lockBtnLab;
    UISprite m_panelBg;

    Transform m_buttonThree;
    Transform m_buttonThreeL;
    UILabel m_buttonThreeText;
    UILabel m_buttonThreeTextL;

    GameObject equipRefiningInfoObj;
    GameObject equipStarImproInfoObj;
    GameObject gemItemObj;
    /// <summary>
    /// Strip under the list that holds gem icons; SetInlayGemInfo turns it on, and its state
    /// changes the clip cap in SetPanel.
    /// </summary>
    GameObject m_downTrans;
    /// <summary>
    /// Level and quality of the shown item, read by SetBattleInfo to look up the wash value range
    /// of each attribute.
    /// </summary>
    int m_curLevel;
    int m_curQuality;
    /// <summary> 是否是装备 </summary>
    bool m_isEquip;
    /// <summary>
    /// Every object cloned for the current content; SetInfo destroys and clears them all before
    /// building the next tip, so rows never pile up between calls.
    /// </summary>
    List<GameObject> cloneObj = new List<GameObject>();

    /// <summary> 装备不能超过的范围</summary>
    int maxSlot = 340;
    /// <summary>
    /// Screen-height cap for the background; recomputed in SetBackground as screen height times the
    /// active UI scale. maxSlot is the clip height cap used in SetPanel.
    /// </summary>
    int maxHeight = ScreenTool.height;

    /// <summary>
    /// Caches every child node once the prefab is loaded and hides the templates so only their
    /// clones are ever visible.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        m_offset = rootGameObject.transform.FindChild("Anchor/Offset");
        topTrans = m_offset.FindChild("Top");
        m_picture = topTrans.FindChild("ItemPic").gameObject;
        m_lockSign = topTrans.FindChild("Lock").GetComponent<UISprite>();
        m_name = topTrans.FindChild("Name").GetComponent<UILabel>();
        m_type = topTrans.FindChild("Type").GetComponent<UILabel>();
        m_level = topTrans.FindChild("Level").GetComponent<UILabel>();
        m_typeColor = m_type.color;
        m_levelColor = m_level.color;
        m_timeDesc = topTrans.FindChild("Time").GetComponent<UILabel>();

        m_improve = m_offset.FindChild("ImproveLv");
        m_curImproLv = m_improve.FindChild("CurLv").GetComponent<UILabel>();
        
        m_background = m_offset.FindChild("Background").GetComponent<UISprite>();
        m_picBackground = m_background.transform.FindChild("PicBack").GetComponent<UISprite>();
        m_dragPanel = m_offset.FindChild("DragPanel");
        m_panel = m_offset.FindChild("Panel");

        m_downTrans = m_offset.FindChild("Down").gameObject;
        m_baseAttribute = m_panel.FindChild("Attribute").gameObject;
        m_baseInfo = m_baseAttribute.transform.FindChild("Info").gameObject;
        m_baseInfoDesc = m_baseInfo.GetComponent<UILabel>();
        m_baseInfoValue = m_baseInfo.transform.FindChild("Value").GetComponent<UILabel>();
        m_baseInfoSign = m_baseInfo.transform.FindChild("Sign").GetComponent<UISprite>();
        m_pageName = m_baseAttribute.transform.FindChild("PageName").gameObject;
        m_pageLabel = m_pageName.GetComponent<UILabel>();
        m_pagePos = m_pageName.transform.localPosition;

        btnRight = m_offset.FindChild("btnRight").gameObject;
        btnLeft = m_offset.FindChild("btnLeft").gameObject;
        m_buttonOne =m_offset.FindChild("btnRight/ButtonOne");
        m_buttonOneText = m_buttonOne.FindChild("Text").GetComponent<UILabel>();
        // These lookups use the same btnRight paths as the two above, so the _left fields hold the
        // same transforms as the right ones.
        m_buttonOne_left = m_offset.FindChild("btnRight/ButtonOne");
        m_buttonOneText_left = m_buttonOne_left.FindChild("Text").GetComponent<UILabel>();

        m_buttonTwo = m_offset.FindChild("btnRight/ButtonTwo");
        m_buttonTwoText = m_buttonTwo.FindChild("Text").GetComponent<UILabel>();
        m_buttonTwo_left = m_offset.FindChild("btnRight/ButtonTwo");
        m_buttonTwoText_left = m_buttonTwo_left.FindChild("Text").GetComponent<UILabel>();

        m_closeBtn = m_offset.FindChild("ButtonClose").gameObject;
        
        m_line = m_offset.FindChild("Line");

        m_equipForce = m_offset.FindChild("EquipForce");
        m_panelBg = m_offset.FindChild("EquipForce/BG").GetComponent<UISprite>();

        m_changeInfo = m_offset.FindChild("ChangeInfo");
        m_moneyObj = m_offset.FindChild("Money");
        m_moneyValue = m_offset.FindChild("Money/Value").GetComponent<UILabel>();
        m_moneySign = m_offset.FindChild("Money/Sign").GetComponent<UISprite>();

        m_defense = m_changeInfo.FindChild("Defense").GetComponent<UILabel>();
        m_hurt = m_changeInfo.FindChild("Hurt").GetComponent<UILabel>();
        m_hpRes = m_changeInfo.FindChild("HpRes").GetComponent<UILabel>();

        // Width of the picture background, reused as the width of the list clip region and the
        // drag collider.
        backWidth = m_picBackground.width;

        m_lockSign.enabled = false;
        m_dragPanel.gameObject.SetActive(false);
        m_baseInfoSign.gameObject.SetActive(false);
        m_baseInfo.SetActive(false);
        m_pageName.SetActive(false);

        m_buttonThree = m_offset.FindChild("btnRight/ButtonThree");
        m_buttonThreeL = m_offset.FindChild("btnLeft/ButtonThree");
        m_buttonThreeText = m_buttonThree.Find("Text").GetComponent<UILabel>();
        m_buttonThreeTextL = m_buttonThreeL.Find("Text").GetComponent<UILabel>();

        equipRefiningInfoObj = m_offset.FindChild("EquipForce/equipEquipRefiningInfo").gameObject;
        equipStarImproInfoObj = m_offset.FindChild("EquipForce/equipStarImproInfo").gameObject;
        gemItemObj = m_offset.FindChild("EquipForce/GemItem").gameObject;

        // size is the inverse of the active UI scale, so ScreenTool.height / size gives screen
        // height in UI units; for example, a scale of 0.8 gives size 1.25 and 1000 pixels become
        // 800 units.
        size = 1 / CommonHelper.UIHelps.activeScale;
        flontHeight = m_baseInfoDesc.height;
        // Button height plus a 10 unit margin.
        buttonHeight = m_buttonOne.GetComponent<UISprite>().height + 10.0f;           
    }
    /// <summary> 锁定 </summary>
    public void SetLock(bool isLock)
    {
        // Stores the state so SetNormalBtn can re-apply it when the Lock button label is attached
        // later.
        this.isLock = isLock;
        m_lockSign.enabled = isLock;
        if (m_lockBtnLab != null)
        {
            // The button names the action to take next, so a locked item shows the unlock text.
            m_lockBtnLab.text = isLock ? TextManager.GetText_S(TextDef.tips_unLock) : TextManager.GetText_S(TextDef.tips_lock);

        }

    }
    /// <summary> 设置Tips信息 </summary>
    public void SetInfo(EquipTipsModel m, ButtonInformation buttonOne, ButtonInformation buttonTwo, ButtonInformation buttonThree, bool closeAll, GameObject changePosObj = null, bool showStrenthBtn = true, bool isCompareOther = true)
    {
        // A click anywhere on the tip's root object closes all tips; only the close button follows
        // closeAll.
        UIEventListener.Get(base.gameObject).onClick = ((go) =>
        {
            OnClick_Close(true);
        });

        UIEventListener.Get(m_closeBtn).onClick = ((go) =>
        {
            OnClick_Close(closeAll);
        });

        // The gem strip starts hidden and is turned back on only by SetInlayGemInfo during this
        // build.
        m_downTrans.SetActive(false);

        // The close handlers above are already set before this check, so an empty model still
        // leaves the tip closable.
        if (m == null || m.equipInfo == null)
        {
            return;
        }

        //避免上次拖动后位置显示问题
        m_panel.GetComponent<UIScrollView>().ResetPosition();
        
        // DestroyImmediate removes the old clones at once, so child lookups and layout below see
        // only the new rows.
        for (int i = 0; i < cloneObj.Count; i++)
        {
            DestroyImmediate(cloneObj[i]);
        }
        cloneObj.Clear();

        // Layout restarts with an empty list; topy sits 5 units under the divider line and later
        // caps the list height.
        panelY = 0f;
        posy = m_line.localPosition.y;
        topy = posy - 5f;

        ButtonInformation temp;
        // With only the second button given, it moves into the first slot and the second becomes
        // null, so SetPanel and SetButton see a single button in slot one.
        if (buttonOne == null && buttonTwo != null)
        {
            temp = buttonOne;
            buttonOne = buttonTwo;
            buttonTwo = temp;
        }
          
        // Order matters: SetMes fills panelY, SetPanel reads it and sets posy, SetButton may lower
        // posy, and SetBackground sizes the frame from the final posy.
        SetMes(m);
        SetPanel(buttonOne, buttonTwo, m.equipInfo, m.itemPrice);
        SetButton(buttonOne, buttonTwo, buttonThree, showStrenthBtn);
        SetBackground();
        TipsSet.SetPos(m.clickObj, m_offset, m_background, changePosObj);

        // isOtter is true when the uid is not found among worn items, which also hides the IsDress
        // marker below.
        bool isOtter = false;
        if (m.equipInfo != null)
        {
            GoodsInfoBase goods = BackpackInfoManager.Instance.GetGoodsByUID(ContainerType.Item_Location_Dress, m.equipInfo.m_uid);
            isOtter = goods == null;
            if (goods == null && isCompareOther)
            {
                // Looks up the worn item in the slot given by this equipment's configured Type and
                // opens a tip for it anchored to this tip's TopLeft child.
                Cfgequipment defEquip = Cfgequipment.GetFromDict((int)m.equipInfo.m_id);
                if (defEquip != null)
                {
                    EquipInfo eq = BackpackInfoManager.Instance.GetGoodsByIndex(ContainerType.Item_Location_Dress, (byte)defEquip.Type) as EquipInfo;
                    BaseTips.Instance.EquipTipsPanelShow(eq, m_offset.FindChild("TopLeft").gameObject,null,null,null,true, null, true, base.gameObject);
                }
            }
        }

        topTrans.FindChild("IsDress").gameObject.SetActive(!isOtter);
    }

    /// <summary>
    /// Fills the caption labels of the type, level, price and improve rows with localized text.
    /// </summary>
    void SetName()
    {
        topTrans.FindChild("Type/Name").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.tips_type);
        topTrans.FindChild("Level/Name").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.A_11);
        m_panel.FindChild("Money/Name").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.tips_price);
        m_improve.FindChild("CurLv/Name").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.resource_improveLevel);
    }
    /// <summary> 设置物品基础信息 </summary>
    void SetMes(EquipTipsModel m)
    {
        // career stays true when there is no equipInfo, so the type label keeps its normal color.
        bool career = true;
        bool level = ItemCheck.CheckLevel(m.itemLevel);
        Color nameColor = GoodsValue.GetTipsNameColor(m.itemQuality);
        m_curLevel = m.itemLevel;
        m_curQuality = m.itemQuality;
        if (m.equipInfo != null)
        {
            // Worn items, and items flagged isOthers, get a slot background that reflects the star
            // and refining levels of that slot.
            if (BackpackInfoManager.Instance.GetContainerByUID(m.equipInfo.m_uid) == ContainerType.Item_Location_Dress
                || m.equipInfo.isOthers)
            {
                m_isEquip = true;
                int part = Cfgequipment.Get((int)m.equipInfo.m_id).Type;
                int refiningLv = 0;
                int starLv = 0;
                refiningLv = Singleton<EquipRefiningManager>.Instance.GetLevelByType(part);
                starLv = Singleton<EquipUpStarManager>.Instance.GetStarLvByType((byte)part);
                ItemSet.SetItemBg(m_picture, part, 0, starLv, refiningLv);
                // The equipment icon clone is tracked with the rows so the next SetInfo removes it
                // too.
                cloneObj.Add(ItemSet.SetEquip(m_picture, m.equipInfo, false, true));
            }
            else
            {
                cloneObj.Add(ItemSet.SetEquip(m_picture, m.equipInfo, false, true));
            }
            career = ItemCheck.CheckEquipCareer(m.itemClasee);
            SetLock(m.equipInfo.isLock);
            m_uid = m.equipInfo.m_uid;
        }

        // An empty name or type leaves the label text from the previous tip, while the colors
        // below are always reapplied.
        if (!string.IsNullOrEmpty(m.itemName))
        { m_name.text = m.itemName; }
        m_name.color = nameColor;

        if (!string.IsNullOrEmpty(m.itemType))
        { m_type.text = m.itemType; }
        if (!career)
        { m_type.color = Color.red; }
        else
        { m_type.color = m_typeColor; }

        m_level.text = m.itemLevel.ToString();
        m_timeDesc.text = m.timeDesc;
        if (!level)
        { m_level.color = Color.red; }
        else
        { m_level.color = m_levelColor; }

        //*** 装备简介 ***
        Transform m_decs = m_offset.FindChild("Desc");
        // A description of "0" is treated as no description; a shown one reserves its label height
        // plus 65 units before any attribute row.
        if (!string.IsNullOrEmpty(m.itemDesc) && m.itemDesc != "0")
        {
            m_decs.localScale = Vector3.one;
            UILabel m_dddd = m_decs.GetComponent<UILabel>();
            m_dddd.text = m.itemDesc;
            panelY += (m_dddd.height + 65);
        }
        else
        {
            m_decs.localScale = Vector3.zero;
        }
        SetAttribute(m);
    }
    /// <summary> 设置属性 </summary>
    void SetAttribute(EquipTipsModel m)
    {
        // Reads m.equipInfo without a null check; SetInfo has already returned when it is null.
        List<Info> info = m.itemInfo;
        Cfgequipment eqTable = Cfgequipment.Get((int)m.equipInfo.m_id);
        if (info != null)
        {
            byte propType = 0;
            int starLvTemp = 0;
            string tileNameTemp = null;
            for (int i = 0; i < info.Count; i++)
            {
                // A header is considered only when the property kind changes from the previous
                // row, so rows are expected to be grouped by kind.
                if (propType != info[i].m_propType)
                {
                    propType = info[i].m_propType;

                    string page = null;
                    bool isBase = false;
                    switch ((EquipmentDefine.EquipAttribute)(info[i].m_propType))
                    {
                        case EquipmentDefine.EquipAttribute.BaseAttribute:
                            page = TextManager.GetText_S(TextDef.tips_baseAttribute);
                            isBase = true;
                            break;
                        case EquipmentDefine.EquipAttribute.AddAttribute:
                        // These kinds share the same header text, so switching between them adds
                        // 20 units of spacing but no second header, because tileNameTemp matches.
                        case EquipmentDefine.EquipAttribute.NoRecastAttribute:
                        case EquipmentDefine.EquipAttribute.RecastAttribute:
                        case EquipmentDefine.EquipAttribute.EquipSkill:
                            panelY += 20;
                            page = TextManager.GetText_S(TextDef.randomattribute);
                            break;
                        default:
                            break;
                    }
                    if (page != tileNameTemp)
                    {
                        // The base header passes true, so its divider line stays hidden; the other
                        // headers show it.
                        SetPageName(page, isBase);
                        tileNameTemp = page;
                    }
                }
                // Kind 10 rows hold a skill id in m_propKey and show the skill text in yellow.
                if (info[i].m_propType == 10)
                {//装备技能
                    SetSkillInfo(info[i].m_propKey, Color.yellow);
                }//装备属性
                else
                {
                    float tempVal = -1f;
                    if (starLvTemp > 0 && info[i].m_propType == 1)
                    {
                        Cfgequipstar starTable = Cfgequipstar.GetStarByLvAndPart(starLvTemp, eqTable.Type);
                        if (starTable != null)
                        {
                            tempVal = info[i].m_propValue * starTable.ratio;
                        }
                    }
                    // Kind 3 rows are drawn in yellow, all others in white, unless SetBattleInfo
                    // recolors them.
                    SetBattleInfo(info[i].m_propKey, info[i].m_propType, info[i].m_propValue, info[i].m_calcType, info[i].m_propType == 3 ? Color.yellow : Color.white, tempVal, (int)m.equipInfo.m_id);
                }
            }
        }

        // A made item reserves Randomprop[1] rows of "???"; Randomprop must have exactly two
        // entries, for example {x, 3} gives three placeholder rows under a random-attribute
        // header.
        if (m.equipInfo.isMakeEquip)
        {//强造装备描述
            int count = 0;
            if (eqTable.Randomprop != null && eqTable.Randomprop.Length == 2)
                count = eqTable.Randomprop[1];
            if (count > 0)
            {
                panelY += 20;
                string pageName = TextManager.GetText_S(TextDef.randomattribute);
                SetPageName(pageName, false);
            }
            for (int i = 0; i < count; i++)
            {
                m_baseInfoDesc.color = Color.white;
                SetInfoValue("???", "???", Color.white, false);
            }
        }

        // Refining, star, gem and recast sections apply only to worn items or items flagged
        // isOthers, and each looks up data by the slot type.
        if (BackpackInfoManager.Instance.GetContainerByUID(m.equipInfo.m_uid) == ContainerType.Item_Location_Dress 
            || m.equipInfo.isOthers)
        {
            int part = eqTable.Type;
            SetEquipRefiningInfo(part);
            SetEquipStarImproInfo(part);
            SetInlayGemInfo(part);
            SetPropRecast(part);
        }
        SetTierBonus(m.classId, m.classCount);
        // The random-property count is wrapped in a one-element array for SetRandomProperty.
        SetRandomProperty(m.equipInfo == null ? null : new[] { m.equipInfo.m_randomPropsCount });
        // Bottom padding after the last row, included in the height SetPanel clips to.
        panelY += 5f;
    }

    /// <summary> 装备名匠属性 </summary>
    void SetEquipRefiningInfo(int part)
    {
        // Shown only when the refining menu is unlocked and the slot's refining level is above
        // zero.
        if (!MainMenuPanel.IsMenuActive(TMenuType.EquipRefining))
            return;
        int refiningLv = Singleton<EquipRefiningManager>.Instance.GetLevelByType(part);
        if (refiningLv == 0)
            return;
        // Bonus rows depend on the player's career from persisted role data as well as level and
        // slot.
        int career = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
        TProperty[] bonus = Singleton<EquipRefiningManager>.Instance.GetBonusInfoByType(refiningLv, career, part);
        if (bonus != null)
        {
            panelY += 20;
            SetPageName(TextManager.GetText_S(TextDef.tips_intenAttribute));
            for (int i = 0; i < bonus.Length; i++)
            {
                if (bonus[i] != null)
                {
                    CfgbattlePropInfo curAttr = CfgbattlePropInfo.Get(bonus[i].id);
                    // Each bonus row is a clone of the template placed at the running offset, with
                    // the offset then advanced by one row height plus 10.
                    GameObject attrItemObj = NGUITools.AddChild(m_baseAttribute, m_baseInfo);
                    cloneObj.Add(attrItemObj);
                    attrItemObj.SetActive(true);
                    attrItemObj.transform.localPosition = new Vector3(0, -panelY - 10f, 0f);
                    panelY += (m_baseInfoDesc.height + 10);
                    attrItemObj.GetComponent<UILabel>().color = Color.white;
                    attrItemObj.transform.FindChild("Value").GetComponent<UILabel>().color = Color.white;
                    attrItemObj.GetComponent<UILabel>().text = "[6fbf00]" + curAttr.desc + "[-]";
                    // Bonus values are truncated to whole numbers with an int cast, so 12.9 shows
                    // as +12.
                    attrItemObj.transform.FindChild("Value").GetComponent<UILabel>().text = "[6fbf00]+" + (int)bonus[i].value + "[-]";
                }
            }
        }
    }
    /// <summary> 装备升星属性 </summary>
    void SetEquipStarImproInfo(int part)
    {
        // Needs the star-up menu unlocked and a positive star level for the slot.
        if (!MainMenuPanel.IsMenuActive(TMenuType.EquipUpStar))
        {
            return;
        }
        int starLv = Singleton<EquipUpStarManager>.Instance.GetStarLvByType((byte)part);
        if (starLv <= 0)
        {
            return;
        }
        panelY += 20;
        SetPageName(TextManager.GetText_S(TextDef.tips_starAttribute));

        EquipInfo equipInfo = BackpackInfoManager.Instance.GetGoodsByIndex(ContainerType.Item_Location_Dress, (byte)part) as EquipInfo;
        // The star table is read at starTable.starProps below without a null check, so a star
        // level above zero relies on a matching table row.
        Cfgequipstar starTable = Cfgequipstar.GetStarByLvAndPart(starLv, part);


        TProperty[] bonusInfo = Singleton<EquipUpStarManager>.Instance.GetBonusInfoByType(starLv, part);
        if (bonusInfo != null && bonusInfo.Length > 0)
        {
            // Two rows are made, one naming the slot's base attributes and one its random
            // attributes, and both show the same value from bonusInfo[0].
            for (int i = 0; i < 2; i++)
            {
                GameObject attrItem = NGUITools.AddChild(m_baseAttribute, m_baseInfo);
                cloneObj.Add(attrItem);
                attrItem.SetActive(true);
                attrItem.transform.localPosition = new Vector3(0, -panelY - 10f, 0f);
                panelY += (m_baseInfoDesc.height + 10);
                attrItem.GetComponent<UILabel>().color = Color.white;
                attrItem.transform.FindChild("Value").GetComponent<UILabel>().color = Color.white;
                attrItem.GetComponent<UILabel>().text = "[6fbf00]" + GoodsValue.GetEquipTypeName(part) + (i == 0 ? TextManager.GetText_S(TextDef.tips_baseAttribute) : TextManager.GetText_S(TextDef.randomattribute)) + "[-]";
                // value1 is a fraction shown as a percent with one decimal; 0.125 becomes +12.5%.
                attrItem.transform.FindChild("Value").GetComponent<UILabel>().text = "[6fbf00]+" + (bonusInfo[0].value1 * 100f).ToString("0.0") + "%[-]";
            }
        }

        // Each starProps entry is read as [0] = battle property id and [2] = value, truncated to
        // int; entries whose id has no property info are skipped.
        float[][] starProps = starTable.starProps;
        for (int i = 0; i < starProps.Length; i++)
        {
            CfgbattlePropInfo attrInfo = CfgbattlePropInfo.Get((int)starProps[i][0]);
            if (attrInfo != null)
            {
                GameObject attrItem = NGUITools.AddChild(m_baseAttribute, m_baseInfo);
                cloneObj.Add(attrItem);
                attrItem.SetActive(true);
                attrItem.transform.localPosition = new Vector3(0, -panelY - 10f, 0f);
                panelY += (m_baseInfoDesc.height + 10);
                attrItem.GetComponent<UILabel>().color = Color.white;
                attrItem.transform.FindChild("Value").GetComponent<UILabel>().color = Color.white;
                attrItem.GetComponent<UILabel>().text = "[6fbf00]" + attrInfo.desc + "[-]";
                attrItem.transform.FindChild("Value").GetComponent<UILabel>().text = "[6fbf00]+" + (int)starProps[i][2] + "[-]";
            }
        }
    }
    /// <summary>设置宝石镶嵌属性</summary>
    void SetInlayGemInfo(int part)
    {
        if (!MainMenuPanel.IsMenuActive(TMenuType.EquipInlayGem))
        {
            return;
        }
        // A null gem list hides the strip and adds nothing; empty sockets, those with gem id 0,
        // are dropped next.
        InlayGemManager.GemInfo[] gemInfos = Singleton<InlayGemManager>.Instance.GetGemInfoList(part);
        if (gemInfos == null)
        {
            m_downTrans.SetActive(false);
            return;
        }

        List<InlayGemManager.GemInfo> gemInfoList = new List<InlayGemManager.GemInfo>();
        for (int i = 0; i < gemInfos.Length; i++)
        {
            if (gemInfos[i] != null && gemInfos[i].m_info.m_gemID != 0)
            {
                gemInfoList.Add(gemInfos[i]);
            }
        }
        if (gemInfoList.Count == 0)
        {
            return;
        }

        panelY += 20;
        SetPageName(TextManager.GetText_S(TextDef.tips_gemAttribute));

        string gemName = string.Empty;
        float gemValue = 0;
        int colorIndex = 0;
        Color color;
        List<Cfgitem> cfgItemList = new List<Cfgitem>();
        // Gems missing from the item config are skipped for both the text rows and the icon strip,
        // since both use cfgItemList.
        for (int j = 0; j < gemInfoList.Count; j++)
        {
            Cfgitem cfgItem = Cfgitem.GetFromDict(gemInfoList[j].m_info.m_gemID);
            if (cfgItem != null)
            {
                cfgItemList.Add(cfgItem);
                // The manager supplies the gem's property name, value and a color index; the row
                // color comes from the gem item's quality instead.
                Singleton<InlayGemManager>.Instance.Getproperty(gemInfoList[j].m_info.m_gemID, out gemName, out gemValue, out colorIndex);

                GameObject attrItem = NGUITools.AddChild(m_baseAttribute, m_baseInfo);
                cloneObj.Add(attrItem);
                attrItem.SetActive(true);
                attrItem.transform.localPosition = new Vector3(0, -panelY - 10f, 0f);
                panelY += (m_baseInfoDesc.height + 10);
                color = GoodsValue.GetColor(cfgItem.quality);
                attrItem.GetComponent<UILabel>().text = gemName;//name
                attrItem.GetComponent<UILabel>().color = color;
                attrItem.transform.FindChild("Value").GetComponent<UILabel>().text = "+" + gemValue.ToString("0");
                attrItem.transform.FindChild("Value").GetComponent<UILabel>().color = color;
                attrItem.transform.FindChild("Value2").GetComponent<UILabel>().text = cfgItem.name;
                attrItem.transform.FindChild("Value2").GetComponent<UILabel>().color = color;
                attrItem.transform.FindChild("Value2").GetComponent<UILabel>().gameObject.SetActive(true);
            }
        }
        // Reserves 70 units under the text rows for the icon strip turned on below.
        panelY += 70;


        //器灵宝石显示展开背景图
        m_downTrans.SetActive(true);
        // Icons sit 82 units apart starting at x = 50, so the third icon (k = 2) lands at 214.
        int offset = 82;
        for (int k = 0; k < cfgItemList.Count; k++)
        {
            GameObject gemItem = NGUITools.AddChild(m_downTrans, gemItemObj);
            cloneObj.Add(gemItem);
            gemItem.SetActive(true);
            gemItem.transform.localPosition = new Vector3(50 + offset * k, 10, 0);
            UISprite icon = gemItem.transform.FindChild("Icon").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Item, icon, cfgItemList[k].iconPath.ToString());
            UILabel lv = gemItem.transform.FindChild("level").GetComponent<UILabel>();
            lv.text = "lv." + cfgItemList[k].useParam3;
        }
    }
    /// <summary> 属性洗炼 </summary>
    void SetPropRecast(int part)
    {
        // Nothing is shown when the slot has no recast info or its m_recastVal is zero.
        RecastPosInfo info = Singleton<EquipRecastManager>.Instance.GetRecastInfo(part);

        if (info == null)
            return;
        if (info.m_recastVal == 0)
            return;

        panelY += 20;
        SetPageName(TextManager.GetText_S(TextDef.tips_recastAttribute));

        CfgbattlePropInfo curAttr = null;
        List<RecastPropInfo> recastInfo = info.m_recastInfo;

        for (int i = 0; i < recastInfo.Count; i++)
        {
            GameObject attrItemObj = NGUITools.AddChild(m_baseAttribute, m_baseInfo);
            cloneObj.Add(attrItemObj);
            attrItemObj.SetActive(true);
            attrItemObj.transform.localPosition = new Vector3(0, -panelY - 10f, 0f);
            panelY += (m_baseInfoDesc.height + 10);
            curAttr = CfgbattlePropInfo.Get((int)recastInfo[i].m_propIndex);
            float value = recastInfo[i].m_propValue;
            attrItemObj.GetComponent<UILabel>().text = curAttr != null ? curAttr.desc : "";
            attrItemObj.GetComponent<UILabel>().color = Color.white;
            attrItemObj.transform.FindChild("Value").GetComponent<UILabel>().text = "+" + value.ToString("0");
            attrItemObj.transform.FindChild("Value").GetComponent<UILabel>().color = Color.white;
            attrItemObj.transform.FindChild("Value2").GetComponent<UILabel>().text = "MAX";
            attrItemObj.transform.FindChild("Value2").GetComponent<UILabel>().color = Color.white;
            // The MAX tag appears once the value reaches its maximum, for example 50 against a max
            // of 50.
            attrItemObj.transform.FindChild("Value2").GetComponent<UILabel>().gameObject.SetActive(value >= recastInfo[i].m_propValMax ? true : false);
        }
        
        // A null extended list ends the method after the normal recast rows, with no second
        // header.
        List<RecastPropInfo> recastInfoExt = info.m_recastInfo_ext;
        if (recastInfoExt == null)
            return;
        panelY += 20;
        SetPageName(TextManager.GetText_S(TextDef.tips_recastonlyAttribute));
        int level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        int career = Cfgplayer_desc.GetBaseCareer(PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career));
        int idx;
        // The advance config is chosen by role level, base career and slot type plus one, and
        // gives a display mode for each of the first three extended rows.
        CfgequipRecastAdvance recast = Singleton<EquipRecastManager>.Instance.GetEquipRecastAdvance(level, career, part + 1, out idx);
        for (int i = 0; i < recastInfoExt.Count; i++)
        {
            GameObject attrItemObj = NGUITools.AddChild(m_baseAttribute, m_baseInfo);
            cloneObj.Add(attrItemObj);
            attrItemObj.SetActive(true);
            attrItemObj.transform.localPosition = new Vector3(0, -panelY - 10f, 0f);
            panelY += (m_baseInfoDesc.height + 10);
            curAttr = CfgbattlePropInfo.Get((int)recastInfoExt[i].m_propIndex);
            attrItemObj.GetComponent<UILabel>().text = curAttr != null ? curAttr.desc : "";
            attrItemObj.GetComponent<UILabel>().color = Color.white;
            float value = recastInfoExt[i].m_propValue;
            int dispalyMode = 0;
            // Rows past the third keep mode 0 and show as whole numbers.
            switch (i)
            {
                case 0:
                    dispalyMode = recast.displaymode_1;
                    break;
                case 1:
                    dispalyMode = recast.displaymode_2;
                    break;
                case 2:
                    dispalyMode = recast.displaymode_3;
                    break;
            }
            string valueText = "";
            // Mode 1 shows a percent with two decimals, so 0.05 becomes 5.00%; in both modes the
            // shown value is capped at m_propValMax.
            if (dispalyMode == 1)
                valueText = value >= recastInfoExt[i].m_propValMax ? recastInfoExt[i].m_propValMax.ToString("0.00%") : value.ToString("0.00%");
            else
                valueText = value >= recastInfoExt[i].m_propValMax ? recastInfoExt[i].m_propValMax.ToString("0") : value.ToString("0");
            attrItemObj.transform.FindChild("Value").GetComponent<UILabel>().text = "+" + valueText;
            attrItemObj.transform.FindChild("Value").GetComponent<UILabel>().color = Color.white;
            attrItemObj.transform.FindChild("Value2").GetComponent<UILabel>().text = "MAX";
            attrItemObj.transform.FindChild("Value2").GetComponent<UILabel>().color = Color.white;
            attrItemObj.transform.FindChild("Value2").GetComponent<UILabel>().gameObject.SetActive(value >= recastInfoExt[i].m_propValMax ? true : false);
        }
    }

    /// <summary> 设置明星 </summary>
    void SetStar(int lv, UISprite[] stars)
    {
        int tier = (lv - 1) / 5;
        string starSprite = "SmallStar_" + tier;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].spriteName = "PetStar_Base";
        }

        int max = 0;
        if (lv % 5 == 0 && lv != 0)
        {
            max = 5;
        }
        else
        {
            max = lv % 5;
        }
        for (int i = 0; i < max; i++)
        {
            stars[i].spriteName = starSprite;
        }
    }

    /// <summary>
    /// Adds one row with the skill description and no value; id 0 or an unknown skill adds nothing.
    /// </summary>
    void SetSkillInfo(int skillId, Color color)
    {
        if (skillId == 0)
        { return; }

        Cfgskill skill = Cfgskill.Get(skillId);
        if (skill != null)
        {
            // Passes the skill text through SkillPanelLogic.ReplaceString before showing it.
            string desc = SkillPanelLogic.ReplaceString(skill.SkillInfo);
            string value = null;
            SetInfoValue(desc, value, color, false);
        }
    }
    /// <summary>战斗属性</summary>
    void SetBattleInfo(int key, byte type, float value, bool calc, Color color, float partValue = -1, int equipID = 0)
    {
        if (key == 0)
        { return; }
        CfgbattlePropInfo info = CfgbattlePropInfo.Get(key);
        if (info != null)
        {
            string propName = info.desc;
            // Properties tied to another career are grayed, although the wash grading below can
            // still recolor them.
            if (info.Propclass != 0 && info.Propclass != ItemCheck.GetCareer)
            {
                color = Color.gray;
            }
            string description = value.ToString("0");
            switch (type)
            {
                case 1:
                    break;
                case 10:
                    break;
                default:
                    Cfgequipment equip = Cfgequipment.Get(equipID);
                    if (equip != null)
                    {
                        CfgequipWash equipWash = Singleton<EquipSmeltManager>.Instance.GetEquipPropInfo(m_curLevel, m_curQuality, key);
                        if (equipWash != null)
                        {
                            // The value's share of the wash maximum picks the color: value 90 with
                            // valueUp 100 gives 0.9 and color 4, 60 gives 0.6 and color 3, 40
                            // gives color 2, and anything under 0.33 gives color 1.
                            float up = value / equipWash.valueUp;
                            if (up >= 0.88)
                            {
                                color = GoodsValue.GetColor(4);
                            }
                            else if(up >= 0.57)
                            {
                                color = GoodsValue.GetColor(3);
                            }
                            else if (up >= 0.33)
                            {
                                color = GoodsValue.GetColor(2);
                            }
                            else
                            {
                                color = GoodsValue.GetColor(1);
                            }
                            // Appends the possible range, for example "90  [20～100]".
                            description += "  [" + equipWash.valueDown.ToString("0") + "～" + equipWash.valueUp.ToString("0") + "]";
                            m_baseInfoDesc.color = color;
                        }
                    }
                    break;
            }
            SetInfoValue(propName, description, color, type == 4);
        }
    }

    /// <summary>
    /// Adds the set-bonus section: a header, a title with pieces owned out of the Count of the last
    /// tier, then each tier with its stat and skill lines.
    /// </summary>
    void SetTierBonus(int classId, int classCount)
    {
        if (classId == 0)
        {
            return;
        }

        List<CfgTierBonus> tierBonus = CfgTierBonus.GetTierBonusList(classId);
        if (tierBonus == null || tierBonus.Count == 0)
        {
            return;
        }

        string tileNameTop = TextManager.GetText_S(TextDef.tips_suitAttribute);
        SetPageName(tileNameTop);
        // With three pieces owned and a last tier needing five, the title reads "Name(3/5)".
        tileNameTop = string.Format("{0}({1}/{2})", tierBonus[0].TierName, classCount, tierBonus[tierBonus.Count - 1].Count);

        SetInfoValue(tileNameTop, null, Color.green, false);
        for (int i = 0;  i < tierBonus.Count; i++)
        {
            Color color = new Color(0.5f, 0.5f, 0.5f);
            // A tier is green once the owned count reaches its piece count and gray otherwise;
            // zero stat keys or skill ids are skipped by the callees.
            if (classCount >= tierBonus[i].Count)
            {
                color = Color.green;
            }
            SetBonusName(tierBonus[i].Count, color);
            bool isMuti = tierBonus[i].MulityOrPlus1 == 0;
            bool isMuti2 = tierBonus[i].MulityOrPlus2 == 0;
            bool isMuti3 = tierBonus[i].MulityOrPlus3 == 0;
	        bool isMuti4 = tierBonus[i].MulityOrPlus4 == 0;
	        // Kind 0 goes to the default branch of SetBattleInfo, which can add a wash range and
	        // color when data exists for this equipment id.
	        SetBattleInfo(tierBonus[i].PropType1, 0, tierBonus[i].Value1, isMuti, color);
            SetBattleInfo(tierBonus[i].PropType2, 0, tierBonus[i].Value2, isMuti2, color);
            SetBattleInfo(tierBonus[i].PropType3, 0, tierBonus[i].Value3, isMuti3, color);
            SetBattleInfo(tierBonus[i].PropType4, 0, tierBonus[i].Value4, isMuti4, color);
            SetSkillInfo(tierBonus[i].Skill1, color);
            SetSkillInfo(tierBonus[i].Skill2, color);
            SetSkillInfo(tierBonus[i].Skill3, color);
	        SetSkillInfo(tierBonus[i].Skill4, color);
        }
    }

    /// <summary>
    /// Adds one green prompt row per random property, numbered from 1; only the first array element
    /// is read.
    /// </summary>
    void SetRandomProperty(int[] propertyCount)
    {
        if (propertyCount == null || propertyCount.Length <= 0)
        {
            return;
        }
        for(int i = 0; i < propertyCount[0]; i++)
        {

            string format = TextManager.GetText_S(TextDef.common_random_prompt);
            SetInfoValue(string.Format(format, i + 1), string.Empty, Color.green, false);
        }
    }

    /// <summary>
    /// Adds a tier caption built from the localized suit text and the piece count.
    /// </summary>
    void SetBonusName(int count, Color color)
    {
        string name = string.Format(TextManager.GetText_S(TextDef.tips_suitDesc), count);
        string value = null;
        SetInfoValue(name, value, color, false);
	}
    /// <summary> 设置小标题 </summary>
    void SetPageName(string name,bool notShowLine=false)
    {
        m_pageLabel.text = name;

        GameObject pageobj = NGUITools.AddChild(m_baseAttribute, m_pageName);
        cloneObj.Add(pageobj);

        pageobj.SetActive(true);
        if (!notShowLine)
            pageobj.transform.FindChild("Line").gameObject.SetActive(true);
        // Headers sit at the current offset and push later rows down by the label's font size.
        m_pagePos.y = -panelY;
        pageobj.transform.localPosition = m_pagePos;
        panelY += m_pageLabel.fontSize;
    }
    /// <summary> 设置属性 </summary>
    void SetInfoValue(string desc, string value, Color color, bool isRecast)
    {
        m_baseInfoDesc.text = desc;
        m_baseInfoValue.text = value;

        m_baseInfoDesc.color = color;
        m_baseInfoValue.color = color;
        
        GameObject attrItemObj = NGUITools.AddChild(m_baseAttribute, m_baseInfo);
        cloneObj.Add(attrItemObj);
        attrItemObj.SetActive(true);
        // Rows sit 10 units below the offset and take their label height plus 10, so a 24 unit
        // label uses 34 units.
        attrItemObj.transform.localPosition = new Vector3(0, -panelY-10f, 0f);
        panelY += (m_baseInfoDesc.height+10);
    }

    /// <summary> 设置小面板位置，大小，价格 </summary>
    void SetPanel(ButtonInformation btnOne, ButtonInformation btnTwo, EquipInfo equip, int price)
    {
        m_moneyValue.text = price.ToString();
        float equipForceHeight = 15.0f;
        // equipForceHeight starts at 15 and grows by the force background height plus space; a 40
        // unit background gives 60.
        SetEquipForce(equip.equipForce, ref equipForceHeight);

        m_panel.localPosition = new Vector3(0, -275, 0f);
        UIPanel panel = m_panel.GetComponent<UIPanel>();
        m_dragPanel.gameObject.SetActive(false);

        // When the list is taller than the screen minus the force area, panelY is cut to fit and
        // the drag panel is shown so the rest can be scrolled.
        if (btnOne == null && btnTwo == null)
        {
            if (panelY > (ScreenTool.height / size + topy - equipForceHeight))
            {
                panelY = ScreenTool.height / size - equipForceHeight + topy;
                m_dragPanel.gameObject.SetActive(true);
            }
        }
        else
        {
            if (panelY > (ScreenTool.height / size + topy - equipForceHeight))
            {
                panelY = ScreenTool.height / size - equipForceHeight + topy;
                m_dragPanel.gameObject.SetActive(true);
            }
        }

        float regionHeight = 0;
        // Worn items may clip up to maxSlot + 80 units when the gem strip is hidden, and maxSlot
        // when it is shown; other items stop at maxSlot. For a 500 unit list of a worn item with
        // no gems, 420 units stay visible, centered 210 units down.
        if (m_isEquip)
        { regionHeight = Mathf.Min(panelY, m_downTrans.activeSelf ? maxSlot : maxSlot + 80); }
        else
        { regionHeight = Mathf.Min(panelY, maxSlot); }

        panel.baseClipRegion = new Vector4(0, -regionHeight / 2, backWidth, regionHeight);
        // The drag collider spans the full, uncapped list height so dragging works over the whole
        // content.
        BoxCollider box = m_dragPanel.GetComponent<BoxCollider>();
        box.size = new Vector3(backWidth, panelY, 0f);
        box.center = new Vector3(0f, -panelY, 0f);

        // The money row sits under the list, offset by topy, the force area and half a text line.
        m_moneyObj.localPosition = new Vector3(0f, -(panelY - topy - 15 + equipForceHeight - flontHeight / 2), 0f);

        Vector3 equipForcePos = m_equipForce.localPosition;
        equipForcePos.y = -(panelY - topy - 10 + (equipForceHeight - flontHeight) / 2);
        // posy becomes the bottom of the force row, one text line under its center, and later sets
        // the background height.
        posy = equipForcePos.y - (equipForceHeight - flontHeight) / 2 - flontHeight;

        m_panelBg.height = Mathf.FloorToInt(panelY + m_panelBg.transform.localPosition.y - 50);
        UIScrollView view = panel.transform.GetComponent<UIScrollView>();
        // Reset after the new clip region so the scroll view starts at the top of the content.
        view.ResetPosition();
    }

    /// <summary> 设置货币图标 </summary>
    void SetMoneyIcon(WealthType type, UISprite sprite)
    {
        switch (type)
        {
            case WealthType.Gold:
                sprite.spriteName = "Money";
                break;
            case WealthType.BindGold:
                sprite.spriteName = "GoldLock";
                break;
            case WealthType.Diamond:
                sprite.spriteName = "Diamond";
                break;
            case WealthType.BindDiamond:
                sprite.spriteName = "Diamond_lock";
                break;
            case WealthType.Prestige:
                break;
            case WealthType.Honor:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Draws the force value in white and adds the force background height plus the spacing gap to
    /// the caller's height.
    /// </summary>
    void SetEquipForce(int value, ref float height)
    {
        UIArrayTexture viewForce = m_equipForce.FindChild("Force").GetComponent<UIArrayTexture>();
        viewForce.SetStrContent(Color.white, value.ToString());
        height += m_equipForce.FindChild("Bg").GetComponent<UISprite>().height + space;
    }

    #endregion

    #region 锻造单件装备提示信息

    /// <summary>
    /// Shows a value as green with a plus sign when above 0.0001, red when below -0.0001, and white
    /// "0%" in between, so 0.00005 shows as 0%. Only positive or negative infinity reaches the 100%
    /// branches.
    /// </summary>
    public static void SetColor(UILabel label, float value)
    {
        Color color = Color.green;
        if(value>=0.0001)
        {
            if (value > float.MaxValue)
            {
                label.text = "100%";
            }
            else
            {
                label.text = "+" + UIData.GetAttributrInfo((int)RolebaseAttribute.HP, value, false);
            }

        }
        else if(value <= -0.0001)
        {
            color = Color.red;
            if (value < float.MinValue)
            {
                label.text = "-100%";
            }
            else
            {
                label.text = UIData.GetAttributrInfo((int)RolebaseAttribute.HP, value, false);
            }
        }
        else
        {
            color = Color.white;
            label.text = "0%";
        }
        label.color = color;
    }

    #endregion

    #region 按钮
    /// <summary>
    /// With no first or second button every button is hidden and posy drops 5 more units, which
    /// adds to the background height.
    /// </summary>
    void SetButton(ButtonInformation buttonOne, ButtonInformation buttonTwo, ButtonInformation buttonThree, bool showStrenthBtn = true)
    {
        if (buttonOne == null && buttonTwo == null)
        {
            m_buttonOne.gameObject.SetActive(false);
            m_buttonTwo.gameObject.SetActive(false);
            m_buttonOne_left.gameObject.SetActive(false);
            m_buttonTwo_left.gameObject.SetActive(false);
            m_buttonThree.gameObject.SetActive(false);
            m_buttonThreeL.gameObject.SetActive(false);
            posy -= 5f;
            return;
        }

        if (buttonOne != null)
        {
            m_buttonOne_left.gameObject.SetActive(true);
            m_buttonOne.gameObject.SetActive(true);
            SetNormalBtn(buttonOne, m_buttonOne, m_buttonOneText);
            SetNormalBtn(buttonOne, m_buttonOne_left, m_buttonOneText_left);
        }
        else
        {
            m_buttonOne.gameObject.SetActive(false);
            m_buttonOne_left.gameObject.SetActive(false);
        }

        if (buttonTwo != null)
        {
            // The second button shows only when the caller allows it and the refining menu is
            // unlocked, but its handlers are set either way.
            m_buttonTwo.gameObject.SetActive(showStrenthBtn && MainMenuPanel.IsMenuActive(TMenuType.EquipRefining));
            m_buttonTwo_left.gameObject.SetActive(showStrenthBtn && MainMenuPanel.IsMenuActive(TMenuType.EquipRefining));
            SetNormalBtn(buttonTwo, m_buttonTwo, m_buttonTwoText);
            SetNormalBtn(buttonTwo, m_buttonTwo_left, m_buttonTwoText_left);
        }
        else
        {
            m_buttonTwo.gameObject.SetActive(false);
            m_buttonTwo_left.gameObject.SetActive(false);
        }

        if (buttonThree != null)
        {
            m_buttonThree.gameObject.SetActive(true);
            m_buttonThreeL.gameObject.SetActive(true);
            // Only the btnRight copy of the third button gets text and handlers; the btnLeft copy
            // is just switched on.
            SetNormalBtn(buttonThree, m_buttonThree, m_buttonThreeText);
            return;
        }
        m_buttonThree.gameObject.SetActive(false);
        m_buttonThreeL.gameObject.SetActive(false);
    }

    void SetNormalBtn(ButtonInformation btnInfo, Transform btnTrs, UILabel name)
    {
        UIEventListener.VoidDelegate func = null;

        // This sets the caller's handlers. For non-lock buttons the listener is then replaced by
        // the close action below, so the action has to run through UIButton.onClick.
        UIEventListener.Get(btnTrs.gameObject).onClick = btnInfo.buttonDelegate;
        EventDelegate.Set(btnTrs.GetComponent<UIButton>().onClick, btnInfo.buttonFunc);
        // Lock buttons keep the caller's click listener and get their label from the lock state,
        // not from buttonName.
        if (btnInfo.type == UICommon.UIButtonType.Lock)
        {
            m_lockBtnLab = name;
            SetLock(isLock);
            return;
        }
        name.text = btnInfo.buttonName;
        if (func == null)
        {
            func = ((go) =>
            {
                OnClick_Close(true);
            });
        }
        // Non-lock buttons close every tip on click; their own action still runs through the
        // UIButton.onClick set above.
        UIEventListener.Get(btnTrs.gameObject).onClick = func;
    }
    
    #endregion

    #region Tips背景
    /// <summary>
    /// Sizes the background from posy, so it must run after SetPanel and SetButton; posy of -600
    /// gives a height of 580, capped at the screen height in UI units.
    /// </summary>
    void SetBackground()
    {
        maxHeight = (int)(ScreenTool.height / size);
        int height = 0;
        if (m_isEquip)
        {
            height = -(int)posy - 20;
        }
        else
        {
            height = -(int)posy - 20;
        }
        if(height > (ScreenTool.height / size))
        {
            height = (int)(ScreenTool.height / size);
        }

        if (height > maxHeight)
        {
            height = maxHeight;
        }
       
        m_background.height = height;
        m_picBackground.height = height;

        // The right button column aligns with the background bottom, raised by half a grid cell
        // when it has children.
        float height2 = m_background.transform.localPosition.y - (height - btnRight.GetComponent<UIGrid>().cellHeight * (btnRight.transform.childCount > 0 ? 0.5f : 0));
        btnRight.transform.localPosition = new Vector3(btnRight.transform.localPosition.x, height2, 0);

        // The click collider matches the picture background and is centered half its height down,
        // since the background grows downward.
        BoxCollider box = m_picBackground.transform.GetComponent<BoxCollider>();
        box.center = new Vector3(0f, -height / 2f, 0f);
        box.size = new Vector3(m_picBackground.width, m_picBackground.height, 0f);
    }
    #endregion

    #region 事件处理
    /// <summary>
    /// true closes every open tip through BaseTips; false closes only this scene.
    /// </summary>
    void OnClick_Close(bool isAll)
    {
        if (isAll)
        {
            BaseTips.Instance.CloseAllTips(ItemType.Count);
        }
        else
        {
            UIManager.Instance.CloseScene(this);
        }
    }
    #endregion

    #region 外部方法调整Tips信息
    /// <summary>
    /// Shows one button column and hides the other.
    /// </summary>
    public void ShowBtnLeft(bool isShowLeft)
    {
        btnLeft.SetActive(isShowLeft);
        btnRight.SetActive(!isShowLeft);
    }
    #endregion
}
