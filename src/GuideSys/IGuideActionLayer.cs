/*
 * Hooks that run before and after a guide action, a three-state pre-action flag, and a skip test
 * per UI target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Database;
using Network.Messages;
using Common;

namespace GuideSys
{
    public interface IGuideActionLayer
    {
        bool? PreGuideActionDone { get; set; }
        void PreGuideAction();
        void AfterGuideAction();
        bool CouldBeSkip(GameObject uiTarget);
    }
}
