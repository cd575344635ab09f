/*
 * Internal guide-manager surface: a pause flag, taking the next guide action config, attaching the
 * UI layer, and a function-open check per config.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Database;
using Network.Messages;
using Common;

namespace GuideSys
{
    public interface IGuideManagerInner
    {
        bool Pasue { get; set; }
        void PushInNext(Database.CfgguideAction cfg);
        void SetGuideUILayer(IGuideUILayer iguideUiLayer);
        bool FunctionOpen(Database.CfgguideAction cfg);
    }
}
