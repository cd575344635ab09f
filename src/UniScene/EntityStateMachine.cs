/*
 * Drives an entity's behaviour states from its action commands. EntityFSM is a state machine over
 * EntityState IDs. It refuses a transition unless the current state, the host entity and two
 * riding rules all allow it, and it refreshes the current state instead of re-entering it when
 * asked for the same state. PhxState_OnGround is a physics state that snaps the entity onto the
 * terrain when entered. On each update it turns the current action command into a target
 * EntityState and passes it to the host's fsm.
 */
using System;
using Common;
using PelnoTra;
using UnityEngine;
using Action = Database.Action;

namespace UniScene
{
    public class EntityFSM : FSM<uint>
    {
        protected Entity m_host = null;
        
        /// <summary>
        /// Supplies the uint ID ordering and hashing used by the base FSM.
        /// </summary>
        static EntityFSM()
        {
            IDComparer = delegate(uint l, uint r)
            {
                return l.CompareTo(r);
            };

            IDHashCode = delegate(uint id)
            {
                return (int) id;
            };
        }

        public EntityFSM(Entity host) : base((uint) EntityState.Invalid)
        {
            m_host = host;
        }

        protected override bool OnInit(object param)
        {
            bool ret = base.OnInit(param);
            // Runs one zero-length Update straight after base initialisation, before any
            // transition is requested.
            Update(0);
            return ret;
        }

        public EntityFState GetCurrentState()
        {
            return m_currentState as EntityFState;
        }

        public bool SetDefaultStateId(EntityState state)
        {
            return SetDefaultStateId((uint) state);
        }

        /// <summary>
        /// An argument that is not a CtrCmd reaches the typed overload as null.
        /// </summary>
        public virtual  bool TryTransTo(uint id, object arg = null)
        {
            return TryTransTo((EntityState) id, arg as CtrCmd);
        }

        public bool TryTransTo(EntityState id, CtrCmd arg = null)
        {
            // A pending goal state is settled first with zero-time updates, so the checks below
            // see the state the machine has actually reached.
            while (GetGoalState() != null)
            {
                Update(0);
            }
            EntityFState curState = GetCurrentState();
            if (!curState.IsTransAble((uint)id))
                return false;

            if (!m_host.IsTransAble(curState.GetId(), (uint) id))
            {
                return false;
            }
            // Leaving Riding for Prepare needs a command that yields a reader; without one the
            // transition is refused.
            if (curState.GetId() == (uint)EntityState.Riding&&id==EntityState.Prepare)//骑乘
            {
                var _command = arg != null ? arg.CreateReader() : null;
                if (_command == null)
                {
                    return false;
                }
            }
            if (id == EntityState.BeAttacked && m_host.pfsm.IsExistState((uint)EntityState.Riding))//骑乘
            {
                return false;
            }

            // Asking for the current state only refreshes it with the new command, without exiting
            // and re-entering.
            if ((uint) id == curState.GetId())
            {
                curState.OnRefresh(arg);
                return true;
            }
            return base.TransTo((uint)id, arg);
        }
    }

    //--------------------------------

    public class PhxState_OnGround : Common.FSMState<PhysicsState>
    {
        private Entity m_host = null;

        public PhxState_OnGround(Entity host) : base(PhysicsState.OnGround)
        {
            m_host = host;
        }

        //----------------------------------------------------------------

        protected override bool OnEnter()
        {
            if (m_host != null && m_host.body != null)
            {
                Vector3 start = m_host.transform.position;
                float height = start.y;
                // When no terrain height is found, the position is left unchanged.
                if (BaseScene.GetHeightOnTerrain(start.x, start.z, out height))
                {
                    m_host.transform.position = new Vector3(start.x, height, start.z);
                }
            }
            return true;
        }

        protected override void OnExit()
        {
        }

        protected override bool OnUpdate(float dt)
        {
            if (m_host != null && m_host.actionCmdController != null)
            {
                CtrCmd cmd = m_host.actionCmdController.GetCmd();
                ActionCmdId id = (ActionCmdId) cmd.id;
                if (id != 0 || id == ActionCmdId.NoAction)
                {
                    // General Logic Dealing
                    EntityState target = ActionCmdIdToState.GetTargetState(id);
                    m_host.fsm.TryTransTo(target, cmd);
                }
            }
            return true;
        }

        //----------------------------------

        protected override bool OnInit(object param)
        {
            return true;
        }

        /// <summary>
        /// Always reports OnGround, so this state never leaves through its own check.
        /// </summary>
        protected override PhysicsState CheckTransImp(float dt)
        {
            return PhysicsState.OnGround;
        }
    }
}
