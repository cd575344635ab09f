/*
 * The kind of map element a task target id is looked up as in GetBriefMapInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;
using Database;

namespace TaskSys
{
    public enum eTaskItemType
    {
            Npc,
            Monster,
            Collection,
            UseableObj,
    }
}
