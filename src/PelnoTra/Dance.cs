/*
 * Entity state that plays a dance clip named in its command and, unless the clip loops, sends the
 * character back to Idle once the clip has run. OnEnter and OnRefresh both go through PlayDance,
 * so a refresh with a new command restarts the dance and its timer.
 */
using UnityEngine;
using UniScene;

namespace PelnoTra
{
    public class Dance : EntityFState
    {
        public Dance():base(UniScene.EntityState.Dance)
        {
        }

        private float mTransitionTime = 0.0f;
        private float mDeltaTime = 0.0f;
        private float mStartTime = 0.0f;
        private float mDanceTime = 0.0f;
        private bool mIsLoop = false;
        private string mAnimationName = "";
        private Player mCharacter;

        protected override bool OnEnable()
        {
            if (m_host != null)
            {
                // The host is cast to Player and cached here, because OnUpdate and OnDisable use
                // this reference.
                mCharacter = m_host as Player;
                if (mCharacter.skin != null)
                    mCharacter.skin.ResetHudSlot(SkinComponentsType.Body, SlotTool.Slot.BodyDefault);
            }
            return true;
        }

        protected override bool OnEnter()
        {
            if (base.OnEnter())
            {
                PlayDance();
                return true;
            }
            return false;
        }

        protected override bool OnUpdate(float _dt)
        {
            // A looping dance never ends from here; it stays active until another transition
            // replaces it.
            if (!mIsLoop)
            {
                mDeltaTime += _dt;
                if (mDeltaTime >= mDanceTime)
                {
                    mCharacter.fsm.TransTo((uint)EntityState.Idle, null);
                }
            }
            return true;
        }

        protected internal override void OnRefresh(CtrCmd param)
        {
            base.OnRefresh(param);
            PlayDance();
        }

        protected override void OnDisable()
        {
            mCharacter.skin.ResetHudSlot(SkinComponentsType.Body, SlotTool.Slot.Effect_Absorb_HP);
            base.OnDisable();
        }

        void PlayDance()
        {
            // The command is read in a fixed order: the clip name, a float, then the loop flag.
            // These reads must match the order in which the command was written.
            var reader = m_cmd.CreateReader();
            mAnimationName = reader.Read<string>();
            mDanceTime = reader.Read<float>();
            mIsLoop = reader.Read<bool>();

            mTransitionTime = m_host.skin.GetClipLength(mAnimationName);
            // The wait before Idle is the clip length less 0.1 s. For example, a 2.5 s clip
            // returns to Idle after 2.4 s of accumulated update time.
            mDanceTime = mTransitionTime - 0.1f;
            m_host.Play(mAnimationName, mIsLoop ? WrapMode.Loop : WrapMode.Once, true, 0.2f);
            mStartTime = Time.realtimeSinceStartup;
            mDeltaTime = 0.0f;
        }
    }

}
