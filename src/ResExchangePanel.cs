using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Network.Messages;

/// <summary>
/// The resource exchange page of the shop screen (its "ResExchangePanel" object): the offers of
/// an exchange type (EquipResolveManager.GetExchangeResource, the normal ones split by child
/// type) in a scrolling list of rows that exchange (EquipExchangeItem on "ScrollView/Grid"), and
/// the detail of the offer chosen (ShowPropInfo). m_openSelectItemID asks the next refresh to
/// select the offer of that item (set by the item source jumps).
/// </summary>
public class ResExchangePanel : MonoBehaviour
{
    /// <summary>The item whose offer the list selects when it is next shown; 0 for none.</summary>
    public static long m_openSelectItemID;

    public bool hasClosed;

    private ResExchangeType m_type;
    private ResExchangeNormalChildType m_childType = ResExchangeNormalChildType.None;
    private EquipExchangeItem m_items;

    public ResExchangeType GetPanelType()
    {
        return m_type;
    }

    public void SetPanelType(ResExchangeType type)
    {
        m_type = type;
    }

    public void SetResExchangeNormalChildType(ResExchangeNormalChildType childType)
    {
        m_childType = childType;
    }

    /// <summary>The scroll view of the offer list.</summary>
    public GameObject GetDragPanel()
    {
        Transform t = transform.Find("ScrollView");
        return t == null ? gameObject : t.gameObject;
    }

    /// <summary>Scrolls the offer list.</summary>
    public void SetPanelDrgAmount(float x, float y)
    {
        UIScrollView view = GetDragPanel().GetComponent<UIScrollView>();
        if (view != null)
            view.SetDragAmount(x, y, false);
    }

    private EquipExchangeItem Items
    {
        get
        {
            if (m_items == null)
            {
                Transform grid = transform.Find("ScrollView/Grid");
                m_items = Common.UnityUtils.RequireComponent<EquipExchangeItem>((grid == null ? transform : grid).gameObject);
            }
            return m_items;
        }
    }

    /// <summary>Shows the offers of the current type: rows for offers not shown yet (the rows build
    /// as the list is enabled), and the stock of those shown.</summary>
    public void UpdateAll()
    {
        hasClosed = false;
        List<ExchangeResource> offers = EquipResolveManager.Instance.GetExchangeResource;
        Items.SetInfo(offers, (byte)m_childType);
        Items.gameObject.SetActive(false);
        Items.gameObject.SetActive(true);
        for (int i = 0; i < offers.Count; i++)
            Items.UpdateOne(offers[i]);
    }

    /// <summary>Empties the list and the detail before another exchange type is shown.</summary>
    public void ClearAll()
    {
        Items.SetInfo(new List<ExchangeResource>(), (byte)m_childType);
        ShowPropInfo(null);
    }

    /// <summary>Shows the detail of an offer (nothing for null).</summary>
    public void ShowPropInfo(Cfgsourceshop saleInfo)
    {
        Transform nameT = transform.Find("Info/Name");
        Transform numT = transform.Find("Info/Number");
        Cfgitem item = saleInfo == null ? null : Cfgitem.Get(saleInfo.itemid);
        if (nameT != null)
            nameT.GetComponent<UILabel>().text = item == null ? string.Empty : item.name;
        if (numT != null)
            numT.GetComponent<UILabel>().text = saleInfo == null ? string.Empty : saleInfo.itemNumber.ToString();
    }

    void OnDisable()
    {
        hasClosed = true;
    }

    void OnEnable()
    {
        UpdateAll();
    }
}
