/*
 * Queues deferred checks that are retried on each Refrash call until they report success or give
 * up. An action returning true is removed; one returning false is retried and dropped after
 * failing more than 30 times.
 */
using System;
using PelnoTra;
using UnityEngine;
namespace HUDSys
{
    class HUDChaceMachine
    {
        class ChaceAction
        {
            public int mUnusedTime;
            public Func<bool> mAction;
        }
        const int mChaceFrames = 30;
        System.Collections.Generic.List<ChaceAction> mActionList = new System.Collections.Generic.List<ChaceAction>();
        public HUDChaceMachine()
        {

        }
        ~HUDChaceMachine()
        {
        }

        //外部入口，可以详细到具体到角色
        public void AddChaceAction(Func<bool> action)
        {
            var itemAction = new ChaceAction();
            itemAction.mUnusedTime = 0;
            itemAction.mAction = action;
            // Inserting at the front while Refrash walks from the back means the oldest actions
            // run first.
            mActionList.Insert(0, itemAction);
        }

        //cd设置
        public void AddChaceAction(Character character, Func<bool> action)
        {
            if (action == null)
            {
                return;
            }
            if (character == null)
            {
                var itemAction = new ChaceAction();
                itemAction.mUnusedTime = 0;
                itemAction.mAction = action;
                mActionList.Insert(0, itemAction);
            }
            else
            {
                // With a character the action runs once immediately and its result is discarded,
                // so it is never retried.
                action();
            }
        }

        public void Refrash()
        {
            if (mActionList.Count > 0)
            {
                // Walking backwards keeps RemoveAt from shifting entries not yet visited.
                for (int i = mActionList.Count - 1; i >= 0; i--)
                {
                    if (mActionList[i].mAction())
                    {
                        mActionList.RemoveAt(i);
                    }
                    else
                    {
                        mActionList[i].mUnusedTime++;
                        // The 31st failed call pushes the counter to 31, above 30, and drops the
                        // action.
                        if (mActionList[i].mUnusedTime > mChaceFrames)
                        {//事件太久没有触发，超过几秒干脆移除事件
                            mActionList.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }
}
