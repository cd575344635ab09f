/// <summary>
/// A recharge list kind: cash is the first list, all marks the end (RechargeData walks cash..all).
/// </summary>
public enum TRechargeType
{
    cash = 0,
    props,
    all,
}
