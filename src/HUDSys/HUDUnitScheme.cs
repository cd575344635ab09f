using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public class HUDUnitScheme
    {

            public object HUDDataType;
        public object OnChangeAction;
        public object SetUnitSchemeAction;
        public object UnityColor;
        public object UnityType;
    }
}
