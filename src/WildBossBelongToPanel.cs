/*
 * Shows a head panel with a name label and a team icon, filled from a server GS2U_MapBossInfo
 * message. Open stores the message in the static mInfo and then either opens the panel or
 * reactivates the existing one. Loading hides the main panel's activity tips, fills the labels
 * from mInfo and starts a 3-second timer that queries the server for the boss by its code.
 * OnPreDestroy clears mInfo, removes the timer and restores the tips.
 */
using System;
using UnityEngine;
using Common;
using Network;
using Locale;
using Network.Messages;
using Common.Base;

public class WildBossBelongToPanel : UIScene
{
    private UILabel nameLabel;
    private static GS2U_MapBossInfo mInfo;
    private int timeID;
    private Transform iconTran;

    /// <summary>
    /// Returns null for null info. An existing panel is updated only after nameLabel has been
    /// found; before that, OnUIResLoaded picks up mInfo itself.
    /// </summary>
    public static WildBossBelongToPanel Open(GS2U_MapBossInfo info)
    {
        if (info == null)
        {
            return null;
        }
        mInfo = info;
        WildBossBelongToPanel panel = UIManager.Instance.FindUISceneByType<WildBossBelongToPanel>(false);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<WildBossBelongToPanel>(
                "UI/Panel/HeadPanel/WildBossBelongToPanel", false, true);
        }
        else
        {
            panel.rootGameObject.SetActive(true);
            if (panel.nameLabel != null)
            {
                panel.UpdateInfo(info);
            }
        }
        return panel;
    }

    public static void Close()
    {
        WildBossBelongToPanel panel = UIManager.Instance.FindUISceneByType<WildBossBelongToPanel>(false);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    protected override void OnUIResLoaded()
    {
        MainPanel MainPanelUI = UIManager.Instance.FindUISceneByType<MainPanel>(false);
        if (MainPanelUI != null && MainPanelUI.GetActivityTips != null)
        {
            MainPanelUI.GetActivityTips.transform.localScale = Vector3.zero;
        }
        nameLabel = base.rootTransform.FindChild("Offset/Name").GetComponent<UILabel>();
        this.iconTran = base.rootTransform.FindChild("Offset/Icon");
        UpdateInfo(mInfo);
        // The timer id is kept so OnPreDestroy can remove it. The callback sends a query only when
        // mInfo is set and its code is nonzero.
        timeID = TimerUtil.SetTimeOut(3.0f, () =>
        {
            if (this == null)
            {
                return;
            }
            if (mInfo != null && mInfo.m_code != 0)
            {
                U2GS_QueryMapBossInfo msg = new U2GS_QueryMapBossInfo();
                msg.m_targetCode = mInfo.m_code;
                Networker.Instance.SendMessage(msg);
            }
        }, -1);
    }

    public void UpdateInfo(GS2U_MapBossInfo info)
    {
        mInfo = info;
        // The team icon is shown by scale one and hidden by scale zero.
        iconTran.localScale = info.m_isTeam ? Vector3.one : Vector3.zero;
        nameLabel.text = info.m_name;
    }

    protected override void OnPreDestroy()
    {
        mInfo = null;
        base.OnPreDestroy();
        TimerUtil.RemoveTimeOut(this.timeID);
        MainPanel MainPanelUI = UIManager.Instance.FindUISceneByType<MainPanel>(false);
        if (MainPanelUI != null && MainPanelUI.GetActivityTips != null)
        {
            MainPanelUI.GetActivityTips.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Closes the panel when the given monster code equals the stored boss code.
    /// </summary>
    public void CheckIsWildBoss(UInt64 monsterCode)
    {
        if (mInfo != null && monsterCode == mInfo.m_code)
        {
            Close();
        }
    }
}
