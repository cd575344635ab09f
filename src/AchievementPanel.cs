using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Locale;

/// <summary>
/// The achievement book: a tab per achievement kind and one for the badges; each achievement row
/// shows its progress and, once complete, a button that claims its reward (the diamond flies to
/// the points counter).
/// </summary>
public class AchievementPanel : UIScene
{
    public const string ResPath = "UI/Panel/AchievementPanel";

    public enum AchiToggleType
    {
        Achievement = 0,
        Badge = 1,
    }

    /// <summary>The label before the badge completion percentage (setup text "achievement_badge_done").</summary>
    public static string BadgeDoneStr
    {
        get { return Database.Cfgglobalsetup.GetString("achievement_badge_done"); }
    }

    public List<AchievementManager.AchieveItem> m_achieveList = new List<AchievementManager.AchieveItem>();
    private AchiToggleType m_toggle = AchiToggleType.Achievement;

    public static AchievementPanel Open()
    {
        AchievementPanel panel = SysPanelUtil.Open<AchievementPanel>(ResPath);
        panel.Reset();
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<AchievementPanel>();
    }

    /// <summary>Selects the tab shown first.</summary>
    public void SetBeginToggle(AchiToggleType type)
    {
        m_toggle = type;
        Reset();
    }

    /// <summary>Draws the list again from m_achieveList.</summary>
    public void Reset()
    {
        if (rootTransform == null)
        {
            return;
        }
        foreach (AchiToggleType toggleType in Enum.GetValues(typeof(AchiToggleType)))
        {
            Transform tab = rootTransform.Find("Tabs/" + toggleType);
            UIToggle toggle = tab == null ? null : tab.GetComponent<UIToggle>();
            if (toggle != null) toggle.value = toggleType == m_toggle;
        }
        ResetBadges();
        Transform grid = rootTransform.Find("List/Grid");
        Transform itemTemplate = rootTransform.Find("List/Item");
        if (grid == null || itemTemplate == null)
        {
            return;
        }
        itemTemplate.gameObject.SetActive(false);
        for (int i = grid.childCount - 1; i >= 0; --i)
        {
            GameObject.Destroy(grid.GetChild(i).gameObject);
        }
        if (m_achieveList == null)
        {
            return;
        }
        foreach (AchievementManager.AchieveItem item in m_achieveList)
        {
            AchievementManager.AchieveItem a = item;
            GameObject go = NGUITools.AddChild(grid.gameObject, itemTemplate.gameObject);
            go.SetActive(true);
            go.name = a.Id.ToString();
            UILabel progress = go.transform.Find("Progress") == null ? null : go.transform.Find("Progress").GetComponent<UILabel>();
            // TargetNum -1: every step is claimed (no further step), so the row reads done.
            bool finished = a.TargetNum < 0;
            if (progress != null) progress.text = finished ? TextManager.GetText_S(TextDef.common_CompletedStr) : string.Format("{0}/{1}", a.CompleteNum, a.TargetNum);
            go.transform.Find("Name").GetComponent<UILabel>().text = a.m_name;
            go.transform.Find("Desc").GetComponent<UILabel>().text = a.m_description;
            Transform btn = go.transform.Find("BtnGet");
            bool complete = !finished && a.CompleteNum >= a.TargetNum;
            if (btn != null)
            {
                btn.gameObject.SetActive(complete);
                UIEventListener.Get(btn.gameObject).onClick = delegate { Singleton<AchievementManager>.Instance.RequestAchieveValue(a.Id); };
            }
        }
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null) uiGrid.Reposition();
    }

    /// <summary>On the badge tab, each badge collection with its name and how many of its badges
    /// are owned; a click shows the collection's badges (BadgeObjectPanel).</summary>
    private void ResetBadges()
    {
        Transform badges = rootTransform.Find("Badges");
        if (badges == null)
        {
            return;
        }
        badges.gameObject.SetActive(m_toggle == AchiToggleType.Badge);
        Transform grid = badges.Find("Grid");
        Transform itemTemplate = badges.Find("Item");
        itemTemplate.gameObject.SetActive(false);
        for (int i = grid.childCount - 1; i >= 0; --i)
        {
            GameObject.Destroy(grid.GetChild(i).gameObject);
        }
        AchievementManager mgr = Singleton<AchievementManager>.Instance;
        foreach (AchievementManager.BadgeItem item in mgr.GetAllBadgeItems())
        {
            Database.Cfgachievecollection info = item.m_badgeInfo;
            List<int> items = info.GetItems();
            int owned = items.FindAll(id => mgr.IsOwnedBadgeItem(info.map, id)).Count;
            GameObject go = NGUITools.AddChild(grid.gameObject, itemTemplate.gameObject);
            go.SetActive(true);
            go.name = info.id.ToString();
            go.transform.Find("Name").GetComponent<UILabel>().text = info.describe;
            go.transform.Find("Count").GetComponent<UILabel>().text = string.Format("{0}/{1}", owned, items.Count);
            UIEventListener.Get(go).onClick = delegate { BadgeObjectPanel.Open(info.id); };
        }
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null) uiGrid.Reposition();
    }

    /// <summary>A copy of the reward diamond at pos, for the flight to the points counter.</summary>
    public GameObject CopyDiamondGameObject(Vector3 pos)
    {
        Transform dia = rootTransform == null ? null : rootTransform.Find("Diamond");
        GameObject copy = dia != null ? UnityEngine.Object.Instantiate(dia.gameObject) as GameObject : new GameObject("Diamond");
        copy.transform.parent = rootTransform;
        copy.transform.localScale = Vector3.one;
        copy.transform.position = pos;
        copy.SetActive(true);
        return copy;
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
        SysPanelUtil.OnClick(this, "Tabs/Achievement", delegate
        {
            m_toggle = AchiToggleType.Achievement;
            m_achieveList = Singleton<AchievementManager>.Instance.GetOrdedSchedulesByType(AchievementType.Achievement);
            Reset();
        });
        SysPanelUtil.OnClick(this, "Tabs/Badge", delegate
        {
            m_toggle = AchiToggleType.Badge;
            m_achieveList = Singleton<AchievementManager>.Instance.GetOrdedSchedulesByType(AchievementType.Badge);
            Reset();
        });
        m_achieveList = Singleton<AchievementManager>.Instance.GetOrdedSchedulesByType(m_toggle == AchiToggleType.Badge ? AchievementType.Badge : AchievementType.Achievement);
        Reset();
    }
}
