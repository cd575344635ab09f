using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public enum SkinComponentsType
    {
            RightFoot,
            Count,
            LeftFoot,
            RightHand,
            Body,
            LeftHand,
            Mount,
            Head,
            Wing,
            GoddessShape,
            Hit,
            Face,
            VFXPetRebornHit,
            VFXLeftHand,
            VFXRightHand,
            VFXBody,
            TransferTriggerCarrier,
    }
}
