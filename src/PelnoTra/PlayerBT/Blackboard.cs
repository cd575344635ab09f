using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Common;
using UICommon;
using Database;
using Network.Messages;
using PelnoTra;

namespace PelnoTra.PlayerBT
{
    public class Blackboard
    {

            public virtual void CancelInput(object p0) { }
        public virtual void CancelInputTypeAll(object p0) { }
        public virtual void Clean_AllAutoMissFlag() { }
        public float DeltaTime;
        public virtual void EraseAll() { }
        public virtual void EraseCombat() { }
        public virtual void EraseCurrCombat() { }
        public virtual void Erase_AutoAttack() { }
        public virtual void Erase_ContinueMoveToTarget() { }
        public virtual void Erase_JoystickCmd() { }
        public virtual void Erase_JoystickCmdEnd() { }
        public virtual void Erase_LifeSkillNpc() { }
        public virtual void Erase_MoveTo() { }
        public virtual void Erase_SkillTargets() { }
        public virtual void Erase_UseSkillProto() { }
        public virtual object GetAutoMissTarget() { return default(object); }
        public static object InputPriorityType;
        public virtual void InsertInput(object p0) { }
        public bool IsAutoMiss;
        public bool IsHandlingMissObj;
        public bool IsWaitForAnswer;
        public bool IsWaitTimeHangOver;
        public virtual void PreFrameErase() { }
        public virtual void TerminateLockedPos(bool p0) { }
        public virtual void Tick(float p0) { }
        public virtual void Write_AttackTarget(the p0, bool p1) { }
        public virtual void Write_AutoAttack() { }
        public virtual void Write_BreakSkillFlag(bool p0) { }
        public virtual void Write_CopyPathFinding(bool p0) { }
        public virtual void Write_MoveTo(Vector3 p0) { }
        public virtual void Write_MoveToBreakFlag(bool p0) { }
        public virtual void Write_ObjectSelected(object p0) { }
        public virtual void Write_RadiusCombatDistance(float p0) { }
        public virtual void Write_SkillTargets(has p0, bool p1) { }
        public virtual void Write_UseSkillProto(uint p0) { }
        public virtual void Write_WaitTimeHangOverBeginFlag(bool p0) { }
        public object attackTarget;
        public bool autoAttack;
        public bool backtoLockedPos;
        public bool breakSkillFlag;
        public bool canUseLifeSkill;
        public object controller;
        public bool copyMapAutoMove;
        public bool copyPathFinding;
        public int hasSelectObjectHandled;
        public bool isDragJustEnd;
        public bool isDraging;
        public object isInMoveTo;
        public object lifeSkillNpc;
        public bool lockedAttackFlag;
        public object lockedPostion;
        public Vector3 moveTarget;
        public object moveTouched;
        public object owner;
        public object skillID;
        public object skillMainlyTarget;
        public object skillProto;
    }
}
