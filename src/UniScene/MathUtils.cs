using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public static class MathUtils
    {

            public static object Max(ModelLODLevel p0, object p1) { return default(object); }
    }
}
