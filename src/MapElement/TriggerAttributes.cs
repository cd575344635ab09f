/*
 * Declares four PropertyAttribute subclasses that only carry data. The two behavior-message
 * markers store an int index. The two trigger-message markers store a triggerIn flag that defaults
 * to true.
 */
using UnityEngine;
using Network.Messages;

namespace MapElement
{
    public class TriggerBehaviorMessageIdAttribute : PropertyAttribute
    {
        public int index;

        public TriggerBehaviorMessageIdAttribute(int _index)
        {
            index = _index;
        }
    }
    public class TriggerBehaviorMessageFromatAttribute : PropertyAttribute
    {
        public int index;
        public TriggerBehaviorMessageFromatAttribute(int _index)
        {
            index = _index;
        }
    }

    public class TriggerMessageIdAttribute : PropertyAttribute
    {
        /// <summary>
        /// Set from the constructor argument, which also defaults to true.
        /// </summary>
        public bool triggerIn = true;
        public TriggerMessageIdAttribute(bool _triggerIn = true)
        {
            triggerIn = _triggerIn;
        }

    }

    public class TriggerMessageFormatAttribute : PropertyAttribute
    {
        public bool triggerIn = true;
        public TriggerMessageFormatAttribute(bool _triggerIn = true)
        {
            triggerIn = _triggerIn;
        }
    }
}
