using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Network;
using Network.Messages;

namespace PelnoTra.PlayerBT
{
    /// <summary>A precondition written as a test on the blackboard.</summary>
    public class FPrecondition : BehaviorTree.Precondition
    {
        readonly Func<Blackboard, bool> m_check;

        public FPrecondition(Func<Blackboard, bool> check, string name)
        {
            m_check = check;
            this.name = name;
        }

        public override bool Check(object input)
        {
            Blackboard o = input as Blackboard;
            return o != null && m_check != null && m_check(o);
        }
    }

    /// <summary>
    /// A leaf of the player's tree: runs `action` (or its own Execute) on the blackboard.
    /// Subclasses add their own test (CanExecute) to the precondition.
    /// </summary>
    public class FAction : BehaviorTree.Node
    {
        readonly Action<Blackboard> m_action;

        public FAction(FPrecondition precondition, string name, Action<Blackboard> action = null)
            : base(precondition, name)
        {
            m_action = action;
        }

        protected override bool DoEvaluate(object input)
        {
            Blackboard o = input as Blackboard;
            return o != null && CanExecute(o);
        }

        protected override bool DoTick(object input, object output)
        {
            Blackboard o = input as Blackboard;
            if (o == null) return false;
            if (m_action != null)
                m_action(o);
            else
                Execute(o);
            return true;
        }

        protected virtual bool CanExecute(Blackboard o) { return true; }
        protected virtual void Execute(Blackboard o) { }

        // ------------------------------------------------------------------ helpers for the actions

        /// <summary>Queues a walk of `owner` to `pos` (ground point) on its controller.</summary>
        protected static void MoveTo(Blackboard o, Vector3 pos, float stopDistance)
        {
            if (o.owner == null || o.controller == null) return;
            List<Vector2> path = new List<Vector2>();
            Vector2 from = o.owner.position2d;
            Vector2 to = new Vector2(pos.x, pos.z);
            Vector2 d = to - from;
            float dist = d.magnitude;
            if (dist <= stopDistance) return;
            if (stopDistance > 0 && dist > 0)
                to = from + d / dist * (dist - stopDistance);
            // A walk already under way to this point goes on.
            ActionCmdInstance cur = o.controller.imp.GetCurrent();
            List<Vector2> walking = cur != null && !cur.isFinished && cur.m_cmd.m_id == (int)ActionCmdId.MoveNavTo ? cur.m_cmd.GetUserData() as List<Vector2> : null;
            if (walking != null && walking.Count > 0 && (walking[walking.Count - 1] - to).sqrMagnitude < 0.01f) return;
            path.Add(to);
            NetCmd.SendMessage_MoveTo(o.owner.code, path);
        }

        protected static bool InRange(Blackboard o, Entity target, float range)
        {
            if (o.owner == null || target == null) return false;
            return (o.owner.position2d - target.position2d).magnitude <= range + target.logicBodyRadius;
        }

        /// <summary>The selected target, or the auto target of a mission.</summary>
        protected static Entity CurrentTarget(Blackboard o)
        {
            Entity t = o.GetAutoMissTarget();
            if (t == null && o.owner != null) t = o.owner.GetCurSelectedTarget();
            return t;
        }
    }

    /// <summary>Forgets the selected target.</summary>
    public class Action_DeselectTarget : FAction
    {
        public Action_DeselectTarget(FPrecondition p, string name) : base(p, name) { }
        protected override void Execute(Blackboard o)
        {
            if (o.owner != null) o.owner.SetCurSelectedTarget(null);
        }
    }

    /// <summary>Walks to the touched ground point.</summary>
    public class Action_MoveTo : FAction
    {
        public Action_MoveTo(FPrecondition p, string name) : base(p, name) { }
        protected override void Execute(Blackboard o)
        {
            // Until the point is reached, not only in the frame it was written (a walk the tree itself writes, as
            // the copy's path-finding does, is no longer touched by the next frame).
            MoveTo(o, o.moveTarget, 0f);
            if (o.owner != null && (o.owner.position2d - new Vector2(o.moveTarget.x, o.moveTarget.z)).sqrMagnitude < 0.01f)
                o.isInMoveTo = false;
        }
    }

    /// <summary>Walks in the joystick's direction.</summary>
    public class Action_MoveDir : FAction
    {
        public Action_MoveDir(FPrecondition p, string name) : base(p, name) { }
        protected override void Execute(Blackboard o)
        {
            if (o.owner == null || o.controller == null) return;
            if (o.isDragJustEnd || o.joystickDir.sqrMagnitude < 1e-6f)
            {
                o.controller.StopAction();
                return;
            }
            Vector2 step = o.joystickDir.normalized;
            Vector2 to = o.owner.position2d + step;
            MoveTo(o, new Vector3(to.x, 0, to.y), 0f);
        }
    }

    /// <summary>Selects the clicked object.</summary>
    public class Action_SelectTarget : FAction
    {
        public Action_SelectTarget(FPrecondition p, string name) : base(p, name) { }
        protected override void Execute(Blackboard o)
        {
            if (o.owner == null) return;
            o.owner.SetCurSelectedTarget(o.curClicked);
            Character c = o.curClicked as Character;
            if (c != null && !(c is Npc) && o.autoAttack)
                o.Write_AttackTarget(c, true);
            o.Erase_SelectObjectHandleFlag();
        }
    }

    /// <summary>Walks to the selected mission object.</summary>
    public class Action_MoveToObject : FAction
    {
        public Action_MoveToObject(FPrecondition p, string name) : base(p, name) { }
        protected override void Execute(Blackboard o)
        {
            Entity t = CurrentTarget(o);
            if (t != null && !InRange(o, t, o.radiusDistance))
                MoveTo(o, t.position, o.radiusDistance);
        }
    }

