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
    public static class RoleLoader
    {

            public static object EntityInfo;
        public static void LoadNormalMaterial(Transform p0) { }
        public static void LoadXRayMaterial(Transform p0) { }
        public static void SetNormalShader(Transform p0) { }
    }
}
