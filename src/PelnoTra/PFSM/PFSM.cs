/*
 * Holds several states that are active at once for one Character host, which is passed in through
 * Init. TryTransToEx checks the goal against every active state, has the host build the goal
 * state, and evicts the first active state the host marks as mutually exclusive with it. It then
 * sets the goal's HostPFSM and runs its Init and Enter before appending it. Update ticks each
 * state in list order, and OnDestroy exits and destroys all of them.
 */
using System.Collections.Generic;
using UniScene;

namespace PelnoTra.PFSM
{
    public class PFSM : StateBase
    {
		protected Character m_host;
        List<StateBase> m_states = new List<StateBase>();

        public Character Host { get { return m_host; } }
        public List<StateBase> CurrentStates { get { return m_states; } }

        public PFSM() : base(0)
        {
        }

        public bool TryTransTo(uint goalId, object arg = null)
        {
            int ret = TryTransToEx(goalId, arg);
            return(ret == 0);
        }

        /// <summary>
        /// Returns 0 on success. It returns -1 when Init gave no Character and -3 when the goal is
        /// already active. It returns -4 when the host forbids moving from any active state to the
        /// goal, and -5 when the goal cannot be created or refuses entry.
        /// </summary>
        public int TryTransToEx(uint goalId, object arg = null)
        {
			if (m_host == null)
				return -1;

            for (int i = 0; i < m_states.Count; ++i)
            {
                uint currentState = m_states[i].GetId();
                if (currentState == goalId)
                    return -3;   
                if (!m_host.IsPTransAble(currentState, goalId))
                    return -4;     // can't trans
            }

			StateBase goalState = m_host.CreateSateByID(goalId);
            if (goalState == null)
                return -5;

            if (!goalState.TransAble())
                return -5;

            // Only the first mutex state found is removed, because the loop breaks after one. It
            // is exited before the goal enters.
            StateBase mutexState = null;
            for (int i = 0; i < m_states.Count; ++i)
            {
                mutexState = m_states[i];
				if (m_host.IsPMutex(mutexState.GetId(), goalState.GetId()))
                {
                    m_states.Remove(mutexState);
                    mutexState.Exit();
                    mutexState.Destroy();
                    break;
                }
            }

			// HostPFSM must be set before Init and Enter, because states read HostPFSM.Host while
			// entering.
			goalState.HostPFSM = this;     
			goalState.Init(arg);
			goalState.Enter();
			m_states.Add(goalState);
			return 0;
        }

        public void DeleteState(uint id)
        {
            // If several states share an id, only the first one is removed; an absent id does
            // nothing.
            StateBase state = FindById(id);
            if (state != null)
            {
                m_states.Remove(state);
                state.Exit();
                state.Destroy();
            }
        }

        public bool IsExistCanNotMoveState()
        {
            return IsExistState((uint)PlayerState.Cast
                                , (uint)EntityState.Attack
                                , (uint)EntityState.Skill);
        }

        public StateBase FindById(uint id)
        {
            for(int i = 0; i < m_states.Count; ++i)
            {
                if(m_states[i].GetId() == id)
                {
                    return m_states[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true if any active state matches any of the given ids. Calls with one to four
        /// ids resolve to the fixed-count overloads below, which give the same answer without
        /// building an array.
        /// </summary>
        public bool IsExistState(params uint[] id)
        {
            for(int i = 0; i < m_states.Count; ++i)
            {
                for(int j = 0; j < id.Length; ++j)
                {
                    if(id[j] == m_states[i].GetId())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsExistState(uint id)
        {
            for (int i = 0; i < m_states.Count; ++i)
            {
                if (id == m_states[i].GetId())
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsExistState(uint id1, uint id2)
        {
            for (int i = 0; i < m_states.Count; ++i)
            {
                uint stateId = m_states[i].GetId();
                if (id1 == stateId || id2 == stateId)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsExistState(uint id1, uint id2, uint id3)
        {
            for (int i = 0; i < m_states.Count; ++i)
            {
                uint stateId = m_states[i].GetId();
                if (id1 == stateId || id2 == stateId || id3 == stateId)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsExistState(uint id1, uint id2, uint id3, uint id4)
        {
            for (int i = 0; i < m_states.Count; ++i)
            {
                uint stateId = m_states[i].GetId();
                if (id1 == stateId || id2 == stateId || id3 == stateId || id4 == stateId)
                {
                    return true;
                }
            }
            return false;
        }

		protected override bool OnInit(object param)
		{
			m_host = param as Character;
			return true;
		}

		protected override void OnDestroy()
		{
            for (int i = 0; i < m_states.Count; ++i)
            {
                StateBase state = m_states[i];
                state.Exit();
                state.Destroy();
            }
            m_states.Clear();
		}

		public bool Update(float _dt)
		{
            for (int i = 0; i < m_states.Count; ++i)
            {
                StateBase state = m_states[i];
                state.Update(_dt);
                // If states earlier in the list were removed during this update, i is moved to the
                // state's new index so the next state is not skipped. For example, with [A,B,C],
                // if updating B (i=1) removes A, then i becomes 0 and C is updated next.
                int idx = m_states.IndexOf(state);
                if (idx >= 0)
                    i = idx;
            }
			return true;
		}
    }
}
