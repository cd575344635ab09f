/*
 * Drives the item-crafting list and quantity controls of a crafting panel built on MakeResTemp.
 * InitItemList builds a grouped list from type-0 recipes: one toggle title per sorted group key,
 * each followed by hidden item rows. ReInitItemList builds a flat list instead, holding the
 * sourceType 0 recipes the player's level allows whose item name contains the search text.
 * Clicking a row passes its CfgItemTinker to the inherited UpdateDetail, and curInfo, also
 * inherited, is the recipe that the quantity and make handlers act on. The add, sub and max
 * buttons and the text box keep m_curNum at 1 or above and, where m_maxNum allows, no higher than
 * m_maxNum. OnClick_Make sends the recipe and count to the server, and on a successful reply
 * ResourceMakeManager calls ItemMessagePanel to report it and reset the count.
 */
using UnityEngine;
using System.Collections.Generic;
using Network;
using Network.Messages;
using System;

public class MakeItemsPanel : MakeResTemp
{
    protected UIInput m_numInput;
    /// <summary>
    /// Wires the quantity controls once the UI resources exist. The add and sub buttons are looked
    /// up as children of the Input object itself, while Maxbutton and MakeButton sit under
    /// detailTrs, and the click handlers are attached with +=.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        m_numInput = detailTrs.FindChild("Input").GetComponent<UIInput>();
        Transform numControl = m_numInput.transform;
        m_numInput.onChange.Add(new EventDelegate(OnInput_Changed));
        UIEventListener.Get(numControl.FindChild("add").gameObject).onClick += OnClick_Add;
        UIEventListener.Get(numControl.FindChild("sub").gameObject).onClick += OnClick_Sub;
        UIEventListener.Get(detailTrs.FindChild("Maxbutton").gameObject).onClick += OnClick_Max;
        UIEventListener.Get(detailTrs.FindChild("MakeButton").gameObject).onClick += OnClick_Make;
    }

    public override void InitItemList()
    {
        // Nothing is built until the UI resources have loaded; the same flag guards
        // GoodsChangedUpdate.
        if (!hasLoaded)
            return;
        Dictionary<int, List<int>> data;
        // Asks for recipes indexed under type 0; data maps each group key to a list of
        // CfgItemTinker ids, which the loops below resolve with Get.
        Database.CfgItemTinker.GetDataIndexByType(0, out data);
        Transform panel = rootTransform.FindChild("ItemList/Panel");
        m_searchInput.transform.Find("Label").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.compose_text);
        m_itemListParent = panel.FindChild("List");
        var titleGo = rootTransform.FindChild("ItemList/Parent").gameObject;
        var titleName = titleGo.transform.FindChild("Name").GetComponent<UILabel>();
        var itemGo = rootTransform.FindChild("ItemList/Item").gameObject;
        var itemName = itemGo.transform.FindChild("Background/Name").GetComponent<UILabel>();
        var itemName2 = itemGo.transform.FindChild("Checkmark/Name").GetComponent<UILabel>();
        var itemRedPoint = itemGo.transform.FindChild("CanMake");
        // Old rows are removed before rebuilding; the title and item templates live at
        // ItemList/Parent and ItemList/Item, outside List, so clearing List leaves them in place.
        DestroyAllChild(m_itemListParent);
        List<List<int>> tmpData = new List<List<int>>();
        List<int> index = new List<int>();
        // Dictionary enumeration order is not defined, so the keys are copied and sorted
        // ascending, and tmpData then holds the groups in key order, e.g. keys 3, 1, 2 give groups
        // 1, 2, 3.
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
        Database.CfgItemTinker tinker;
        if (tmpData != null)
        {
            // add counts every child added to List, titles and rows alike, so it equals the
            // sibling index of the next child. A title's parameter is that index, e.g. a first
            // group with two rows uses 0, 1, 2 and the second title gets 3.
            int add = 0;
            for (int i = 0; i < tmpData.Count; i++)
            {
                tmpId = tmpData[i];
                tinker = Database.CfgItemTinker.Get(tmpId[0]);
                // The label is written on the template before cloning so the copy carries the
                // text; the title takes the subgroup name of the first recipe in its group.
                titleName.text = tinker.subgroupname;
                var titleobj = NGUITools.AddChild(m_itemListParent.gameObject, titleGo);
                titleobj.GetComponent<UIToggle>().value = false;
                if (titleobj != null)
                {
                    titleobj.name = "p_" + index[i];
                    UIEventListener eventlistener = UIEventListener.Get(titleobj);
                    // The int parameter marks this child as a title; the check after the inner
                    // loop relies on that type, since rows carry a CfgItemTinker instead.
                    eventlistener.parameter = add++;
                    eventlistener.onClick = UpdateShowSub;
                    titleobj.SetActive(true);
                }
                GameObject go = titleobj;
                for (int j = 0; j < tmpId.Count; j++)
                {
                    tinker = Database.CfgItemTinker.Get(tmpId[j]);
                    // Recipes missing from the table or not usable by the player's career are
                    // skipped, so a group may end up with no rows at all.
                    if (tinker == null || !ItemCheck.CheckEquipCareer(tinker.Occupation)) continue;
                    var item = Database.Cfgitem.GetFromDict(tinker.itemid);
                    itemName.text = item == null ? string.Empty : item.name;
                    itemName2.text = item == null ? string.Empty : item.name;
                    // A zero scale hides the CanMake marker on the template and therefore on every
                    // clone; unlike MakeRunesPanel, no material check is made for this list.
                    itemRedPoint.localScale = Vector3.zero;
                    go = NGUITools.AddChild(m_itemListParent.gameObject, itemGo);
                    // add is 1 only for the first row placed right after the first kept title, so
                    // the first visible recipe is shown in the detail area and its toggle is set.
                    // If the first group has no rows, its title is removed and add drops back to
                    // 0, so the next group's first row becomes the selected one.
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
                        // Rows start inactive while titles stay active.
                        go.SetActive(false);
                        add++;
                    }
                }
                // If go still points at the title, this group added no row, so the empty title is
                // removed and add steps back to its index. DestroyImmediate takes it out of List
                // at once, keeping later sibling indexes equal to add; a deferred Destroy would
                // leave it counted until the frame ends.
                if (UIEventListener.Get(go).parameter is int)
                    GameObject.DestroyImmediate(m_itemListParent.GetChild(--add).gameObject);
            }
            // Reposition lays out the remaining children in grid order after the empty titles are
            // gone.
            m_itemListParent.GetComponent<UIGrid>().Reposition();
        }
        // The grouped view never shows the empty-result notice; only ReInitItemList sets it from
        // its match count.
        panel.Find("FoundNothing").gameObject.SetActive(false);
        panel.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Rebuilds List as a flat search result in table order. It holds each recipe of sourceType 0
    /// that the player's career can use, whose openlv is at most the player's level and whose item
    /// name contains checkName. Rows are placed by hand instead of by the grid, the first match is
    /// selected and shown in the detail area, and FoundNothing appears when nothing matched.
    /// </summary>
    protected override void ReInitItemList(string checkName)
    {
        Database.CfgItemTinker[] tinkers = Database.CfgItemTinker.GetAll();
        Transform panel = rootTransform.FindChild("ItemList/Panel");
        m_itemListParent = panel.FindChild("List");
        var itemGo = rootTransform.FindChild("ItemList/Item").gameObject;
        var itemName2 = itemGo.transform.FindChild("Background/Name").GetComponent<UILabel>();
        var itemName = itemGo.transform.FindChild("Checkmark/Name").GetComponent<UILabel>();
        var itemRedPoint = itemGo.transform.FindChild("CanMake");
        DestroyAllChild(m_itemListParent);
        int level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        int index = 0;
        if (tinkers != null)
        {
            for (int i = 0; i < tinkers.Length; i++)
            {
                Database.CfgItemTinker tinker = tinkers[i];
                if (tinker == null || !ItemCheck.CheckEquipCareer(tinker.Occupation)) continue;
                if (tinker.sourceType != 0) continue;
                if (tinker.openlv > level) continue;
                var item = Database.Cfgitem.GetFromDict(tinker.itemid);
                itemName.text = item == null ? string.Empty : item.name;
                itemName2.text = itemName.text;
                // IndexOf(string) does a case- and culture-sensitive substring match, e.g.
                // checkName "Ore" matches "Iron Ore" but not "iron ore".
                if (itemName.text.IndexOf(checkName) != -1)
                {
                    itemRedPoint.localScale = Vector3.zero;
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
                        // Each match is placed 65 units below the previous one, e.g. the third
                        // match sits at y = -130. index grows only when a row was created, so it
                        // is also the match count used for FoundNothing.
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

    /// <summary>
    /// Reports a successful craft using the count and recipe name still held on the panel, then
    /// resets the count to 1 and writes it back to the text box. ResourceMakeManager calls this
    /// after a successful reply for any recipe whose sourceType is not 1, so the message shows
    /// whatever m_curNum holds at that moment.
    /// </summary>
    public void ItemMessagePanel()
    {
        string mstr = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.synthesis_item_strings),
            m_curNum,
            curInfo.name);
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, mstr, null, null, 0, MsgPriority.Low, true, true);
        m_curNum = 1;
        m_numInput.GetComponent<UIInput>().value = m_curNum.ToString();
    }

    /// <summary>
    /// Does nothing until a recipe is selected. Missing materials are checked first: a prompt is
    /// shown and ItemJump is called for the first missing id with ResourceMakePanel in its panel
    /// list. Only after that is the count bounded by m_maxNum. The material check compares holdings
    /// with one craft's needNum, not multiplied by m_curNum.
    /// </summary>
    void OnClick_Make(GameObject go)
    {
        if (curInfo != null)
        {
            List<int> ids;
            ResourceMakeManager.GetNoEnoughMaterialId(curInfo.NeedItem, out ids);
            if (ids != null && ids.Count > 0)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.prompt_materialNotEnough), null, null, 0, MsgPriority.Low, true, true);
                ItemJumpPanel.ItemJump(ids[0], new Common.UIPanelName[] { Common.UIPanelName.ResourceMakePanel });
                EventSound.play("ui_error");
                return;
            }
            if (m_curNum > m_maxNum)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.resource_ExchangeLimit), null, null, 0, MsgPriority.Low, true, true);
                EventSound.play("ui_error");
                return;
            }
            // The request carries the recipe id, the count and m_equpmentUIDList from the base
            // panel; the reply is handled by ResourceMakeManager.OnNetMessage.
            U2GS_EqupmentCombin msg = new U2GS_EqupmentCombin();
            msg.m_combinID = (uint)curInfo.id;
            msg.m_combinNum = (uint)m_curNum;
            msg.m_equpmentUIDList = m_equpmentUIDList;
            Networker.Instance.SendMessage(msg);
        }
    }

    /// <summary>
    /// Lowers the count by one but refuses at 1, so this button never takes it below 1.
    /// </summary>
    void OnClick_Sub(GameObject go)
    {
        if (m_curNum == 1)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.synthesis_item_numreduce), null, null, 0, MsgPriority.Low, true, true);
            EventSound.play("ui_error");
            return;
        }
        m_curNum--;
        m_numInput.value = m_curNum.ToString();
    }

    /// <summary>
    /// Raises the count by one but refuses at or above m_maxNum, so with m_maxNum 0 and the count
    /// at 1 every press only shows the prompt.
    /// </summary>
    void OnClick_Add(GameObject go)
    {
        if (m_curNum == m_maxNum || m_curNum > m_maxNum)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.synthesis_item_numadd), null, null, 0, MsgPriority.Low, true, true);
            EventSound.play("ui_error");
            return;
        }
        m_curNum++;
        m_numInput.value = m_curNum.ToString();
    }

    /// <summary>
    /// Jumps straight to m_maxNum, with the same refusal and prompt as the add button when the
    /// count is already there or above.
    /// </summary>
    void OnClick_Max(GameObject go)
    {
        if (m_curNum == m_maxNum || m_curNum > m_maxNum)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.synthesis_item_numadd), null, null, 0, MsgPriority.Low, true, true);
            EventSound.play("ui_error");
            return;
        }
        m_curNum = m_maxNum;
        m_numInput.value = m_curNum.ToString();
    }
    /// <summary>
    /// Clamps typed text into a valid count. Non-numbers, values below 1 and any input while
    /// m_maxNum is 0 become 1, and values above the maximum become m_maxNum, e.g. with m_maxNum 5,
    /// "9" gives 5, "-3" gives 1 and "abc" gives 1. The detail area is then refreshed for the
    /// current recipe.
    /// </summary>
    void OnInput_Changed()
    {
        int inputNum = 0;
        if (int.TryParse(m_numInput.value, out inputNum))
        {
            if (inputNum < 1 || m_maxNum == 0)
            {
                m_curNum = 1;
                m_numInput.value = m_curNum.ToString();
            }
            else if (inputNum > m_maxNum)
            {
                m_curNum = m_maxNum;
                m_numInput.value = m_curNum.ToString();
            }
            else
            {
                // When the value is in range, m_curNum takes it and the text is rewritten.
                m_curNum = inputNum;
                // For example "007" parses to 7, so the box shows "7" afterwards.
                m_numInput.value = inputNum.ToString();
            }
        }
        else
        {
            m_curNum = 1;
            m_numInput.value = m_curNum.ToString();
        }
        UpdateDetail(curInfo);
    }
    /// <summary>
    /// ResourceMakeManager calls this when a goods slot changes; it redraws the detail for the
    /// selected recipe only while the panel is loaded and not closed.
    /// </summary>
    public void GoodsChangedUpdate()
    {
        if (!hasLoaded || hasClosed)
            return;
        UpdateDetail(curInfo);
    }
}
