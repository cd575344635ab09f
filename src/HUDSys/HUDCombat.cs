using System;
using System.Collections.Generic;
using UnityEngine;

namespace HUDSys
{
    public class HUDCombat
    {

            public object ArrayTexture;
        public virtual void Play(object p0, Color p1, Vector3 p2, eHUDCombatMsgType p3) { }
        public object Status;
        public virtual void Stop() { }
        public object StreamerStyle;
    }
}
