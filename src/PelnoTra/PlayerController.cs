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
    public class PlayerController : ActionCmdController
    {

            public virtual void FreezeInput(float p0) { }
        public virtual void GetCmd() { }
        public object blackboard;
        public object host;
        public object imp;
        public bool isFreezed;
        public object selectedVfxId;
    }
}
