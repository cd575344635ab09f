/*
 * A channelled guide state draws a traction beam from the caster. The beam's shape and length
 * depend on the skill's target search type. For the local player, a break flag on the controller's
 * blackboard ends the state and deletes the skill early. Hit effects play only for results linked
 * to the action, and only on a result's first step. Their ids and target codes are recorded so
 * OnDisable can stop them along with the beam.
 */
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using UniScene.VFX;
using PelnoTra.PlayerBT;

namespace PelnoTra
{
    /**
     *牵引术
     */
    public class Traction : Guide
    {
        const int excutedTimes = 3;

        /// <summary>
        /// This list and m_beAtcCodes are parallel: entry i of each belongs to the same hit.
        /// OnMelee appends to both together, OnDisable reads them pairwise, and Uninitialize clears
        /// both.
        /// </summary>
        private List<uint> m_beAtkVfxIds;
        private List<ulong> m_beAtcCodes;
        /// <summary>
        /// Id of the beam effect on the owner; 0 means there is no beam to stop.
        /// </summary>
        private uint m_vfxId;
        private VFXEffectTraction m_vfxTraction;
        private bool m_firstFinishState;
        public Traction(Skill si)
            : base(si)
        {
            m_beAtkVfxIds = new List<uint>();
            m_beAtcCodes = new List<ulong>();
        }

        public override void Initialize(Skill si)
        {
            base.Initialize(si);
        }

        public override bool Uninitialize()
        {
            var ret = base.Uninitialize();
            m_beAtkVfxIds.Clear();
            m_beAtcCodes.Clear();
            m_vfxId = 0;
            return ret;
        }

        public override void OnTick(float dt)
        {
            base.OnTick(dt);

            // Only the local player's PlayerController blackboard is checked for a break request.
            if (owner != null && owner.IsLocalPlayer() && owner.actionCmdController != null)
            {
                PlayerController playerController = (owner.actionCmdController as PlayerController);
                if (playerController != null && playerController.blackboard != null)
                {
                    Blackboard blackboard = playerController.blackboard;
                    if (blackboard.breakSkillFlag)
                    {
                        FinishState();
                        this.skill.MarkToDelete();
                        // The flag is cleared after acting on it so the same request is not
                        // handled again on the next tick.
                        blackboard.Write_BreakSkillFlag(false);
                    }
                }
            }
        }

        public override void OnEnable()
        {
            m_firstFinishState = true;
            base.OnEnable();
            skill.PlayAbsorbSound(1f);
            // The beam needs both an attack effect name and a current target, even for Direction
            // search, which does not use the target.
            if (!string.IsNullOrEmpty(skillDef.m_baseData.SkillAttackSfx) && skill.target != null)
            {
                BeginTractionVfx(skill.target);
            }
        }

        private void BeginTractionVfx(Character target)
        {
            if (skillDef.m_targetSearchType == TargetSearchType.FieldOpen)
            {
                // The beam may reach range plus area radius, for example a range of 10 and an
                // AoeRange of 3 give 13.
                float maxLineLength = skillDef.m_baseData.Ranger + skillDef.m_baseData.AoeRange;
                if (owner != null && owner.actionCmdController != null)
                {
                    SetPenetrate(maxLineLength, target);
                }
            }
            else if (skillDef.m_targetSearchType == TargetSearchType.Direction)
            {
                float maxLineLength = skillDef.m_baseData.Ranger + skillDef.m_baseData.AoeRange;
                if (owner != null && owner.actionCmdController != null)
                {
                    // Direction search draws a beam of the maximum length with no target endpoint.
                    SetPenetrate(maxLineLength, null);
                }
            }
            else if (skillDef.m_targetSearchType == TargetSearchType.Locked || skillDef.m_targetSearchType == TargetSearchType.LockTypeChange)
            {
                if (owner != null && owner.actionCmdController != null)
                {
                    // Locked search uses a one-path beam straight to the target with no length
                    // cap. Search types not listed here get no beam.
                    SetUnPenetrate(target);
                }
            }
        }

        public override void OnTargetResultRecv()
        {
            base.OnTargetResultRecv();
        }

