/*
 * Hosts the three shop tabs (ordinary shop, secret shop and resource exchange) in one maximized
 * panel. Open records which tab should start selected in a static field, then reuses an existing
 * panel or loads a new one. When resources load, each toggle is tagged with its menu type and the
 * three sub-panels are found. FristOpenPanel then marks the recorded tab as the one that starts
 * active. CheckFunction lets a main tab be chosen only while its menu is active, and OnPreDestroy
 * resets the recorded tab to ShopPanel.
 */
using Network.Messages;
using Network;
using GameSystem.UI;
using UnityEngine;
using Common;
using Shop;
using PelnoTra;
using Locale;
using GameSystem;

public class NewShopPanel :MaximizeBasePanel
{
    public enum ShopPanelType
    {
        UnDefine = 0,
        ShopPanel,
        SecretShop,
        ResExchangePanel,
    }
    /// <summary>
    /// Static, so the chosen tab is shared by every instance and survives between openings until
    /// OnPreDestroy puts it back to ShopPanel.
    /// </summary>
    private static ShopPanelType OpenFrist = ShopPanelType.ShopPanel;
    /// <summary>
    /// UnDefine is mapped to ShopPanel, so a call through here always leaves a tab that
    /// FristOpenPanel handles. A panel that is already loaded is only reactivated, and
    /// FristOpenPanel runs only from OnUIResLoaded, so this call does not change that panel's
    /// current tab.
    /// </summary>
    public static NewShopPanel Open(ShopPanelType paneltype = ShopPanelType.ShopPanel)
    {
        if(ShopPanelType.UnDefine == paneltype)
        {
            paneltype = ShopPanelType.ShopPanel;
        }
        OpenFrist = paneltype;
        NewShopPanel panel = UIManager.Instance.FindUISceneByType<NewShopPanel>();
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<NewShopPanel>("UI/Panel/Shop/NewShopPanel");
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }


    GameObject m_shopPanelObj;
    public ShopPanel m_shopPanel;
    GameObject m_SecretShopObj;
    public SecretShop m_SecretShop;
    GameObject m_ResExchangeObj;
    public ResExchangePanel m_ResExchange;

    UIToggle m_Shoptog;
    UIToggle m_Secretshoptog;
    UIToggle m_ResExChangetog;

    protected override void OnUIResLoaded()
    {
        m_Shoptog = rootTransform.FindChild("PublicUI/TogglesOffset/Toggles/ShopPanel").GetComponent<UIToggle>();
        // CheckFunction casts this stored value back to TMenuType to decide whether the tab may be
        // selected.
        UICustomDataHolder.Get(m_Shoptog.gameObject).data = TMenuType.Shop;
        m_Secretshoptog = rootTransform.FindChild("PublicUI/TogglesOffset/Toggles/SecretShop").GetComponent<UIToggle>();
        UICustomDataHolder.Get(m_Secretshoptog.gameObject).data = TMenuType.SecretShop;
        m_ResExChangetog = rootTransform.FindChild("PublicUI/TogglesOffset/Toggles/ResExchangePanel").GetComponent<UIToggle>();
        UICustomDataHolder.Get(m_ResExChangetog.gameObject).data = TMenuType.Resolve;
        base.OnUIResLoaded();
        m_shopPanelObj = rootTransform.FindChild("PanelOffset/ShopPanel").gameObject;
        m_shopPanel = m_shopPanelObj.RequireComponent<ShopPanel>();

        m_SecretShopObj = rootTransform.FindChild("PanelOffset/SecretShop").gameObject;
        m_SecretShop = m_SecretShopObj.RequireComponent<SecretShop>();
        m_ResExchangeObj = rootTransform.FindChild("PanelOffset/ResExchangePanel").gameObject;
        m_ResExchange = m_ResExchangeObj.RequireComponent<ResExchangePanel>();

        EventSound.play(EventSound.TEvent.OpenShop);
        FristOpenPanel();
    }

    protected override bool CheckFunction(bool isMain, GameObject go)
    {
        // Only main toggles are gated, and any other toggle is always allowed.
        if (!isMain)
            return true;
        var menu = (TMenuType)UICustomDataHolder.Get(go).data;
        if(menu == TMenuType.Resolve && MainMenuPanel.IsMenuActive(menu))
        {
            // The exchange resource request goes out only while the cached list is empty, so
            // repeated checks of the Resolve tab send it once. Whether the tab may be selected
            // still depends only on IsMenuActive.
            if(Singleton<EquipResolveManager>.Instance.GetExchangeResource.Count == 0)
            {
                var msg = new U2GS_RequestExchangeResource();
                Networker.Instance.SendMessage(msg);
            }
        }
        return MainMenuPanel.IsMenuActive(menu);
    }

    protected override void OnClick_MainToggle(GameObject go)
    {
        base.OnClick_MainToggle(go);
    }

    void FristOpenPanel()
    {
        // Exactly one toggle is marked to start active. For example, SecretShop turns on only the
        // secret shop toggle. A value with no case leaves all three flags as they were.
        switch(OpenFrist)
        {
            case ShopPanelType.ShopPanel:
                {
                    m_Shoptog.startsActive = true;
                    m_Secretshoptog.startsActive = false;
                    m_ResExChangetog.startsActive = false;
                }
                break;
            case ShopPanelType.SecretShop:
                {
                    m_Shoptog.startsActive = false;
                    m_Secretshoptog.startsActive = true;
                    m_ResExChangetog.startsActive = false;
                }
                break;
            case ShopPanelType.ResExchangePanel:
                {
                    m_Shoptog.startsActive = false;
                    m_Secretshoptog.startsActive = false;
                    m_ResExChangetog.startsActive = true;
                }
                break;
                
        }
    }
    
    void Update()
    {
    }

    void OnClose(GameObject go)
    {
        UIManager.Instance.CloseScene(this);
    }

    protected override void OnPreDestroy()
    {
        EventSound.play(EventSound.TEvent.CloseShop);
        // Restores the default so the next Open without an argument, or with UnDefine, starts on
        // the ordinary shop.
        OpenFrist = ShopPanelType.ShopPanel;
        base.OnPreDestroy();
    }
}
