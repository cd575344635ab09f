using System;
using System.Collections.Generic;

namespace Common.GameManager
{
    /// <summary>
    /// A game scene: a stack of states of which the top one is current. IGameSceneManager calls
    /// OnEnterScene when the scene is launched, Update every frame (the scene's OnUpdate, then the
    /// current state's OnUpdate) and OnExitScene when it is replaced or the manager shuts down.
    /// A state change leaves the states the action removes (Leave), then enters the new state.
    /// </summary>
    public abstract class IGameScene
    {
        /// <summary>
        /// Results of the server's notice list answer.
        /// </summary>
        public enum var_Notice_Response
        {
            VAR_POST_NOTICE_SUCCESS = 0,
            VAR_POST_NOTICE_FAIL = 1,
        }

        private readonly int m_sceneId;
        private readonly List<IGameState> m_stack = new List<IGameState>();
        private bool m_changing;

        private class PendingChange
        {
            public IGameState state;
            public object arg;
            public ReservedAction action;
            public bool allowNull;
        }

        private readonly List<PendingChange> m_pending = new List<PendingChange>();

        protected IGameScene(int sceneId)
        {
            m_sceneId = sceneId;
        }

        public int sceneId
        {
            get { return m_sceneId; }
        }

        public virtual void OnEnterScene()
        {
        }

        public virtual void OnExitScene()
        {
        }

        public virtual void OnUpdate(float deltaTime)
        {
        }

        /// <summary>
        /// The current (top) state, or null.
        /// </summary>
        public IGameState GetCurrentState()
        {
            return m_stack.Count > 0 ? m_stack[m_stack.Count - 1] : null;
        }

        /// <summary>
        /// Runs the scene's and the current state's update. Returns the state's result, or true
        /// when there is no state.
        /// </summary>
        public bool Update(float deltaTime)
        {
            OnUpdate(deltaTime);
            IGameState state = GetCurrentState();
            if (state != null)
            {
                return state.OnUpdate(deltaTime);
            }
            return true;
        }

        /// <summary>
        /// Tells the current state the application came back after deltaTime seconds away.
        /// </summary>
        public void OnAppResume(float deltaTime)
        {
            IGameState state = GetCurrentState();
            if (state != null)
            {
                state.OnAppResume(deltaTime);
            }
        }

        /// <summary>
        /// Makes the state with this id current; with the default action it replaces the current
        /// state.
        /// </summary>
        public bool ChangeToState<T>(T stateId, object arg = null, ReservedAction action = ReservedAction.DEFAULT) where T : struct, IConvertible
        {
            return PushState(Convert.ToUInt32(stateId), arg, action);
        }

        /// <summary>
        /// Makes the state with this id current. A derived scene maps the id to its state.
        /// </summary>
        protected virtual bool PushState(uint stateId, object arg = null, ReservedAction action = ReservedAction.DEFAULT)
        {
            return false;
        }

        protected bool PushState(Enum stateId, object arg = null, ReservedAction action = ReservedAction.DEFAULT)
        {
            return PushState(Convert.ToUInt32(stateId), arg, action);
        }

        /// <summary>
        /// Makes state current. The states the action removes are left first (the current one
        /// last-in first-out), then the new state is entered. A null state is refused unless
        /// allowNull is set, in which case the removals still happen and nothing is entered.
        /// A change asked for while another one runs (from a state's Enter or Leave) is done
        /// right after it.
        /// </summary>
        protected bool PushState(IGameState state, object arg, ReservedAction action, bool allowNull = false)
        {
            if (state == null && !allowNull)
            {
                return false;
            }
            if (m_changing)
            {
                PendingChange pending = new PendingChange();
                pending.state = state;
                pending.arg = arg;
                pending.action = action;
                pending.allowNull = allowNull;
                m_pending.Add(pending);
                return true;
            }
            bool result = DoChange(state, arg, action);
            while (m_pending.Count > 0)
            {
                PendingChange next = m_pending[0];
                m_pending.RemoveAt(0);
                DoChange(next.state, next.arg, next.action);
            }
            return result;
        }

        private bool DoChange(IGameState state, object arg, ReservedAction action)
        {
            m_changing = true;
            try
            {
                IGameState prev = GetCurrentState();
                switch (action)
                {
                    case ReservedAction.NonReplaceScene:
                        break;
                    case ReservedAction.PopAllForbidBack:
                    case ReservedAction.ClearAll:
                        while (m_stack.Count > 0)
                        {
                            LeaveTop(state, arg, action);
                        }
                        break;
                    default:
                        if (m_stack.Count > 0)
                        {
                            LeaveTop(state, arg, action);
                        }
                        break;
                }
                if (state != null)
                {
                    // A state already below in the stack is moved to the top.
                    m_stack.Remove(state);
                    m_stack.Add(state);
                    state.Enter(new StateCue(state, prev, null, arg, action));
                }
                return true;
            }
            finally
            {
                m_changing = false;
            }
        }

        /// <summary>Leaves the current state, which stays current while it leaves (what its Leave
        /// tells may look at the active scene), then removes it.</summary>
        private void LeaveTop(IGameState next, object arg, ReservedAction action)
        {
            IGameState top = m_stack[m_stack.Count - 1];
            try
            {
                top.Leave(new StateCue(top, null, next, arg, action));
            }
            finally
            {
                m_stack.Remove(top);
            }
        }

        /// <summary>
        /// Leaves state and removes it from the stack; if it was current, the state below becomes
        /// current again and is entered with no argument. While a change runs (a state popping
        /// itself from Enter), the state is only removed.
        /// </summary>
        public bool PopState(IGameState state)
        {
            int index = m_stack.IndexOf(state);
            if (index < 0)
            {
                return false;
            }
            bool wasTop = index == m_stack.Count - 1;
            m_stack.RemoveAt(index);
            IGameState below = GetCurrentState();
            if (m_changing)
            {
                return true;
            }
            state.Leave(new StateCue(state, null, wasTop ? below : GetCurrentState(), null, ReservedAction.DEFAULT));
            if (wasTop && below != null)
            {
                below.Enter(new StateCue(below, state, null, null, ReservedAction.DEFAULT));
            }
            return true;
        }

        /// <summary>
        /// Leaves every state, current first.
        /// </summary>
        public void PopAllStates()
        {
            while (m_stack.Count > 0)
            {
                LeaveTop(null, null, ReservedAction.ClearAll);
            }
        }
    }
}
