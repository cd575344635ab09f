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
    public class Skill
    {

            public virtual void BindObject(Character p0, Character p1, bool p2) { }
        public virtual bool IsSpell() { return default(bool); }
        public virtual bool IsSpellState() { return default(bool); }
        public virtual void OnCreate() { }
        public virtual void SendRequest() { }
        public object currState;
        public object instId;
        public bool linkToAction;
        public object skillDef;
    }
}
