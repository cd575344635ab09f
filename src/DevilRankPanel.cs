/*
 * Shows the ranking of teams for one instance group, built from a GS2U_DevilCopyMapRankList
 * message. Open reuses an existing panel or opens a new one, and then stores the message. InitData
 * runs at once if the panel's resources are already loaded. Otherwise it runs from OnUIResLoaded,
 * so the message is stored and rendered in either order. InitData flattens the message into one
 * row per team across all rank entries. It reuses the existing children of "Ranks", clones its
 * first child for any extra rows, and hides rows left over from a longer list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Goods;
using Locale;
using UICommon;
using Res;
using Common;
using OpMap;
using Database;
using Network.Messages;

public class DevilRankPanel : UIScene
{
    UILabel m_title;
    Transform m_rankList;

    GS2U_DevilCopyMapRankList m_rankInfo;

    public static DevilRankPanel Open(GS2U_DevilCopyMapRankList msg)
    {
        DevilRankPanel rankPanel = UIManager.Instance.FindUISceneByType<DevilRankPanel>();
        if (rankPanel == null)
        {
            rankPanel = UIManager.Instance.OpenScene<DevilRankPanel>("UI/Panel/Copy/DevilRankPanel");
        }
        else 
        {
            rankPanel.gameObject.SetActive(true);
        }

        // The message must be stored before InitData, because a panel that has not loaded yet
        // reads it later in OnUIResLoaded.
        rankPanel.m_rankInfo = msg;
        if (rankPanel.hasLoaded) 
        {
            rankPanel.InitData();
        }

        return rankPanel;
    }

    public static void Close()
    {
        var rankPanel = UIManager.Instance.FindUISceneByType<DevilRankPanel>();
        if (rankPanel != null)
        {
            UIManager.Instance.CloseScene(rankPanel);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        // These lookups must run before InitData, which writes into both widgets.
        m_title = rootTransform.Find("Title/Text").GetComponent<UILabel>();
        m_rankList = rootTransform.Find("Ranks");
        InitEvent();

        InitData();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }

    void InitData()
    {
        if (m_rankInfo == null)
        {
            return;
        }

        // The title comes from the rank copy that matches the player's current star count for this
        // group. If no rank copy exists at that count, it uses the next one. For example, 2 stars
        // with no rank-2 entry looks up rank 3.
        int star = Singleton<CopyManager>.Instance.GetInstanceGroupStar((int)m_rankInfo.m_instanceGroup);
        var rankCopy = Database.Copy.GetInstanceGroupRank((int)m_rankInfo.m_instanceGroup, star);
        if(rankCopy == null)
		{
            rankCopy = Database.Copy.GetInstanceGroupRank((int)m_rankInfo.m_instanceGroup, star + 1);
        }

        m_title.text = string.Format(TextManager.GetText_S(TextDef.ChallengeCopy_title),rankCopy.m_map.desc);

        var rankList = m_rankInfo.m_rankList;
        // A null list is treated as empty, so every row is hidden.
        if(rankList == null)
        {
            rankList = new List<CopyMapRankInfo>();
        }

        CopyMapRankInfo info = null;

        CopyRankTeamInfo teamInfo = null;

        int rankNum = 0;

        // The first row is the template for cloned rows, so "Ranks" needs at least one child.
        GameObject prefab = m_rankList.GetChild(0).gameObject;
        Transform child = null;

        // rankNum counts teams, not rank entries. An entry with two teams fills two rows in a row,
        // and both show that entry's star value.
        for(int x = 0; x < rankList.Count;x++)
        {
            info = rankList[x];

            for(int y = 0;y < info.m_teamList.Count;y++)
            {
                teamInfo = info.m_teamList[y];

                // Existing rows are reused before new ones are cloned. Rows left over from an
                // earlier, longer list are hidden after the loop.
                if (rankNum < m_rankList.childCount)
                {
                    child = m_rankList.GetChild(rankNum);
                }
                else
                {
                    child = GameObject.Instantiate(prefab, m_rankList).transform;
                }

                child.gameObject.SetActive(true);
                child.localScale = Vector3.one;
                child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y, 0.0f);

                GameObject bg = child.Find("BG").gameObject;
                // The background is shown on rows 0, 2, 4 and so on, giving alternate stripes.
                bg.SetActive(rankNum % 2 == 0);

                // The first three rows show the sprites "Rank_0_0" to "Rank_0_2". Later rows show
                // a number, so row index 3 shows "4".
                if (rankNum < 3)
                {
                    UISprite rank = child.Find("Rank/BG").GetComponent<UISprite>();
                    rank.gameObject.SetActive(true);
                    rank.spriteName = "Rank_0_" + rankNum;
                }
                else
                {
                    UILabel rank = child.Find("Rank").GetComponent<UILabel>();
                    // Rows cloned from the first row carry its active rank sprite, so the sprite
                    // is switched off for numbered rows.
                    rank.transform.Find("BG").gameObject.SetActive(false);
                    rank.text = (rankNum + 1).ToString();
                }

                Transform members = child.Find("Members");
                UILabel member = null;
                // Assumes the row has at least as many member labels as the team has members.
                // Labels the team leaves unused are cleared, as a reused or cloned row holds names.
                for(int z = 0; z < members.childCount;z++)
                    members.GetChild(z).GetComponent<UILabel>().text = "";
                for(int z = 0; z < teamInfo.m_membersList.Count;z++)
                {
                    member = members.GetChild(z).GetComponent<UILabel>();
                    member.text = teamInfo.m_membersList[z].m_roleName;
                }

                UILabel starLabel = child.Find("Star").GetComponent<UILabel>();
                starLabel.text = info.m_star.ToString();

                // m_time is a count of seconds from GameTime.beginAt.
                DateTime t = GameTime.beginAt.AddSeconds(teamInfo.m_time);
                UILabel time = child.Find("TimeDay").GetComponent<UILabel>(); 
                time.text = string.Format(TextManager.GetText_S(TextDef.opt_activity_time), t.Year, t.Month, t.Day);

                UILabel time1 = child.Find("TimeSeconds").GetComponent<UILabel>();
                // The inner Format puts "{0:D2}" and "{1:D2}" into the buff_2 text. The outer
                // Format then fills them with zero-padded values, so 9:05 becomes "09" and "05".
                time1.text = string.Format(string.Format(TextManager.GetText_S(TextDef.buff_2), "{0:D2}", "{1:D2}"), t.Hour,t.Minute);

                rankNum++;
            }
        }

        // Rows beyond the current team count stay in the hierarchy and are reused by the next
        // call.
        for (int i = rankNum; i < m_rankList.childCount; i++)
            m_rankList.GetChild(i).gameObject.SetActive(false);

        ResetGridOrScrollView(m_rankList);
    }

    void InitEvent()
    {
        // The handler is added once, when the resources load, so reopening a loaded panel does not
        // add it again.
        UIEventListener.Get(rootTransform.Find("Close").gameObject).onClick += OnClick_Close;
    }

    void OnClick_Close(GameObject go)
    {
        Close();
    }
}
