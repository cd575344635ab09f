using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class ActionCmdController
    {

            public virtual void Clear() { }
        public virtual bool IsActionExecuting() { return default(bool); }
        public static void PreloadPools() { }
        public virtual void StopAction() { }
    }
}
