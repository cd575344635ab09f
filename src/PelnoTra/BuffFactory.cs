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
    public static class BuffFactory
    {

            public static object Create(BuffEffectType p0, BuffInfo p1) { return default(object); }
    }
}
