using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Common;
using UICommon;
using Database;
using Network.Messages;
using PelnoTra;

public class CopyShowOnePanel : UIScene
{

        public static object Instance;
    }
