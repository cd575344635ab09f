/*
 * Names the parts a HUD can be made of, such as title, name, health and mana bars, dialog box and
 * combat streamer, with None last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public enum eHUDUnit
    {
            Title,
            RootUnit,
            Pliz,
            BossName,
            MPNormal,
            Vfx,
            Family,
            HPNormal,
            Name,
            DialogBox,
            CombatStreamer,
            WorldWarBuff,
            None,
    }
}
