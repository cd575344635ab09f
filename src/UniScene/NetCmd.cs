using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public static class NetCmd
    {

            public static U2GS_StopMove CreateMessage_StopMove(object p0, Vector2 p1) { return default(U2GS_StopMove); }
        public static object GetPathFromMoveToAction(object p0, out bool p1) { p1 = default; return default(object); }
        public static bool IsMovingAction(object p0) { return default(bool); }
    }
}
