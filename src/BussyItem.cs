/*
 * Renders one consignment entry. UpdateData reads the payload stored as the object's
 * UIEventListener parameter, which may be a search result, one of the player's own records or a
 * same-kind reference item. It fills the icon, quality frame, count and name from the matching
 * rune, equipment or item config, and the item id range picks which config table is used. A click
 * on Back shows a tips bubble when UICustomDataHolder holds a QueryTradeList.
 */
using Common;
using Network.Messages;
using UICommon;
using UnityEngine;

/// <summary>
/// 寄卖柜道具实例化对象
/// </summary>
public class BussyItem : MonoBehaviour
{
    void Awake()
    {
        UIEventListener.Get(transform.Find("Back").gameObject).onClick = OnTips;
    }

    /// <summary>
    /// 更新装备界面
    /// </summary>
    public void UpdateData()
    {
        QueryTradeList queryTrade = UIEventListener.Get(gameObject).parameter as QueryTradeList; //搜索列表结构
        DealRecord dealRecord = UIEventListener.Get(gameObject).parameter as DealRecord;//自身查询寄卖柜结构
        ReferenceItem referenceItem = UIEventListener.Get(gameObject).parameter as ReferenceItem;//同类道具结构


        uint mItemID = 0;
        int mItemNum = 0;
        int mQuality = 0;//品质         
        // The first payload type that matches wins. Only a search result carries a real stack
        // count and quality; the other two count as one item of quality 0.
        if (queryTrade != null)
        {
            mItemNum = queryTrade.m_pileCount;
            mItemID = queryTrade.m_itemID;
            mQuality = queryTrade.m_quality;
        }
        else if (dealRecord != null)
        {
            mItemNum = 1;
            mItemID = dealRecord.m_itemID;
            mQuality = 0;
        }
        else if (referenceItem != null)
        {
            mItemNum = 1;
            mItemID = referenceItem.m_itemID;
            mQuality = 0;
        }
        else
        {
            // An unrecognized or missing payload hides the entry.
            gameObject.SetActive(false);
            return;
        }
        
        UnityEngine.Transform m_pieceImg = transform.Find("piece");
        // The piece marker starts hidden and can only be turned back on in the item branch below.
        if (null != m_pieceImg)
        {
            m_pieceImg.gameObject.SetActive(false);
        }
        UISprite icon = transform.Find("Icon").GetComponent<UISprite>();
        UISprite quality = transform.Find("Quality").GetComponent<UISprite>();
        UILabel numLabel = transform.Find("Num").GetComponent<UILabel>();
        UILabel name = ((transform.Find("Name") == null) ? null : transform.Find("Name").GetComponent<UILabel>());//自身
        UILabel selected = (transform.Find("Selected/Name") == null) ? null : transform.Find("Selected/Name").GetComponent<UILabel>();//查询后

        // Counts of 0 or 1 leave the label empty and hidden; a count of 5 shows "5".
        numLabel.text = mItemNum <= 1 ? "" : mItemNum.ToString();
        numLabel.gameObject.SetActive(mItemNum > 1);

        // This frame uses the payload quality, and a config hit below overwrites it with the
        // configured quality.
        UIResourPath.SetQualityBgGrid(quality, mQuality);
        // Id ranges pick the table: 100000 and above is a rune, 30001 to 99999 is equipment, and
        // 30000 and below is an item. So 30000 lands in the item branch and 30001 in equipment.
        if (mItemID >= 100000)
        {
            //符文
            Database.Cfgrune rune = Database.Cfgrune.Get((int)mItemID);
            if (rune != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Rune, icon, rune.Icon.ToString());
                if (name != null)
                {
                    name.text = rune.Name;
                }
                if (selected != null)
                {
                    selected.text = rune.Name;
                }
                UIResourPath.SetQualityBgGrid(quality, rune.quality);
            }
            else
            {
                // Missing config falls back to the default picture and leaves the name labels
                // unchanged.
                UIResourPath.SetAllIcon(ResourceType.Rune, icon, ItemSet.defaultEquipPic.ToString());
            }
        }
        else if (mItemID > 30000)
        {
            //装备
            Database.Cfgequipment equip = Database.Cfgequipment.GetFromDict((int)mItemID);
            if (equip != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Equip, icon, equip.Icon.ToString());
                if (name != null)
                {
                    name.text = equip.Name;
                }
                if (selected != null)
                {
                    selected.text = equip.Name;
                }
                UIResourPath.SetQualityBgGrid(quality, equip.QualityType);
            }
            else
            {
                UIResourPath.SetAllIcon(ResourceType.Equip, icon, ItemSet.defaultEquipPic.ToString());
            }
        }
        else
        {
            //道具
            Database.Cfgitem item = Database.Cfgitem.GetFromDict((int)mItemID);
            if (item != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, icon, item.iconPath.ToString());
                if (name != null)
                {
                    name.text = item.name;
                }
                if (selected != null)
                {
                    selected.text = item.name;
                }
                UIResourPath.SetQualityBgGrid(quality, item.quality);
            }
            else
            {
                UIResourPath.SetAllIcon(ResourceType.Item, icon, ItemSet.defaultItemPic.ToString());
            }
            
            if(null != m_pieceImg)
            {
                // Shown only when the item config exists and its itemType is 28.
                m_pieceImg.gameObject.SetActive(null != item && item.itemType == 28);
            }
        }
    }

    /// <summary>
    /// 道具气泡
    /// </summary>
    void OnTips(GameObject go)//气泡
    {
        // Reads UICustomDataHolder data, not the listener parameter that UpdateData uses, and does
        // nothing unless it holds a QueryTradeList.
        QueryTradeList queryTrade = Common.UICustomDataHolder.Get(gameObject).data as QueryTradeList;
        if (queryTrade != null)
        {
            // The same 100000 boundary as UpdateData splits rune tips from general tips, both
            // keyed by the item's unique id.
            if (queryTrade.m_itemID >= 100000)
            {
                BaseTips.Instance.RuneTipsShow(transform.Find("Back").gameObject, queryTrade.m_itemUID);
            }
            else
            {
                BaseTips.Instance.TipsPanelShow(queryTrade.m_itemUID, 100000000ul, transform.Find("Back").gameObject);
            }
        }
    }
}
