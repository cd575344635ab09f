/*
 * Lists the furniture bag's contents by kind. Init finds the grid and the row template, subscribes
 * to bag updates and draws once; each update to the furniture bag redraws the whole list, and
 * OnDestroy drops the subscription. Refresh merges stacks sharing an id into one total before
 * drawing one row per id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Goods;

/// <summary>
/// The furniture list of a room screen: a row per furniture kind in the furniture bag with how
/// many the player has, redrawn when the bag changes.
/// </summary>
public class HomeFurListPanel : MonoBehaviour
{
    private Transform m_grid;
    private GameObject m_template;

    public void Init()
    {
        m_grid = transform.Find("Grid");
        Transform tmp = transform.Find("Item");
        if (tmp != null)
        {
            m_template = tmp.gameObject;
            m_template.SetActive(false);
        }
        Game.Sig.goods.slot_GoodsUpdateOne += OnGoodsUpdateOne;
        Refresh();
    }

    private void OnGoodsUpdateOne(byte bagType, byte sortId)
    {
        // Updates to other bags are ignored; sortId is not used.
        if (bagType == (byte)ContainerType.Item_Location_Furniture_Bag)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        // Without a grid or template (Init not run, or the view lacks them) nothing is drawn.
        if (m_grid == null || m_template == null)
        {
            return;
        }
        // The template lives outside Grid, so clearing every Grid child leaves it intact.
        for (int i = m_grid.childCount - 1; i >= 0; --i)
        {
            Destroy(m_grid.GetChild(i).gameObject);
        }
        Dictionary<uint, uint> counts = new Dictionary<uint, uint>();
        foreach (GoodsInfoBase goods in Singleton<BackpackInfoManager>.Instance.GetBaseInfo(ContainerType.Item_Location_Furniture_Bag))
        {
            uint n;
            // A missing id leaves n at 0, so stacks add up: two stacks of id 5 holding 3 and 4
            // give one row counting 7.
            counts.TryGetValue(goods.m_id, out n);
            counts[goods.m_id] = n + goods.Count;
        }
        foreach (KeyValuePair<uint, uint> pair in counts)
        {
            GameObject go = NGUITools.AddChild(m_grid.gameObject, m_template);
            go.SetActive(true);
            go.name = pair.Key.ToString();
            Database.Cfghome_furniture cfg = Database.Cfghome_furniture.Get((int)pair.Key);
            Transform name = go.transform.Find("Name");
            UILabel nameLabel = name == null ? null : name.GetComponent<UILabel>();
            // An id with no furniture table row shows the id itself as its name.
            if (nameLabel != null) nameLabel.text = cfg == null ? pair.Key.ToString() : cfg.name;
            Transform count = go.transform.Find("Count");
            UILabel countLabel = count == null ? null : count.GetComponent<UILabel>();
            if (countLabel != null) countLabel.text = pair.Value.ToString();
        }
        UIGrid grid = m_grid.GetComponent<UIGrid>();
        if (grid != null) grid.Reposition();
    }

    private void OnDestroy()
    {
        // Unsubscribing here stops bag updates from redrawing a destroyed list.
        Game.Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
    }
}
