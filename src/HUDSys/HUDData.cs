using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public class HUDData
    {

            public virtual void ForceHide(bool p0) { }
        public object Host;
        public object HostCode;
        public virtual void Player_slot_PlayerTargetChanged(ulong p0) { }
        public virtual void Property_slot_AttributeChange_float(Character p0, RolebaseAttribute p1, float p2) { }
        public virtual void Property_slot_AttributeChange_int(Character p0, RolebaseAttribute p1, int p2, bool p3) { }
        public virtual void Property_slot_AttributeChange_str(Character p0, RolebaseAttribute p1, string p2) { }
        public virtual void Refrash() { }
        public virtual void RefrashHost(Character p0) { }
        public virtual void Release() { }
        public object Scheme;
        public virtual void SetDialogue(string p0, float p1) { }
        public virtual void SetInt(int p0, eHUDElement p1) { }
        public virtual void SetPliz(int p0, float p1) { }
        public virtual void SetSprite(string p0, eHUDElement p1) { }
        public virtual void SetString(string p0, eHUDElement p1, eHUDElement p2 = default(eHUDElement)) { }
        public virtual void Update() { }
    }
}
