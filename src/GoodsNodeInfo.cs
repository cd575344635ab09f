/*
 * Fills one goods slot in the UI. UpdateData reads the goods from this GameObject's
 * UIEventListener parameter and sets the Icon, Num, Quality, Bind, Selected and piece children for
 * equipment, items or runes. A click opens the tips panel with the button infos from the last
 * UpdateData call.
 */
using UnityEngine;
using Database;
using UICommon;
using Rune;
using Goods;

/// <summary>
/// 物品公用脚本
/// 添加物品响应
/// </summary>
public class GoodsNodeInfo : MonoBehaviour
{
    #region 
    /// <summary>
    /// Set by UpdateData and read by OnTips; they stay null until UpdateData runs.
    /// </summary>
    ButtonInformation m_buttonOne;
    ButtonInformation m_buttonTwo;
    #endregion
    void Awake()             //添加物品点击弹出具体信息界面
    {
        // The handler reads the goods when clicked, so later data changes are picked up.
        UIEventListener.Get(gameObject).onClick += OnTips;
    }
    
    /// <summary>
    /// 刷新物品 (buttonOne=左键，buttonTwo右键)
    /// </summary>
    /// <param name="obj"></param>
    public void UpdateData(ButtonInformation buttonOne = null, ButtonInformation buttonTwo = null)
    {
        m_buttonOne = buttonOne;
        m_buttonTwo = buttonTwo;
        GoodsInfoBase goodsInfo = UIEventListener.Get(gameObject).parameter as GoodsInfoBase;
        // Each child is found by name; if one is missing, Find returns null and the GetComponent
        // or SetActive call throws.
        UISprite gIcon = transform.Find("Icon").GetComponent<UISprite>();
        UILabel gNum = transform.Find("Num").GetComponent<UILabel>();
        UISprite qualityIcon = transform.Find("Quality").GetComponent<UISprite>();
        Transform hightlight = transform.Find("Selected");
        UISprite bindIcon = transform.Find("Bind").GetComponent<UISprite>();
        Transform fragment = transform.Find("piece");
        // The piece marker starts hidden on every refresh, and only an item whose config itemType
        // is 28 turns it back on.
        fragment.gameObject.SetActive(false);
        if (goodsInfo == null)
        {
            gIcon.gameObject.SetActive(false);
            gNum.gameObject.SetActive(false);
            qualityIcon.gameObject.SetActive(false);
            bindIcon.gameObject.SetActive(false);
            hightlight.gameObject.SetActive(false);
            return;
        }
        // A GoodsInfoBase of any other type matches none of the branches below and keeps the
        // sprites and text it already had, now made visible.
        gIcon.gameObject.SetActive(true);
        gNum.gameObject.SetActive(true);
        qualityIcon.gameObject.SetActive(true);
        // Selected is switched off on every refresh, so any highlight is dropped.
        hightlight.gameObject.SetActive(false);
        //显示绑定图标
        bindIcon.gameObject.SetActive(goodsInfo.isBind);
        //添加物品分类选择[添加装备处理 8/7/2014]
        EquipInfo equipInfo = goodsInfo as EquipInfo;
        if (equipInfo != null)
        {
            gNum.gameObject.SetActive(false);
            Cfgequipment cE = Cfgequipment.GetFromDict((int)equipInfo.m_id);

            if (cE != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Equip, gIcon, cE.Icon.ToString());
                // Quality outside 0 to 5 skips the call, so the sprite keeps its earlier
                // background; an unknown config falls back to the default picture and quality 0.
                if (equipInfo.m_quality >= 0 && equipInfo.m_quality <= 5)
                    UIResourPath.SetQualityBgGrid(qualityIcon, equipInfo.m_quality);
            }
            else
            {
                UIResourPath.SetAllIcon(ResourceType.Equip, gIcon, ItemSet.defaultEquipPic.ToString());
                UIResourPath.SetQualityBgGrid(qualityIcon, 0);
            }
        }
        else if (goodsInfo is ItemInfo)
        {
            ItemInfo info = goodsInfo as ItemInfo;
            gNum.text = UIData.GetStrNum(info.m_count, 4);
            // The count shows only for stacks above one; zero or fewer hides the rest of the slot
            // below.
            gNum.gameObject.SetActive(info.m_count > 1);
            if (info.m_count <= 0)
            {
                gIcon.gameObject.SetActive(false);
                qualityIcon.gameObject.SetActive(false);
                bindIcon.gameObject.SetActive(false);
                hightlight.gameObject.SetActive(false);
                return;
            }

            if (info != null)
            {
                Cfgitem cI = Cfgitem.GetFromDict((int)info.m_id);
                if (cI != null)
                {
                    UIResourPath.SetAllIcon(ResourceType.Item, gIcon, cI.iconPath.ToString());
                    if (cI.quality >= 0 && cI.quality <= 5)
                        UIResourPath.SetQualityBgGrid(qualityIcon, cI.quality);

                    fragment.gameObject.SetActive(cI.itemType == 28);
                }
                else
                {
                    UIResourPath.SetAllIcon(ResourceType.Item, gIcon, ItemSet.defaultItemPic.ToString());
                    UIResourPath.SetQualityBgGrid(qualityIcon, 0);
                }
            }
        }
        else if (goodsInfo is RuneInfoX)
        {
            RuneInfoX info = goodsInfo as RuneInfoX;
            gNum.gameObject.SetActive(false);
            if (info != null)
            {
                Cfgrune cR = Cfgrune.Get((int)info.m_id);
                if (cR != null)
                {
                    UIResourPath.SetAllIcon(ResourceType.Rune, gIcon, cR.Icon.ToString());
                    if (cR.quality >= 0 && cR.quality <= 5)
                        UIResourPath.SetQualityBgGrid(qualityIcon, cR.quality);
                }
                else
                {
                    UIResourPath.SetAllIcon(ResourceType.Rune, gIcon, ItemSet.defaultItemPic.ToString());
                    UIResourPath.SetQualityBgGrid(qualityIcon, 0);
                }
            }
        }
    }

    #region 添加物品事件响应
    public void OnTips(GameObject go)
    {
        // Reads the goods from UICustomDataHolder, not from the listener parameter that UpdateData
        // uses; when it holds no GoodsInfoBase, the click does nothing.
        GoodsInfoBase goodsInfo = Common.UICustomDataHolder.Get(gameObject).data as GoodsInfoBase;
        if (null != goodsInfo)
        {
            Singleton<BaseTips>.Instance.TipsPanelShow(goodsInfo.m_uid, gameObject, m_buttonOne, m_buttonTwo, null, true);
        }
    }
    #endregion
}
