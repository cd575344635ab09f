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
                case BuffEffectType.BuffEffectScale:
                    return new BuffScale(info);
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

    /// <summary>A change of size (a giant form): while it lasts the owner is in the scale state,
    /// which keeps it from fighting until the player gives the form up.</summary>
    public class BuffScale : Buff
    {
        public BuffScale(BuffInfo info) : base(info) { }

        public override void OnBegin()
        {
            base.OnBegin();
            if (Owner != null && Owner.pfsm != null)
                Owner.pfsm.TryTransTo(EntityFSMDefine.Entity_ST_Scale);
        }

        public override void OnEnd(bool isNormalOver)
        {
            if (Owner != null && Owner.pfsm != null)
                Owner.pfsm.DeleteState(EntityFSMDefine.Entity_ST_Scale);
            base.OnEnd(isNormalOver);
        }
    }
}
