using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class VFXPlayer : MonoBehaviour
    {

            public virtual void Play(object p0, bool p1, Transform p2, object p3, object p4, int p5, object p6, object p7, bool p8) { }
        public virtual void Rebind() { }
    }
}
