/*
 * Base for sequence steps. The default hooks all return true, so a step with no overrides begins
 * and then ends on the following refresh.
 */
using UnityEngine;
using UnityEngine.Events;
namespace ActionSequence
{
    public class ActionUnit
    {
        /// <summary>
        /// 打断行为队列（下个行为队列会替换该行为队列）
        /// </summary>
        public string actionQueue = "";

        protected ActionUnit() { }

        public virtual bool OnBegin() { return true; }
        public virtual bool OnEnd() { return true; }
        public virtual bool OnRefrash() { return true; }
    }
}
