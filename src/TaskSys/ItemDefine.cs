using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;
using Database;

namespace TaskSys
{
    public enum ItemDefine
    {
            // Ids up to this are plain items, above it equipment (as BussyItem splits them).
            ITEM_EQUIP_START_TAG = 30000,
    }
}
