/*
 * Keeps the tabs of the other-player window: m_pages lists the available pages and m_current the
 * selected one. Open resets the list to attributes, fashion and the requested page, then shows
 * that page. ShowPage closes both page screens before opening the chosen one, so at most one is
 * up, and Pet or RoleCard open no screen here. UpdateTabs reflects both fields onto the view's tab
 * children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The window that shows another player: a tab per page the server sent data for (attributes
/// and fashion first, then the pet and the ID card as their data arrive); a tab opens its page
/// screen.
/// </summary>
public class CheckOtherPanel : UIScene
{
    public const string ResPath = "UI/Panel/CheckOtherPanel";

    public enum PanelType
    {
        RoleAttribute = 0,
        Fashion = 1,
        Pet = 2,
        RoleCard = 3,
    }

    private readonly List<PanelType> m_pages = new List<PanelType>();
    private PanelType m_current = PanelType.RoleAttribute;

    public static CheckOtherPanel Open(PanelType type)
    {
        CheckOtherPanel panel = SysPanelUtil.Open<CheckOtherPanel>(ResPath);
        panel.m_pages.Clear();
        panel.AddPanelCode(PanelType.RoleAttribute);
        panel.AddPanelCode(PanelType.Fashion);
        panel.AddPanelCode(type);
        panel.ShowPage(type);
        return panel;
    }

    public static void Close()
    {
        // The page screens are closed with the window, since they are separate screens.
        SysPanelUtil.Close<CheckOtherAttributePanel>();
        SysPanelUtil.Close<CheckOtherFashionPanel>();
        SysPanelUtil.Close<CheckOtherPanel>();
    }

    /// <summary>Makes a page's tab available.</summary>
    public void AddPanelCode<T>(T page)
    {
        // Any enum or number converts by value, so 2 becomes Pet; a page already listed is not
        // added again.
        PanelType type = (PanelType)Convert.ToInt32(page);
        if (!m_pages.Contains(type))
        {
            m_pages.Add(type);
        }
        UpdateTabs();
    }

    /// <summary>Shows a page: attributes and fashion open their own screens.</summary>
    public void ShowPage(PanelType type)
    {
        m_current = type;
        SysPanelUtil.Close<CheckOtherAttributePanel>();
        SysPanelUtil.Close<CheckOtherFashionPanel>();
        if (type == PanelType.RoleAttribute)
        {
            CheckOtherAttributePanel page = SysPanelUtil.Open<CheckOtherAttributePanel>("UI/Panel/CheckOtherAttributePanel");
            if (page != null)
                page.ComponentStart();
        }
        else if (type == PanelType.Fashion)
        {
            SysPanelUtil.Open<CheckOtherFashionPanel>("UI/Panel/CheckOtherFashionPanel");
        }
        UpdateTabs();
    }

    private void UpdateTabs()
    {
        // Before the view loads there are no tabs; OnUIResLoaded runs this again.
        if (rootTransform == null)
        {
            return;
        }
        foreach (PanelType type in Enum.GetValues(typeof(PanelType)))
        {
            // Tabs are looked up by enum name, such as Tabs/RoleCard.
            Transform tab = rootTransform.Find("Tabs/" + type);
            if (tab == null) continue;
            tab.gameObject.SetActive(m_pages.Contains(type));
            UIToggle toggle = tab.GetComponent<UIToggle>();
            if (toggle != null) toggle.value = type == m_current;
        }
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
        foreach (PanelType type in Enum.GetValues(typeof(PanelType)))
        {
            // A copy per pass gives each click handler its own page.
            PanelType t = type;
            SysPanelUtil.OnClick(this, "Tabs/" + type, delegate { ShowPage(t); });
        }
        UpdateTabs();
    }
}
