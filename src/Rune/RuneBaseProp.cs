using System;

namespace Rune
{
    /// <summary>
    /// A property summed over runes (RuneManager.CollectBaseProps): the battle property key, its
    /// total and whether it is a base-point (flat) value rather than a rate.
    /// </summary>
    public class RuneBaseProp
    {
        public int m_prop;
        public float m_value;
        public bool m_calcType;
    }
}
