using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public class HUDCombatUIMgr
    {

            public static void Create() { }
        public static object Instance;
    }
}
