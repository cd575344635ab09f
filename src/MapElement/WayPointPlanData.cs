using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using PelnoTra;

namespace MapElement
{
    public static class WayPointPlanData
    {

            public static void LoadWayPointDate(object p0, string p1) { }
    }
}
