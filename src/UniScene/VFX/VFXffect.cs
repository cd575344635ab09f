using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;
using UniScene;

namespace UniScene.VFX
{
    public class VFXffect : VFXBase
    {

    }
}
