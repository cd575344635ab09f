/*
 * Runs a list of actions one step at a time, driven by repeated TickQueueDelegateSystem calls.
 * After an action runs, each tick asks that action's decision delegate whether to move on, while
 * its paired clock can end the wait and choose a recovery from TimeOverCallBack. The main list
 * starts empty but the decision and clock lists start with one default entry, so the action at
 * index i is paired with the decision and clock at index i + 1. State goes to END once the index
 * runs past the last action, and the following tick resets it to DEFAULT.
 */
using System; 
using System.Collections.Generic;
using Common.CommonHelper;

public class QueueDelegateSystem
{
    public delegate void QueueDelegate_Void();
    public delegate bool QueueDelegate_Bool();
    public enum TickState
    { 
        DEFAULT,
        TICKING,
        END
    }
    public enum TimeOverCallBack 
    { 
        DEFAULT,
        DOLAST,
        DOAGAIN, 
        DONEXT,
        DOTIMER
    }
    public class TimeOveredClock
    {
        public Clocks overTimeCloc;
        public TimeOverCallBack timeOverCallBack;

        public TimeOveredClock(Clocks clock, TimeOverCallBack callBack)
        { 
            overTimeCloc = clock;
            timeOverCallBack = callBack;
        }
    }
    //--------------ACCESS-OUTSIDE-------------
    public int nextLoopExecutedPosition{ get{ return m_curLoopExecutedPosition;}}
    //--------------DATA-------------
    protected List<QueueDelegate_Void> m_mainQueue;
    protected List<QueueDelegate_Bool> m_offQueue;
    protected List<TimeOveredClock> m_overTimeClockQueue;
    /// <summary>
    /// After an action runs, this holds the index of the next action, which is also the index of
    /// the just-run action's clock and decision.
    /// </summary>
    protected int m_curLoopExecutedPosition;
    protected bool goNext; 
    protected bool timeOvered;

    protected TickState curTickState;

    private object locker = new object();
    //--------------INTERFACE-------------
    public QueueDelegateSystem()
    {
        m_mainQueue = new List<QueueDelegate_Void>();
        m_offQueue = new List<QueueDelegate_Bool>{ DefaultBoolFunc };
        m_overTimeClockQueue = new List<TimeOveredClock>{ defaultClock };
        
    }
    /// <summary>
    /// Adds exactly one entry to each of the three lists, putting defaults in place of nulls, so
    /// the one-entry offset between them holds; an override that skips an entry would shift every
    /// later pairing.
    /// </summary>
    public virtual void AddFuncToLoop(QueueDelegate_Void mainFunc = null, TimeOveredClock overTimeClock = null, QueueDelegate_Bool offFunc = null)
    {
        AddFuncToMainLoop(mainFunc == null? DefaultVoidFunc:mainFunc);
        AddOverTimeClock(overTimeClock == null ? defaultClock : overTimeClock);
        AddFuncToOffLoop(offFunc == null ? DefaultBoolFunc : offFunc);
    }
    private void  DoFuncIteratively()
    {
        goNext = false;
        // An index outside the main list, including any index on an empty list, ends the run
        // instead of throwing.
        if (m_mainQueue != null && m_curLoopExecutedPosition >= 0 && m_mainQueue.Count > m_curLoopExecutedPosition)
        {
            curTickState = TickState.TICKING;
            m_mainQueue[m_curLoopExecutedPosition]();
            ++m_curLoopExecutedPosition;
            // Calls SetAlarm on the clock that belongs to the action just run, found at the
            // incremented index.
            if (m_overTimeClockQueue != null && m_overTimeClockQueue.Count > m_curLoopExecutedPosition && m_overTimeClockQueue[m_curLoopExecutedPosition] != null)
            {
                m_overTimeClockQueue[m_curLoopExecutedPosition].overTimeCloc.SetAlarm();
            }
            return;
        }
        curTickState = TickState.END;
    }
    public void DoFuncAgain()
    {
        // Steps back to the action that just ran and runs it once more.
        --m_curLoopExecutedPosition;
        DoFuncIteratively();
    }
    public void DoTargetFunc(int index)
    {
        m_curLoopExecutedPosition = index;
        DoFuncIteratively();
    }

