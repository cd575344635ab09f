using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public class HUDSchemeManager
    {

            public static void Create() { }
    }
}
