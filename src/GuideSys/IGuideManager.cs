/*
 * Public guide-system controls: pause and restart by a Unity object sender, a pause query, showing
 * or hiding, and a UI refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Database;
using Network.Messages;
using Common;

namespace GuideSys
{
    public interface IGuideManager
    {
        int IsDoingGuideAction();
        void Pause(UnityEngine.Object sender);
        void ReStart(UnityEngine.Object sender);
        bool IsPaused();
        void Show(bool isShow);
        void RefrashUI();
    }
}
