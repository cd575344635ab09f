using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public enum ActionCmdId
    {
            MoveTo,
            Move,
            MoveNavTo,
            MoveStop,
            ChangeDirection,
            FaceTo,
            Dash,
            UnDefine,
            SimpleMove,
            NoAction,
    }
}
