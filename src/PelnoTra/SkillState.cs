using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using UniScene.VFX;

namespace PelnoTra
{
    /// <summary>
    /// One phase of a skill being played (charge, spell, missile, sprint, ...). The skill runs
    /// its phases in order: OnEnable when the phase starts (OnBegin right after), OnTick every
    /// frame with the phase's running time in `runtime`, and the phase ends when IsFinish: its
    /// period has run out or FinishState was called. Initial sets the period.
    /// </summary>
    public class SkillState
    {
        protected Skill m_skill;
        protected float m_period;
        protected float m_runtime;
        bool m_finished;

        public SkillState(Skill si)
        {
            Initialize(si);
        }

        public Skill skill { get { return m_skill; } }
        public Character owner { get { return m_skill != null ? m_skill.owner : null; } }
        public SkillProtoClient skillDef { get { return m_skill != null ? m_skill.skillDef : null; } }

        /// <summary>Length of the phase in seconds.</summary>
        public float period { get { return m_period; } }

        /// <summary>Seconds the phase has been running.</summary>
        public float runtime
        {
            get { return m_runtime; }
            set { m_runtime = value; }
        }

        public virtual void Initialize(Skill si)
        {
            m_skill = si;
            m_runtime = 0f;
            m_finished = false;
        }

        public virtual bool Uninitialize()
        {
            return UninitializeReal();
        }

        protected virtual bool UninitializeReal()
        {
            m_runtime = 0f;
            m_period = 0f;
            m_finished = false;
            return true;
        }

        /// <summary>Called once before the phase starts: sets the period.</summary>
        public virtual void Initial()
        {
            SetPeriod(GetDurationTime(this));
        }

        protected void SetPeriod(float period)
        {
            m_period = period;
        }

        /// <summary>How long `state` lasts: the skill's duration times split evenly over its phases.</summary>
        public virtual float GetDurationTime(SkillState state)
        {
            if (m_skill == null || skillDef == null || skillDef.m_baseData == null)
                return 0f;
            float total = skillDef.m_baseData.DurationTimes;
            int n = Math.Max(1, m_skill.statesList.Count);
            return total / n;
        }

        public virtual void OnEnable()
        {
            m_runtime = 0f;
            m_finished = false;
            missleFinished = false;
            markUninitialize = false;
            m_hits = 0;
        }

        public virtual void OnBegin()
        {
        }

        public virtual void OnTick(float deltaTime)
        {
            m_runtime += deltaTime;
        }

        public virtual void OnDisable()
        {
            if (!missleFinished)
                markUninitialize = true;
        }

        public virtual bool IsFinish()
        {
            return m_finished || m_runtime >= m_period;
        }

        /// <summary>Ends the phase now.</summary>
        protected void FinishState()
        {
            m_finished = true;
        }

        /// <summary>Set once the phase ended: missiles landing later do nothing.</summary>
        protected bool missleFinished;
        /// <summary>Set when the phase must be released once its last missile landed.</summary>
        protected bool markUninitialize;
        int m_hits;


        /// <summary>Missile `index` hit.</summary>
        protected virtual void OnHit(int index = 0)
        {
            ++m_hits;
            if (skill != null)
                skill.isAlreadyOnHit = true;
        }

        /// <summary>The last missile landed: the phase is over.</summary>
        protected void OnFinish()
        {
            missleFinished = true;
            FinishState();
        }


        public int hits { get { return m_hits; } }

        /// <summary>Plays the skill's missile effect from `from` to `to`; null when either is gone or the effect has no art.</summary>
        protected VFXMissile PlayMissile(SkillProtoClient def, Character from, Character to)
        {
            if (def == null || def.m_baseData == null || from == null || to == null)
                return null;
            if (string.IsNullOrEmpty(def.m_baseData.SkillMissileSfx))
                return null;
            uint vfxId;
            VFXMissile missile = VFXHelper.PlayEntitySlotMissile<VFXMissile>(from, def.m_baseData.SkillMissileSfx, def.m_baseData.SkillMissileSlot, out vfxId);
            if (missile != null)
            {
                missile.SetTarget(to.transBodyInfoCacheRoot);
                if (skill != null)
                    skill.m_vfxIds.Add(vfxId);
            }
            return missile;
        }

        /// <summary>A target killed by the missile plays its dying effect.</summary>
        protected void PlayDyingEffect(Character target)
        {
            if (target != null && target.IsDead() && target.vfxPlayer != null)
                target.Play("die", WrapMode.ClampForever, true, 0.1f);
        }

        /// <summary>Shows the hit offset (knock back) of the targets; the server moves them.</summary>
        protected void DisplayOffsetEffect()
        {
            if (skill == null || skill.targetResult == null || owner == null || owner.scene == null)
                return;
            List<ulong> codes = skill.targetResult._targetCodeList;
            if (codes == null) return;
            for (int i = 0; i < codes.Count; ++i)
            {
                Character c = owner.scene.Find<Character>(codes[i]);
                if (c != null && c.transform != null && owner.transform != null)
                    c.LookAtPosition(owner.position, false);
            }
        }

        /// <summary>The server sent the targets hit by the skill.</summary>
        public virtual void OnTargetResultRecv()
        {
        }

        /// <summary>The server sent the numbers (damage) of hit `index`.</summary>
        public virtual void OnNumericalResultRecv(int index)
        {
        }

        /// <summary>Missile `index` leaves the caster.</summary>
        public virtual void OnMissile(int index)
        {
        }
    }

    /// <summary>The casting (spell) phase: the caster plays the cast action for the period.</summary>
    public class Spell : SkillState
    {
        public Spell(Skill si) : base(si) { }

        public override void OnEnable()
        {
            base.OnEnable();
            if (skill != null && skillDef != null && skillDef.m_baseData != null)
                skill.PlayAnimation(this, skillDef.m_baseData.ChargeAction, WrapMode.Loop);
        }
    }

    /// <summary>Base of the phases that throw missiles and end on their landing.</summary>
    public class MissleState : SkillState
    {
        public MissleState(Skill si) : base(si) { }
    }

    /// <summary>A guided (channelled) phase: the effect stays bound between caster and target.</summary>
    public class Guide : SkillState
    {
        public Guide(Skill si) : base(si) { }
    }
}
