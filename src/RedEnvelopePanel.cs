using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network;
using Network.Messages;

/// <summary>
/// The red envelope screen (UI/Panel/RedEnvelope/RedEnvelopePanel). Its red envelope page (the
/// page the friend screen and the envelope detail open) sends a red envelope to a target kind
/// (the world, the guild, ...; a friend's role id when sent to one friend) with a count, an
/// amount and a wish (RedEnvelopeManager.SendRedEnvelope); its list page asks for the envelopes
/// of the kind (RedEnvelopeQuery, of which the manager grabs one) and lists the envelopes the
/// player has opened, as the manager keeps them, a row showing its detail (RedEnvelopeInfo); its
/// history page asks for the player's record (RedEnvelopeHistory) and shows the manager's.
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
    private Transform m_listPage;
    private Transform m_historyPage;
    private NetMessageReg m_msgReg;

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
        m_listPage = rootTransform.Find("Anchor/ListPage");
        m_historyPage = rootTransform.Find("Anchor/HistoryPage");
        Singleton<RedEnvelopeManager>.Instance.m_historyChanged += ShowHistory;
        // A grabbed envelope, or a fresh detail of one, joins the manager's records after its
        // handler has run (it was bound first); the detail a row asked for opens on the fresh one.
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_RobRedEnvelopeAck>(msg => ShowList()),
            NetMessageReg.Bind<GS2U_RedEnvelopeInfoAck>(msg =>
            {
                ShowList();
                if (msg.m_red.m_baseInfo.m_redUID == Singleton<RedEnvelopeManager>.Instance.curSelectRedID)
                    RedEnvelopeDetailHistoryPanel.Open();
            }));
        ShowPage();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        if (Singleton<RedEnvelopeManager>.Instance != null)
            Singleton<RedEnvelopeManager>.Instance.m_historyChanged -= ShowHistory;
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    private void ShowPage()
    {
        rootTransform.Find("Anchor/SendPage").gameObject.SetActive(s_page == TotalPageType.RedEnvelope);
        rootTransform.Find("Anchor/ListPage").gameObject.SetActive(s_page == TotalPageType.List);
        rootTransform.Find("Anchor/HistoryPage").gameObject.SetActive(s_page == TotalPageType.History);
        RedEnvelopeManager mgr = Singleton<RedEnvelopeManager>.Instance;
        if (s_page == TotalPageType.List)
        {
            ShowList();
            mgr.RedEnvelopeQuery((int)s_type);
        }
        else if (s_page == TotalPageType.History)
        {
            ShowHistory();
            mgr.RedEnvelopeHistory();
        }
    }

    /// <summary>The list page: one row per envelope the player has opened (the manager's latest
    /// record of it), with its sender and the money taken of all; a row asks for its detail, shown
    /// when it comes.</summary>
    private void ShowList()
    {
        RedEnvelopeManager mgr = Singleton<RedEnvelopeManager>.Instance;
        List<ulong> ids = new List<ulong>();
        foreach (redEnvelopeInfo info in mgr.detailHistorys)
        {
            if (!ids.Contains(info.m_baseInfo.m_redUID))
                ids.Add(info.m_baseInfo.m_redUID);
        }
        for (int i = 0; i < ids.Count; i++)
        {
            redEnvelopeBaseInfo red = mgr.GetDetailHistoryByRedID(ids[i]).m_baseInfo;
            Transform row = Row(m_listPage, i, red.m_creatorName, red.m_takenMoney + "/" + red.m_allMoney);
            ulong id = ids[i];
            UIEventListener.Get(row.gameObject).onClick = go => mgr.RedEnvelopeInfo(id);
        }
        HideRows(m_listPage, ids.Count);
    }

    /// <summary>The history page: the player's record as the manager keeps it, each row with the
    /// envelope's sender and the money taken.</summary>
    private void ShowHistory()
    {
        List<redEnvelopeHistory> historys = Singleton<RedEnvelopeManager>.Instance.historys;
        for (int i = 0; i < historys.Count; i++)
            Row(m_historyPage, i, historys[i].m_creatorName, historys[i].m_takeMoney.ToString());
        HideRows(m_historyPage, historys.Count);
    }

    /// <summary>Row index of a page (child 0, the hidden Item, is the template; row i is child
    /// i + 1, cloned when missing), shown with its name and money.</summary>
    private static Transform Row(Transform page, int index, string name, string money)
    {
        Transform row;
        if (index + 1 < page.childCount)
        {
            row = page.GetChild(index + 1);
        }
        else
        {
            row = (GameObject.Instantiate(page.GetChild(0).gameObject)).transform;
            row.parent = page;
            row.localScale = Vector3.one;
        }
        row.name = index.ToString();
        row.gameObject.SetActive(true);
        row.Find("Name").GetComponent<UILabel>().text = name;
        row.Find("Money").GetComponent<UILabel>().text = money;
        return row;
    }

    /// <summary>Hides the rows a longer fill left past count and lays the page out again.</summary>
    private static void HideRows(Transform page, int count)
    {
        for (int i = count + 1; i < page.childCount; i++)
            page.GetChild(i).gameObject.SetActive(false);
        page.GetComponent<UIGrid>().Reposition();
    }

    private void OnClickSend(GameObject go)
    {
        uint envelopeCount;
        uint money;
        if (!uint.TryParse(m_num.value, out envelopeCount) || envelopeCount == 0 || !uint.TryParse(m_money.value, out money) || money < envelopeCount)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.redenvelope_input), null, null);
            return;
        }
        Singleton<RedEnvelopeManager>.Instance.SendRedEnvelope(NormalEnvelope, (int)s_type, s_targetID, envelopeCount, money, m_wish.value);
        Close();
    }
}
