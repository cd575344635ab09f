using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delayed calls run from the player loop: SetTimeOut runs a callback after a delay (in seconds
/// of game time), a given number of times at that interval (-1: until removed), then an optional
/// finish callback, and returns its id (never 0) for RemoveTimeOut; AddFramesAction runs
/// an action after a number of frames; AddSpecialAction runs an action on the first frame its
/// condition holds. Callbacks run in the order they fall due.
/// </summary>
public class TimerUtil
{
    public delegate void Callback();

    private class Timer
    {
        public int id;
        public float dueTime;
        public float interval;
        public int timesLeft;
        public Callback callback;
        public Callback onFinish;
    }

    private class FrameAction
    {
        public int frames;
        public Action action;
    }

    private class SpecialAction
    {
        public Action action;
        public Func<bool> condition;
    }

    /// <summary>
    /// Hidden component whose Update drives the timers.
    /// </summary>
    private class Runner : MonoBehaviour
    {
        void Update()
        {
            TimerUtil.Tick();
        }
    }

    private static int s_nextId = 1;
    private static readonly List<Timer> s_timers = new List<Timer>();
    private static readonly List<FrameAction> s_frameActions = new List<FrameAction>();
    private static readonly List<SpecialAction> s_specialActions = new List<SpecialAction>();
    private static Runner s_runner;

    private static void EnsureRunner()
    {
        if (s_runner == null)
        {
            GameObject go = new GameObject("[TimerUtil]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_runner = go.AddComponent<Runner>();
        }
    }

    /// <summary>
    /// Calls callback delay seconds from now, and again every delay seconds until it has run
    /// times times (-1: until RemoveTimeOut); onFinish runs after the last call. Returns the
    /// timer id.
    /// </summary>
    public static int SetTimeOut(float delay, Callback callback, int times = 1, Callback onFinish = null)
    {
        EnsureRunner();
        Timer t = new Timer();
        t.id = s_nextId++;
        if (s_nextId <= 0)
        {
            s_nextId = 1;
        }
        t.interval = Mathf.Max(0f, delay);
        t.dueTime = Time.time + t.interval;
        t.timesLeft = times == 0 ? 1 : times;
        t.callback = callback;
        t.onFinish = onFinish;
        s_timers.Add(t);
        return t.id;
    }

    /// <summary>
    /// Cancels the timer; an unknown or finished id is ignored.
    /// </summary>
    public static void RemoveTimeOut(int id)
    {
        for (int i = 0; i < s_timers.Count; i++)
        {
            if (s_timers[i].id == id)
            {
                s_timers.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// True while the timer is pending.
    /// </summary>
    public static bool HasTimer(int id)
    {
        for (int i = 0; i < s_timers.Count; i++)
        {
            if (s_timers[i].id == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs action after the given number of frames (at least one).
    /// </summary>
    public static void AddFramesAction(Action action, uint frames = 1)
    {
        EnsureRunner();
        FrameAction fa = new FrameAction();
        fa.action = action;
        fa.frames = (int)Math.Max(1u, frames);
        s_frameActions.Add(fa);
    }

    /// <summary>
    /// Runs action once, on the first frame condition returns true (checked from the next frame).
    /// </summary>
    public static void AddSpecialAction(Action action, Func<bool> condition)
    {
        EnsureRunner();
        SpecialAction sa = new SpecialAction();
        sa.action = action;
        sa.condition = condition;
        s_specialActions.Add(sa);
    }

    /// <summary>
    /// Runs what is due this frame. An exception in one callback is logged and does not stop
    /// the others.
    /// </summary>
    public static void Tick()
    {
        float now = Time.time;
        List<Timer> due = null;
        for (int i = 0; i < s_timers.Count; i++)
        {
            if (s_timers[i].dueTime <= now)
            {
                if (due == null)
                {
                    due = new List<Timer>();
                }
                due.Add(s_timers[i]);
            }
        }
        if (due != null)
        {
            due.Sort((a, b) => a.dueTime != b.dueTime ? a.dueTime.CompareTo(b.dueTime) : a.id.CompareTo(b.id));
            for (int i = 0; i < due.Count; i++)
            {
                Timer t = due[i];
                if (!s_timers.Contains(t))
                {
                    continue;
                }
                if (t.timesLeft > 0)
                {
                    t.timesLeft--;
                }
                bool again = t.timesLeft != 0;
                if (again)
                {
                    t.dueTime += t.interval > 0f ? t.interval : Time.deltaTime;
                }
                else
                {
                    s_timers.Remove(t);
                }
                Run(t.callback == null ? null : new Action(t.callback));
                if (!again)
                {
                    Run(t.onFinish == null ? null : new Action(t.onFinish));
                }
            }
        }

        List<FrameAction> frameDue = null;
        for (int i = s_frameActions.Count - 1; i >= 0; i--)
        {
            FrameAction fa = s_frameActions[i];
            if (--fa.frames <= 0)
            {
                s_frameActions.RemoveAt(i);
                if (frameDue == null)
                {
                    frameDue = new List<FrameAction>();
                }
                frameDue.Insert(0, fa);
            }
        }
        if (frameDue != null)
        {
            for (int i = 0; i < frameDue.Count; i++)
            {
                Run(frameDue[i].action);
            }
        }

        List<SpecialAction> specialDue = null;
        for (int i = 0; i < s_specialActions.Count; i++)
        {
            SpecialAction sa = s_specialActions[i];
            bool ready = false;
            try
            {
                ready = sa.condition == null || sa.condition();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            if (ready)
            {
                if (specialDue == null)
                {
                    specialDue = new List<SpecialAction>();
                }
                specialDue.Add(sa);
            }
        }
        if (specialDue != null)
        {
            for (int i = 0; i < specialDue.Count; i++)
            {
                s_specialActions.Remove(specialDue[i]);
                Run(specialDue[i].action);
            }
        }
    }

    private static void Run(Action action)
    {
        if (action == null)
        {
            return;
        }
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}

namespace Common.Timers
{
    /// <summary>
    /// The same timers under the name Common.Timers.TimerUtil.
    /// </summary>
    public class TimerUtil : global::TimerUtil
    {
    }
}
