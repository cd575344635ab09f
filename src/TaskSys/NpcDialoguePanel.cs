using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;
using Database;
using PelnoTra;
using UniScene;

public class NpcDialoguePanel : UIScene
{

        public static void ForceClose() { }
        public static object IsOver() { return default(object); }
    }
