/*
 * Defines only the TriggerType enum, which has two values and no other code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using PelnoTra;

namespace MapElement
{
    public enum TriggerType
    {
            DoTriggerIn,
            GuildSnow,
    }
}
