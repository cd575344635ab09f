using System;
using UnityEngine;
using Common;
using Network;
using Network.Messages;

/// <summary>
/// The escort NPC's screen: the escort tasks the server lists (U2GS_RequestEscortList), one of
/// which the player takes. The NPC ids are those of the escort NPC and of its shop.
/// </summary>
public class EscortPanel : UIScene
{
    /// <summary>The escort NPC and the NPC of the escort shop (setup "escort_npc", "escort_shop_npc").</summary>
    public static int m_EscortNpcId
    {
        get { return Database.Cfgglobalsetup.GetInt("escort_npc"); }
    }

    public static int m_EscortShopNpcId
    {
        get { return Database.Cfgglobalsetup.GetInt("escort_shop_npc"); }
    }

    protected override void OnUIResLoaded()
    {
        Transform close = rootTransform.Find("BtnClose");
        if (close != null)
        {
            UIEventListener.Get(close.gameObject).onClick = delegate { UIManager.Instance.CloseScene(this); };
        }
        Networker.Instance.SendMessage(new U2GS_RequestEscortList());
    }
}
