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
    public class TurnBasedMultiplayerController : MonoBehaviour
    {

            public virtual void AddBattleMsg(object p0) { }
        public virtual void CloseBattleFiled() { }
        public virtual T CreateActor<T>(ushort p0, object p1) { return default(T); }
        public virtual void RemoveActor(object p0) { }
        public static object SceneType;
        public bool initialized;
        public bool thisTurnOver;
    }
}
