using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class ModelInfoCache : MonoBehaviour
    {

            public virtual void Reset() { }
        public object m_animation;
        public object m_mainRenderers;
        public object m_particleSystems;
        public object m_subSlots;
        public float particleDensity;
    }
}
