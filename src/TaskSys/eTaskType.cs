/*
 * Task categories, numbered from 0 in order: Everyday is 0, MainThread 2, Lovers 7.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;
using Database;

namespace TaskSys
{
    public enum eTaskType
    {
            Everyday,
            HuntingTask,
            MainThread,
            Branch,
            SpecialTask,
            PoetRequest,
            FloatingStone,
            Lovers,
    }
}
