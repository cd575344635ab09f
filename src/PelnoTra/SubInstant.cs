/*
 * A skill state lasts as long as the skill's animation for it. On enable it plays the attack
 * effect and resolves every attack result already cached for the skill instance; results that
 * arrive later come through OnNumericalResultRecv. Each result goes to OnMissile when a missile
 * effect name is set, and to OnMelee otherwise. Both paths play hit effects only when the caster
 * is the local player or the target is local, then pass the result to owner.OnHandleAttackResult
 * and advance its excuted counter. The missile path waits for the projectile to land, and
 * OnDisable marks the skill for deletion.
 */
using System.Collections.Generic;
using UniScene;
using UniScene.VFX;
using UnityEngine;

namespace PelnoTra
{
    public class SubInstant : SkillState
    {
        /// <summary>
        /// Defaults to 1 s and is restored on Uninitialize; GetDurationTime replaces it with the
        /// animation time whenever skill is set.
        /// </summary>
        private float m_durationTime = 1f;

        public SubInstant(Skill si)
            : base(si)
        {
        }

        public override void Initialize(Skill si)
        {
            base.Initialize(si);
        }

        public override bool Uninitialize()
        {
            var ret = base.Uninitialize();
            m_durationTime = 1f;
            return ret;
        }

        public override void Initial()
        {
            // The period equals the animation time, which is also stored for the effect speed in
            // OnEnable.
            this.SetPeriod(GetDurationTime(this));
        }

        public override float GetDurationTime(SkillState skillState)
        {
            if (skill != null)
            {
                m_durationTime = skill.GetAnimationTime(skillState);
            }
            return m_durationTime;
        }

        public override void OnEnable()
        {
            base.OnEnable();

            // Effect speed is the effect length divided by the state length. For example,
            // AttackSfxDur 1500 ms over a 0.75 s state gives 1.5 / 0.75 = 2.0. Both must be
            // positive, which also keeps the division away from zero.
            if (m_durationTime > 0 && skillDef.m_baseData.AttackSfxDur > 0)
            {
                VFXHelper.PlayEntitySlotsVFX(owner, skillDef.m_baseData.SkillAttackSfx, skillDef.m_baseData.m_attackSfxSlots, ref skill.m_vfxIds,
                    skillDef.m_baseData.AttackSfxBind == 0, null, (skillDef.m_baseData.AttackSfxDur / 1000f) / m_durationTime, skillDef.m_baseData.AttackSfxScal);
            }

            if (owner != null && owner.skillCache != null)
            {
                // Results already cached when the state starts are handled here; later ones come
                // through OnNumericalResultRecv.
                List<GS2U_AttackResultEx> ars = owner.skillCache.GetAttackResultExCache(skill.instId);
                if (ars == null) return;

                if (ars == null || ars.Count == 0)
                    return;

                for (int i = 0; i < ars.Count; i++)
                {
                    GS2U_AttackResultEx msg = ars[i];
                    if (msg != null && msg.result != null)
                    {
                        // A non-empty missile effect name chooses the projectile path; otherwise
                        // the hit resolves immediately.
                        if (!string.IsNullOrEmpty(skillDef.m_baseData.SkillMissileSfx))
                        {
                            OnMissile(msg);
                        }
                        else
                        {
                            OnMelee(msg);
                        }
                    }
                }
            }
        }

        public override void OnTick(float dt)
        {
            base.OnTick(dt);
        }

        public override void OnDisable()
        {
            skill.MarkToDelete();
            base.OnDisable();
        }

        //子状态自带的IsFinish
        public override bool IsFinish()
        {
            return base.IsFinish();
        }

        public override void OnNumericalResultRecv(int index)
        {
            // Only the result for this index is fetched and handled, using the same
            // missile-or-melee choice as OnEnable.
            GS2U_AttackResultEx msg = skill.GetNResult(index);
            if (msg != null)
            {
                if (!string.IsNullOrEmpty(skillDef.m_baseData.SkillMissileSfx))
                {
                    OnMissile(msg);
                }
                else
                {
                    OnMelee(msg);
                }
            }
        }

        public void OnMissile(GS2U_AttackResultEx msg)
        {
            if (owner != null && owner.scene != null)
            {
                var targetCharacter = owner.scene.Find<Character>(msg.result.m_targetCode);

                VFXMissile vfx = PlayMissile(skillDef, owner, targetCharacter);
                if (vfx != null)
                {
                    // Work on landing is queued on the skill, and OnFinish is called before any
                    // hit effect or result handling.
                    vfx.onFinish = delegate(VFXBase sfx)
                    {
                        skill.QueueAction(() =>
                        {
                            OnFinish();

                            Entity target = owner.scene.FindEntity(msg.result.m_targetCode);
                            if (target != null && owner != null)
                            {
                                // Local checks limit effects and sound to hits that involve the
                                // local side; the result itself is handled regardless.
                                if (owner.IsLocalPlayer() || target.IsLocal())
                                {
                                    uint vfxId = 0;
                                    VFXHelper.PlayEntitySlotVFX(target, skillDef.m_baseData.SkillBeAtkSfx, skillDef.m_baseData.SkillBeAtkSlots, out vfxId, true, null, 1f, skillDef.m_baseData.BeAtkSfxScal);
                                    skill.m_vfxIds.Add(vfxId);
                                    skill.PlayHitVFX(target as Character, 0);
                                    skill.PlayBeAtkSound(1f);
                                }
                            }
                            if (msg != null && owner != null)
                            {
                                // The current excuted value is passed as the step to handle, then
                                // advanced so the next call handles the following step.
                                owner.OnHandleAttackResult(msg, msg.excuted);
                                msg.excuted++;
                            }
                            return true;
                        });
                    };
                }
            }
        }

        /// <summary>
        /// The immediate counterpart of OnMissile: the same local-only effects and result handling,
        /// with no projectile or queued action.
        /// </summary>
        public void OnMelee(GS2U_AttackResultEx msg)
        {
            if (owner != null && owner.scene != null)
            {
                Entity target = owner.scene.FindEntity(msg.result.m_targetCode);
                if (target != null)
                {
                    if (owner.IsLocalPlayer() || target.IsLocal())
                    {
                        uint vfxId = 0;
                        VFXHelper.PlayEntitySlotVFX(target, skillDef.m_baseData.SkillBeAtkSfx, skillDef.m_baseData.SkillBeAtkSlots, out vfxId, true, null, 1f, skillDef.m_baseData.BeAtkSfxScal);
                        skill.m_vfxIds.Add(vfxId);
                        skill.PlayHitVFX(target as Character, 0);
                        skill.PlayBeAtkSound(1f);
                    }
                }
                if (msg != null)
                {
                    owner.OnHandleAttackResult(msg, msg.excuted);
                    msg.excuted++;
                }
            }
        }
    }
}
