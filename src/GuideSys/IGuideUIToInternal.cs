/*
 * Gives internal guide code a list enumerator over the guide UI actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Database;
using Network.Messages;
using Common;

namespace GuideSys
{
    interface IGuideUIToInternal
    {
        List<GuideUIAction>.Enumerator GetUIAction();
    }
}
