/*
 * Drives the timed progress bar and prompt buttons shown while the player performs a task action.
 * The step methods return bool? so they can be polled every frame: IsOpen resets progress, SetTime
 * and SetAnimation configure it, and IsOver or Close advance the bar until it is full. OpenBtn and
 * OpenTipsBtn put a button on the task UI whose callback sets the click flag, and IsClik cancels
 * the prompt when the player walks away.
 */
using UnityEngine;
using PelnoTra;

namespace TaskSys
{
    /// <summary>
    /// 动态条
    /// </summary>
    internal class ReadBarAction
    {
        private Vector3 mTargetPos;
        private bool mIsPlay = false;
        /// <summary>
        /// Duration in seconds. 0 means the bar advances by mSpeed on each call instead of by
        /// elapsed time.
        /// </summary>
        private float mTime = 0;
        private float mStartTime = 0;
        private string mAnimation = "huaquanquan1";
        private float mValue = 0;
        /// <summary>
        /// true once clicked, false while waiting, and null when cancelled by moving more than 5
        /// units from the target.
        /// </summary>
        private bool? mIsClik = false;
        private float mSpeed = 0.01f;
        private string mName = "";

        public ReadBarAction()
        {
            TaskUIModule.Instance().ResetActionUI();
        }

        public bool? IsOpen(string name)
        {
            mValue = 0;
            mStartTime = 0;
            mName = name;
            return true;
        }

        public void SetTime(float time)
        {
            mTime = time / 1000f;
        }

        public void SetAnimation(string animation)
        {
            // A non-empty animation dismounts the player first.
            if (!string.IsNullOrEmpty(animation))
                GameUtil.MountDown();
            mAnimation = animation;
        }

        public bool? OpenBtn(string name, bool haveRB = true)
        {
            if (haveRB)
            {
                TaskUIModule.Instance().InitClikBtn(name, () => { mIsClik = true; });

                TaskUIModule.Instance().CountDown(0);
            }
            else mIsClik = true;
            mIsPlay = false;
            return true;
        }

        private bool TimeOver()
        {
            if (mStartTime == 0)
                mStartTime = Time.realtimeSinceStartup;

            // Fraction of the duration elapsed, and the countdown shows the rest: with 4 s set and
            // 1 s gone it shows 0.75.
            float time = (Time.realtimeSinceStartup - mStartTime) / mTime;
            TaskUIModule.Instance().CountDown(1 - time);
            return time >= 1;
        }

        public bool? IsOver()
        {
            if (mValue >= 1)
            {
                GameUtil.GetLocalPlayer().Play("idle", WrapMode.Loop, true);
                TaskUIModule.Instance().CloseReadbar();
                mValue = 0;
                return true;
            }
            // The animation starts only on the first call of a run, and mIsPlay stays set until
            // OpenBtn clears it.
            if (mValue == 0 && mIsPlay == false)
            {
                GameUtil.GetLocalPlayer().DoDance(mAnimation, mTime, true);
            }
            mIsPlay = true;

            if (mStartTime == 0)
                mStartTime = Time.realtimeSinceStartup;

            // With 3 s set, the bar reads 0.5 at 1.5 s after the first call. With no time set, it
            // takes 100 calls of 0.01 to fill.
            if (mTime != 0)
                mValue = (Time.realtimeSinceStartup - mStartTime) / mTime;
            else mValue += mSpeed;
            TaskUIModule.Instance().ReadBar(mValue, mName);

            return false;
        }

        public bool? Close(bool closeDirect = false)
        {
            // With no duration, the bar closes on the first call.
            if (mValue >= 1 || mTime == 0 || closeDirect)
            {
                TaskUIModule.Instance().CloseReadbar();
                mValue = 0;
                return true;
            }
            if (mValue == 0)
            {
                GameUtil.GetLocalPlayer().DoDance(mAnimation, mTime, true);
            }
            if (mStartTime == 0)
                mStartTime = Time.realtimeSinceStartup;

            mValue = (Time.realtimeSinceStartup - mStartTime) / mTime;
            return false;
        }

        public void PlayIdle()
        {
            GameUtil.GetLocalPlayer().Play("idle", WrapMode.Loop, true);
        }

        public void Clik()
        {
            TaskUIModule.Instance().ClikBtn();
        }


        //提示性选择框
        public bool? OpenTipsBtn(int itemID, Vector3 targetPos)
        {
            mIsClik = false;
            mTargetPos = targetPos;
            TaskUIModule.Instance().ShowCollectBtn(true, itemID, () =>
            {
                TaskUIModule.Instance().ShowCollectBtn(false, 0, null);
                mIsClik = true;
                GameUtil.MountDown();
            });
            return true;
        }

        public bool? IsClik
        {
            get
            {
                if ((GameUtil.GetLocalPlayer().transform.localPosition - mTargetPos).magnitude > 5)
                {
                    mIsClik = null;
                    TaskUIModule.Instance().ShowCollectBtn(false, 0, null);
                    return mIsClik;
                }
                return mIsClik;
            }
        }
    }
}
