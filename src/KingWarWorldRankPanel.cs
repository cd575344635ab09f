/*
 * Shows a world ranking list that slides in from the screen edge and refreshes itself from the
 * server. Open either loads the scene or reactivates the existing one, then fills the rows through
 * GenList. While the panel updates, OnUpdate sends a rank request once per second. The player's
 * own row is first filled from the static m_myRank and m_myHurt when resources load, and
 * SetMyRankingAndDamage and SetMyKillNumber overwrite it later. OnClick_Show moves the whole
 * offset node between two x positions.
 */
using Common;
using Common.ResourceManager;
using Network;
using Network.Messages;
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 功能:世界排名面板
/// </summary>
public class KingWarWorldRankPanel : UIScene
{
    /// <summary>
    /// Stays true until the first GenList call that has data, so only that call resets the scroll
    /// view and later refreshes keep the user's scroll position.
    /// </summary>
    bool isNewOpen = true;
    #region 成员变量
    /// <summary>
    /// 每秒请求刷新
    /// </summary>
    private const float IntervalTime = 1;
    /// <summary>
    /// Countdown in seconds to the next rank request; starting at 1 means the first request goes
    /// out about one second after updates begin.
    /// </summary>
    private float m_intervalTime = 1;
    /// <summary>
    /// Starts true because OnUIResLoaded calls OnClick_Show once, which flips it to false, so the
    /// panel first appears in the shown position.
    /// </summary>
    private bool m_hide = true;
    private Vector3 m_hidePos = new Vector3(-121, 0, 0);
    private Vector3 m_showPos = new Vector3(121, 0, 0);
    private Transform m_offset;
    private Transform m_showBtn;