    /// <summary>Gathers the selected collection once within reach.</summary>
    public class Action_Collect : FAction
    {
        public Action_Collect(FPrecondition p, string name) : base(p, name) { }
        protected override bool CanExecute(Blackboard o)
        {
            return InRange(o, CurrentTarget(o), o.radiusDistance);
        }
        protected override void Execute(Blackboard o)
        {
            Entity t = CurrentTarget(o);
            if (t == null || o.IsHandlingMissObj) return;
            o.controller.StopAction();
            U2GS_CollectObj msg = new U2GS_CollectObj();
            msg.m_code = t.code;
            Networker.Instance.SendMessage(msg);
            o.IsHandlingMissObj = true;
        }
    }

    /// <summary>Uses the selected usable object once within reach (the UseableObj state reads code and id).</summary>
    public class Action_UseableObj : FAction
    {
        public Action_UseableObj(FPrecondition p, string name) : base(p, name) { }
        protected override bool CanExecute(Blackboard o)
        {
            return InRange(o, CurrentTarget(o), o.radiusDistance);
        }
        protected override void Execute(Blackboard o)
        {
            Entity t = CurrentTarget(o);
            if (t == null || o.owner == null || o.IsHandlingMissObj) return;
            o.controller.StopAction();
            CtrCmd cmd = Common.SimplePool<CtrCmd>.sharedInstance.Allocate();
            cmd.id = (int)EntityState.UseableObj;
            using (DataWriter w = cmd.CreateWriter())
            {
                w.Write<ulong>(t.code);
                w.Write<int>(t.entityId);
            }
            if (o.owner.fsm.TryTransTo(EntityState.UseableObj, cmd))
                o.IsHandlingMissObj = true;
        }
    }

    /// <summary>Talks to the selected npc once within reach.</summary>
    public class Action_TalkToNpc : FAction
    {
        public Action_TalkToNpc(FPrecondition p, string name) : base(p, name) { }
        protected override bool CanExecute(Blackboard o)
        {
            return InRange(o, CurrentTarget(o) as Npc, o.radiusDistance);
        }
        protected override void Execute(Blackboard o)
        {
            Npc npc = CurrentTarget(o) as Npc;
            if (npc == null || o.IsWaitForAnswer) return;
            o.controller.StopAction();
            o.owner.LookAtPosition(npc.position, false);
            // A fishing or mining spot is kept for the life skill button (CheckNearByNpc).
            if (npc.IsLifeSkillNpc())
                o.Write_LifeSkillNpc(npc);
            Game.Sig.npc.emit_NPCTalk(npc.code, npc.id);
            o.Clean_AllAutoMissFlag();
            o.hasSelectObjectHandled = 1;
        }
    }

    /// <summary>Walks to the selected npc.</summary>
    public class Action_MoveToNpc : FAction
    {
        public Action_MoveToNpc(FPrecondition p, string name) : base(p, name) { }
        protected override void Execute(Blackboard o)
        {
            Entity t = CurrentTarget(o);
            if (t != null && !InRange(o, t, o.radiusDistance))
                MoveTo(o, t.position, o.radiusDistance);
        }
    }

    /// <summary>Uses the chosen skill at once (skills without a cast): the Prepare state reads skill id and level.</summary>
    public class Action_UseImmediateSkill : FAction
    {
        public Action_UseImmediateSkill(FPrecondition p, string name) : base(p, name) { }
        protected override void Execute(Blackboard o)
        {
            Action_UseSkill.StartSkill(o);
        }
    }

    /// <summary>Uses the chosen skill once the target is within the skill's reach.</summary>
    public class Action_UseSkill : FAction
    {
        public Action_UseSkill(FPrecondition p, string name) : base(p, name) { }

        protected override bool CanExecute(Blackboard o)
        {
            if (o.skillProto == null) return false;
            Character t = o.skillMainlyTarget ?? o.attackTarget;
            return t == null || InRange(o, t, o.skillProto.m_baseData.Ranger);
        }

        protected override void Execute(Blackboard o)
        {
            StartSkill(o);
        }

        internal static void StartSkill(Blackboard o)
        {
            if (o.owner == null || o.skillProto == null) return;
            o.controller.StopAction();
            CtrCmd cmd = Common.SimplePool<CtrCmd>.sharedInstance.Allocate();
            cmd.id = (int)EntityState.Prepare;
            Character t = o.skillMainlyTarget ?? o.attackTarget;
            using (DataWriter w = cmd.CreateWriter())
            {
                w.Write<uint>(o.skillID);
                w.Write<uint>((uint)o.skillProto.m_level);
                w.Write<uint>(0u);
                w.Write<int>(t != null ? 1 : 0);
                if (t != null)
                    w.Write<ulong>(t.code);
            }
            // Prepare reads the targets from the blackboard as it starts (after this frame's tree): only the skill is taken.
            if (o.owner.fsm.TryTransTo(EntityState.Prepare, cmd))
                o.Erase_UseSkillProto();
        }
    }

    /// <summary>Runs after the attack target until it is within the skill's reach.</summary>
    public class Action_MoveForChase : FAction
    {
        public Action_MoveForChase(FPrecondition p, string name) : base(p, name) { }
        protected override void Execute(Blackboard o)
        {
            Character t = o.skillMainlyTarget ?? o.attackTarget;
            if (t == null || o.skillProto == null) return;
            float range = o.skillProto.m_baseData.Ranger;
            if (!InRange(o, t, range))
                MoveTo(o, t.position, Math.Max(0.1f, range * 0.9f));
        }
    }
}
