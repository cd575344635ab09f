/*
 * Drives a small status strip showing battery level, network delay, server clock and connection
 * type. OnStart looks up the widgets under the scene root and fills them once through
 * SynchronousData. It then creates a repeating Clocks object whose action is SynchronousData, and
 * OnUpdate re-arms that clock with SetAlarm whenever OverTime reports it has run out. The battery
 * and delay readings are kept in static fields, so every instance shares the last values read.
 */
using UnityEngine;
using Common.CommonHelper;
using System;
using Game;

/// <summary>
/// 左下角电池电量,Ping值,服务器时间,WIFI图标显示
/// 目前:1.服务器时间每10秒更新1次
///       2.WIFI图片每10秒更新
///       3.Ping值图片 每10秒更新
/// </summary>

public class MiniSystemInfo : UIScene
{
    /// <summary>
    /// Seconds between refreshes, passed to the Clocks constructor as its interval.
    /// </summary>
    private const float ms_timerInterval=10f;//10秒
    //最大时延
    private const int ms_maxDelaySet = 1000;
    //电池与充电快速切换闪烁  
    private UISprite m_batteryCharging_sprite;
    /// <summary>
    /// Shown in place of the first battery sprite when the charge is 0.2 or less; it is only
    /// toggled by scale and never resized.
    /// </summary>
    private UISprite m_batteryCharging2_sprite;
    private UISprite m_Netstate;
   //服务器时间文本输出
    private Transform m_serverTime_tran;
    private UILabel m_serverTime_label;
    //Ping值贴图
    private Transform m_pingDelay_tran;
    private UISprite m_pingDelay_sprite;

    //数据刷新定时器
    private Clocks ms_miniSystemTimer;
    protected override void OnStart()
    {
        m_Netstate = rootTransform.FindChild("Netstate").GetComponent<UISprite>();
        //电池电量
        m_batteryCharging_sprite = UIHelps.GetComponentInChild<UISprite>(rootGameObject, "BatteryInfo/Battery_Charging");
        //电池电量2
        m_batteryCharging2_sprite = UIHelps.GetComponentInChild<UISprite>(rootGameObject, "BatteryInfo/Battery_Charging2");
        //服务器时间
        m_serverTime_tran = rootTransform.FindChild("ServerTmeInfo/TimeInfo_Label");
        if (m_serverTime_tran != null)
        {
            m_serverTime_label = m_serverTime_tran.GetComponent<UILabel>();
        }
        //Ping值
        m_pingDelay_tran = rootTransform.FindChild("PingInfo/PingDelay");
        if (m_pingDelay_tran != null)
        {
            m_pingDelay_sprite = m_pingDelay_tran.GetComponent<UISprite>();
        }

        //数据更新,会影响到性能优化,目前改成10秒刷新一次电池类型、服务器时间、Ping值图片和wifi状态
        SynchronousData();
        // SynchronousData has just run once, so the widgets show real values without waiting a
        // full period. The null check means a repeated OnStart keeps the existing clock and only
        // re-arms it.
        if (ms_miniSystemTimer == null)
        {
            ms_miniSystemTimer = new Clocks(ms_timerInterval, true, null, new Action(SynchronousData));
        }
        if (ms_miniSystemTimer != null)
        {
            ms_miniSystemTimer.SetAlarm();
        }

    }

    protected override void OnPreDestroy()
    {

    }

    public override void OnUpdate()
    {
        // Re-arming only after expiry keeps the clock repeating for as long as the scene updates.
        if (ms_miniSystemTimer != null && ms_miniSystemTimer.OverTime())
        {
            ms_miniSystemTimer.SetAlarm();
        }
    }
    /// <summary>
    /// 同步数据
    /// </summary>
    private void SynchronousData()
    {
        if (m_batteryCharging_sprite != null)
        {
            //电池电量
            ms_batteryRemaining = PlatformHelper.MobileInfoInterface.GetBatteryRemain();
            // Above half charge the full-bar sprite is used, and its width scales with the charge
            // over a 23-unit maximum; for example, 0.8 gives (int)18.4 = 18.
            if (ms_batteryRemaining > 0.5f)
            {
                m_batteryCharging_sprite.transform.localScale = Vector3.one;
                // A zero scale hides the alternate sprite without deactivating its GameObject.
                m_batteryCharging2_sprite.transform.localScale = Vector3.zero;
                m_batteryCharging_sprite.spriteName = "Sign_Battery_2";
                m_batteryCharging_sprite.width = (int)(ms_batteryRemaining * 23f);
            }
            else if (ms_batteryRemaining > 0.2f && ms_batteryRemaining <= 0.5f)
            {
                m_batteryCharging_sprite.transform.localScale = Vector3.one;
                m_batteryCharging2_sprite.transform.localScale = Vector3.zero;
                m_batteryCharging_sprite.spriteName = "Sign_Battery_1";
                // Uses the same width rule as above; for example, 0.4 gives (int)9.2 = 9.
                m_batteryCharging_sprite.width = (int)(ms_batteryRemaining * 23f);
            }
            else
            {
                // At 0.2 or less the scaled bar is hidden and the second sprite is shown instead.
                m_batteryCharging_sprite.transform.localScale = Vector3.zero;
                m_batteryCharging2_sprite.transform.localScale = Vector3.one;
            }
        }

        if (m_serverTime_label != null)
        {
            DateTime nowServerTime = GameTime.GetCurDateTime;
            string timeStr = nowServerTime.ToString("HH:mm");
            // A latency of zero or below is treated as unknown, and the label then shows only the
            // time.
            int latency = Network.Heartbeater.latency;
            if (latency > 0)
            {
                // Produces text shaped like "HH:mm  80ms", with two spaces between the time and
                // the latency.
                m_serverTime_label.text = timeStr + "  " + latency + "ms";
            }
            else
            {
                m_serverTime_label.text = timeStr;
            }
        }
        //此处代码保留
        if (m_pingDelay_sprite != null)
        {
            int heartBeaterBasedNetDelay = SimpleNetDelay.Instance.heartBeaterBasedNetDelay;
            // Milliseconds are scaled so that 1000 ms or more maps to 1. For example, 450 ms
            // becomes 0.45 and falls in the yellow band (0.3 to under 0.6), while anything under
            // 300 ms is green.
            ms_averageDelay = Mathf.Clamp(heartBeaterBasedNetDelay / 1000f, 0, 1);
            Color c = Color.white;
            if (ms_averageDelay < 0.3f)
                c = Ping_Color_Green;
            else if (ms_averageDelay < 0.6f)
                c = Ping_Color_Yellow;
            else
                c = Ping_Color_Red;
            m_pingDelay_sprite.color = c;
        }

        // Any reachability value not listed here leaves the previous sprite name in place.
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                m_Netstate.spriteName = "Sign_OffLine";
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                m_Netstate.spriteName = "Sign_NetWork";
                break;
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                m_Netstate.spriteName = "Sign_Wifi";
                break;
        }
    }


    #region Ping值颜色
    /// <summary>
    /// Ping值颜色绿
    /// </summary>
    private static Color Ping_Color_Green = new Color(0, 255/255f, 107/255f, 255/255f);
    /// <summary>
    /// Ping值颜色黄
    /// </summary>
    private static Color Ping_Color_Yellow = Color.yellow;
    /// <summary>
    /// Ping值颜色红
    /// </summary>
    private static Color Ping_Color_Red = Color.red;
    #endregion

    //电池剩余电量
    private static float ms_batteryRemaining = 1f;
    //平均延时
    private static float ms_averageDelay = 100f;
}
