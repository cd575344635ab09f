/*
 * Builds the crafting list for type-2 recipes on the same MakeResTemp base, following the grouped
 * and search layouts of MakeItemsPanel but with a single Name label per row. Unlike the item list,
 * each row's CanMake marker is shown when ResourceMakeManager.GetNoEnoughMaterialId reports that
 * every material of that recipe is held. Clicking a row passes its recipe to the inherited
 * UpdateDetail, and this class adds no quantity or make handlers of its own.
 */
using Common;
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;
using Network;
using Network.Messages;
using Goods;

public class MakeRunesPanel : MakeResTemp
{
    public override void InitItemList()
    {
        if (!hasLoaded)
            return;
        Dictionary<int, List<int>> data;
        // Asks for recipes indexed under type 2; data maps each group key to its recipe ids, and
        // the keys are sorted below so groups appear in ascending key order.
        Database.CfgItemTinker.GetDataIndexByType(2, out data);
        Transform panel = rootTransform.FindChild("ItemList/Panel");
        m_searchInput.transform.Find("Label").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.compose_text);
        m_itemListParent = panel.FindChild("List");
        var titleGo = rootTransform.FindChild("ItemList/Parent").gameObject;
        var titleName = titleGo.transform.FindChild("Name").GetComponent<UILabel>();
        var itemGo = rootTransform.FindChild("ItemList/Item").gameObject;
        var itemName = itemGo.transform.FindChild("Name").GetComponent<UILabel>();
        var itemRedPoint = itemGo.transform.FindChild("CanMake");
        DestroyAllChild(m_itemListParent);
        List<List<int>> tmpData = new List<List<int>>();
        List<int> index = new List<int>();
        foreach (var dt in data)
        {
            index.Add(dt.Key);
        }
        index.Sort();
        for (int i = 0; i < index.Count; i++)
        {
            tmpData.Add(data[index[i]]);
        }

        List<int> tmpId = null;
        List<int> ids = null;
        Database.CfgItemTinker tinker;
        if (tmpData != null)
        {
            // add tracks the sibling index of the next child in List, and titles store it as their
            // int parameter. The first row after the first kept title is the one selected, e.g.
            // two groups with one usable row each give children 0 title, 1 row (selected), 2
            // title, 3 row.
            int add = 0;
            for (int i = 0; i < tmpData.Count; i++)
            {
                tmpId = tmpData[i];
                tinker = Database.CfgItemTinker.Get(tmpId[0]);
                titleName.text = tinker.subgroupname;
                var titleobj = NGUITools.AddChild(m_itemListParent.gameObject, titleGo);
                titleobj.GetComponent<UIToggle>().value = false;
                if (titleobj != null)
                {
                    titleobj.name = "p_" + index[i];
                    UIEventListener eventlistener = UIEventListener.Get(titleobj);
                    eventlistener.parameter = add++;
                    eventlistener.onClick = UpdateShowSub;
                    titleobj.SetActive(true);
                }
                GameObject go = titleobj;
                for (int j = 0; j < tmpId.Count; j++)
                {
                    tinker = Database.CfgItemTinker.Get(tmpId[j]);
                    if (tinker == null || !ItemCheck.CheckEquipCareer(tinker.Occupation)) continue;
                    var item = Database.Cfgitem.GetFromDict(tinker.itemid);
                    itemName.text = item == null ? string.Empty : item.name;
                    // The marker is set on the template before cloning. GetNoEnoughMaterialId
                    // returns true only when nothing is missing, so the scale becomes one for
                    // recipes whose materials are all held and zero otherwise.
                    itemRedPoint.localScale = ResourceMakeManager.GetNoEnoughMaterialId(tinker.NeedItem, out ids) ? Vector3.one : Vector3.zero;
                    go = NGUITools.AddChild(m_itemListParent.gameObject, itemGo);
                    if (add == 1)
                    {
                        UpdateDetail(tinker);
                        if (go != null)
                            go.GetComponent<UIToggle>().SetValue(true);
                    }
                    if (go != null)
                    {
                        go.name = tinker.id.ToString();
                        UIEventListener eventlistener = UIEventListener.Get(go);
                        eventlistener.parameter = tinker;
                        eventlistener.onClick = UpdateDetail;
                        // Rows start hidden while titles stay active.
                        go.SetActive(false);
                        add++;
                    }
                }
                // When a group gave no rows, go is still its title, recognised by the int
                // parameter. The title is destroyed at once so that add and the sibling indexes
                // stay aligned for the next group.
                if (UIEventListener.Get(go).parameter is int)
                    GameObject.DestroyImmediate(m_itemListParent.GetChild(--add).gameObject);
            }
            m_itemListParent.GetComponent<UIGrid>().Reposition();
        }
        // The no-results notice stays off for the grouped view.
        panel.Find("FoundNothing").gameObject.SetActive(false);
        panel.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Flat search over all recipes with sourceType 2: the career must match, openlv must not
    /// exceed the player level, and the item name must contain checkName. Matches are stacked by
    /// hand 65 units apart, the first one is selected and shown, and FoundNothing is turned on when
    /// index stays 0.
    /// </summary>
    protected override void ReInitItemList(string checkName)
    {
        Database.CfgItemTinker[] tinkers = Database.CfgItemTinker.GetAll();
        Transform panel = rootTransform.FindChild("ItemList/Panel");
        m_itemListParent = panel.FindChild("List");
        var itemGo = rootTransform.FindChild("ItemList/Item").gameObject;
        var itemName = itemGo.transform.FindChild("Name").GetComponent<UILabel>();
        var itemRedPoint = itemGo.transform.FindChild("CanMake");
        DestroyAllChild(m_itemListParent);
        int level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        List<int> ids = null;
        int index = 0;
        if (tinkers != null)
        {
            for (int i = 0; i < tinkers.Length; i++)
            {
                Database.CfgItemTinker tinker = tinkers[i];
                if (tinker == null || !ItemCheck.CheckEquipCareer(tinker.Occupation)) continue;
                if (tinker.sourceType != 2) continue;
                if (tinker.openlv > level) continue;
                var item = Database.Cfgitem.GetFromDict(tinker.itemid);
                itemName.text = item == null ? string.Empty : item.name;
                if (itemName.text.IndexOf(checkName) != -1)
                {
                    // Same material check as the grouped list, so a search row shows CanMake
                    // exactly when every material of its recipe is held.
                    itemRedPoint.localScale = ResourceMakeManager.GetNoEnoughMaterialId(tinker.NeedItem, out ids) ? Vector3.one : Vector3.zero;
                    var go = NGUITools.AddChild(m_itemListParent.gameObject, itemGo);
                    if (index == 0)
                    {
                        UpdateDetail(tinker);
                        if (go != null)
                            go.GetComponent<UIToggle>().SetValue(true);
                    }
                    if (go != null)
                    {
                        go.name = tinker.id.ToString();
                        // For example, the fourth match sits at y = -195.
                        go.transform.localPosition = new Vector3(0, -65 * index, 0);
                        index++;
                        UIEventListener eventlistener = UIEventListener.Get(go);
                        eventlistener.parameter = tinker;
                        eventlistener.onClick += UpdateDetail;
                    }
                }
            }
        }
        panel.Find("FoundNothing").gameObject.SetActive(index == 0);
        panel.GetComponent<UIScrollView>().ResetPosition();
    }
}
