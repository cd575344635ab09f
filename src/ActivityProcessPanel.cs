using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

/// <summary>
/// The side panel of an activity map: the team's members (name, level, health) while in a
/// team, refreshed by NewTeamManager as the team changes.
/// </summary>
public class ActivityProcessPanel : UIScene
{
    public const string ResPath = "UI/Panel/ActivityProcessPanel";
    public const int MaxMembers = 4;

    private GS2U_MyTeamInfo m_team;

    public static ActivityProcessPanel Open()
    {
        ActivityProcessPanel panel = SysPanelUtil.Open<ActivityProcessPanel>(ResPath);
        panel.SetTeamMember(Singleton<NewTeamManager>.Instance.myTeamInfo, true);
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<ActivityProcessPanel>();
    }

    public void SetTeamMember(GS2U_MyTeamInfo team, bool updateHead)
    {
        m_team = team;
        if (rootTransform == null)
        {
            return;
        }
        for (int i = 0; i < MaxMembers; ++i)
        {
            Transform row = rootTransform.Find("Team/Member" + i);
            if (row == null) continue;
            bool has = team != null && team.m_infos != null && i < team.m_infos.Count;
            row.gameObject.SetActive(has);
            if (!has) continue;
            TeamMemberInfo info = team.m_infos[i];
            UILabel name = row.Find("Name") == null ? null : row.Find("Name").GetComponent<UILabel>();
            if (name != null) name.text = info.m_playerName;
            UILabel level = row.Find("Level") == null ? null : row.Find("Level").GetComponent<UILabel>();
            if (level != null) level.text = info.m_level.ToString();
            UISlider hp = row.Find("Hp") == null ? null : row.Find("Hp").GetComponent<UISlider>();
            if (hp != null) hp.value = info.m_hpPercent;
        }
    }

    protected override void OnUIResLoaded()
    {
        SetTeamMember(m_team, true);
    }
}
