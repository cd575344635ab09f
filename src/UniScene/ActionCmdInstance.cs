using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class ActionCmdInstance
    {

            public virtual void TryGetRegs<T>(int p0, object p1, int p2) { }
        public bool m_cmd;
    }
}
