/*
 * Sort positions 1 to 8, each member one more than the one before.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;
using Database;

namespace TaskSys
{
    public enum eSortIndexType
    {
            First = 1,
            Second,
            Third,
            Fourth,
            Five,
            Six,
            Seven,
            Eighth,
    }
}
