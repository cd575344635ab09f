using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public interface IHUDUIModule
    {

            void ShutDown(bool p0);
        object UINodeCache { get; set; }
        object UINodeImmovableShow { get; set; }
        object UINodeRemovableShow { get; set; }
        Transform UINodeTemplateLib { get; set; }
    }
}
