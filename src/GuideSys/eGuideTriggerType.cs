/*
 * Events that can start a guide; members take implicit values from 0, so LevelUp is 0, Null is 11
 * and GodItem is 12.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;

namespace GuideSys
{
    public enum eGuideTriggerType
    {
            LevelUp,
            GotMission,
            CompletedMission,
            EnterLevel,
            FirstIntoMap,
            KillMonster,
            HPPercent,
            CloseUI,
            FirstOpenUI,
            FunctionOpen,
            GotFloatingStoneSlice,
            Null,
            GodItem,
    }
}
