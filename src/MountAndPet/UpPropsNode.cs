using System;

namespace MountAndPet
{
    /// <summary>
    /// A pet property that upgrades raise: its key (AllBattleProp), the current value, the value
    /// it can reach and the battle value it adds at that maximum.
    /// </summary>
    public class UpPropsNode
    {
        public byte Key;
        public float Value;
        public float MaxValue;
        public int MaxBattleValue;
    }
}
