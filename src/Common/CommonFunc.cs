/*
 * Two general helpers: a trigger that reports when a stored integer crosses a fixed threshold in
 * either direction, and a generic singleton created on first access to Instance and disposed and
 * cleared by Release.
 */
namespace Common
{
    using System;

    public class ThresholdValueTrigger
    {
        private int mCurrentValue;
        private int mOldValue;
        private int mThresholdValue;

        public ThresholdValueTrigger(int thresholdValue, int currentValue)
        {
            this.mCurrentValue = currentValue;
            this.mOldValue = currentValue;
            this.mThresholdValue = thresholdValue;
        }

        public bool SetCurrent(int value)
        {
            this.mOldValue = this.mCurrentValue;
            this.mCurrentValue = value;
            // True only when the old and new values sit on different sides of the threshold; with
            // threshold 10, going 9 to 10 or 10 to 9 returns true, while 12 to 15 returns false.
            return ((this.mOldValue < this.mThresholdValue) ^ (this.mCurrentValue < this.mThresholdValue));
        }
    }

    public class SimpleSingleton<T> : IDisposable where T: class, IDisposable, new()
    {
        private static T mInstance;

        protected SimpleSingleton()
        {
            this.Constructor();
        }

        /// <summary>
        /// Explicit implementation, so the Destructor hook runs when Release calls Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Destructor();
        }

        protected virtual void Constructor()
        {
        }

        protected virtual void Destructor()
        {
        }

        /// <summary>
        /// After Release, the next Instance read builds a fresh object.
        /// </summary>
        public static void Release()
        {
            if (mInstance != null)
            {
                mInstance.Dispose();
            }
            mInstance = null;
        }

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new T();
                }
                return mInstance;
            }
        }
    }
}
