using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

/// <summary>
/// The frame of an NPC store (UI/Panel/Shop/NPCShopContainerPanel): it holds the store page
/// (NPCShopPanel), which gets the NPC and its goods list; closing the frame closes the page and
/// forgets the NPC.
/// </summary>
public class NPCShopContainerPanel : UIScene
{
    public const string ViewPath = "UI/Panel/Shop/NPCShopContainerPanel";
    public const string ShopPagePath = "UI/Panel/Shop/NPCShopPanel";

    private NPCShopPanel m_shopPage;

    public static NPCShopContainerPanel Open()
    {
        NPCShopContainerPanel panel = UIManager.Instance.FindUISceneByType<NPCShopContainerPanel>(false);
        if (panel != null)
            return panel;
        return UIManager.Instance.OpenScene<NPCShopContainerPanel>(ViewPath, true, false);
    }

    public static void Close()
    {
        NPCShopContainerPanel panel = UIManager.Instance.FindUISceneByType<NPCShopContainerPanel>(false);
        if (panel == null)
            return;
        if (panel.m_shopPage != null && !panel.m_shopPage.hasClosed)
            UIManager.Instance.CloseScene(panel.m_shopPage, false);
        UIManager.Instance.CloseScene(panel, true);
        Singleton<NPCShop>.Instance.Clear();
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        Transform close = rootTransform.Find("Anchor/BtnClose");
        if (close != null)
            UIEventListener.Get(close.gameObject).onClick = go => Close();
    }

    /// <summary>
    /// A page that closed itself (NPCShopPanel.OnClick_Close, as when the merchant is left behind)
    /// takes the frame with it. The page may be destroyed already, so its reference is tested as a
    /// plain object.
    /// </summary>
    public override void OnUpdate()
    {
        if ((object)m_shopPage != null && m_shopPage.hasClosed)
            Close();
    }

    /// <summary>Shows the goods of an NPC in the store page.</summary>
    public void SetNpcShopPanelParams(uint npcId, ulong npcCode, List<LookInfoItem> itemList)
    {
        if (m_shopPage == null || m_shopPage.hasClosed)
            m_shopPage = UIManager.Instance.OpenScene<NPCShopPanel>(ShopPagePath, false, true);
        if (m_shopPage != null)
            m_shopPage.SetParameters(npcId, npcCode, itemList);
    }
}
