/*
 * Runs a chain of per-frame steps. Each Actuator polls its delegate until the delegate returns
 * true, and from then on passes later frames to the next Actuator. The chain finishes only when
 * its last step does, a null result from a delegate ends the chain early, and Reset rewinds every
 * link for another run.
 */
using System;

namespace TaskSys
{
    class Actuator
    {
        private bool mIsStart = false;
        private bool? mMark = false;
        private bool? mResult = false;
        private Func<bool?> mUpdateAction;
        private Actuator mNextActuator;

        public Actuator(Func<bool?> funcAction)
        {
            mUpdateAction = funcAction;
        }

        /// <summary>
        /// 每帧执行方法
        /// </summary>
        /// <returns></returns>
        public bool? Refrash()
        {
            // Once finished, neither this delegate nor the rest of the chain is polled again until
            // Reset.
            if (mMark == true)
                return mMark;

            if (mUpdateAction == null)
                mMark = true;
            else
            {
                // A true result is kept, so later frames skip this delegate and only refresh the
                // next link. With A then B, the frame on which A first returns true also refreshes
                // B.
                if (mResult != true)
                    mResult = mUpdateAction();
                if (mResult == true)
                {
                    if (mNextActuator != null)
                        mMark = mNextActuator.Refrash();
                    else mMark = true;
                }
                else if (mResult == null)
                    mMark = true;
                mIsStart = true;
            }
            return mMark;
        }

        public void Reset()
        {
            mMark = false;
            mResult = false;
            if (mNextActuator != null)
                mNextActuator.Reset();

        }

        public Actuator NextActuator
        {
            set
            {
                if (mNextActuator == null)
                {
                    mNextActuator = value;
                }
                else
                {
                    mNextActuator.NextActuator = value;
                }
            }
        }

        public bool? IsFlying()
        {
            if (mUpdateAction == null || !mIsStart)
                return false;
            if (mMark != null)
                return !mMark;

            return null;
        }
    }
}
