using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public class HUDStreamerStyle
    {

            public virtual void Clear() { }
        public object MsgType;
        public virtual void SetNormalColor(UnityEngine.Color p0) { }
    }
}
