using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Common;
using UICommon;
using Database;
using Network.Messages;
using PelnoTra;

public class GoddessCopyResultPanel : UIScene
{

        public static TaskSys.TaskTipsPanel Open(float p0 = default(float), object p1 = null, object p2 = null) { return default(TaskSys.TaskTipsPanel); }
    }
