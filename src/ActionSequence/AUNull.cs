/*
 * A step with no overrides: it begins at once and finishes on the following refresh.
 */
using UnityEngine;
using UnityEngine.Events;
using PelnoTra;
using Database;

namespace ActionSequence
{
    /// <summary>
    /// 空动作
    /// </summary>
    public class AUNull : ActionUnit 
    {
        public AUNull() {}
    }
}
