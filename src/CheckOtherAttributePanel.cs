/*
 * Shows another player's profile from the role info held by CheckOtherManager: name, ID, level,
 * kill value, total force, a list of extended battle attributes, the equipped items and a
 * rotatable 3D model. ComponentStart is the entry point; it returns early when there is no role
 * info, otherwise it caches the UI children and then runs InitData, InitRole and InitEquip, all of
 * which read the cached roleInfo. LoadExtendAttributes fills roleProps, which later steps read for
 * max HP and combined values. The model is built half a second later through a posted call,
 * updated in OnUpdate and destroyed in OnPreDestroy.
 */
using GameDefine;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Locale;
using Network.Messages;
using Goods;
using EquipmentDefine;


public class CheckOtherAttributePanel : UIScene
{
    private const float m_attributeExtendX = 472;
    private const float m_attributeExtendStartY = -61.4f;
    private const int m_attributeExtendHeigth = 38;
    private UILabel m_roleName;
    private UILabel m_roleID;
    private UILabel m_roleLevel;
    private UILabel m_roleComat;
    private UISprite m_roleCarrerIcon;
    private UITexture m_Killtexture;
    private UITexture m_RoleTexture;
    private UILabel m_KillCount;
    private Transform m_draggle;
    /// <summary>
    /// Texture path loaded asynchronously by InitBgPic into the Attribute_Content/BG texture.
    /// </summary>
    private const string bgPath = "Textures/UI/playerback";
    private bool Click_Panel_Mark = false;
    private int m_hp;
    private int m_maxHp;
    private Transform m_attributeExtendContent;
    private Color killValueRed = Color.red;
    private Color killValueNormal = new Color32(253, 245, 234, 255);
    /// <summary>
    /// Read from the evil_threshold global setting in ComponentStart.
    /// </summary>
    private int redNameValue;
    private ItemStorage roleEquip;
    private GameObject roleEquipParent;
    private BackpackInfo backpackInfo;
    /// <summary>
    /// Equipment slot clicked last; OnClick_Cur hides its SelectBg before highlighting the new
    /// slot.
    /// </summary>
    private GameObject clickObj;
    /// <summary>
    /// Snapshot of the viewed role taken from CheckOtherManager in ComponentStart; the Init steps
    /// and ResetTotalForce read it without a null check, so they rely on ComponentStart's early
    /// return.
    /// </summary>
    private GS2U_LookRPInfo_Result roleInfo;
    private UIArrayTexture m_totalForce;
    private Transform m_playerRole;
    private GameObject m_playerWhirl;
    private PlayerSkinUI roleSkinUi;
    /// <summary>
    /// Scale passed to SetModelParent for the role model.
    /// </summary>
    int m_modelScale = 400;
    /// <summary>
    /// Property ID to value for the shown extended attributes, with keys from 135 upward; rebuilt
    /// by LoadExtendAttributes.
    /// </summary>
    private Dictionary<int, float> roleProps = new Dictionary<int, float>();

    /// <summary>
    /// Loads a texture asynchronously and assigns it when both the target and the result exist;
    /// otherwise the result goes to TextureLoader.UnloadTexture instead of being kept.
    /// </summary>
    private void _LoadTexture(UITexture bgTexture, string path)
    {
        TextureLoader.AsyncLoadTexture(path, (retObject) =>
        {
            Texture2D retTexture = retObject as Texture2D;
            if (bgTexture != null && retTexture != null)
            {
                bgTexture.mainTexture = retTexture;
            }
            else
            {
                TextureLoader.UnloadTexture(ref retTexture);
            }
        }, AsyncLoadResFlag.Panel_Common_Bg);
    }

