/*
 * Names four dancer states: beginning a dance, dancing, beginning a rest and resting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NpcDancer
{
    public enum eDancerState
    {
            BeginDance,
            Dancing,
            BeginRest,
            Rest,
    }
}
