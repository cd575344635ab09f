using System.Collections.Generic;
using Common;
using Goods;
using UnityEngine;

/// <summary>
/// Called with the equipment the player picked in EquipSelectPanel.
/// </summary>
public delegate void EquipInfoDel(EquipInfo info);

/// <summary>
/// Which equipment EquipSelectPanel lists: the player's worn equipment or the other equipment
/// passed in (bag pieces that can replace a material).
/// </summary>
public enum SelectType
{
    MyEquips = 0,
    OtherEquips = 1,
}

/// <summary>
/// Lists equipment to pick one from: a row per piece (name); clicking a row hands the piece to
/// the callback and closes the list.
/// </summary>
public class EquipSelectPanel : UIScene
{
    private EquipInfoDel m_callBack;
    private SelectType m_type;
    private readonly List<EquipInfo> m_equips = new List<EquipInfo>();
    private Transform m_grid;
    private GameObject m_itemTemplate;

    public SelectType type
    {
        get { return m_type; }
    }

    public List<EquipInfo> equips
    {
        get { return m_equips; }
    }

    public void SetCallBack(EquipInfoDel func, SelectType type, List<EquipInfo> equips = null)
    {
        m_callBack = func;
        m_type = type;
        m_equips.Clear();
        if (equips != null)
        {
            m_equips.AddRange(equips);
        }
        Refresh();
    }

    protected override void OnUIResLoaded()
    {
        m_grid = rootTransform.Find("Anchor/Scroll/Grid");
        Transform item = rootTransform.Find("Anchor/Scroll/Item");
        if (item != null)
        {
            m_itemTemplate = item.gameObject;
            m_itemTemplate.SetActive(false);
        }
        Transform close = rootTransform.Find("Anchor/BtnClose");
        if (close != null)
        {
            UIEventListener.Get(close.gameObject).onClick = delegate (GameObject go) { UIManager.Instance.CloseScene(this); };
        }
        Refresh();
    }

    private void Refresh()
    {
        if (m_grid == null || m_itemTemplate == null)
        {
            return;
        }
        PanelTool.HideAllChild(m_grid);
        for (int i = 0; i < m_equips.Count; i++)
        {
            Transform row = i < m_grid.childCount ? m_grid.GetChild(i) : NGUITools.AddChild(m_grid.gameObject, m_itemTemplate).transform;
            row.gameObject.SetActive(true);
            row.name = "Item" + i;
            EquipInfo equip = m_equips[i];
            UILabel label = row.Find("Name") != null ? row.Find("Name").GetComponent<UILabel>() : null;
            if (label != null && equip != null && equip.cfg != null)
            {
                label.text = equip.cfg.name;
            }
            UICustomDataHolder.Get(row.gameObject).data = equip;
            UIEventListener.Get(row.gameObject).onClick = OnClickItem;
        }
        UIGrid grid = m_grid.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }
    }

    private void OnClickItem(GameObject go)
    {
        EquipInfo equip = UICustomDataHolder.Get(go).data as EquipInfo;
        EquipInfoDel callBack = m_callBack;
        UIManager.Instance.CloseScene(this);
        if (callBack != null && equip != null)
        {
            callBack(equip);
        }
    }
}
