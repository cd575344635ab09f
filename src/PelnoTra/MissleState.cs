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
    public class MissleState : SkillState
    {

            public virtual float GetDurationTime(SkillState p0) { return default(float); }
        public virtual bool UninitializeReal() { return default(bool); }
        public object period;
    }
}
