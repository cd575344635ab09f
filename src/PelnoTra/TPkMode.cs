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
    public enum TPkMode
    {
            /// <summary>The answer to a refused change (apart from every PKFlag mode).</summary>
            Failed = -1,
    }
}