    public void DoNextFunc()
    {
        DoFuncIteratively();
    }
    public void CheckFuncDecision()
    {
        timeOvered = false;
        // A missing clock at this index counts as not timed out.
        if (m_overTimeClockQueue != null && m_overTimeClockQueue.Count > m_curLoopExecutedPosition && m_overTimeClockQueue[m_curLoopExecutedPosition] != null)
        {
            if (m_overTimeClockQueue[m_curLoopExecutedPosition].overTimeCloc.OverTime())
            {
                timeOvered = true;
            }
        }
        if (!timeOvered)
        {
            goNext = true;
            // Without a decision delegate at this index goNext stays true, so the next tick runs
            // the next action.
            if (m_offQueue != null && m_offQueue.Count > m_curLoopExecutedPosition)
            {
                goNext = m_offQueue[m_curLoopExecutedPosition]();
            }
        }
        else
        {
            goNext = false;
            // The index here points one past the action just run. Example with index 3 (action 2
            // ran): DOLAST runs action 1, DOAGAIN runs action 2 again, DONEXT runs action 3
            // without waiting for the decision, DOTIMER calls SetAlarm on the same clock, and
            // DEFAULT leaves goNext false so the next tick checks again. With index 1, DOLAST
            // clamps to action 0.
            switch (m_overTimeClockQueue[m_curLoopExecutedPosition].timeOverCallBack)
            {
                case TimeOverCallBack.DEFAULT:
                    break;
                case TimeOverCallBack.DOLAST:
                    DoTargetFunc(Math.Max(0,m_curLoopExecutedPosition - 2));
                    break;
                case TimeOverCallBack.DOAGAIN:
                    DoFuncAgain();
                    break;
                case TimeOverCallBack.DONEXT:
                    DoTargetFunc(m_curLoopExecutedPosition);
                    break;
                case TimeOverCallBack.DOTIMER:
                    m_overTimeClockQueue[m_curLoopExecutedPosition].overTimeCloc.SetAlarm();
                    break;
            }
        }
    }
    public void TickQueueDelegateSystem()
    {
        switch (curTickState)
        {
            case TickState.DEFAULT:
                break;
            case TickState.TICKING:
                // A check that returned true on an earlier tick makes this tick run the next
                // action; otherwise this tick only checks.
                if (goNext)
                {
                    DoFuncIteratively();
                }
                else
                {
                    CheckFuncDecision();
                }
                break;
            case TickState.END:
                EndTickQueueDelegateSystem();
                break;
        }
    }
	/// <summary>
    /// 正常使用
    /// StartTickQueueDelegateSystem后会条用一次TickQueueDelegateSystem
    /// 如果需要特别处理的话请采用StartTickQueueDelegateSystemSafe
    /// </summary>
    public void StartTickQueueDelegateSystem()
    {
        EndTickQueueDelegateSystem();
        DoFuncIteratively();
    }
	/// <summary>
    /// StartTickQueueDelegateSystemSafe不会调用一次TickQueueDelegateSystem
    /// </summary>
    public void StartTickQueueDelegateSystemSafe()
    {
        lock (locker)
        {
            EndTickQueueDelegateSystem();
            // Only flags the queue so that the first tick runs action 0; no action runs inside the
            // lock.
            curTickState = TickState.TICKING;
            goNext = true;
        }
    }
    public void EndTickQueueDelegateSystem()
    {
        curTickState = TickState.DEFAULT;
        goNext = false;
        // Back to index 0, so the next start runs the first action.
        m_curLoopExecutedPosition = 0;
    }
 
    //--------------INNER-FUNC-------------
    protected virtual void AddFuncToMainLoop(QueueDelegate_Void voidFunc)
    {
        if (voidFunc != null && m_mainQueue != null)
        {
            m_mainQueue.Add(voidFunc);
        }
    }
    protected virtual void AddFuncToOffLoop(QueueDelegate_Bool boolFunc)
    {
        if (boolFunc != null && m_offQueue != null)
        {
            m_offQueue.Add(boolFunc);
        }
    }
    protected virtual void AddOverTimeClock(TimeOveredClock overTimeClock)
    {
        if (overTimeClock != null && m_overTimeClockQueue != null)
        {
           m_overTimeClockQueue.Add(overTimeClock);
        }
    }
    //--------------DEFAULT-FUNC-------------
    protected virtual void DefaultVoidFunc()
    {
        goNext = false;
    }
    //关闭为False
    protected virtual bool DefaultBoolFunc()
    {
        return true;
    }
    /// <summary>
    /// Built anew on each access, so no two default slots share one clock object.
    /// </summary>
    protected TimeOveredClock defaultClock { get { return new TimeOveredClock(new Clocks(Single.MaxValue, true, null, null), TimeOverCallBack.DEFAULT); } }
}
