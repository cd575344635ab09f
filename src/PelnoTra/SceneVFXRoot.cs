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
    public class SceneVFXRoot
    {

            public virtual void SetLOD(int p0) { }
        public object gameObject;
    }
}
