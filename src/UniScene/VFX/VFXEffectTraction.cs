using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;
using UniScene;

namespace UniScene.VFX
{
    public class VFXEffectTraction : VFXMissile
    {

            public int Length;
        public virtual void ReSetTractionLength() { }
        public virtual void SetMaxLineLength(float p0) { }
        public virtual void SetTarget(object p0, object p1) { }
        public virtual void SetTractionType(object p0) { }
        public static object TractionType;
    }
}
