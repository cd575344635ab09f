using System;

namespace PelnoTra
{
    /// <summary>Makes the buff object for a buff effect: damage and heal over time tick (BuffCycle), invisibility hides the owner, others only show.</summary>
    public static class BuffFactory
    {
        public static Buff Create(BuffEffectType type, BuffInfo info)
        {
            if (info == null)
                return null;
            switch (type)
            {
                case BuffEffectType.BuffEffectDamage:
                case BuffEffectType.BuffEffectHeal:
                    return new BuffCycle(info);
                case BuffEffectType.BuffEffectInvisible:
                    return new BuffInvisible(info);
                default:
                    return new BuffCommon(info);
            }
        }
    }

    /// <summary>A buff that shows its icon and effect for its time.</summary>
    public class BuffCommon : Buff
    {
        public BuffCommon(BuffInfo info) : base(info) { }
    }

    /// <summary>An invisibility buff: while it lasts the owner's model is hidden to other players.</summary>
    public class BuffInvisible : Buff
    {
        /// <summary>Set when invisibility buffs are removed from the scene at once.</summary>
        public static bool isRemove;

        public BuffInvisible(BuffInfo info) : base(info) { }

        public override void OnBegin()
        {
            base.OnBegin();
            if (Owner != null && !Owner.IsLocal() && Owner.skin != null)
                Owner.skin.hideTransform = true;
        }

        public override void OnEnd(bool isNormalOver)
        {
            if (Owner != null && Owner.skin != null)
                Owner.skin.hideTransform = false;
            base.OnEnd(isNormalOver);
        }
    }
}
