/*
 * Shows a head panel for a wild boss target from a GS2U_NoticeWildBossTarget message, loading the
 * same prefab path as WildBossBelongToPanel. OPen stores the message statically and then opens the
 * panel or reactivates the existing one. Loading hides the main panel's activity tips and fills
 * the name and team icon. Clicking the background selects the target entity in the active scene.
 * OnUpdate closes the panel once the local player's hate list is empty, checking every 5 seconds.
 */
using System;
using System.Linq;
using UnityEngine;
using Common;
using PelnoTra;
using UniScene;
using Network.Messages;

public class WildBossTarget : UIScene
{
    private static GS2U_NoticeWildBossTarget mInfo;
    private UILabel nameLabel;
    private Transform iconTran;
    private GameObject bg;

    /// <summary>
    /// Null info returns null; otherwise an existing panel is refreshed at once through SetInfos.
    /// </summary>
    public static WildBossTarget OPen(GS2U_NoticeWildBossTarget info)
    {
        if (info == null)
        {
            return null;
        }
        mInfo = info;
        WildBossTarget panel = UIManager.Instance.FindUISceneByType<WildBossTarget>(false);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<WildBossTarget>(
                "UI/Panel/HeadPanel/WildBossBelongToPanel", false, true);
        }
        else
        {
            panel.rootGameObject.SetActive(true);
            panel.SetInfos(info);
        }
        return panel;
    }

    public static void Close()
    {
        WildBossTarget panel = UIManager.Instance.FindUISceneByType<WildBossTarget>(false);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        MainPanel MainPanelUI = UIManager.Instance.FindUISceneByType<MainPanel>(false);
        if (MainPanelUI != null && MainPanelUI.GetActivityTips != null)
        {
            MainPanelUI.GetActivityTips.transform.localScale = Vector3.zero;
        }
        nameLabel = base.rootTransform.FindChild("Offset/Name").GetComponent<UILabel>();
        iconTran = base.rootTransform.FindChild("Offset/Icon");
        bg = base.rootTransform.FindChild("Offset/BG").gameObject;
        if (mInfo != null)
        {
            SetInfos(mInfo);
        }
    }

    /// <summary>
    /// Clears the static message so that a later load without OPen finds mInfo null and skips
    /// SetInfos.
    /// </summary>
    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        mInfo = null;
        MainPanel MainPanelUI = UIManager.Instance.FindUISceneByType<MainPanel>(false);
        if (MainPanelUI != null && MainPanelUI.GetActivityTips != null)
        {
            MainPanelUI.GetActivityTips.transform.localScale = Vector3.one;
        }
       
    }

    /// <summary>
    /// Each call replaces the background click handler. The handler captures this info, so a click
    /// looks up its m_targetCode in the scene active at click time and selects it only if found.
    /// </summary>
    private void SetInfos(GS2U_NoticeWildBossTarget info)
    {
        nameLabel.text = info.m_name;
        iconTran.localScale = info.m_isTeam ? Vector3.one : Vector3.zero;

        UIEventListener.Get(this.bg).onClick = (GameObject _go) =>
        {
            var client_scene = WorldState.activeScene;
            if (client_scene != null)
            {
                var entity = client_scene.FindEntity(info.m_targetCode);
                if (entity != null)
                {
                    LPersistentData.backboard.Write_ObjectSelected(entity);
                }
            }
        };
    }

    /// <summary>
    /// nextUpdateTime starts at 0, so the first frame checks. After that, checks come at most every
    /// 5 seconds, e.g. a check at Time.time 12.3 means the next one comes after 17.3. A null props
    /// or hate list leaves the panel open.
    /// </summary>
    private float nextUpdateTime = 0;
    public override void OnUpdate()
    {
        
        if (Time.time > nextUpdateTime)
        {
            nextUpdateTime = Time.time + 5.0f;
            var LpProp = PelnoTra.LPersistentData.props;
            if (LpProp != null && LpProp.hatelistProp != null && LpProp.hatelistProp.Count <= 0)
            {
                UIManager.Instance.CloseScene(this);
            }
        }
    }
}
