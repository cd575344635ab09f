using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public static class SlotTool
    {

            public static UnityEngine.Transform FindSlotTransform(Transform p0, string p1, object p2 = null) { return default(UnityEngine.Transform); }
        public static object GetSlotName(SlotTool.Slot p0) { return default(object); }
        public static Transform GetSlotTransform(object p0, string p1, object p2 = null) { return default(Transform); }
        public static object Slot;
    }
}
