/*
 * Hosts the crafting window, with tabs for items, equipment and runes, each driven by its own
 * sub-panel component under Content. Open finds or opens the scene and records the page to show.
 * ApplyOpenPage turns that page's toggle on only after loading and before closing, which is why
 * OnUIResLoaded applies it again. CheckFunction lets a tab work only while its menu entry is
 * active. UpdatePrompt sends refreshes from a tinker config to the matching sub-panel.
 */
using UnityEngine;
using Locale;

public class ResourceMakePanel : MaximizeBasePanel
{
    public enum ResourcePage
    {
        Items,
        Equips,
        Runes,
    }

    Transform contentTrs;
    public MakeItemsPanel m_makeItemsPanel;
    public MakeEquipsPanel m_makeEquipsPanel;
    MakeRunesPanel m_makeRunesPanel;

    /// <summary>
    /// Page shown when the window opens; Equips unless Open is given another.
    /// </summary>
    ResourcePage openPage = ResourcePage.Equips;

    public static ResourceMakePanel Open(ResourcePage page = ResourcePage.Equips)
    {
        ResourceMakePanel instance = Common.UIManager.Instance.FindUISceneByType<ResourceMakePanel>(true);
        if (instance == null)
        {
            instance = Common.UIManager.Instance.OpenScene<ResourceMakePanel>("UI/Panel/ResExchangePanel/CompoundPanel", true, false);
        }
        else
        {
            instance.rootGameObject.SetActive(true);
        }
        instance.SetOpenPage(page);
        return instance;
    }

    public static ResourceMakePanel OpenWithRune()
    {
        return Open( ResourcePage.Runes );
    }

    public static void Close()
    {
        ResourceMakePanel instance = Common.UIManager.Instance.FindUISceneByType<ResourceMakePanel>(false);
        if (instance != null)
        {
            Common.UIManager.Instance.CloseScene(instance, true);
        }
    }

    #region BasePanel override
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        contentTrs = m_panelOffset.FindChild("Content");
        // The sub-panel components come from the Items, Equips and Runes children of Content.
        m_makeItemsPanel = Common.UnityUtils.RequireComponent<MakeItemsPanel>(contentTrs.FindChild("Items").gameObject);
        m_makeEquipsPanel = Common.UnityUtils.RequireComponent<MakeEquipsPanel>(contentTrs.FindChild("Equips").gameObject);
        m_makeRunesPanel = Common.UnityUtils.RequireComponent<MakeRunesPanel>(contentTrs.FindChild("Runes").gameObject);

        UpdateRedPoint();
        Singleton<UniScene.VFXManager>.Instance.PreloadPrefab("ui/vfx_25_69", true, true);

        ApplyOpenPage();
    }

    /// <summary>
    /// The page is stored first, so a call made before loading still takes effect when
    /// OnUIResLoaded applies it.
    /// </summary>
    protected void SetOpenPage(ResourcePage _page)
    {
        openPage = _page;
        ApplyOpenPage();
    }

    protected void ApplyOpenPage()
    {
        if (!hasLoaded || hasClosed)
        {
            return;
        }

        // The toggle is found by the enum's name; for example, Runes selects the child named
        // Runes. Calling the click handler directly runs the same path a tap would.
        UIToggle anchorToggle = m_mainToggleList.Find(openPage.ToString()).GetComponent<UIToggle>();
        if (anchorToggle != null)
        {
            anchorToggle.value = true;
            OnClick_MainToggle(anchorToggle.gameObject);
        }
    }

    protected override bool CheckFunction( bool isMain, GameObject go )
    {
        // Tabs are matched by object name, and any other name is refused.
        string name = go.name;
        if (name.Equals("Items"))
	        return MainMenuPanel.IsMenuActive(TMenuType.ResourceMake_Item);
        else if (name.Equals("Equips"))
	        return MainMenuPanel.IsMenuActive(TMenuType.ResourceMake_Equip);
        else if (name.Equals("Runes"))
	        return MainMenuPanel.IsMenuActive(TMenuType.Rune);
        return false;
    }

    protected override void InitData()
    {
        base.InitData();
    }

    protected override void InitEvent()
    {
        base.InitEvent();
    }

    protected override void OnClick_MainToggle(GameObject go)
    {
        // Base handling runs first, then the matching sub-panel rebuilds its list. Names not
        // listed get only the base handling.
        base.OnClick_MainToggle(go);
        switch (go.name)
        {
            case "MakeItems":
                m_makeItemsPanel.InitItemList();
                break;
            case "MakeEquips":
                m_makeEquipsPanel.InitEquipmentList();
                break;
            case "MakeRunes":
                m_makeRunesPanel.InitItemList();
                break;
            default:
                break;
        }
    }

    protected override void OnClick_SubToggle(GameObject go)
    {
        base.OnClick_SubToggle(go);
    }
    #endregion

    public void UpdateRedPoint()
    {
        // Scaling to zero hides the Equips prompt mark when the manager reports nothing to show.
        m_mainToggleList.FindChild("Equips/Prompt").localScale = Singleton<ResourceMakeManager>.Instance.UpdateEquipRedPoint() ? Vector3.one : Vector3.zero;
    }

    public void UpdatePrompt(int id)
    {
        // sourceType 0, 1 and 2 route to items, equipment and runes. The item and rune lists are
        // then refreshed in full either way. An id with no config does nothing.
        Database.CfgItemTinker cfg = Database.CfgItemTinker.Get(id);
        if (cfg != null)
        {
            if (cfg.sourceType == 0 && m_makeItemsPanel != null)
            {
                m_makeItemsPanel.UpdatePrompt(cfg);
            }
            else if (cfg.sourceType == 1 && m_makeEquipsPanel != null)
            {
                m_makeEquipsPanel.UpdateDetail();
            }
            else if (cfg.sourceType == 2 && m_makeRunesPanel != null)
            {
                m_makeRunesPanel.UpdatePrompt(cfg);
            }

            if (m_makeItemsPanel != null)
            {
                m_makeItemsPanel.UpdateAllItemPrompt();
            }
            if (m_makeRunesPanel != null)
            {
                m_makeRunesPanel.UpdateAllItemPrompt();
            }
        }
    }

    protected override void OnPreDestroy()
    {
    }
}
