/*
 * Task sub types that each executer passes to its base. Members count from 0 in order, so
 * RealTimeFight is 0 and HandIn is 14.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;
using Database;

namespace TaskSys
{
    public enum eTaskSubType
    {
            RealTimeFight,
            GameLevel,
            None,
            SystemFunc,
            Transfer,
            Max,
            KillMonster,
            Collect,
            Dialogue,
            Gather,
            UseItem,
            DoSth,
            Protection,
            Activity,
            HandIn,
    }
}