        private void SetUnPenetrate(Character target)
        {
            // The attack effect is played on the absorb slot, and its id is kept in m_vfxId for
            // OnDisable.
            m_vfxTraction = VFXHelper.PlayEntitySlotMissile<VFXEffectTraction>(owner, skillDef.m_baseData.SkillAttackSfx, skillDef.m_baseData.SkillAbsorbSfxSlot, out m_vfxId, true, 1f, skillDef.m_baseData.AbsorbSfxScal);
            if (m_vfxTraction != null)
            {
                m_vfxTraction.SetTractionType(VFXEffectTraction.TractionType.OnePath);
                if (target != null && target.transform != null && owner != null && owner.transform != null)
                {
                    m_vfxTraction.SetTarget(owner.transBodyInfoCacheRoot, target.transBodyInfoCacheRoot);
                }
            }
        }

        private void SetPenetrate(float maxLineLength, Character target)
        {
            m_vfxTraction = VFXHelper.PlayEntitySlotMissile<VFXEffectTraction>(owner, skillDef.m_baseData.SkillAttackSfx, skillDef.m_baseData.SkillAbsorbSfxSlot, out m_vfxId, true, 1f, skillDef.m_baseData.AbsorbSfxScal);
            if (m_vfxTraction != null)
            {
                m_vfxTraction.SetTractionType(VFXEffectTraction.TractionType.Customize);
                if (target != null && target.transform != null && owner != null && owner.transform != null)
                {
                    m_vfxTraction.SetTarget(owner.transBodyInfoCacheRoot, target.transBodyInfoCacheRoot);
                }

                // The length cap is set even when no target endpoint was given.
                m_vfxTraction.SetMaxLineLength(maxLineLength);
            }
        }

        public override void OnDisable()
        {
            base.OnDisable();

            if (owner != null && owner.scene != null)
            {
                // The loop runs over the effect id list and reads the code at the same index,
                // relying on the two lists growing together.
                for (int i = 0; i < m_beAtkVfxIds.Count; i++)
                {
                    Entity target = owner.scene.FindEntity(m_beAtcCodes[i]);
                    if (target != null && target.vfxPlayer != null)
                    {
                        target.vfxPlayer.Stop(m_beAtkVfxIds[i]);
                    }
                }
            }

            // The beam is stopped only when an id was recorded, and its length is then reset to
            // zero.
            if (m_vfxId != 0 && skill.owner != null && skill.owner.vfxPlayer != null)
            {
                skill.owner.vfxPlayer.Stop(m_vfxId);
                m_vfxId = 0;
                m_vfxTraction.Length = 0;
                m_vfxTraction.ReSetTractionLength();
            }
        }

        public void OnMelee(GS2U_AttackResultEx msg)
        {
            skill.QueueAction(delegate
            {
                if (owner != null && owner.scene != null)
                {
                    Entity target = owner.scene.FindEntity(msg.result.m_targetCode);
                    // An excuted value of 0 limits the effect to a result's first step. The
                    // counter is not advanced here, so a repeated call before it changes plays
                    // again.
                    if (target != null && ((msg.excuted == 0)))
                    {
                        uint vfxId = 0;
                        VFXHelper.PlayEntitySlotVFX(target, skillDef.m_baseData.SkillBeAtkSfx, skillDef.m_baseData.SkillBeAtkSlots, out vfxId, true, null, 1f, skillDef.m_baseData.BeAtkSfxScal);
                        m_beAtkVfxIds.Add(vfxId);
                        m_beAtcCodes.Add(msg.result.m_targetCode);
                        skill.PlayHitVFX(target as Character, 0);
                    }
                }
                return true;
            });
        }

        public override void OnNumericalResultRecv(int index)
        {
            base.OnNumericalResultRecv(index);
            GS2U_AttackResultEx msg = skill.GetNResult(index);
            if (msg != null)
            {
                // Results not linked to the action get no hit effect from this state, after the
                // base class has handled them.
                if (!skill.linkToAction)
                {
                    return;
                }
                OnMelee(msg);
            }
        }
    }
}
