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
    public class TransitionState : EntityFState
    {

            public virtual void OnAnimEvent_PlayVFX(string p0, string p1) { }
    }
}
