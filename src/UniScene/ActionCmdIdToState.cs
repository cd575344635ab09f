using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public static class ActionCmdIdToState
    {

            public static EntityState GetTargetState(ActionCmdId p0) { return default(EntityState); }
    }
}
