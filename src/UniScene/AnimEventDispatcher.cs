using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class AnimEventDispatcher : MonoBehaviour
    {

            public virtual void HandleEventQueue() { }
        public object target;
    }
}
