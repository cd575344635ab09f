/*
 * Eleven collect kinds, valued 0 to 10 by declaration order with no explicit numbers.
 */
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
    public enum CollectType
    {
            DropItemType,
            GuildCannonType,
            CrossServe2Type,
            CrossServe3Type,
            GuildResident,
            GuildResidentCollect,
            GuildBattle,
            GuildSnowCollect,
            GuildGrabFlag,
            GuildGrabBuff,
            /// <summary>
            /// Declared last, so its value is 10, above CrossServe2Type (2) and CrossServe3Type
            /// (3).
            /// </summary>
            CrossServe1Type,
    }
}
