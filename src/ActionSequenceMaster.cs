/*
 * Lazily created singleton that runs named queues of sequence steps, with at most one running step
 * per queue. Each Refrash first checks the running steps and ends the finished ones, then starts
 * the head of every queue that has no running step. Adding a step to one queue clears every other
 * queue that still has pending steps. Map-change signals pause all processing until the next scene
 * entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Database;
using ActionSequence;
using PelnoTra;

class ActionSequenceMaster : IActionSequenceMaster
{
    static ActionSequenceMaster mInstance;
    bool mPause;
    //本地留存的动作
    List<ActionUnit> mASRunningHeap = new List<ActionUnit>();
    //待执行的动作队列
    Dictionary<string, Queue<ActionUnit>> mActionSequenceHeap = new Dictionary<string, Queue<ActionUnit>>();

    ActionSequenceMaster()
    {
        Game.Sig.scene.slot_EnterScene += Scene_slot_EnterScene;
        Game.Sig.scene.slot_RequestChangeMap += Scene_slot_RequestChangeMap;
    }

    void ASMRelease()
    {
        Game.Sig.scene.slot_EnterScene -= Scene_slot_EnterScene;
        Game.Sig.scene.slot_RequestChangeMap -= Scene_slot_RequestChangeMap;
    }

    void IActionSequenceMaster.AddAction(string actionSequenceName, ActionSequence.ActionUnit actionUnit)
    {
        if (String.IsNullOrEmpty(actionSequenceName) || actionUnit == null) { throw new ArgumentNullException(); }
        actionUnit.actionQueue = actionSequenceName;
        if (mActionSequenceHeap.ContainsKey(actionSequenceName))
        {
            mActionSequenceHeap[actionSequenceName].Enqueue(actionUnit);
        }
        else
        {
            Queue<ActionUnit> queue = new Queue<ActionUnit>();
            queue.Enqueue(actionUnit);
            mActionSequenceHeap.Add(actionSequenceName, queue);
        }
        // Only queues with pending steps are cleared, so another queue whose last step is already
        // running keeps that step running.
        foreach(var entry in mActionSequenceHeap)
        {
            if(entry.Key != actionSequenceName && entry.Value.Count >0)
            {
                 Instance.Clear(entry.Key);
            }
        }
    }

    void IActionSequenceMaster.Refrash()
    {
        if (mPause) { return; }
        if (mASRunningHeap.Count > 0)
        {
            // Iterating backwards lets finished steps be removed by index without skipping the
            // next one.
            for (int i = mASRunningHeap.Count - 1; i >= 0; i--)
            {
                if (mASRunningHeap[i].OnRefrash())
                {
                    mASRunningHeap[i].OnEnd();
                    mASRunningHeap.RemoveAt(i);
                }
            }
        }
        // Finished steps were removed above, so a queue whose step just ended starts its next step
        // in the same call. At most one step starts per queue per call.
        foreach (var entry in mActionSequenceHeap)
        {
            bool queueBusy = false;
            foreach (var runningUnit in mASRunningHeap)
            {
                queueBusy |= (runningUnit.actionQueue == entry.Key);
            }
            if (queueBusy == false && entry.Value.Count > 0)
            {
                ActionUnit au = entry.Value.Dequeue();
                bool result = au.OnBegin();
                if (result)
                {
                    mASRunningHeap.Add(au);
                }
                else 
                {
                    // A step whose OnBegin fails still gets OnEnd; for AUDFlyToTreasureMap this
                    // removes its map-change subscription.
                    au.OnEnd();
                    Debug.LogError(au.GetType().Name + " is exception!");
                }
            }
        }
    }

    void IActionSequenceMaster.Clear(string actionSequenceName)
    {
        // A null or empty name clears every queue and ends every running step, and each step is
        // removed from the list before its OnEnd is called.
        if (String.IsNullOrEmpty(actionSequenceName))
        {
            foreach (var entry in mActionSequenceHeap)
            {
                entry.Value.Clear();
            }
            for (int i = mASRunningHeap.Count - 1; i >= 0; i--)
            {
                ActionUnit running = mASRunningHeap[i];
                mASRunningHeap.RemoveAt(i);
                running.OnEnd();
            }
            mASRunningHeap.Clear();
            return;
        }
        if (!mActionSequenceHeap.ContainsKey(actionSequenceName)) { return; }
        Queue<ActionUnit> queue = mActionSequenceHeap[actionSequenceName];
        if (queue == null) { return; }
        // The running step has already been dequeued, so it is found by its queue name and
        // ended here.
        foreach (var unit in queue)
        {
            mASRunningHeap.Remove(unit);
        }
        for (int i = mASRunningHeap.Count - 1; i >= 0; i--)
        {
            if (mASRunningHeap[i].actionQueue == actionSequenceName)
            {
                ActionUnit running = mASRunningHeap[i];
                mASRunningHeap.RemoveAt(i);
                running.OnEnd();
            }
        }
        queue.Clear();
    }

    //事件
    void Scene_slot_RequestChangeMap(string name)
    {
        // Set when a map change is requested and cleared on scene entry, so between these two
        // signals no step is checked or started.
        mPause = true;
    }

    void Scene_slot_EnterScene(int mapid)
    {
        mPause = false;
    }
    //外部
    public static void Release() 
    {
        if (mInstance != null)
        {
            mInstance.ASMRelease();
        }
        mInstance = null;
    }

    /// <summary>
    /// Creates the instance on first access, which subscribes it to the scene signals. Release
    /// unsubscribes it and drops it, so the next access builds a new one.
    /// </summary>
    public static IActionSequenceMaster Instance
    {
        get
        {
            if (mInstance == null)
                mInstance = new ActionSequenceMaster();
            return (IActionSequenceMaster)mInstance;
        }
    }
}
