/*
 * Finite-state node that binds to an Object host and forwards its lifecycle to the host's state
 * hooks with its id and argument. Entering takes the argument from the parent's enter parameter,
 * refreshing replaces it, and exiting reports it before clearing it.
 */
namespace UniScene
{
    public class ObjectState : EntityFState
    {
        public ObjectState(uint id) : base(id) { }

        /// <summary>
        /// Initialization fails unless the parameter is an Object, which becomes the host for every
        /// later callback.
        /// </summary>
        protected override bool OnInit(object param)
        {
            base.OnInit(param);
            m_host = param as Object;

            if (m_host == null)
                return false;

            return true;
        }

        protected internal virtual void OnRefresh(object arg)
        {
            m_arg = arg;
            OnRefresh();
        }

        // internal implementation
        protected override bool OnEnter()
        {
            m_arg = base.GetParent().GetEnterParam();
            return OnEnable();
        }

        /// <summary>
        /// OnDisable runs first, so the host's exit hook still sees the argument.
        /// </summary>
        protected override void OnExit()
        {
            OnDisable();
            m_arg = null;
        }

        protected override bool OnEnable()
        {
            m_host.OnEnterState(m_id, m_arg);
            return true;
        }

        protected override void OnDisable()
        {
            m_host.OnExitState(m_id, m_arg);
        }

        protected override void OnRefresh()
        {
            m_host.OnRefreshState(m_id, m_arg);
        }

        // members
        Object m_host;
        object m_arg;
    }
}
