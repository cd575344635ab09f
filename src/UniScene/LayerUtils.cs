using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public static class LayerUtils
    {

            public static object Destroyed;
        public static object IgnoreRaycast;
        public static object LayerToMask(object p0) { return default(object); }
        public static object LocalPlayer;
        public static object MissionObjection;
        public static object RemotePlayer;
        public static object Role;
        public static object SceneObject;
        public static object TerrainMesh;
        public static object TerrainPath_Mask;
        public static object Trigger;
        public static object UI;
        public static object UIRole;
        public static object UITop;
        public static object UnselectableObj;
    }
}
