using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;
using PelnoTra;
using UniScene;

public class NpcShowTwoPanel : UIScene
{

        public static bool Paused;
    }
