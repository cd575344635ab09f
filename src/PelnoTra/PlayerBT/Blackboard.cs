using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;

namespace PelnoTra.PlayerBT
{
    /// <summary>
    /// What the local player's behaviour tree (PlayerBT) reads and writes: the player's input
    /// (move, joystick, clicked object, skill button), its combat state (auto attack, targets,
    /// skill to use) and interaction state (npc, collection, locked position). Writers are the
    /// UI and the tree's actions; values marked "for one frame" are erased by PreFrameErase at
    /// the end of each run.
    /// </summary>
    public class Blackboard
    {
        /// <summary>Kinds of input, by priority: a pending higher input blocks lower ones.</summary>
        public enum InputPriorityType
        {
            Move,
            UseSkill,
            SelectTarget,
            Interactive,
            Count,
        }

        readonly int[] m_inputs = new int[(int)InputPriorityType.Count];

        public LocalPlayer owner;
        public PlayerController controller;
        public float DeltaTime;

        // ------------------------------------------------------------------ input

        public void InsertInput(InputPriorityType type) { m_inputs[(int)type]++; }
        public void CancelInput(InputPriorityType type) { if (m_inputs[(int)type] > 0) m_inputs[(int)type]--; }
        public void CancelInputTypeAll(InputPriorityType type) { m_inputs[(int)type] = 0; }
        public bool HasInput(InputPriorityType type) { return m_inputs[(int)type] > 0; }

        // ------------------------------------------------------------------ move

        public Vector3 moveTarget;
        public bool isInMoveTo;
        /// <summary>A move was requested by a touch on the ground this frame.</summary>
        public bool moveTouched;
        public bool moveToBreakFlag;
        /// <summary>Where to walk on after a stop (zero: nowhere).</summary>
        public Vector3 ContinueMoveToTarget;
        public bool isDraging;
        public bool isDragJustEnd;
        public Vector2 joystickDir;

        public void Write_MoveTo(Vector3 pos)
        {
            moveTarget = pos;
            isInMoveTo = true;
            moveTouched = true;
            moveToBreakFlag = false;
        }

        public void Erase_MoveTo()
        {
            isInMoveTo = false;
            moveTouched = false;
            moveTarget = Vector3.zero;
        }

        public void Write_MoveToBreakFlag(bool value) { moveToBreakFlag = value; }
        public void Write_ContinueMoveToTarget(Vector3 pos) { ContinueMoveToTarget = pos; }
        public void Erase_ContinueMoveToTarget() { ContinueMoveToTarget = Vector3.zero; }

        public void Write_JoystickCmd(Vector2 dir)
        {
            joystickDir = dir;
            isDraging = true;
            isDragJustEnd = false;
        }

        public void Erase_JoystickCmd()
        {
            isDraging = false;
            joystickDir = Vector2.zero;
        }

        public void Write_JoystickCmdEnd() { isDraging = false; isDragJustEnd = true; }
        public void Erase_JoystickCmdEnd() { isDragJustEnd = false; }

        // ------------------------------------------------------------------ selection

        public Entity curClicked;
        public int selectionCount;
        /// <summary>0: a click waits; 2: it was taken as a selection; 1: the selected object was handled.</summary>
        public int hasSelectObjectHandled;
        public Entity selectedEntity;

        public void Write_ObjectSelected(Entity e)
        {
            selectionCount = (e != null && e == curClicked) ? selectionCount + 1 : 1;
            curClicked = e;
            hasSelectObjectHandled = 0;
        }

        public void Erase_ObjectSelected()
        {
            curClicked = null;
            selectionCount = 0;
        }

        /// <summary>The click was taken as a selection: it is dropped next frame and the selected object's interaction may run (1 would mark that interaction as done).</summary>
        public void Erase_SelectObjectHandleFlag() { hasSelectObjectHandled = 2; }
        public void Write_SelectedEntity(Entity e) { selectedEntity = e; }
        public void Erase_SelectedEntity() { selectedEntity = null; }

