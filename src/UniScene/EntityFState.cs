using System;
using Common;
using PelnoTra;

namespace UniScene
{
    /// <summary>
    /// A state of an entity's state machine (EntityFSM). The machine's Init hands the host
    /// character to every state; entering a state takes the CtrCmd given to the transition
    /// (m_cmd) and calls OnEnable, leaving it calls OnDisable. Asking again for the current state
    /// refreshes it (OnRefresh) instead.
    /// </summary>
    public class EntityFState : FSMState<uint>
    {
        protected Character m_host;
        protected CtrCmd m_cmd;
        protected ulong m_code;

        public EntityFState(uint id) : base(id)
        {
        }

        public EntityFState(EntityState id) : base((uint)id)
        {
        }

        public Character host { get { return m_host; } }
        public CtrCmd cmd { get { return m_cmd; } }

        protected override bool OnInit(object param)
        {
            m_host = param as Character;
            return true;
        }

        protected override bool OnEnter()
        {
            FSM<uint> parent = GetParent();
            m_cmd = parent != null ? parent.GetEnterParam() as CtrCmd : null;
            return OnEnable();
        }

        protected override void OnExit()
        {
            OnDisable();
        }

        protected virtual bool OnEnable()
        {
            return true;
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>The machine was asked for this state again, with a new command.</summary>
        protected internal virtual void OnRefresh(CtrCmd param)
        {
            if (param != null)
                m_cmd = param;
            OnRefresh();
        }

        protected virtual void OnRefresh()
        {
        }

        // Animation events of the host's model while this state is current (none by default).
        public virtual void OnAnimEvent_ActionBegin() { }
        public virtual void OnAnimEvent_ActionEnd() { }
        public virtual void OnAnimEvent_Hit(int index) { }
        public virtual void OnAnimEvent_Missile(int index) { }
        public virtual void OnAnimEvent_PlaySFX(string name) { }
        public virtual void OnAnimEvent_PlayVFX(string name, string slot) { }
    }
}
