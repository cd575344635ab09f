using System;
using System.Collections.Generic;
using UnityEngine;
using Network.Messages;

/// <summary>
/// The daily super-value gift page of the activity hub: each gift row shows how many times it
/// was claimed today (the player's claim counts by gift id).
/// </summary>
public class DailySuperGift : MonoBehaviour
{
    private List<ActivityNum> m_claims = new List<ActivityNum>();

    public void Init(List<ActivityNum> claims)
    {
        SetActivityNum(claims);
    }

    public void SetActivityNum(List<ActivityNum> claims)
    {
        m_claims = claims ?? new List<ActivityNum>();
        Transform grid = transform.Find("Grid");
        if (grid == null)
        {
            return;
        }
        // A row per daily gift the server lists (cloned from the first, named by its id): the gift's description.
        List<OperationActivity.OperationActivityInfo> gifts = OperationActivity.OperationActivityManager.Instance.GetDataByType(OperationActivity.OperationActivityType.DailyGift);
        UIScene.CloneItemsForList(grid, gifts == null ? 0 : gifts.Count, (row, i) =>
        {
            row.name = gifts[i].business.m_id.ToString();
            Transform name = row.Find("Name");
            if (name != null && name.GetComponent<UILabel>() != null) name.GetComponent<UILabel>().text = gifts[i].business.m_des;
        });
        for (int i = 0; i < grid.childCount; ++i)
        {
            Transform row = grid.GetChild(i);
            int id;
            if (!int.TryParse(row.name, out id)) continue;
            ActivityNum claim = m_claims.Find(a => a.m_id == id);
            Transform label = row.Find("Count");
            UILabel l = label == null ? null : label.GetComponent<UILabel>();
            if (l != null) l.text = (claim == null ? 0 : (int)claim.m_claimNum).ToString();
        }
    }
}
