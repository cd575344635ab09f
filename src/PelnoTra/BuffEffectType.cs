namespace PelnoTra
{
    /// <summary>What a buff does (Cfgbuff.BuffEffect); values from eBuff_Max on are unknown and dropped.</summary>
    public enum BuffEffectType
    {
        BuffEffectNone = 0,
        BuffEffectDamage = 1,
        BuffEffectHeal = 2,
        BuffEffectScale = 3,
        BuffEffectTaskTransform = 4,
        BuffEffectFreeze = 5,
        BuffEffectSlowdown = 6,
        BuffEffectSilence = 7,
        BuffEffectDizzy = 8,
        BuffEffectInvisible = 9,
        BuffLimitTimeDance = 10,
        eBuff_Max = 64,
    }
}
