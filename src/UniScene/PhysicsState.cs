/*
 * Lists physics states: None is -1, so OnGround takes 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public enum PhysicsState
    {
            None = -1,
            OnGround,
    }
}
