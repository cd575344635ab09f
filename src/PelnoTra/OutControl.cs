/*
 * State for an entity that is out of the player's control: it never leaves on its own and only
 * limits when it may be left.
 */
using UnityEngine;
using PelnoTra;
using UniScene;

namespace PelnoTra
{
    public class OutControl : EntityFState
    {
        public OutControl()
            : base(EntityState.OutControl)
        {
        }

        protected override bool OnEnable()
        {

            return true;
        }

        protected override void OnDisable()
        {
        }

        protected override bool OnInit(object param)
        {
            bool bSucc = false;
            bSucc = base.OnInit(param);
            return bSucc;
        }

        protected override void OnDestroy()
        {
        }

        protected override uint CheckTransImp(float _dt)
        {
            return m_id;
        }


        /// <summary>
        /// 受控的时候，不能转到冲刺和死亡
        /// </summary>
        public override bool IsTransAble(uint dest)
        {
            // The target state is not consulted: every exit is refused while Cast, AnimPlay, Dash
            // or Dead exists in the host's state machine.
            if (m_host.pfsm.IsExistState((uint)EntityState.Cast,
                                       (uint)EntityState.AnimPlay,
                                       (uint)EntityState.Dash,
                                       (uint)EntityState.Dead))
            {
                return false;
            }
            return true;
        }
    }
}
