using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Common;
using UICommon;
using Database;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// The item table's useType values GS2U_UseItemResult's handler (Scene.MapChange.cs) tells apart. A
    /// potion is useType 1 (BackpackInfoManager.HealPotionUseType; 0 is an item that isn't used),
    /// so the other two take numbers no other use has: numbered from 0, a mana potion (2) was read
    /// as a rename card and logged the player out.
    /// </summary>
    public enum ItemUseType
    {
            ItemUse_HPMP = Goods.BackpackInfoManager.HealPotionUseType,
            ItemUse_ReduceKillValue = 20,
            ItemUse_ModifyRoleName = 21,
    }
}
