using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;
using Common;

public static class GraphicsUtils
{

        public static void Blit(object p0, object p1) { }
    }