    private Transform m_list;
    private Transform m_node;
    private UILabel m_myRankLabel;
    private UILabel m_myName;
    private UILabel m_myHurtLabel;
    /// <summary>
    /// Static, so values stored before the panel exists are read when the labels are first filled
    /// in OnUIResLoaded; this class never writes them.
    /// </summary>
    public static int m_myHurt;
    public static int m_myRank;
    #endregion
    #region 公开方法
    /// <summary>
    /// Looks for an existing instance first so repeated rank messages refresh one panel instead of
    /// opening another; the list is rebuilt from msg in both cases.
    /// </summary>
    public static KingWarWorldRankPanel Open(GS2U_ActivityMapRankData msg)
    {
        KingWarWorldRankPanel panel = UIManager.Instance.FindUISceneByType<KingWarWorldRankPanel>(false);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<KingWarWorldRankPanel>("UI/Panel/Daily/BossBattleRankPanel", false, true);
        }
        else
        {
            panel.rootGameObject.SetActive(true);
        }
        // GenList dereferences m_list and m_node, which OnUIResLoaded assigns, so the scene's
        // resources must be loaded by this point.
        panel.GenList(msg);
        return panel;
    }

    public static void Close()
    {
        var panel = UIManager.Instance.FindUISceneByType<KingWarWorldRankPanel>(false);
        if (panel != null)
            UIManager.Instance.CloseScene(panel, true);
    }
    #endregion
    #region 重载方法
    /// <summary>
    /// 场景界面创建成功时调用
    /// </summary>
    protected override void OnUIResLoaded()
    {
        m_offset = rootTransform.Find("Anchor/Offset");
        // The offset node and the arrow button both toggle the panel; the offset uses += and the
        // button uses =, which replaces any handler already on the button.
        UIEventListener.Get(m_offset.gameObject).onClick += OnClick_Show;
        m_showBtn = m_offset.Find("showBtn/Btn");
        UIEventListener.Get(m_showBtn.gameObject).onClick = OnClick_Show;

        rootTransform.Find("Anchor/Offset/Toggles/Family").gameObject.SetActive(false);

        m_list = rootTransform.Find("Anchor/Offset/List");
        // Row "0" is both the template that GenList clones and the first visible row.
        m_node = rootTransform.Find("Anchor/Offset/List/0");
        m_myRankLabel = rootTransform.Find("Anchor/Offset/MyRank/Rank").GetComponent<UILabel>();
        m_myName = rootTransform.Find("Anchor/Offset/MyRank/Name").GetComponent<UILabel>();
        m_myHurtLabel = rootTransform.Find("Anchor/Offset/MyRank/Value").GetComponent<UILabel>();

        // A rank of 0 or below shows the localized "not ranked" text instead of a number.
        m_myRankLabel.text = m_myRank > 0 ? m_myRank.ToString() : Locale.TextManager.GetText_S(Locale.TextDef.rank_noTop);
        m_myName.text = PelnoTra.LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.Name);
        m_myHurtLabel.text = UIData.FormatNum(m_myHurt, 2);
        OnClick_Show(null);
    }
    public override void OnUpdate()
    {
        base.OnUpdate();
        m_intervalTime -= Time.deltaTime;
        if (m_intervalTime <= 0)
        {
            U2GS_RequestActivityMapRank rankReq = new U2GS_RequestActivityMapRank();
            rankReq.m_type = (byte)5;
            Networker.Instance.SendMessage(rankReq);
            // Reset to the full interval rather than subtracting it, so any overshoot is dropped
            // and requests drift slightly past one second apart.
            m_intervalTime = IntervalTime;

        }
    }
    /// <summary>
    /// 生成排名列表
    /// </summary>
    private void GenList(GS2U_ActivityMapRankData msg)
    {
        // With no data every row, including the template row, is hidden.
        if (msg == null || msg.m_data == null)
        {
            for (int i = 0; i < m_list.childCount; i++)
            {
                m_list.GetChild(i).gameObject.SetActive(false);
            }
            return;
        }
        var info = msg.m_data;
        // Sorts the message's own list in place, highest m_value first; values 50, 200, 120 become
        // 200, 120, 50 and are shown with ranks 1, 2, 3.
        info.Sort((a, b) => { return b.m_value.CompareTo(a.m_value); });
        int index = 0;
        for (int i = 0; i < info.Count; i++)
        {
            // Rows are looked up by name equal to their index, so rows made by earlier refreshes
            // are reused and only missing ones are cloned from the template.
            var node = m_list.Find(index.ToString());
            if (node == null)
            {
                GameObject itemGo = UnityEngine.Object.Instantiate(m_node.gameObject) as GameObject;
                node = itemGo.transform;
                node.name = index.ToString();
                node.parent = m_list;
            }
            node.Reset();
            node.gameObject.SetActive(true);
            var rank = info[i];

            var rankLabel = node.Find("Rank").GetComponent<UILabel>();
            rankLabel.gameObject.SetActive(true);
            // The shown rank is the position after sorting, not a rank from the server, so equal
            // values still get consecutive numbers.
            rankLabel.text = (index + 1).ToString();
            node.Find("Name").GetComponent<UILabel>().text = rank.m_name;
            node.Find("Value").GetComponent<UILabel>().text = UIData.FormatNum(rank.m_value, 2);
            index++;
        }
        // Hides rows left over from an earlier, longer list.
        for (int i = index; i < m_list.childCount; i++)
        {
            m_list.GetChild(i).gameObject.SetActive(false);
        }
        // Re-lays out the rows after their active states changed.
        UIGrid grid = m_list.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }
        if (isNewOpen)
        {
            UIScrollView scroll = m_list.GetComponent<UIScrollView>();
            if (scroll != null)
            {
                scroll.ResetPosition();
            }
            isNewOpen = false;
        }
    }
    /// <summary>
    /// 设置我的排名和伤害
    /// </summary>
    public void SetMyRankingAndDamage(GS2U_MyRankingAndDamage msg)
    {
        if (msg == null)
            return;
        // Unlike OnUIResLoaded, this writes the ranking number even when it is 0.
        m_myRankLabel.text = msg.m_ranking.ToString();
        m_myHurtLabel.text = UIData.FormatNum(msg.m_damage, 2);
    }
    public void SetMyKillNumber(GS2U_MyKillNumber msg)
    {
        if (msg == null)
            return;
        // Reuses the damage label for the kill count and the rank label for the localized kill
        // caption.
        m_myHurtLabel.text = msg.m_killNumber.ToString();
        m_myRankLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.task_kill) + ": ";
    }
    protected override void OnPreDestroy()
    {
        // The loop stops before index 0, so only clones are destroyed and the template row stays.
        for (int i = m_list.childCount - 1; i > 0; i--)
        {
            GameObject.Destroy(m_list.GetChild(i).gameObject);
        }
    }
    #endregion
    #region 私有方法

    /// <summary>
    /// 切换面板显示与隐藏
    /// </summary>
    void OnClick_Show(GameObject go)
    {
        m_hide = !m_hide;
        m_showBtn.localRotation = Quaternion.Euler(0, 0, m_hide ? 0 : 180);
        m_offset.localPosition = m_hide ? m_hidePos : m_showPos;
    }
    #endregion
}
