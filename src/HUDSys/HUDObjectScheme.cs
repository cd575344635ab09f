using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys.NGUIExtern
{
    public class HUDObjectScheme
    {

            public object UnitScheme;
    }
}
