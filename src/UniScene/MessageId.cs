using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public enum MessageId
    {
            PickNPC,
            PickPlayer,
            UnDefine,
            RequestRevive,
            DeleteObject,
            RefleshObject,
            EnterScene,
            LaunchScript,
            PlayAnimation,
            Teleport,
    }
}
