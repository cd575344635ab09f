using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The red envelope screen (UI/Panel/RedEnvelope/RedEnvelopePanel). Its red envelope page (the
/// page the friend screen and the envelope detail open) sends a red envelope to a target kind
/// (the world, the guild, ...; a friend's role id when sent to one friend) with a count, an
/// amount and a wish (RedEnvelopeManager.SendRedEnvelope); its list page asks for the envelopes
/// of the kind (RedEnvelopeQuery) and its history page for the player's record
/// (RedEnvelopeHistory).
/// </summary>
public class RedEnvelopePanel : UIScene
{
    public const string ViewPath = "UI/Panel/RedEnvelope/RedEnvelopePanel";

    /// <summary>The page the screen opens on.</summary>
    public enum TotalPageType
    {
        RedEnvelope = 0,
        List,
        History,
    }

    /// <summary>Whom envelopes go to (the server's target type; 5 is a friend).</summary>
    public enum RedEnvelopePageType
    {
        World = 1,
        Guild = 2,
        Team = 3,
        Nearby = 4,
        Friend = 5,
    }

    /// <summary>Kind of an envelope sent from this screen (an ordinary one).</summary>
    public const int NormalEnvelope = 0;

    private static TotalPageType s_page;
    private static RedEnvelopePageType s_type = RedEnvelopePageType.Friend;
    private static ulong s_targetID;

    private UIInput m_num;
    private UIInput m_money;
    private UIInput m_wish;

    public static RedEnvelopePanel Open(TotalPageType page, RedEnvelopePageType type, ulong targetID = 0)
    {
        s_page = page;
        s_type = type;
        s_targetID = targetID;
        RedEnvelopePanel panel = UIManager.Instance.FindUISceneByType<RedEnvelopePanel>(false);
        if (panel != null)
        {
            panel.ShowPage();
            return panel;
        }
        return UIManager.Instance.OpenScene<RedEnvelopePanel>(ViewPath, true, false);
    }

    public static void Close()
    {
        RedEnvelopePanel panel = UIManager.Instance.FindUISceneByType<RedEnvelopePanel>(false);
        if (panel != null)
            UIManager.Instance.CloseScene(panel, true);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
        UIEventListener.Get(rootTransform.Find("Anchor/Tabs/List").gameObject).onClick = go => { s_page = TotalPageType.List; ShowPage(); };
        UIEventListener.Get(rootTransform.Find("Anchor/Tabs/Send").gameObject).onClick = go => { s_page = TotalPageType.RedEnvelope; ShowPage(); };
        UIEventListener.Get(rootTransform.Find("Anchor/Tabs/History").gameObject).onClick = go => { s_page = TotalPageType.History; ShowPage(); };
        m_num = rootTransform.Find("Anchor/SendPage/Num").GetComponent<UIInput>();
        m_money = rootTransform.Find("Anchor/SendPage/Money").GetComponent<UIInput>();
        m_wish = rootTransform.Find("Anchor/SendPage/Wish").GetComponent<UIInput>();
        UIEventListener.Get(rootTransform.Find("Anchor/SendPage/BtnSend").gameObject).onClick = OnClickSend;
        ShowPage();
    }

    private void ShowPage()
    {
        rootTransform.Find("Anchor/SendPage").gameObject.SetActive(s_page == TotalPageType.RedEnvelope);
        rootTransform.Find("Anchor/ListPage").gameObject.SetActive(s_page == TotalPageType.List);
        rootTransform.Find("Anchor/HistoryPage").gameObject.SetActive(s_page == TotalPageType.History);
        RedEnvelopeManager mgr = Singleton<RedEnvelopeManager>.Instance;
        if (s_page == TotalPageType.List)
            mgr.RedEnvelopeQuery((int)s_type);
        else if (s_page == TotalPageType.History)
            mgr.RedEnvelopeHistory();
    }

    private void OnClickSend(GameObject go)
    {
        uint num;
        uint money;
        if (!uint.TryParse(m_num.value, out num) || num == 0 || !uint.TryParse(m_money.value, out money) || money < num)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.redenvelope_input), null, null);
            return;
        }
        Singleton<RedEnvelopeManager>.Instance.SendRedEnvelope(NormalEnvelope, (int)s_type, s_targetID, num, money, m_wish.value);
        Close();
    }
}
