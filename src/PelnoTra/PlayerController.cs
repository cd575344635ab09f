using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using PelnoTra.PlayerBT;

namespace PelnoTra
{
    /// <summary>
    /// The local player's controller: each update the behaviour tree (PlayerBT) runs on the
    /// player's blackboard and turns input into actions; input can be frozen for a while.
    /// </summary>
    public class PlayerController : ActionCmdController
    {
        /// <summary>Id of the selection ring effect shown under the selected object.</summary>
        public static uint selectedVfxId;

        Blackboard m_blackboard;
        float m_freezeTime;

        public PlayerController(LocalPlayer host) : base(host)
        {
            m_blackboard = LPersistentData.backboard ?? new Blackboard();
            m_blackboard.owner = host;
            m_blackboard.controller = this;
        }

        public Blackboard blackboard { get { return m_blackboard; } }
        public bool isFreezed { get { return m_freezeTime > 0; } }

        public override bool Initialize()
        {
            PelnoTra.PlayerBT.PlayerBT.SetBlackboard(m_blackboard);
            return base.Initialize();
        }

        public override void Uninitialize()
        {
            base.Uninitialize();
            if (m_blackboard.controller == this)
            {
                m_blackboard.controller = null;
                m_blackboard.owner = null;
            }
        }

        /// <summary>Ignores input for `period` seconds (0: input back at once).</summary>
        public void FreezeInput(float period)
        {
            m_freezeTime = period;
        }

        public override void Update(float dt)
        {
            if (m_freezeTime > 0)
                m_freezeTime -= dt;
            else
                PelnoTra.PlayerBT.PlayerBT.Run(dt);
            base.Update(dt);
        }
    }
}
