using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Locale;
using Network;
using Network.Messages;

/// <summary>
/// The revive screen (UI/Panel/RevivalPanel), opened when the local player dies on a map that
/// revives (also the field maps): the revive button asks the server to revive (U2GS_RequestRevive)
/// and the leave button (hidden on a field map) leaves the copy (ActivityPanel's leave flow hides the screen meanwhile with
/// SetPanelActive(false) and shows it again when the player stays). In battle mode the player
/// revives only after a count down.
/// </summary>
public class RevivalPanel : UIScene
{
    public const string ViewPath = "UI/Panel/RevivalPanel";
    /// <summary>Seconds a battle-mode revive waits.</summary>
    public const float BattleReviveWait = 10f;

    private static bool s_battleMode;
    private float m_waitUntil;
    private UILabel m_countDown;
    private GameObject m_leave;

    public static RevivalPanel Open(bool battleMode)
    {
        s_battleMode = battleMode;
        RevivalPanel panel = UIManager.Instance.FindUISceneByType<RevivalPanel>(true);
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.Reset();
            return panel;
        }
        return UIManager.Instance.OpenScene<RevivalPanel>(ViewPath, true, false);
    }

    public static void Close()
    {
        RevivalPanel panel = UIManager.Instance.FindUISceneByType<RevivalPanel>(true);
        if (panel != null)
            UIManager.Instance.CloseScene(panel, true);
    }

    /// <summary>Hides or shows the open revive screen without closing it.</summary>
    public static void SetPanelActive(bool active)
    {
        RevivalPanel panel = UIManager.Instance.FindUISceneByType<RevivalPanel>(true);
        if (panel != null)
            panel.gameObject.SetActive(active);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        m_countDown = rootTransform.Find("Anchor/CountDown").GetComponent<UILabel>();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnRevive").gameObject).onClick = OnClickRevive;
        m_leave = rootTransform.Find("Anchor/BtnLeave").gameObject;
        UIEventListener.Get(m_leave).onClick = ActivityPanel.OnClickLeaveCopyMap;
        Reset();
    }

    private void Reset()
    {
        m_waitUntil = s_battleMode ? Time.time + BattleReviveWait : Time.time;
        if (m_countDown != null)
            m_countDown.text = string.Empty;
        // Leave is offered where the main screen offers it (ActivityPanel.UpdateLeaveMapBtnState):
        // not on a field map, where there is no copy to leave.
        PelnoTra.Scene world = PelnoTra.WorldState.activeScene;
        Database.Cfgmapsetting map = world == null ? null : Database.Cfgmapsetting.Get(world.mapId);
        if (m_leave != null)
            m_leave.SetActive(map != null && map.type != 0 && !Database.MapUtil.MapIsGuildGrab(map) && !Database.MapUtil.MapIsGuildPVPBattle(map));
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (m_countDown == null)
            return;
        float left = m_waitUntil - Time.time;
        m_countDown.text = left > 0f ? Mathf.CeilToInt(left).ToString() : string.Empty;
    }

    private void OnClickRevive(GameObject go)
    {
        if (Time.time < m_waitUntil)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.revive_tips_camp), null, null);
            return;
        }
        Networker.Instance.SendMessage(new U2GS_RequestRevive());
        Close();
    }
}
