/*
 * Names the overlay actions of a guide step; GuideAction matches resControl names to these,
 * ignoring case, and falls back to DialogBox.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;

namespace GuideSys
{
    public enum GUIDEACTION
    {
            SpecialGuide_ViewOption,
            TipAnim,
            Mask,
            DialogBox,
            SpecialDialogBox,
            MenuFunctionOpen,
            FuncUnLockAnim,
            ArrowTip,
            Cutline,
            FingerTip,
    }
}
