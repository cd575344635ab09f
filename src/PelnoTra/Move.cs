using System;
using UnityEngine;
using UniScene;

namespace PelnoTra
{
    /// <summary>
    /// Walking: the host runs towards its target position (SetTargetPosition, or the ground
    /// point a Move/MoveTo command carries) at its move speed, playing the run animation.
    /// </summary>
    public class Move : EntityFState
    {
        protected const string Anim_Run = "run";
        protected float m_runSpeed;

        public Move() : base(EntityState.Move)
        {
        }

        public Character character { get { return m_host; } }

        protected override bool OnEnable()
        {
            if (m_cmd == null) // no walk asked (the freeze's reset, TransTo(1u)): nowhere to go, the host stands
                m_host.SetTargetPosition(m_host.position2d);
            ReadCommand();
            m_host.Play(Anim_Run, WrapMode.Loop, true, 0.2f);
            OnSyncMoveSpeedAnim();
            return true;
        }

        protected override void OnRefresh()
        {
            ReadCommand();
        }

        void ReadCommand()
        {
            if (m_cmd == null) return;
            ActionCmdId id = (ActionCmdId)m_cmd.id;
            if (id != ActionCmdId.Move && id != ActionCmdId.MoveTo && id != ActionCmdId.MoveNavTo) return;
            using (DataReader r = m_cmd.CreateReader())
            {
                if (r == null) return;
                Vector2 start = r.Read<Vector2>();
                Vector2 dest = r.Read<Vector2>();
                m_host.SetTargetPosition(dest);
            }
        }

        /// <summary>Sets the run animation speed from the move speed.</summary>
        protected virtual void OnSyncMoveSpeedAnim()
        {
            m_runSpeed = m_host.props.GetBattleProp(AllBattleProp.PriProp_MoveSpeed);
            AnimationPlayer ap = m_host.animation;
            if (ap != null)
                ap.SetCurrentSpeed(m_host.GetCurrentMoveAnimSpeedScale());
        }

        protected override bool OnUpdate(float dt)
        {
            m_runSpeed = m_host.props.GetBattleProp(AllBattleProp.PriProp_MoveSpeed);
            float speed = m_runSpeed > 0 ? m_runSpeed : 5f;
            Vector2 target = new Vector2(m_host.targetPosition.x, m_host.targetPosition.z);
            Vector2 pos = m_host.position2d;
            Vector2 dir = target - pos;
            float dist = dir.magnitude;
            float step = speed * m_host.moveSpeedScale * dt;
            if (dist <= step || dist < 1e-4f)
            {
                m_host.RayCastToGroundXOZ(target);
                // Arrived: the walk command is done and the host stands.
                ActionCmdInstance walk = m_host.actionCmdController != null ? m_host.actionCmdController.imp.GetCurrent() : null;
                if (walk != null)
                    walk.Finish();
                m_host.fsm.TryTransTo(EntityState.Idle);
            }
            else
            {
                m_host.SetDirection2d(dir, true, false);
                m_host.RayCastToGroundXOZ(pos + dir / dist * step);
            }
            return true;
        }
    }

    /// <summary>
    /// Dashing: the host goes straight to its target position (Action_Dash sets it) at the dash
    /// speed (global setup "rollspeed", as DashLogic times the dash), then stands idle.
    /// </summary>
    public class Dash : EntityFState
    {
        Vector2 m_dest;
        float m_speed;

        public Dash() : base(EntityState.Dash)
        {
        }

        protected override bool OnEnable()
        {
            m_dest = new Vector2(m_host.targetPosition.x, m_host.targetPosition.z);
            m_speed = FSM.Dash.DashLogic.GetDashData(Database.Cfgglobalsetup.Get("rollspeed"));
            if (m_speed <= 0) m_speed = 5f;
            return true;
        }

        protected override bool OnUpdate(float dt)
        {
            Vector2 pos = m_host.position2d;
            Vector2 dir = m_dest - pos;
            float dist = dir.magnitude;
            m_host.RayCastToGroundXOZ(dist <= m_speed * dt ? m_dest : pos + dir / dist * m_speed * dt);
            return true;
        }

        protected override uint CheckTransImp(float dt)
        {
            return m_host.position2d == m_dest ? (uint)EntityState.Idle : m_id;
        }
    }

    /// <summary>
    /// Using a skill: the skill handed over by Prepare (SKillCmdData in the machine's user
    /// data) is played until its phases end, then the host goes back to idle.
    /// </summary>
    public class UseSkill : TransitionState
    {
        Skill m_skill;

        public UseSkill() : this(EntityState.UseSkill)
        {
        }

        /// <summary>UseSkill plays the skill; Spell (the cast) hands over to UseSkill once the cast phase is over.</summary>
        public UseSkill(EntityState id) : base(id, id == EntityState.Spell ? EntityState.UseSkill : EntityState.Idle)
        {
        }

        public Skill skill { get { return m_skill; } }

        protected override bool OnEnable()
        {
            SKillCmdData data = GetParent() != null ? GetParent().GetUserData() as SKillCmdData : null;
            m_skill = data != null ? data.m_skill : null;
            if (data != null && data.m_cmd != null)
                m_cmd = data.m_cmd;
            // A cast (Prepare hands nothing on to Spell) plays the skill tied to the character's action.
            Character ch = m_host as Character;
            if (m_skill == null && ch != null && ch.skillCache != null)
                m_skill = ch.skillCache.skills.FindLast(s => s.linkToAction && !s.isDeleted);
            return true;
        }

        protected override float GetTransitionTime()
        {
            return float.MaxValue;
        }

        protected override bool OnUpdate(float dt)
        {
            base.OnUpdate(dt);
            // The skill is played by the owner's SkillCache; the state lasts until it is done
            // (a cast until its spell phase is over).
            if (m_skill == null || m_skill.isDeleted)
                base.FinishTransition();
            else if (m_id == (uint)EntityState.Spell && !m_skill.IsSpellState() && m_skill.currState != null)
                base.FinishTransition();
            return true;
        }

        /// <summary>Ends the state now (the skill's target is gone).</summary>
        public new void FinishTransition()
        {
            base.FinishTransition();
        }

        protected override void OnDisable()
        {
            m_skill = null;
            if (m_id != (uint)EntityState.Spell && GetParent() != null)
                GetParent().SetUserData(null);
        }
    }
}
