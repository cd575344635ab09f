using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;
using UniScene;

namespace UniScene.VFX
{
    public class VFXBase : MonoBehaviour
    {

            public virtual void SetLookAt(Vector3 p0) { }
    }
}
