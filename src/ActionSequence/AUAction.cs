/*
 * Wraps a delegate as a sequence step that calls it once when the step begins and then finishes on
 * the following refresh.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
namespace ActionSequence
{
    /// <summary>
    /// 行为
    /// </summary>
    public class AUAction : ActionUnit 
    {
        Action mAction;

        public AUAction(Action action) 
        {
            mAction = action;
        }

        public override bool OnBegin()
        {
            if (mAction != null) 
            {
                mAction();
            }
            return true;
        }
    }
}
