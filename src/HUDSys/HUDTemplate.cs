using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public class HUDTemplate
    {

            public virtual object HaveElement(eHUDElement p0) { return default(object); }
        public object gameObject;
        public object hudElements;
        public object hudUnitType;
    }
}
