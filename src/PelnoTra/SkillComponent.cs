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
    public class SkillComponent : MonoBehaviour
    {

            public virtual void AddActiveOpenSlot(object p0) { }
        public virtual void AddPassiveOpenSlot(object p0) { }
        public virtual void AddTransformOpenSlot(object p0) { }
        public virtual object CheckComboSkill(object p0) { return default(object); }
        public virtual object Contains(uint p0) { return default(object); }
        public virtual double GetSkillCD(int p0) { return default(double); }
        public virtual int GetSkillSaveNumber(uint p0) { return default(int); }
        public virtual object GetUsableSkillFromAutoList(Character p0) { return default(object); }
        public virtual void Initialize(object p0 = null, object p1 = null) { }
        public virtual bool IsActiveSlotOpen(byte p0) { return default(bool); }
        public virtual bool IsNotInGlobalCD() { return default(bool); }
        public virtual bool IsSkillHaveUsabelNumber(uint p0) { return default(bool); }
        public virtual bool IsSkillInCD(object p0) { return default(bool); }
        public virtual void ReInitSkillCD(bool p0) { }
        public virtual void SetComboSkill(uint p0) { }
        public virtual void SetInitiativeInfos(object p0) { }
        public virtual void SetOwner(object p0) { }
        public virtual void SetPassiveInfos(object p0) { }
        public virtual void SetSkillCD(int p0) { }
        public virtual void SetSkillInfo(object p0, bool p1, int p2) { }
        public virtual void SetSkillNowCD(uint p0, int p1) { }
        public virtual void SetSkillSave(uint p0) { }
        public virtual void SetSkillSlot(object p0, object p1, object p2, object p3) { }
        public virtual void SetTransformSkillInfo(object p0) { }
        public virtual void TargetDisapper(object p0) { }
        public virtual void Tick(float p0) { }
        public virtual void Uninitialize() { }
        public virtual void UseSkill(uint p0) { }
        public ulong autoDefaultSkillRoleId;
        public object generalSkill;
        public bool getShowSkillIcon;
        public List<byte> hangUpSkillSlot;
        public DataTable initiative;
        public object skillCD;
        public DataTable tranformSkill;
    }
}