    /// <summary>
    /// 加载所有的背景图片
    /// </summary>
    private void InitBgPic()
    {
        // The panel is captured in a local so the callback can check it and drop the reference
        // once the load completes.
        CheckOtherAttributePanel tPanel = this;
        TextureLoader.AsyncLoadTexture(bgPath, (retObject) =>
        {
            Texture2D retTexture = retObject as Texture2D;
            {
                if (tPanel != null)
                {
                    UITexture Ret_bgBord = gameObject.transform.FindChild("Attribute_Content/BG").GetComponent<UITexture>();

                    if (Ret_bgBord != null && retTexture != null)
                    {
                        Ret_bgBord.mainTexture = retTexture;
                    }

                    // The loaded texture is recorded in the inherited m_dynaUsedTextures list.
                    m_dynaUsedTextures.Add(retTexture);
                }
                else
                {
                    TextureLoader.UnloadTexture(ref retTexture);
                }
                tPanel = null;
            }
        }, AsyncLoadResFlag.Panel_Common_Bg);
    }

    public void ComponentStart()
    {
        // With no role info nothing is initialised, so every later step can assume roleInfo is
        // set.
        roleInfo = Singleton<CheckOtherManager>.Instance.roleInfo;
        if (roleInfo == null)
        {
            return;
        }
        redNameValue = Database.Cfgglobalsetup.GetInt("evil_threshold");
        InitBgPic();
        Transform Ret_equipContent = NGUITools.FindChild(transform, "Attribute_Content");
        roleEquipParent = Ret_equipContent.FindChild("RoleEquipment/Equipment").gameObject;


        // ItemStorage is added to the equipment parent if it lacks one, before InitEquip creates
        // slots under it.
        NGUITools.AddMissingComponent<ItemStorage>(roleEquipParent);

        Transform Ret_baseAttribute = NGUITools.FindChild(Ret_equipContent, "prop/Base_Attribute");
        m_attributeExtendContent = NGUITools.FindChild(Ret_equipContent, "AttributeInfo/List");

        Transform Ret_roleMessage = NGUITools.FindChild(Ret_equipContent, "RoleMessage");
        m_roleName = NGUITools.FindChildComponent<UILabel>(Ret_roleMessage, "Role_Name/Label");
        m_roleID = NGUITools.FindChildComponent<UILabel>(Ret_roleMessage, "Role_Name/RoleID");
        m_roleLevel = NGUITools.FindChildComponent<UILabel>(Ret_roleMessage, "Role_Level/Label");
        m_roleCarrerIcon = NGUITools.FindChildComponent<UISprite>(Ret_roleMessage, "Role_Name/Bg/Bg");
        m_Killtexture = NGUITools.FindChildComponent<UITexture>(Ret_equipContent, "BG/Kill");
        m_RoleTexture = NGUITools.FindChildComponent<UITexture>(Ret_equipContent, "BG/Texture");
        m_KillCount = NGUITools.FindChildComponent<UILabel>(Ret_equipContent, "killValue/value");
        m_draggle = NGUITools.FindChild(Ret_equipContent, "Draggle Content");
        m_totalForce = gameObject.transform.FindChild("Attribute_Content/Total_Force/Value/Bg/Label").GetComponent<UIArrayTexture>();
        // The lookups above must come before these calls: InitData writes the labels, and both
        // InitData and InitRole call ResetTotalForce on m_totalForce.
        InitData();
        InitRole();
        InitEquip();
    }

