/*
 * Estimates network delay from heartbeat round trips. Initialize hooks the heartbeat-sent,
 * heartbeat-received and connection-state signals once, guarded by m_inited, and Uninitialize
 * unhooks them. A sent signal records the current tick; a received signal turns the elapsed ticks
 * into milliseconds, writes them into a five-slot ring and recomputes the average that
 * heartBeaterBasedNetDelay returns. Any connection status other than Disconnected resets the ring
 * to its defaults.
 */
using Game;
using System;
using UnityEngine;

/// <summary>
/// 简单的网络延时计算
/// </summary>
public class SimpleNetDelay : Singleton<SimpleNetDelay>
{
    private const int poolSize = 5;
    /// <summary>
    /// Seeded with 100 ms per slot, so the average starts at 100, and one new sample moves it by a
    /// fifth of its difference from the slot it replaces.
    /// </summary>
    private int[] m_delayPool = new int[poolSize] { 100, 100, 100, 100, 100 };
    public int averageDelayMillisecond;
    private int m_curIndex = 0;
    private long m_startTimeTick;
    private bool m_inited;

    public override void Initialize()
    {
        if (!m_inited)
        {
            m_inited = true;
            Sig.Net.slot_HeartBeatSent += StartNetDelayCount;
            Sig.Net.slot_HeartBeatReceived += EndNetDelayCount;
            Sig.NetCondition.slot_NetConditionChanged += NetConditionChanged;
        }
    }

    public override void Uninitialize()
    {
        if (m_inited)
        {
            m_inited = false;
            Sig.Net.slot_HeartBeatSent -= StartNetDelayCount;
            Sig.Net.slot_HeartBeatReceived -= EndNetDelayCount;
            Sig.NetCondition.slot_NetConditionChanged -= NetConditionChanged;
        }
    }

    /// <summary>
    /// 根据延时池,求出平均的网络延时
    /// </summary>
    private int GetAverageDelayMillisecond()
    {
        int totalDelayTime = 0;
        if (m_delayPool != null)
        {
            for (int i = 0, tempMax = m_delayPool.Length; i < tempMax; i++)
            {
                totalDelayTime += m_delayPool[i];
            }
            // Integer division by the pool size; for example, four 100s and one 250 give 650 / 5 =
            // 130.
            return totalDelayTime / poolSize;
        }
        else
        {
            return 100;
        }
    }

    /// <summary>
    /// 开始计算延时
    /// </summary>
    /// <param name="startTimeTick">计算延时的开始时间</param>
    private void StartCountDelay(long startTimeTick)
    {
        m_startTimeTick = startTimeTick;
    }

    /// <summary>
    /// 结束计算延时
    /// </summary>
    /// <param name="endTimeTick">计算延时的结束时间</param>
    private int EndCountDelay(long endTimeTick)
    {
        //根据索引,刷新延时池里的延时
        int delayTime = (int)((endTimeTick - m_startTimeTick) / TimeSpan.TicksPerMillisecond);
        // The index is advanced before writing, so the first sample after construction lands in
        // slot 1, and slots then wrap 1, 2, 3, 4, 0.
        m_curIndex++;
        if (m_curIndex >= poolSize || m_curIndex < 0)
        {
            m_curIndex = 0;
        }
        if (m_curIndex < poolSize)
        {
            m_delayPool[m_curIndex] = delayTime;
        }
        //求出平均延时
        averageDelayMillisecond = GetAverageDelayMillisecond();
        return averageDelayMillisecond;
    }

    /// <summary>
    /// 重置延时计算的数据
    /// </summary>
    private void ResetData()
    {
        m_delayPool = new int[poolSize] { 100, 100, 100, 100, 100 };
        averageDelayMillisecond = GetAverageDelayMillisecond();
        // The start tick is set to now, so a received heartbeat with no matching sent one is
        // measured from the reset.
        m_startTimeTick = DateTime.Now.Ticks;
    }



    /// <summary>
    /// 根据心跳包推算的网络延时
    /// </summary>
    public int heartBeaterBasedNetDelay
    {
        get { return averageDelayMillisecond; }
    }
    #region SIG回调
    public void StartNetDelayCount()
    {
        long startTimeTick = DateTime.Now.Ticks;
        StartCountDelay(startTimeTick);
    }
    public void EndNetDelayCount()
    {
        long endTimeTick = DateTime.Now.Ticks;
        EndCountDelay(endTimeTick);
    }

    public void ResetNetDelayCount()
    {
        ResetData();
    }
    /// <summary>
    /// 网络连接状态改变
    /// </summary>
    /// <param name="condition"></param>
    private static void NetConditionChanged(Network.SocketClient.Status condition)
    {
        if (condition == Network.SocketClient.Status.Disconnected)
        {
            return;
        }
        // Every status except Disconnected resets the pool; the handler is static, so it reaches
        // the data through Instance.
        Instance.ResetData();
    }
    #endregion
}
