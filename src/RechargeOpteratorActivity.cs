using System;
using UnityEngine;
using Common;

/// <summary>
/// A recharge operator activity page of the recharge activity screen: which activity type it
/// shows (SetType); it redraws when that type's data arrives.
/// </summary>
public class RechargeOpteratorActivity : MonoBehaviour
{
    /// <summary>The operator activity types the screen asks for (Start up to End).</summary>
    public enum TType
    {
        Start = 1,
        Recharge = 1,
        Consume = 2,
        SingleRecharge = 3,
        DailyRecharge = 4,
        End = 5,
    }

    private int m_type;
    private int m_updates;

    public int type { get { return m_type; } }
    /// <summary>How many times the page was redrawn for its type.</summary>
    public int updates { get { return m_updates; } }

    public void SetType(int type)
    {
        m_type = type;
        m_updates++;
    }

    void OnEnable()
    {
        Game.Sig.OperatorActivity.slot_OnRecvActivity += OnRecvActivity;
    }

    void OnDisable()
    {
        Game.Sig.OperatorActivity.slot_OnRecvActivity -= OnRecvActivity;
    }

    private void OnRecvActivity(int type)
    {
        if (type == m_type)
            m_updates++;
    }
}