    private void InitEquip()
    {
        // The number of slots comes from the local dress container, while the items come from the
        // viewed role's equipment lists.
        backpackInfo = Singleton<BackpackInfoManager>.Instance.GetBackpackInfoByType(Goods.ContainerType.Item_Location_Dress);
        if (backpackInfo == null)
        {
            return;
        }
        int refLevel = 0;
        int starLevel = 0;
        EquipItemInfo data = null;
        GameObject equipObj = null;
        // Each index is used both as the slot number and, cast to EquipmentType, as the part; for
        // example, slot 3 gets the refine level, star level and item of part 3.
        for (byte i = 0; i < backpackInfo.m_allCount; ++i)
        {
            refLevel = Singleton<CheckOtherManager>.Instance.GetRefiningLvByPart(i, roleInfo.m_equipRefines);
            starLevel = Singleton<CheckOtherManager>.Instance.GetStarLvByPart(i, roleInfo.m_equipStar);
            equipObj = ItemSet.SetItemBg(roleEquipParent, i, refLevel, starLevel, 0, null);
            // Naming the slot after its index lets OnClick_Cur read it back with Convert.ToByte.
            equipObj.name = Convert.ToString(i);
            UIEventListener.Get(equipObj).onClick += OnClick_Cur;
            data = Singleton<CheckOtherManager>.Instance.GetEquipByPart((EquipmentType)i, roleInfo.m_equips);
            // Empty parts keep the bare slot background and get no data, so clicking them only
            // moves the highlight.
            if (data != null)
            {
                EquipInfo equip = new EquipInfo();
                equip.m_id = data.m_itemID;
                equip.m_uid = data.m_itemUID;
                equip.m_quality = data.m_quality;
                equip.isBind = data.m_isBind;
                equip.isLock = data.m_isLocked;
                equip.endTime = data.m_expiredTime;
                equip.info = new List<Info>();
                equip.isOthers = true;

                // Each network property becomes an Info entry; with null m_equipProps the item
                // keeps an empty info list.
                Info equipProp = null;
                if (data.m_equipProps != null)
                {
                    for (int j = 0, max = data.m_equipProps.Count; j < max; ++j)
                    {
                        equipProp = new Info();
                        equipProp.m_affixId = data.m_equipProps[j].m_propAffix;
                        equipProp.m_calcType = data.m_equipProps[j].m_calcType;
                        equipProp.m_propKey = data.m_equipProps[j].m_propKey;
                        equipProp.m_propType = data.m_equipProps[j].m_propType;
                        equipProp.m_propValue = data.m_equipProps[j].m_propValue;
                        equip.info.Add(equipProp);
                    }
                }

                // Force is computed only after the info list is complete, because GetEquipForce
                // receives the whole EquipInfo.
                equip.equipForce = (int)ForceCalculator.GetEquipForce(equip);
                ItemSet.SetEquip(equipObj, equip, false, true);
                // The EquipInfo is stored on the slot so that OnClick_Cur can pass it to the tips
                // panel.
                Common.UICustomDataHolder.Get(equipObj).data = equip;
            }
        }
    }
    private void OnClick_Cur(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        EventSound.play(EventSound.TEvent.ItemSelect);

        Transform relObejTrans = go.transform;
        // Only one slot is highlighted at a time: the previous selection's SelectBg is hidden
        // before the new one is shown.
        if (clickObj != null)
        {
            clickObj.transform.FindChild("SelectBg").gameObject.SetActive(false);
        }
        relObejTrans.transform.FindChild("SelectBg").gameObject.SetActive(true);
        clickObj = go;
        byte relIndex = Convert.ToByte(go.name);
        // Slots with no stored data cast to null here and show no tips.
        GoodsInfoBase goodsInfo = Common.UICustomDataHolder.Get(go).data as GoodsInfoBase;

        if (goodsInfo != null)
        {
            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(goodsInfo, go, null, null, null, true, false);
        }
    }
    //加载角色
    void InitRole()
    {
        ResetTotalForce();

        if (m_playerRole == null)
        {
            m_playerRole = gameObject.transform.FindChild("Attribute_Content/Player/Role");
        }
        if (m_playerWhirl == null)
        {
            m_playerWhirl = gameObject.transform.FindChild("Attribute_Content/Player/Whirl").gameObject;
        }
        // If the role container already has children, the model was built earlier, so the drag
        // hook and the delayed AddRole are skipped.
        if (m_playerRole.childCount > 0)
        {
            return;
        }
        UIEventListener.Get(m_playerWhirl).onDrag += OnDrag_whirl;
        System.Action action = () =>
        {
            AddRole();
        };
        // AddRole runs after a 0.5 second delay and does nothing if CheckOtherPanel can no longer
        // be found.
        Common.Root.PostCall(action, 0.5f);
    }
    private void OnDrag_whirl(GameObject go, Vector2 m)
    {
        // Drags on the whirl area are forwarded only once AddRole has created the skin.
        if (roleSkinUi != null)
        {
            roleSkinUi.OnDrag_Role(null, m);
        }
    }
    /// <summary>
    /// 增加角色
    /// </summary>
    void AddRole()
    {
        //角色增加
        CheckOtherPanel panel = Common.UIManager.Instance.FindUISceneByType<CheckOtherPanel>();
        if (panel == null)
            return;
        int career = roleInfo.m_career;
        int race = roleInfo.m_race;
        int sex = roleInfo.m_sex;
        int head = roleInfo.m_head;

        // The viewed role's weapon and breastplate item IDs are passed to the skin constructor
        // along with its race, sex, career, head and wing level.
        int wComponent = Singleton<CheckOtherManager>.Instance.GetEquipIDByPart(EquipmentType.Weapon, roleInfo.m_equips);
        int cComponent = Singleton<CheckOtherManager>.Instance.GetEquipIDByPart(EquipmentType.Breastplate, roleInfo.m_equips);
        int wingLevel = roleInfo.m_wingLevel;
        roleSkinUi = new PlayerSkinUI(race, sex, career, head, wComponent, cComponent, wingLevel, 15, "");
        // Parenting and fashion are applied only when the skin was created; the model sits under
        // m_playerRole with rotation (10, 180, 0) and scale m_modelScale.
        if (roleSkinUi.skin != null)
        {
            roleSkinUi.SetModelParent(m_playerRole.gameObject, m_playerWhirl, new Vector3(10f, 180, 0), m_modelScale);
            roleSkinUi.SetFashion(roleInfo.m_fashionList);
        }
    }

