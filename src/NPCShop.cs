using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

/// <summary>
/// The NPC whose store is open: its config id and its entity code in the scene. The store list
/// (GS2U_LookInfoItemListAtNpcStore, handled by ShopManager) opens the store window only while
/// both are known. oldBuySortId remembers the goods bought last so the list can select it again.
/// </summary>
public class NPCShop : Singleton<NPCShop>
{
    public uint m_npcId;
    public ulong m_npcCode;

    /// <summary>Sort id of the goods bought last in an NPC store.</summary>
    public static long oldBuySortId;

    /// <summary>Remembers the NPC the player opened a store with.</summary>
    public void SetNpc(uint npcId, ulong npcCode)
    {
        m_npcId = npcId;
        m_npcCode = npcCode;
    }

    /// <summary>Forgets the NPC when its store closes.</summary>
    public void Clear()
    {
        m_npcId = 0;
        m_npcCode = 0;
    }

    /// <summary>The role property of the money a store prices goods in (its wealth type).</summary>
    public static RolebaseAttribute GetNpcWealthy(byte moneyType)
    {
        return RoleDefine.GetRoleBaseAtrByWealthy((WealthType)moneyType);
    }
}
