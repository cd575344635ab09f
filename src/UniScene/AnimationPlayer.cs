using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class AnimationPlayer
    {

            public virtual object GetClipLength(string p0) { return default(object); }
        public virtual string GetCurrentPlayingAnimation() { return default(string); }
        public virtual void Initialize(Animation p0) { }
        public virtual bool IsPlaying(string p0 = null) { return default(bool); }
        public virtual void Play(string p0, WrapMode p1, bool p2 = default(bool), float p3 = default(float), float p4 = default(float), int p5 = default(int)) { }
        public virtual void SetCurrentSpeed(float p0) { }
        public object cullingType;
        public object m_animation;
    }
}