    /// <summary>
    /// roleSkinUi is nulled after Destroy, so OnUpdate and drag forwarding stop using it.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (roleSkinUi != null)
        {
            roleSkinUi.Destroy();
            roleSkinUi = null;
        }
    }

    public override void OnUpdate()
    {
        if (roleSkinUi != null)
        {
            roleSkinUi.Update();
        }
    }

    private void InitData()
    {
        // LoadExtendAttributes must run first, because InitLoadAttributeData reads max HP from
        // roleProps[135].
        LoadExtendAttributes();
        int career = roleInfo.m_career;
        m_roleName.text = roleInfo.m_roleName;
        // The displayed ID is the short form produced by FriendsManager.getShortUID.
        m_roleID.text = FriendsManager.getShortUID((long)roleInfo.m_roleID).ToString();

        // CombineLevel, reached later in this method through InitLoadAttributeData, overwrites
        // this text with the level followed by the level suffix.
        m_roleLevel.text = Locale.TextManager.GetText_S(Locale.TextDef.A_11) + roleInfo.m_level;
        _LoadTexture(m_RoleTexture, "Textures/UI/Base_Bg_8");
        _LoadTexture(m_Killtexture, "Textures/UI/Base_Bg_5");
        m_KillCount.text = roleInfo.m_playerKillValue.ToString();
        InitLoadAttributeData();
        FillArtFontLabel();
    }
    /// <summary>
    /// 读取扩展属性
    /// </summary>
    private void LoadExtendAttributes()
    {
        Database.CfgbattlePropInfo battleData = null;
        // roleProps is cleared first so that repeated calls do not hit duplicate keys in
        // Dictionary.Add.
        roleProps.Clear();
        List<Database.CfgbattlePropInfo> battlePropList = new List<Database.CfgbattlePropInfo>();
        int career = roleInfo.m_career;
        // With no property values, the dictionary stays empty and no attribute rows are created.
        if (roleInfo.m_propValues == null)
        {
            return;
        }
        //属性ID从135开始   拿到全部数据
        for (int i = 135; i < 135 + roleInfo.m_propValues.Count; ++i)
        {
            // The value index is the ID minus 135: with 3 values, IDs 135, 136 and 137 map to
            // m_propValues[0], [1] and [2]. IDs with no config row, or that fail IsBattleShow, get
            // neither a row nor a roleProps entry.
            battleData = Database.CfgbattlePropInfo.Get(i);
            if (battleData != null && IsBattleShow(battleData, career))
            {
                battlePropList.Add(battleData);
                int valueIndex = i - 135;
                if (roleInfo.m_propValues.Count > valueIndex)
                {
                    roleProps.Add(i, roleInfo.m_propValues[valueIndex]);
                }
            }
        }
        // Rows are created in ascending ID order, the order of the loop above, and k is passed as
        // each row's index.
        for (int k = 0; k < battlePropList.Count; ++k)
        {
            Database.CfgbattlePropInfo battlePropInfo = battlePropList[k];
            LoadExtendAttributeItem(battlePropInfo, roleProps, k, k == battlePropList.Count - 1);
        }

        // The grid is repositioned once, after all rows have been added.
        m_attributeExtendContent.GetComponent<UIGrid>().Reposition();
    }

    private void LoadExtendAttributeItem(Database.CfgbattlePropInfo infoItem, Dictionary<int, float> props, int index, bool isLastOne)
    {
        if (infoItem == null || props == null)
        {
            return;
        }
        GameObject attributeItem = null;
        // Each row is a copy of the list's child named Item, renamed to the property ID and
        // re-parented under the list at unit scale.
        GameObject orginalBsaeAttribute = m_attributeExtendContent.FindChild("Item").gameObject;
        if (orginalBsaeAttribute != null)
        {
            attributeItem = GameObject.Instantiate(orginalBsaeAttribute) as GameObject;
            Transform itemTran = attributeItem.transform;
            attributeItem.name = infoItem.propertyId.ToString();
            itemTran.parent = m_attributeExtendContent;
            itemTran.localScale = Vector3.one;
            UISprite iconTex = itemTran.Find("Icon").GetComponent<UISprite>();
            iconTex.spriteName = "Attribute_" + infoItem.propertyId;
            // When the atlas has a sprite named Attribute_<id>, the icon takes that sprite's
            // native size; otherwise it keeps the template size.
            UISpriteData sData = iconTex.GetAtlasSprite();
            if (sData != null)
            {
                iconTex.width = sData.width;
                iconTex.height = sData.height;
            }
            GameObject iconObj = NGUITools.FindChild(itemTran, "Icon").gameObject;
            // The property ID is stored on the icon object for any handler that reads it back.
            Common.UICustomDataHolder.Get(iconObj).data = infoItem.propertyId;

            UILabel valueName = NGUITools.FindChildComponent<UILabel>(itemTran, "Value");
            // The value label keeps the template text when props has no value for this ID.
            if (props.ContainsKey(infoItem.propertyId))
            {
                valueName.text = CalculationBattleValue(infoItem, props[infoItem.propertyId], props);
            }
            UILabel attName = NGUITools.FindChildComponent<UILabel>(itemTran, "Name");
            attName.text = infoItem.desc;
            itemTran.gameObject.SetActive(true);
        }
    }

    private string CalculationLifeRecovery(Dictionary<int, float> props)
    {
        // Property 147 is shown as the sum of 147, 20 and 135. Because only IDs 135 and up are
        // loaded into roleProps, key 20 counts as 0 when it is not present.
        if (props != null && props.ContainsKey(147) && props.ContainsKey(135))
        {
            // For example, 147 = 5, 20 absent and 135 = 1000 give 1005, formatted with display
            // type 0; without both 147 and 135 the text is empty.
            return UIData.GetAttributrInfo(0, (props[147] + (props.ContainsKey(20) ? props[20] : 0f)) + props[135]);
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Comparison that orders config rows by ascending sequence and returns 0 for equal sequences.
    /// </summary>
    private int SortBattlePropInfo(Database.CfgbattlePropInfo a, Database.CfgbattlePropInfo b)
    {
        if (a.sequence < b.sequence)
        {
            return -1;
        }
        else if (a.sequence > b.sequence)
        {
            return 1;
        }
        return 0;
    }

    private void FillArtFontLabel()
    {
        Transform Ret_equipContent = NGUITools.FindChild(transform, "Attribute_Content");
        Transform Ret_baseAttribute = NGUITools.FindChild(Ret_equipContent, "prop/Base_Attribute");
        // Refreshes the total force display from roleInfo.m_roleForce.
        ResetTotalForce();
    }

    private void InitLoadAttributeData()
    {
        if (roleInfo != null)
        {
            // Max HP is the value of property 135, or 0 when that property was not shown and so
            // not loaded.
            m_maxHp = roleProps.ContainsKey(135) ? (int)roleProps[135] : 0;
            CombineLevel();
        }
    }

    //显示
    private void OnClick_KillValue(GameObject go)
    {
        // ShowDescible does nothing when either text is empty.
        ShowDescible(TextManager.GetText_S(TextDef.attribute_KillValue_show), TextManager.GetText_S(TextDef.ui_shanu));
    }

    private void CombineLevel()
    {
        if (roleInfo != null)
        {
            m_roleLevel.text = roleInfo.m_level.ToString() + TextManager.GetText_S(TextDef.level);
        }
    }

    private void ResetTotalForce()
    {
        // The force value is drawn in white through UIArrayTexture.
        m_totalForce.SetStrContent(roleInfo.m_roleForce.ToString(), Color.white, 'Q');
    }



    //属性在战斗界面不显示返回true
    private bool IsBattleShow(Database.CfgbattlePropInfo value, int career)
    {
        // A row counts as shown when its RolePanelShow flag is 0 and its Propclass is 0 or equals
        // the viewed role's career; a null row is never shown.
        bool isShown = false;
        if (value != null && value.RolePanelShow == 0)
        {
            if (value.Propclass == 0 || value.Propclass == career)
            {
                isShown = true;
            }
        }
        return isShown;
    }

    /// <summary>
    /// 格式化数值...
    /// </summary>
    /// <param name="info"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    private string CalculationBattleValue(Database.CfgbattlePropInfo info, float value, Dictionary<int, float> props)
    {
        string valueText = string.Empty;
        if (info != null)
        {
            // Property 147 is combined from several properties, so it takes the whole dictionary;
            // every other property formats its own value by the row's display type.
            if (info.propertyId == 147)
            {
                valueText = CalculationLifeRecovery(props);
            }
            else
            {
                valueText = UIData.GetAttributrInfo(info.display, value);
            }
        }
        return valueText;
    }

    /// <summary>
    /// 显示描述
    /// </summary>
    /// <param name="title"></param>
    /// <param name="tipValue"></param>
    private void ShowDescible(string title, string tipValue)
    {
        if (string.IsNullOrEmpty(tipValue) || string.IsNullOrEmpty(title))
            return;
        DescribeTips describeTips = Singleton<SinglePanelMgr>.Instance.GetDescribeTips();
        if (describeTips != null)
        {
            // Title and tip are joined with a full-width colon, as in "A：B".
            System.Text.StringBuilder sb = Common.StringUtils.newStringBuilder;
            sb.Append(title);
            sb.Append("：");
            sb.Append(tipValue);
            describeTips.SetText(sb.ToString());
        }
    }

    /// <summary>
    /// 合并
    /// </summary>
    private void CombineHp()
    {
        // HP is clamped to the range 0 to m_maxHp; at 0 it is raised to 1 when the local player
        // exists and is not dead, so m_hp -5 with a living local player becomes 1.
        if (m_hp > m_maxHp)
        {
            m_hp = m_maxHp;
        }
        else if (m_hp <= 0)
        {
            m_hp = 0;
            PelnoTra.Scene activeScene = WorldState.activeScene;
            if (activeScene != null)
            {
                PelnoTra.LocalPlayer localPlayer = activeScene.GetLocalPlayer();
                if (localPlayer != null)
                {
                    if (!localPlayer.IsDead())
                    {
                        m_hp = 1;
                    }
                }
            }
        }
        System.Text.StringBuilder sb = Common.StringUtils.newStringBuilder;
        sb.Append(m_hp.ToString());
        sb.Append("/");
        sb.Append(m_maxHp.ToString());
    }
}
