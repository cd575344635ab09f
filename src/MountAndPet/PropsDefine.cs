using System;

namespace MountAndPet
{
    /// <summary>
    /// One property: its key (AllBattleProp) and value. calcType marks a value that is a rate
    /// rather than an amount; Target says whom a talent property applies to (TTalentTarget).
    /// </summary>
    public class PropsDefine
    {
        public int key;
        public float value;
        public bool calcType;
        public int Target;
    }
}
