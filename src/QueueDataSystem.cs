/*
 * Keeps a set of QueueDelegateSystem instances keyed by step and marks at most one of them as
 * current. PushQueue registers queues, ChangeTickQueue or its Safe variant picks one by key and
 * restarts it, and TickCurrentQueue advances only that current queue on each call. GetCurrentState
 * finds the key again by comparing the stored values with the current reference.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;


public class QueueDataSystem<TKey, TValue> where TValue:QueueDelegateSystem , new()
{
    private Dictionary<TKey, TValue> allQueue;
    private TValue curQueue = null;
    public QueueDataSystem()
    {
        allQueue = new Dictionary<TKey, TValue>();
    }
    public void Clear()
    {
        if (allQueue != null)
        {
            allQueue.Clear();
        }
        curQueue = null;
    }

    public void PushQueue(TKey step,TValue queueSystem = null)
    { 
        if(allQueue != null)
        {
            // A null argument stores a fresh TValue, and an existing key is overwritten. If the
            // overwritten queue was current, curQueue still refers to the old instance, so
            // GetCurrentState returns default(TKey) unless that instance is also stored under
            // another key.
            allQueue[step] = queueSystem == null? new TValue():queueSystem;
        }
    }
    public void TickCurrentQueue()
    {
        if (curQueue != null)
        {
            curQueue.TickQueueDelegateSystem();
        }
    }

    public bool ChangeTickQueue(TKey step)
    {
        bool succ = false;
        if (allQueue != null)
        {
            succ = allQueue.TryGetValue(step, out curQueue);
            if (succ)
            {
                // Resets the chosen queue and runs its first delegate within this call.
                curQueue.StartTickQueueDelegateSystem();
            }
            else
            {
                // On a miss no queue is current, so TickCurrentQueue does nothing until a valid
                // key is chosen.
                curQueue = null;
            }
        }
        return succ;
    }

    /// <summary>
    /// StartTickQueueDelegateSystem_Safe
    /// </summary>
    public bool ChangeTickQueue_Safe(TKey step)
    {
        bool succ = false;
        if (allQueue != null)
        {
            succ = allQueue.TryGetValue(step, out curQueue);
            if (succ)
            {
                // Resets the chosen queue but runs no delegate now; its first delegate runs on the
                // next TickCurrentQueue.
                curQueue.StartTickQueueDelegateSystemSafe();
            }
            else
            {
                curQueue = null;
            }
        }
        return succ;
    }
    /// <summary>
    /// StartTickQueueDelegateSystem
    /// </summary>
    public void StartTickQueueDelegateSystem(TKey step)
    {
        ChangeTickQueue(step);
    }
    /// <summary>
    /// StartTickQueueDelegateSystem_Safe
    /// </summary>
    public void StartTickQueueDelegateSystem_Safe(TKey step)
    {
        ChangeTickQueue_Safe(step);
    }


    /// <summary>
    /// This ends the looked-up queue and leaves curQueue as it is, also when the key is missing.
    /// </summary>
    public void EndTickQueueDelegateSystem(TKey step)
    {
        TValue target;
        if (allQueue.TryGetValue(step, out target))
        {
            target.EndTickQueueDelegateSystem();
        }
    }
    public TValue GetTargetQueue(TKey step)
    {
        TValue res = null;
        if (allQueue != null)
        {
            if (allQueue.TryGetValue(step, out res))
            {
                return res;
            }
        }
        return null;
    }
    //返回列表位置
    public TKey GetCurrentState()
    {
        TKey res = default(TKey);
        if (allQueue != null)
        {
            try
            {
                // Matching is by reference; when no queue is current (null), no stored value
                // matches and the key comes back as default(TKey).
                res = allQueue.FirstOrDefault(q => q.Value == curQueue).Key;
            }
            catch (Exception e)
            {
                Debug.LogError("GetCurrentState Exception : " + e);
                res = default(TKey);
            }
        }
        return res;
    }

	/// <summary>
	/// Resets the current queue to its idle state but keeps it selected, so ticks do nothing until
	/// it is started again.
	/// </summary>
	public void EndTickQueueDelegateSystem()
    {
        if (curQueue != null)
        {
            curQueue.EndTickQueueDelegateSystem();
        }
    }

}
