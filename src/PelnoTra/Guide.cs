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
    public class Guide : SkillState
    {

            public virtual void OnNumericalResultRecv(int p0) { }
        public virtual void OnTargetResultRecv() { }
    }
}
