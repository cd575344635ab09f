/*
 * Shows cross-server arena rankings on two tabs, current and history. OpenCrossArenaRankPanel
 * sends a rank request of type 0, at most once every 10 seconds. Open with
 * GS2U_CrosArenaBattleRanks opens or reactivates the panel and fills the current tab. The history
 * tab's click sends a type 1 request, and the GS2U_CrosArenaBattleHighRanks overload only fills a
 * panel that is already open. Each tab's component is created on its first data and reused after
 * that.
 */
using UnityEngine;
using Locale;
using Network.Messages;
using Network.ServerConfig;
using Common;
using Network;

public class ArenaRankPanel : UIScene {

	/// <summary>
	/// Cooldown deadlines are static, so closing and reopening the panel does not reset them.
	/// </summary>
	private static float requireTimeOne;
	private static float requireTimeTwo;

	private Transform anchorTrs;
	private CurArenaRank m_curArenaRank;
	private HistoryArenaRank m_historyArenaRank;

	public static ArenaRankPanel Open (GS2U_CrosArenaBattleRanks info) {
		ArenaRankPanel panel = Common.UIManager.Instance.FindUISceneByType<ArenaRankPanel> ();
		if (panel == null) {
			panel = Common.UIManager.Instance.OpenScene<ArenaRankPanel> ("UI/Panel/CrossServerArena/ArenaRankPanel", true, true);
		} else {
            panel.rootGameObject.SetActive(true);
        }

		panel.SetInfo (info);
								
		return panel;
	}

    /// <summary>
    /// Unlike the other overload, this one never opens the panel and returns null when none is
    /// open.
    /// </summary>
    public static ArenaRankPanel Open(GS2U_CrosArenaBattleHighRanks info)
    {
        ArenaRankPanel panel = Common.UIManager.Instance.FindUISceneByType<ArenaRankPanel>();
		if (panel != null) {
            panel.SetInfo(info);
		}

		return panel;
    }

	public static void Close () {
		ArenaRankPanel panel = Common.UIManager.Instance.FindUISceneByType<ArenaRankPanel> ();
		if (panel != null) {
			Common.UIManager.Instance.CloseScene (panel);
		}
    }

	protected override void OnUIResLoaded () {
		anchorTrs = rootTransform.FindChild("Anchor");

        UIEventListener.Get(anchorTrs.FindChild("ButtonClose").gameObject).onClick += (_go) =>
        {
            UIManager.Instance.CloseScene(this);
        };

        InitComponent();
	}

    private void InitComponent()
    {
        Transform switchBtn = anchorTrs.FindChild("SwitchButton");
        UIEventListener.Get(switchBtn.FindChild("HistoryArenaRank").gameObject).onClick = (_go) =>
        {
            // The request is sent only until history data has arrived and created
            // m_historyArenaRank, with a 10-second gap between tries; after that the tab sends
            // nothing.
            if (m_historyArenaRank == null && Time.time > requireTimeTwo)
            {
                U2GS_RequestCrosArenaRanks msg = new U2GS_RequestCrosArenaRanks();
                msg.m_type = 1;
                Networker.Instance.SendMessage(msg);

                requireTimeTwo = Time.time + 10f;
            }
        };
    }

    private void SetInfo(GS2U_CrosArenaBattleRanks info)
    {
        if (info == null)
        {
            return;
        }

        if (m_curArenaRank == null)
        {
            m_curArenaRank = Common.UnityUtils.RequireComponent<CurArenaRank>(anchorTrs.FindChild("Content/CurArenaRank").gameObject);
        }

        if (m_curArenaRank != null)
        {
            m_curArenaRank.ComponentStart(info.m_ranks);
        }
    }

    private void SetInfo(GS2U_CrosArenaBattleHighRanks info)
    {
        if (info == null)
        {
            return;
        }

        if (m_historyArenaRank == null)
        {
            m_historyArenaRank = Common.UnityUtils.RequireComponent<HistoryArenaRank>(anchorTrs.FindChild("Content/HistoryArenaRank").gameObject);
        }

        if (m_historyArenaRank != null)
        {
            m_historyArenaRank.ComponentStart(info.m_ranks);
        }
    }

    public static void OpenCrossArenaRankPanel()
    {
        if (Time.time > requireTimeOne)
        {
            U2GS_RequestCrosArenaRanks msg = new U2GS_RequestCrosArenaRanks();
            msg.m_type = 0;
            Networker.Instance.SendMessage(msg);

            requireTimeOne = Time.time + 10f;
        }
        else
        {
            // Shows the shared cooldown prompt when a request comes within 10 seconds of the
            // previous one.
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, 
                                                            TextManager.GetText_S(TextDef.trade_opCD), 
                                                            null, null, 0, MsgPriority.Low, true, true);
        }
    }
}
