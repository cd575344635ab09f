using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;

namespace GuideSys
{
    public interface IGuideManager
    {

            int IsDoingGuideAction();
        void Pause(object p0);
        void ReStart(receives p0);
        void RefrashUI();
    }
}
