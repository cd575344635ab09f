using System;
using UniScene;

namespace PelnoTra
{
    /// <summary>
    /// A state that lasts a given time (GetTransitionTime, by default the length of nothing: 0)
    /// and then hands over to the next state given at construction. FinishTransition ends it at
    /// once.
    /// </summary>
    public class TransitionState : EntityFState
    {
        protected uint m_nextStateId;
        protected float m_transitionTime;
        protected float m_elapsed;
        bool m_finished;

        public TransitionState(EntityState id, EntityState next) : base(id)
        {
            m_nextStateId = (uint)next;
        }

        public TransitionState(uint id, uint next) : base(id)
        {
            m_nextStateId = next;
        }

        protected virtual float GetTransitionTime()
        {
            return 0f;
        }

        protected void FinishTransition()
        {
            m_finished = true;
        }

        protected override bool OnEnter()
        {
            m_elapsed = 0f;
            m_finished = false;
            bool ret = base.OnEnter();
            m_transitionTime = GetTransitionTime();
            return ret;
        }

        protected override bool OnUpdate(float dt)
        {
            m_elapsed += dt;
            return true;
        }

        protected override uint CheckTransImp(float dt)
        {
            if (m_finished || m_elapsed >= m_transitionTime)
                return m_nextStateId;
            return m_id;
        }
    }

    /// <summary>
    /// A timed interaction with a progress bar (digging, gathering): the command's parameters
    /// are read (SetParmas), the reading time and text set (SetMaxReadTime, SetReadBarStr), and
    /// the bar fills while m_readTime grows towards m_maxReadTime.
    /// </summary>
    public class ReadBar : TransitionState
    {
        /// <summary>Config times are in milliseconds.</summary>
        protected const float timeRatio = 1000f;

        protected string m_readBarStr = string.Empty;
        protected float m_maxReadTime = 3f;
        protected float m_readTime;

        public ReadBar(EntityState id, EntityState next) : base(id, next)
        {
        }

        protected virtual void SetParmas() { }
        protected virtual void SetMaxReadTime() { }
        protected virtual void SetReadBarStr() { }

        protected override bool OnEnable()
        {
            m_readTime = 0f;
            if (m_cmd != null)
                SetParmas();
            SetMaxReadTime();
            SetReadBarStr();
            if (m_host != null && m_host.IsLocalPlayer())
                TaskSys.TaskUIModule.Instance().ReadBar(0f, m_readBarStr);
            return true;
        }

        protected override bool OnUpdate(float dt)
        {
            m_readTime += dt;
            if (m_host != null && m_host.IsLocalPlayer() && m_maxReadTime > 0)
                TaskSys.TaskUIModule.Instance().ReadBar(Math.Min(1f, m_readTime / m_maxReadTime), m_readBarStr);
            return base.OnUpdate(dt);
        }

        protected override void OnDisable()
        {
            if (m_host != null && m_host.IsLocalPlayer())
                TaskSys.TaskUIModule.Instance().CloseReadbar();
        }

        protected override float GetTransitionTime()
        {
            return m_maxReadTime;
        }
    }
}
