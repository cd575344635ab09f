using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;
using UniScene;

namespace UniScene.VFX
{
    public class BindVFXContainer
    {

            public virtual void Bind(Transform p0) { }
        public virtual void Play(string p0, bool p1, Transform p2, object p3, object p4, float p5 = default(float), float p6 = default(float), Vector3 p7 = default(Vector3)) { }
        public virtual void Stop(uint p0) { }
        public virtual void StopAll() { }
        public object owner;
    }
}