        public bool IsSelectCharacter()
        {
            Character c = curClicked as Character;
            return c != null && !(c is Npc) && c != owner;
        }

        // ------------------------------------------------------------------ auto target (mission objects, npcs)

        ulong m_autoMissTargetCode;
        public bool IsAutoMiss;
        public bool IsHandlingMissObj;
        public bool IsWaitForAnswer;

        public void Write_AutoMissTarget(ulong code)
        {
            m_autoMissTargetCode = code;
            IsAutoMiss = code != 0;
            hasSelectObjectHandled = 0;
        }

        public Entity GetAutoMissTarget()
        {
            if (m_autoMissTargetCode == 0 || owner == null || owner.scene == null) return null;
            return owner.scene.FindEntity(m_autoMissTargetCode);
        }

        public void Clean_AllAutoMissFlag()
        {
            m_autoMissTargetCode = 0;
            IsHandlingMissObj = false;
            IsWaitForAnswer = false;
        }

        // ------------------------------------------------------------------ life skill

        public Npc lifeSkillNpc;
        public bool canUseLifeSkill;

        public void Write_LifeSkillNpc(Npc npc) { lifeSkillNpc = npc; canUseLifeSkill = false; }
        public void Erase_LifeSkillNpc() { lifeSkillNpc = null; canUseLifeSkill = false; }

        // ------------------------------------------------------------------ combat

        public bool autoAttack;
        public bool copyPathFinding;
        public bool copyMapAutoMove;
        public bool breakSkillFlag;
        public bool prevSkillMovedFlag;
        public bool attackPlayerPriority;
        public Character attackTarget;
        public bool attackTargetLocked;
        public Character skillMainlyTarget;
        public List<Character> skillTargets = new List<Character>();
        public SkillProtoClient skillProto;
        public uint skillID;
        public uint cacheSkillID;
        public float radiusDistance;
        public float radiusCombatDistance;

        /// <summary>Auto fight on (the main screen shows it, HangUpModelChange).</summary>
        public void Write_AutoAttack() { autoAttack = true; if (owner != null) Game.Sig.scene.emit_HangUpModelChange(owner); }
        public void Erase_AutoAttack() { autoAttack = false; EraseCombat(); if (owner != null) Game.Sig.scene.emit_HangUpModelChange(owner); }
        public void Write_CopyPathFinding(bool value) { copyPathFinding = value; }
        public void Write_CopyMapAutoMove(bool value = true) { copyMapAutoMove = value; }
        public void Write_BreakSkillFlag(bool value) { breakSkillFlag = value; }
        public void Write_PrevSkillMovedFlag(bool value = true) { prevSkillMovedFlag = value; }
        public void Write_RadiusDistance(float r) { radiusDistance = r; }
        public void Write_RadiusCombatDistance(float r) { radiusCombatDistance = r; }

        public void Write_AttackTarget(Character target, bool locked)
        {
            attackTarget = target;
            attackTargetLocked = locked;
        }

        /// <summary>Targets the character with this entity code in the active scene (locked by the player's choice).</summary>
        public void Write_AttackTarget(ulong code, bool locked = true)
        {
            Scene scene = WorldState.activeScene;
            Character target = scene == null ? null : scene.entities.FindByID(code) as Character;
            if (target != null)
                Write_AttackTarget(target, locked);
        }

        public void Erase_AttackTarget()
        {
            attackTarget = null;
            attackTargetLocked = false;
        }

        public void Write_UseSkillProto(uint skillId)
        {
            Write_UseSkillProto(Singleton<SkillManager>.Instance.GetSkillProto(skillId));
            if (skillProto == null)
                skillID = skillId;
        }

        public void Write_UseSkillProto(SkillProtoClient proto)
        {
            skillProto = proto;
            skillID = proto != null ? (uint)proto.m_baseData.SkillID : 0;
        }

        public void Erase_UseSkillProto()
        {
            skillProto = null;
            skillID = 0;
        }

        public void Write_CacheSkillID(uint id) { cacheSkillID = id; }
        public void Erase_CacheSkillID() { cacheSkillID = 0; }

