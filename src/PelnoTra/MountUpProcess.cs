using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Common;
using UICommon;
using Database;
using Network.Messages;

namespace PelnoTra
{
    public class MountUpProcess : UIScene
    {

            public static void Close(bool p0 = default(bool)) { }
        public static bool IsEnd(out bool p0) { p0 = default; return default(bool); }
    }
}
