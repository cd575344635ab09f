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
    public enum TargetType
    {
            /// <summary>Any character (the skill names no kind).</summary>
            TargetTypeAll,
            TargetTypePlayer,
            TargetTypeMonster,
    }
}
