/*
 * Hosts a tabbed panel whose three tabs each attach their sub-panel component the first time they
 * are selected. OnUIResLoaded caches child objects and subscribes to single-goods updates.
 * OpenByType must run next: it sets contentTrs, which the tab handlers use, decides which tabs are
 * visible, and selects the requested tab. Goods updates in containers 6 and 3 are forwarded to the
 * replace sub-panel, and upgrade results reach the upgrade sub-panel through EquipImproStart.
 * OnPreDestroy closes all tips and removes the goods subscription.
 */
using UnityEngine;
using Common;
using System;
using Network.Messages;
using Goods;

public class ImprovePanel : UIScene {
    private Transform offset;
    private Transform contentTrs;

    private GameObject m_closeBtn;
    private GameObject m_helpBtn;
    private GameObject m_equipRefiningPanel;
    private GameObject m_equipReplacePanel;

    public EquipRefiningPanel equipRefining;
    private EquipReplace equipReplace;
    private EquipStartImpro equipStartImpro;

    protected override void OnUIResLoaded()
    {
        offset = rootGameObject.transform.FindChild("Anchor/Offset");
        m_equipRefiningPanel = offset.FindChild("SwitchPackage/EquipmentRefining").gameObject;
        m_equipReplacePanel = offset.FindChild("SwitchPackage/ReplaceAttribute").gameObject;
        m_closeBtn = offset.FindChild("CloseButton").gameObject;
        m_helpBtn = offset.FindChild("HelpButton").gameObject;

        UIEventListener.Get(m_closeBtn).onClick += OnClick_Close;
        GetBroadcast();
    }

    private void GetBroadcast()
    {
        // Paired with the removal in OnPreDestroy. Without that removal, the static signal would
        // keep calling this panel's handler after the panel is destroyed.
        Game.Sig.goods.slot_GoodsUpdateOne += OnGoodsUpdateOne;
    }
    protected override void OnPreDestroy() 
    {
        Singleton<UICommon.BaseTips>.Instance.CloseAllTips(ItemType.Count); //关闭所有tips
        Game.Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
    }

    private void SetName() //儿童节特殊，把顶部三个按钮写死名字
    {
        offset.FindChild("SwitchButton/GemAttribute/Name").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.resource_gemAttribute);  //宝石铭刻
        offset.FindChild("SwitchButton/ImproveEquip/Name").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.resource_equipImprove); //装备提升
        offset.FindChild("SwitchButton/JewelryMaking/Name").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.resource_jewelryMaking); //珠宝制作
    }

    private void OnClick_Close(GameObject go)
    {
        UIManager.Instance.CloseScene(this);
    }

    private void OnGoodsUpdateOne(byte bagType, byte sortId)
    {
        if (bagType == 6 || bagType == 3)
        {
            GoodsInfoBase item = BackpackInfoManager.Instance.GetGoodsByIndex((ContainerType)bagType, sortId);
            // The cast yields null when the item is not an EquipInfo, and that null is still
            // passed on.
            EquipInfo equipInfo = item as EquipInfo;
            // Updates are ignored until the replace tab has been opened once, which creates
            // equipReplace.
            if (equipReplace != null)
            {
                equipReplace.UpDateEquipInfo(equipInfo);
            }
        }
    }

    //------------------------------------------------------------------------------------
    public void EquipImproStart(GS2U_EquipUpStarRes info)
    {
        // Results that arrive before the upgrade tab has been opened are dropped.
        if(equipStartImpro != null)
        {
            equipStartImpro.EquipImproStartRes(info);
        }
    }

    //------------------------------------------------------------------------------------
    public void OpenByType(int type)
    {
        //标签-宝石铭刻
        var group = offset.FindChild("SwitchButton");
        contentTrs = offset.FindChild("SwitchPackage");
        GameObject equipmentRefining = group.FindChild("EquipmentRefining").gameObject;
        // This is a plain assignment, not +=, so calling OpenByType again replaces the handlers
        // instead of stacking them.
        UIEventListener.Get(equipmentRefining).onClick = this.OnClick_EquipmentRefining;
        //标签-替换属性
        GameObject replaceAttribute = group.FindChild("ReplaceAttribute").gameObject;
        replaceAttribute.gameObject.SetActive(MainMenuPanel.IsMenuActive(TMenuType.EquipReplace));
        UIEventListener.Get(replaceAttribute).onClick = this.OnClick_ReplaceAttribute;
        //标签-装备升星
        bool switchPanelSwitch = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(GameSettingData.GameSettingEnum.GemMergeSwitch_1673640);
        GameObject improveEquip = group.FindChild("ImproveEquip").gameObject;
        // The upgrade tab is shown only when both the server setting and the menu are active.
        improveEquip.SetActive(switchPanelSwitch && MainMenuPanel.IsMenuActive(TMenuType.EquipUpStar));
        UIEventListener.Get(improveEquip).onClick = this.OnClick_ImproveEquip;
        UIGrid grid = group.GetComponent<UIGrid>();
        // Requests a relayout, because showing or hiding tabs changes what the grid contains.
        if (grid) grid.repositionNow = true;//重新排序
        //自动选择
        switch(type)
        {
            // 0 selects the first tab, 1 the upgrade tab and 2 the replace tab; other values
            // select nothing. Each case sets the toggle, then calls the handler directly with
            // null, which only creates the sub-panel component.
            case 0:
                if (equipmentRefining.activeSelf)
                {
                    equipmentRefining.GetComponent<UIToggle>().SetValue(true);
                    OnClick_EquipmentRefining(null);
                }
                break;
            case 1:
                if (switchPanelSwitch && improveEquip.activeSelf)
                {
                    improveEquip.GetComponent<UIToggle>().SetValue(true);
                    OnClick_ImproveEquip(null);
                }
                break;
            case 2:
                if (replaceAttribute.activeSelf)
                {
                    replaceAttribute.GetComponent<UIToggle>().SetValue(true);
                    OnClick_ReplaceAttribute(null);
                }
                break;
        }
    }
    /// <summary>
    /// 宝石铭刻
    /// </summary>
    /// <param name="go"></param> 
    private void OnClick_EquipmentRefining(GameObject go)
    {
        
        // RequireComponent runs only on the first selection; later clicks reuse the cached
        // component.
        if (equipRefining == null) equipRefining = contentTrs.FindChild("EquipmentRefining").gameObject.RequireComponent<EquipRefiningPanel>();
    }
    /// <summary>
    /// 装备提升
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_ImproveEquip(GameObject go)
    {
        if (equipStartImpro == null) equipStartImpro = contentTrs.FindChild("ImproveEquip").gameObject.RequireComponent<EquipStartImpro>();
    }
    /// <summary>
    /// 替换属性
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_ReplaceAttribute(GameObject go)
    {
        if (equipReplace == null) equipReplace = contentTrs.FindChild("ReplaceAttribute").gameObject.RequireComponent<EquipReplace>();
    }
}
