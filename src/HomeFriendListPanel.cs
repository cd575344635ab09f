using System;
using System.Collections.Generic;
using UnityEngine;
using Network.Messages;

/// <summary>
/// The friends' homes list beside a room: a row (a VisitItem) per friend whose home can be
/// visited, from HomeManager's friend visit pages; the home's owner (ownerID) is left out. Rows
/// are copies of the template, placed under the panel holding this component.
/// </summary>
public class HomeFriendListPanel : MonoBehaviour
{
    private GameObject m_template;
    private ulong m_ownerID;

    public void Init(GameObject template, ulong ownerID)
    {
        m_template = template;
        if (m_template != null)
        {
            m_template.SetActive(false);
        }
        m_ownerID = ownerID;
        HomeManager mgr = Singleton<HomeManager>.Instance;
        mgr.updateFriends += Refresh;
        mgr.RequestHomeVist(1);
        Refresh();
    }

    public void UpdatePanel(ulong ownerID)
    {
        m_ownerID = ownerID;
        Refresh();
    }

    public void Reposition()
    {
        UIGrid grid = GetComponentInChildren<UIGrid>();
        if (grid != null) grid.Reposition();
    }

    private void Refresh()
    {
        if (m_template == null)
        {
            return;
        }
        Transform parent = transform;
        for (int i = parent.childCount - 1; i >= 0; --i)
        {
            GameObject child = parent.GetChild(i).gameObject;
            if (child != m_template) Destroy(child);
        }
        foreach (List<HomeVisit> page in Singleton<HomeManager>.Instance.friendsDic.Values)
        {
            if (page == null) continue;
            foreach (HomeVisit visit in page)
            {
                if (visit == null || visit.m_roleID == m_ownerID) continue;
                GameObject go = NGUITools.AddChild(parent.gameObject, m_template);
                go.SetActive(true);
                VisitItem item = new VisitItem();
                item.Init(go.transform);
                item.SetData(visit);
            }
        }
        Reposition();
    }

    private void OnDestroy()
    {
        HomeManager mgr = Singleton<HomeManager>.Instance;
        if (mgr != null) mgr.updateFriends -= Refresh;
    }
}