        public void Write_SkillTargets(List<Character> targets, bool mainFirst)
        {
            skillTargets.Clear();
            if (targets != null)
                skillTargets.AddRange(targets);
            skillMainlyTarget = (mainFirst && skillTargets.Count > 0) ? skillTargets[0] : skillMainlyTarget;
        }

        public void Erase_SkillTargets()
        {
            skillTargets.Clear();
            skillMainlyTarget = null;
        }

        /// <summary>Whether the main target of the skill to use is still alive in the scene.</summary>
        public bool IsSkillTargetValid()
        {
            return skillMainlyTarget != null && skillMainlyTarget.transform != null && !skillMainlyTarget.IsDeadOrSleep();
        }

        /// <summary>Forgets the skill being used and its targets.</summary>
        public void EraseCurrCombat()
        {
            Erase_UseSkillProto();
            Erase_SkillTargets();
        }

        /// <summary>Forgets everything about the fight: target, skill, and targets.</summary>
        public void EraseCombat()
        {
            EraseCurrCombat();
            Erase_AttackTarget();
            radiusCombatDistance = 0f;
        }

        // ------------------------------------------------------------------ locked position (auto fight area)

        public Vector3 lockedPostion;
        public bool lockedAttackFlag;
        public bool backtoLockedPos;
        public Character lockedTarget;

        public void Write_LockedPositionFlag(bool value)
        {
            lockedAttackFlag = value;
            if (value && owner != null)
                lockedPostion = owner.position;
        }

        /// <summary>Stops holding the auto-fight position; `back` sends the player back to it first.</summary>
        public void TerminateLockedPos(bool back = false)
        {
            backtoLockedPos = back && lockedAttackFlag;
            lockedAttackFlag = false;
        }

        public void Erase_LockedTarget() { lockedTarget = null; }

        // ------------------------------------------------------------------ waiting (auto fight pause)

        float m_waitTime;
        bool m_waitBegin;
        /// <summary>Seconds without input after which the auto fight resumes.</summary>
        public const float WaitTimeHangOver = 3f;

        public bool IsWaitTimeHangOver { get { return !m_waitBegin || m_waitTime >= WaitTimeHangOver; } }

        public void Write_WaitTimeHangOverBeginFlag(bool begin)
        {
            m_waitBegin = begin;
            m_waitTime = 0f;
        }

        // ------------------------------------------------------------------ frame

        public void Tick(float dt)
        {
            if (m_waitBegin)
                m_waitTime += dt;
            // Auto fight finds its own foe: the nearest one the player may attack, while none is targeted (or it fell).
            if (autoAttack && owner != null && (attackTarget == null || attackTarget.transform == null || attackTarget.IsDeadOrSleep()))
                Write_AttackTarget(CombatUtil.GetAttackableTarget(owner, 0), false);
        }

        /// <summary>Erases the values that only last one frame.</summary>
        public void PreFrameErase()
        {
            moveTouched = false;
            isDragJustEnd = false;
            if (hasSelectObjectHandled != 0)
                curClicked = null;
            // A click that waits (while a gather is handled) on what is gone since (removed, or the map
            // left) is dropped: selecting it would touch a destroyed entity.
            if (curClicked != null && (owner == null || owner.scene == null || owner.scene.FindEntity(curClicked.code) != curClicked))
                Erase_ObjectSelected();
        }

        /// <summary>Forgets all input, selection and combat.</summary>
        public void EraseAll()
        {
            for (int i = 0; i < m_inputs.Length; ++i) m_inputs[i] = 0;
            Erase_MoveTo();
            Erase_JoystickCmd();
            Erase_JoystickCmdEnd();
            Erase_ContinueMoveToTarget();
            Erase_ObjectSelected();
            Erase_SelectedEntity();
            Clean_AllAutoMissFlag();
            Erase_LifeSkillNpc();
            EraseCombat();
            lockedAttackFlag = false;
            backtoLockedPos = false;
            breakSkillFlag = false;
        }
    }
}
