using System;
using System.Collections.Generic;
using UnityEngine;

namespace PelnoTra.PFSM
{
    /// <summary>
    /// A parallel state (buff-like states that coexist, kept by PFSM). PFSM sets HostPFSM, then
    /// calls Init(arg) (the argument is kept as Param), Enter, Update each tick, and Exit and
    /// Destroy when the state is removed.
    /// </summary>
    public class StateBase
    {
        protected uint m_id;
        object m_param;

        /// <summary>Creates the parallel state for an id: the marker states are plain StateBase.</summary>
        public static StateBase Create(uint id)
        {
            switch (id)
            {
                case (uint)StateMashineState.player_buff_goddess:
                    return new StateBuffGoddess(id);
                case (uint)EntityPState.TranBuff:
                    return new StateTransformTo(id);
                case (uint)EntityPState.TranBack:
                    return new StateTransformBack(id);
                default:
                    return new StateBase(id);
            }
        }

        public StateBase(uint id)
        {
            m_id = id;
        }

        public uint GetId() { return m_id; }

        public PFSM HostPFSM { get; set; }

        /// <summary>The argument the state was added with.</summary>
        public object Param { get { return m_param; } }

        public bool Init(object param)
        {
            m_param = param;
            return OnInit(param);
        }

        public bool Enter() { return OnEnter(); }
        public void Exit() { OnExit(); }
        public bool Update(float dt) { return OnUpdate(dt); }
        public void Destroy() { OnDestroy(); }

        /// <summary>Whether the state accepts being added now.</summary>
        public virtual bool TransAble() { return true; }

        protected virtual bool OnInit(object param) { return true; }
        protected virtual bool OnEnter() { return true; }
        protected virtual void OnExit() { }
        protected virtual bool OnUpdate(float dt) { return true; }
        protected virtual void OnDestroy() { }
    }

    /// <summary>The goddess buff on a player: while it lasts the goddess shape is shown.</summary>
    public class StateBuffGoddess : StateBase
    {
        public StateBuffGoddess(uint id) : base(id) { }

        public int goddessShapeId;
        Vector3 m_createPos;
        bool m_hasCreatePos;

        /// <summary>The goddess appears at `pos` (where the player was when she was summoned).</summary>
        public void GoToGoddessCreateWorldPos(Vector3 pos)
        {
            m_createPos = pos;
            m_hasCreatePos = true;
            Player p = HostPFSM != null ? HostPFSM.Host as Player : null;
            if (p != null && p.skin != null)
            {
                Transform shape = p.skin.GetSkin(UniScene.SkinComponentsType.GoddessShape);
                if (shape != null)
                    shape.position = pos;
            }
        }

        public bool hasCreatePos { get { return m_hasCreatePos; } }
        public Vector3 createPos { get { return m_createPos; } }

        protected override bool OnEnter()
        {
            Player p = HostPFSM != null ? HostPFSM.Host as Player : null;
            if (p != null)
                p.ReinstallGoddessShpae();
            return true;
        }

        protected override void OnExit()
        {
            Character c = HostPFSM != null ? HostPFSM.Host : null;
            if (c != null)
                c.UninstallGoddessShape();
        }
    }

    /// <summary>Ends a transformation: the awakened flag is cleared and the host goes back to idle.</summary>
    public class StateTransformBack : StateBase
    {
        public StateTransformBack(uint id) : base(id) { }

        protected override bool OnEnter()
        {
            Player p = HostPFSM != null ? HostPFSM.Host as Player : null;
            if (p != null)
            {
                p.inAwaken = false;
                if (p.skin != null)
                    p.skin.isTransform = false;
                if (p.fsm != null)
                    p.fsm.TryTransTo(UniScene.EntityState.Idle);
            }
            return true;
        }
    }
}
