using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;
using Common;

public static class MonoXmlUtils
{

        public static SecurityParser LoadXml(string p0) { return default(SecurityParser); }
        public static void SaveXml(string p0, SecurityElement p1) { }
    }
