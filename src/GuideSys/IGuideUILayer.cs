/*
 * UI side of a guide step: GuideUIAction points at a collider target with its action types,
 * config, wait time, finish callback and special location, alongside show, refresh, waiting and
 * close controls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Database;
using Network.Messages;
using Common;

namespace GuideSys
{
    public interface IGuideUILayer
    {
        void GuideUIAction(BoxCollider target, List<GUIDEACTION> type, Database.CfgguideAction cfg, float waitingTime, Action finishAction, eGuideSpecialLocation special);
        void GuideUIActionFinished();
        bool GuideUIActionIsWaiting();
        bool Show(bool isShow);
        void Refrash();
        void Wait(bool value);
        bool GetIsWaiting();
        void Close();
    }
}
