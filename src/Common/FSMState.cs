using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// One state of a state machine (FSM). The machine calls Init once, Enter when the state
    /// becomes current, Update every tick while current, CheckTrans to ask which state should
    /// follow (its own id to stay), and Exit when it is left. A state belongs to one machine,
    /// its parent.
    /// </summary>
    public abstract class FSMState<T>
    {
        protected T m_id;
        protected FSM<T> m_parent;

        protected FSMState(T id)
        {
            m_id = id;
        }

        public T GetId()
        {
            return m_id;
        }

        public FSM<T> GetParent()
        {
            return m_parent;
        }

        internal void SetParent(FSM<T> parent)
        {
            m_parent = parent;
        }

        public bool Init(object param)
        {
            return OnInit(param);
        }

        public bool Enter()
        {
            return OnEnter();
        }

        /// <summary>Leaves the state. A current state that exits on its own asks its machine for the default state.</summary>
        public void Exit()
        {
            OnExit();
            if (m_parent != null && m_parent.IsCurrent(this))
                m_parent.OnChildExited(this);
        }

        public bool Update(float dt)
        {
            return OnUpdate(dt);
        }

        public T CheckTrans(float dt)
        {
            return CheckTransImp(dt);
        }

        public void Destroy()
        {
            OnDestroy();
        }

        /// <summary>Whether the machine may leave this state for `dest` now.</summary>
        public virtual bool IsTransAble(T dest)
        {
            return true;
        }

        protected virtual bool OnInit(object param) { return true; }
        protected virtual bool OnEnter() { return true; }
        protected virtual void OnExit() { }
        protected virtual bool OnUpdate(float dt) { return true; }
        protected virtual T CheckTransImp(float dt) { return m_id; }
        protected virtual void OnDestroy() { }
    }

    /// <summary>
    /// A state machine, itself a state (machines nest). Transitions are requested with TransTo
    /// and take effect on the next Update: the current state exits, the goal state enters with
    /// the parameter given to TransTo (GetEnterParam). Without a current state the default state
    /// is entered.
    /// </summary>
    public class FSM<T> : FSMState<T>
    {
        /// <summary>Orders state ids; set once per id type.</summary>
        public static Comparison<T> IDComparer;
        /// <summary>Hash of a state id; set once per id type.</summary>
        public static Func<T, int> IDHashCode;

        readonly List<FSMState<T>> m_states = new List<FSMState<T>>();
        protected FSMState<T> m_currentState;
        protected FSMState<T> m_goalState;
        protected FSMState<T> m_lastState;
        protected T m_defaultStateId;
        bool m_hasDefault;
        object m_enterParam;
        object m_userData;
        object m_initParam;

        public FSM(T id) : base(id)
        {
        }

        static bool Same(T a, T b)
        {
            if (IDComparer != null) return IDComparer(a, b) == 0;
            return EqualityComparer<T>.Default.Equals(a, b);
        }

        public bool AddState(FSMState<T> state)
        {
            if (state == null || FindById(state.GetId()) != null)
                return false;
            state.SetParent(this);
            m_states.Add(state);
            if (m_initParam != null)
                state.Init(m_initParam);
            return true;
        }

        public FSMState<T> FindById(T id)
        {
            for (int i = 0; i < m_states.Count; ++i)
            {
                if (Same(m_states[i].GetId(), id))
                    return m_states[i];
            }
            return null;
        }

        public bool SetDefaultStateId(T id)
        {
            m_defaultStateId = id;
            m_hasDefault = true;
            return FindById(id) != null;
        }

        public T GetDefaultStateId()
        {
            return m_defaultStateId;
        }

        public FSMState<T> GetCurrentStateBase()
        {
            return m_currentState;
        }

        public FSMState<T> GetGoalState()
        {
            return m_goalState;
        }

        public FSMState<T> GetLastState()
        {
            return m_lastState;
        }

        public object GetEnterParam()
        {
            return m_enterParam;
        }

        public object GetUserData()
        {
            return m_userData;
        }

        public void SetUserData(object data)
        {
            m_userData = data;
        }

        internal bool IsCurrent(FSMState<T> state)
        {
            return m_currentState == state;
        }

        /// <summary>A current state exited by itself: the default state follows.</summary>
        internal void OnChildExited(FSMState<T> state)
        {
            m_lastState = m_currentState;
            m_currentState = null;
            if (m_goalState == null && m_hasDefault && !Same(state.GetId(), m_defaultStateId))
                TransTo(m_defaultStateId, null);
        }

        /// <summary>Asks for state `id` with `param`; false when the machine has no such state.</summary>
        public virtual bool TransTo(T id, object param = null)
        {
            FSMState<T> goal = FindById(id);
            if (goal == null)
                return false;
            m_goalState = goal;
            m_enterParam = param;
            return true;
        }

        protected override bool OnInit(object param)
        {
            m_initParam = param;
            bool ok = true;
            for (int i = 0; i < m_states.Count; ++i)
                ok &= m_states[i].Init(param);
            return ok;
        }

        /// <summary>Switches to the goal state if one is pending, updates the current state and follows its transition.</summary>
        protected override bool OnUpdate(float dt)
        {
            if (m_goalState == null && m_currentState == null && m_hasDefault)
                TransTo(m_defaultStateId, null);

            if (m_goalState != null)
            {
                FSMState<T> goal = m_goalState;
                m_goalState = null;
                FSMState<T> old = m_currentState;
                m_currentState = null;
                if (old != null)
                {
                    old.Exit();
                    m_lastState = old;
                }
                m_currentState = goal;
                if (!goal.Enter())
                {
                    m_currentState = null;
                    if (m_hasDefault && !Same(goal.GetId(), m_defaultStateId))
                        TransTo(m_defaultStateId, null);
                    return true;
                }
            }

            if (m_currentState != null)
            {
                m_currentState.Update(dt);
                if (m_currentState != null && m_goalState == null)
                {
                    T next = m_currentState.CheckTrans(dt);
                    if (!Same(next, m_currentState.GetId()))
                        TransTo(next, null);
                }
            }
            return true;
        }

        protected override void OnExit()
        {
            if (m_currentState != null)
            {
                FSMState<T> cur = m_currentState;
                m_currentState = null;
                cur.Exit();
                m_lastState = cur;
            }
        }

        protected override void OnDestroy()
        {
            OnExit();
            for (int i = 0; i < m_states.Count; ++i)
                m_states[i].Destroy();
            m_states.Clear();
        }
    }
}
