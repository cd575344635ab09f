/*
 * Keeps a server-synchronized clock and a per-type schedule of recurring callbacks. SetCurTime
 * records server seconds against the local tick count, and GetCurTime extrapolates from that pair;
 * the other getters add fixed offsets or turn the value into a DateTime. AddFunc computes the
 * first due time from a time-of-day string, optionally on a weekday, and stores one TimeAction per
 * ActionType; calls made before the first sync are queued in actionList and replayed by
 * SetCurTime. Tick, when called repeatedly, runs due actions at most every waitTickTime seconds,
 * moves them forward by their interval and fires TimeIntervalConter signals. The remaining methods
 * format durations and dates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common;


/// <summary>
/// Keys for scheduled actions in GameTime; AddFunc keeps at most one entry per value, so scheduling
/// a type again replaces its earlier time and callback.
/// </summary>
public enum ActionType
{
    None = 0,
    Daily = 1, //每天都进行检测
    Daily2 = 2,//用于更新战力飘字
    Copyboss = 3, //副本boss检测
    PartnerDay = 4,//钻石乐园天数
    BuyStrength = 5,//购买体力
    BuyStrengthUpdateHaveBuy = 6, //购买体力时刷新可购买次数
    CopyPlay = 7,//清除副本进度
    CrossOutOfPose1 = 8,      //擂台避免超时显示
    CrossOutOfPose2 = 9,
    CrossOutOfPose3 = 10,
    CrossOutOfPose4 = 11,
    AutoCheckGetAward = 12,   //自动检查是否可领取奖励（主要是新手7天乐）
    AuctionResAwardNotify = 13,   //冲榜赛奖励领取时间到通知
    AuctionWarnintThatDay = 14,  //冲榜赛领取奖励当天提示
    AuctionCheckGetAward = 15,    //冲榜赛自动检查(主要检测是否有未领奖的奖品)
    CrossAuctionGetOld = 16,          //领取上期冲榜赛奖励有效期最后一天红点提示
    CheckNeedRequestRankList = 17,       //检查是否在活动期间需要请求排行榜
    AuditActiveEndTime = 18,   //审计活动多少天后结束
    RankListDataRefresh = 19,   //排行榜数据刷新
    RankListAwardRefresh = 20,   //排行榜领取奖励
    AuctionRankListRefresh = 21, //冲榜赛排行榜排名实时更新
    CloseSevenTimeUpdate = 22,  //关闭新手7天乐刷新
    CloseTimeAuction = 23,      //冲榜赛结束时间时候
    AuctionCheckGetAwardDatTime = 24,    //冲榜赛自动检查(主要检测是否有未领奖的奖品时间到之后提示)
    PlayerEctype = 25,      //全民乱斗副本结束恢复场景
    DownPlayerEctypePanel = 26, //全民乱斗关闭对应界面
    NotifyAuxiliary = 27,  //通知宠物到时间了
    StartCopyPlay = 28,       //开始副本
    WingSkinChange = 29,    //自动退回翅膀外观
    GodBeastSpring = 30,  //灵兽温泉的定时器
    GodBeastAutoFood = 31,//灵兽温泉判定是否需要系统自动喂食

    WeekActivityTime = 33,      //每周开服活动判定时效
    UpdateWelfareTag = 34,      //活动开启动态调整福利红点
    UpdateGuildWish = 35,       // daily 04:00 reset of the guild wish data (GuildDonatePanel)
    CheckIn = 36,               // daily 4:00 reset of the welfare check-in state
    Recharge = 37,              // daily 4:00 reset of the daily recharge counters
}

public static class GameTime
{
	public const uint oneDaySecond = 60 * 60 * 24; // 一天的秒数
	public const uint oneHourSecond = 60 * 60;
	public const uint oneMinuteSecond = 60;
	private const string StrTimeZero = "00:00";
	/// <summary>
	/// Server seconds passed to the previous SetCurTime; used only to decide whether queued calls
	/// are replayed.
	/// </summary>
	static ulong lastCheckTime = 0;
	/// <summary>
	/// lastGameTime is the server value from the last sync and lastSystemTime the local tick
	/// seconds read at that moment; GetCurTime adds the local seconds elapsed since then.
	/// </summary>
	static ulong lastGameTime = 0;
	static ulong lastSystemTime = 0;

	/// <summary>
	/// One scheduled callback: time is the next due moment in GetCurTime seconds, and addTime is
	/// how far Tick pushes it after each run, one day unless the weekly AddFunc sets seven.
	/// </summary>
	class TimeAction
	{
		public ActionType type;
		public string timeStr;
		public ulong time;
        public ulong addTime = oneDaySecond;
		public System.Action action;
	}
    
	/// <summary>
	/// Pending schedule scanned by Tick; AddFunc removes any entry of the same type before adding,
	/// and RemoveFunc drops the first entry matching both type and time string.
	/// </summary>
	static List<TimeAction> actions = new List<TimeAction>();

	//以1970年1月1日为标准计时
	public readonly static DateTime beginAt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	/// <summary>
	/// Seconds from DateTime.MinValue to the 1970 base, added by GetCurAbsoluteTime.
	/// </summary>
	static ulong totalSecond = (ulong)(beginAt - DateTime.MinValue).TotalSeconds;

	static int gameStartTime = 0;
	public static List<TimeIntervalConter> lstInterCounter = new List<TimeIntervalConter>();
	/// <summary>
	/// Records the local millisecond tick count used as zero by GetNowTimeMillisecond; before
	/// Startup runs, that method returns the raw tick count.
	/// </summary>
	public static void Startup()
	{
		gameStartTime = Utils.GetSystemTicksMS();
	}

	public static double GetNowTimeMillisecond()
	{
		return Utils.GetSystemTicksMS() - gameStartTime;
	}

	/// <summary>
	/// Turns a server-style timestamp, which includes the daysFrom offset, into a UTC DateTime, so
	/// GetYouWantTime(GetCurServeTime) matches GetCurDateTime.
	/// </summary>
	public static DateTime GetYouWantTime(double time)
	{
		return beginAt.AddSeconds(time - daysFrom);
	}

	/// <summary>
	/// Becomes true on the first SetCurTime and nothing in this class sets it back; AddFunc and
	/// Tick wait for it.
	/// </summary>
	static bool isSyncServerTime = false;

	public static bool isSyncTime
	{
		get
		{
			return isSyncServerTime;
		}
	}
    /// <summary>
    /// Calls deferred by AddFunc while the clock is not yet synced, replayed in order by
    /// SetCurTime.
    /// </summary>
    static List<System.Action> actionList = new List<System.Action>();
	public static uint SetCurTime
	{
		set
		{
			isSyncServerTime = true;
			lastGameTime = value;
			lastSystemTime = (ulong)Utils.GetSystemTicksSec();

			// Queued calls are replayed only when the new value is less than 60 seconds after the
			// previous one. With lastCheckTime starting at 0, the first sync replays them only if
			// the value itself is under 60, and a value below the previous one wraps the unsigned
			// difference and skips them as well.
			if (0 < actionList.Count && value - lastCheckTime < 60)
			{
				// Runs in the order queued and removes each entry; a deferred call that finds time
				// synced adds nothing new here.
				while (actionList.Count > 0)
				{
					if (null != actionList[0])
						actionList[0]();
					actionList.RemoveAt(0);
				}
			}
			lastCheckTime = value;
		}
	}

	/// <summary>
	/// Extrapolated server seconds: a sync of 1000 at local tick second 50 gives 1030 when the tick
	/// reads 80. Before any sync both stored values are 0, so it returns the raw local tick
	/// seconds.
	/// </summary>
	public static ulong GetCurTime
	{
		get
		{
			return lastGameTime + (ulong)Utils.GetSystemTicksSec() - lastSystemTime;
		}
	}

	public static ulong GetCurAbsoluteTime
	{
		get
		{
			return GetCurTime + totalSecond;
		}
	}

    //服务器时间Data.MinValue到 1970年的时间差
    public const ulong daysFrom = 621672192000000000 / 10000000;
    /// <summary>
    /// Same clock in the server's format; daysFrom is a tick count divided by 10,000,000 ticks per
    /// second, so the offset is in seconds.
    /// </summary>
    public static ulong GetCurServeTime
    {
        get
        {
            return GetCurTime + daysFrom;
        }
    }

	/// <summary>
	/// Converts GetCurTime to a UTC DateTime. If AddSeconds throws, for example on an out-of-range
	/// value, the exception is logged and the device's UtcNow is returned instead.
	/// </summary>
	public static DateTime GetCurDateTime
	{
		get
		{
			DateTime dateTime;
			try
			{
				dateTime = beginAt.AddSeconds(GetCurTime);
			}
			catch (Exception e)
			{
				ULogFile.sharedInstance.Log(e);
				dateTime = System.DateTime.UtcNow;
			}
			return dateTime;
		}
	}

	/// <summary>
	/// Seconds from the time of day of second, counted from 1970, to the time of day parsed from
	/// time. Both parsed DateTimes carry the current date, so only the clock part matters and the
	/// result lies within about one day either way; "04:00" against 23:00 gives -68400.
	/// </summary>
	static long GetDifTime(string time, ulong second)
	{
		DateTime dt = Convert.ToDateTime(time);
		DateTime dto;
		DateTime data = beginAt;
		dto = Convert.ToDateTime(data.AddSeconds(second).ToLongTimeString());
		TimeSpan ts1 = new TimeSpan(dt.Ticks);
		TimeSpan ts2 = new TimeSpan(dto.Ticks);
		TimeSpan ts = ts1 - ts2;
		return (long)ts.TotalSeconds;
	}

	/// <summary>
	/// Daily scheduling at a time-of-day string. When the clock is not synced, the call is wrapped
	/// and replayed from SetCurTime, which then takes the synced branch.
	/// </summary>
	public static void AddFunc(ActionType type, System.Action action, string time)
	{
		if (isSyncTime)
		{
			AddFunc(type, GetCurServeTime, action, time);
		}
		else
		{
			actionList.Add(() => AddFunc(type, action, time));
		}
	}

    /// <summary>
    /// Removes only the first entry with the given type and time string; no match does nothing.
    /// </summary>
    public static void RemoveFunc(ActionType type,string timeStr)
    {
        if (null != actions)
        {
            for (int i = 0; i < actions.Count; i++)
            {
                if (actions[i].type == type && actions[i].timeStr == timeStr)
                {
                    actions.RemoveAt(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Replaces any entry of this type with one due at the next occurrence of time relative to
    /// setTime, repeating daily. For "04:00" at a setTime of 23:00, GetDifTime gives -68400 and
    /// CheckTime lifts it to 18000, so it runs five hours after the current GetCurTime. A null
    /// action or time leaves the list untouched.
    /// </summary>
    public static void AddFunc(ActionType type, ulong setTime, System.Action action, string time)
    {
        if (action != null && null != time)
        {
            // Walks backwards so RemoveAt does not skip the element that shifts into the freed
            // slot.
            for (int i = actions.Count - 1; i >= 0; i--)
            {
                if (actions[i].type == type)
                {
                    actions.RemoveAt(i);
                }
            }

            TimeAction ta = new TimeAction();
            ta.action = action;
            ta.timeStr = time;
            ta.type = type;
            ta.time = CheckTime(GetDifTime(time, setTime)) + GetCurTime;
            actions.Add(ta);
        }
    }

    /// <summary>
    /// Weekly variant: first run on the given weekday of the current Monday-based week (the next one
    /// if already passed), then every seven days.
    /// </summary>
    public static void AddFunc(ActionType type, ulong setTime, System.Action action, string time,DayOfWeek day)
    {
        if (action != null && null != time)
        {
            for (int i = actions.Count - 1; i >= 0; i--)
            {
                if (actions[i].type == type)
                {
                    actions.RemoveAt(i);
                }
            }

            //计算每周对应星期的时间间隔
            DateTime curDate = GetCurDateTime;
            // Moves to Monday; on Sunday (0) this goes back six days to the week's Monday.
            DateTime firstDay = curDate.AddDays(curDate.DayOfWeek == DayOfWeek.Sunday ? -6 : 1 - Convert.ToInt32(curDate.DayOfWeek.ToString("d")));
            // Sunday maps to +6 from Monday, other days to their number minus one; Monday gives +0.
            DateTime day_ = firstDay.AddDays(day == 0 ? 6 : (int)day - 1);

            // Parsing the time string and "0:00" on the same day and subtracting gives its offset
            // from midnight; "20:30" yields 73800 seconds.
            DateTime bgnTime = Convert.ToDateTime(time);
            DateTime endTime = Convert.ToDateTime("0:00");
            TimeSpan ts = bgnTime - endTime;

            // Adds that offset to the chosen weekday's midnight; Wednesday with "20:30" lands at
            // Wednesday 20:30 of the current Monday-based week.
            DateTime resultTime = day_.Date.AddSeconds((ulong)ts.TotalSeconds);

            TimeAction ta = new TimeAction();
            ta.action = action;
            ta.timeStr = time;
            ta.type = type;
            // A target already passed wraps to the same weekday of the next week.
            ta.time = CheckTime((resultTime - curDate).TotalSeconds, oneDaySecond * 7) + GetCurTime;
            ta.addTime = oneDaySecond * 7;
            actions.Add(ta);
        }
    }

    /// <summary>
    /// Adds TimeInterval until the value is non-negative, then truncates the fraction. With the
    /// default interval, -3600 becomes 82800; a non-negative input passes unchanged apart from
    /// truncation.
    /// </summary>
    public static ulong CheckTime(double time, uint TimeInterval = oneDaySecond)
	{
		while (time < 0)
		{
			time += TimeInterval;
		}
		return (ulong)time;
	}

	// 返回格式： 23:59:59
	public static void TransSecondsToTime(int seconds, out int hour, out int minute, out int second)
	{
		hour = 0;
		minute = 0;
		second = 0;

		if (seconds > 0)
		{
			hour = seconds / 3600;
			int remainingSec = seconds % 3600;
			if (remainingSec > 0)
			{
				minute = remainingSec / 60;
				second = remainingSec % 60;
			}
		}
	}
    /// <summary>
    /// 服务器时间
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static DateTime GetDataTimeBySerTime(ulong time)
    {
        // Same conversion as GetYouWantTime but in unsigned arithmetic, so the input is expected
        // to be at least daysFrom.
        return beginAt.AddSeconds(time - daysFrom);
    }
    /// <summary>
    /// 判断是否在某个时间段
    /// </summary>
    public static bool IsInTimeSection(int startMinu, int endMinu, List<DayOfWeek> weeksDay = null)
    {
        DateTime dateTime = GetCurDateTime;
        bool isInWeeksDay = null == weeksDay || weeksDay.Contains(dateTime.DayOfWeek);
        int currMinu = dateTime.Hour * 60 + dateTime.Minute;
        return isInWeeksDay && currMinu >= startMinu && currMinu < endMinu;
    }

    /// <summary>
    /// Time.time at which Tick next does work; waitTickTime is the gap in seconds.
    /// </summary>
    static float nextTickTime = 0;
    public static float waitTickTime = 5;
    public static void Tick()
    {
        // The next slot is booked before the sync check, so an unsynced clock also waits a full
        // interval before Tick retries.
        if (Time.time > nextTickTime)
        {
            nextTickTime = Time.time + waitTickTime;
            // 活动系统相关时间动作
            if (!isSyncTime)
            {
                // 时间未准备好
                return;
            }

            ulong curTime = GetCurTime;
            for (int i = 0; i < actions.Count; i++)
            {
                // Each due action runs once per Tick and moves forward by one addTime. An action
                // several intervals behind fires on consecutive Ticks until its time passes
                // curTime.
                if (actions[i].time <= curTime)
                {
                    actions[i].action();

                    actions[i].time += actions[i].addTime;
                }

                // Logged on every Tick for this type, whether or not it just fired.
                if (ActionType.PartnerDay == actions[i].type)
                {
                    ULogFile.sharedInstance.LogError(string.Format("距离更新还剩：{0}秒", actions[i].time - curTime));
                }
            }


            //各种活动次数心跳刷新
            for (int i = 0; i < lstInterCounter.Count; i++)
            {
                // Counters follow the same catch-up rule: one signal per Tick carrying the
                // counter's hash code and its due time, then one interval forward.
                if (lstInterCounter[i].m_beginTime <= curTime)
                {
                    Game.Sig.Time.emit_TimeInterval(lstInterCounter[i].GetHashCode(), lstInterCounter[i].m_beginTime);

                    lstInterCounter[i].m_beginTime += lstInterCounter[i].m_intervalSeconds;
                }
            }

            // Runs on every throttled Tick once synced, after both schedules.
            Singleton<Welfare.WelfareManager>.Instance.CalculationLotteryTime();
        }
    }

    /// <summary>
    /// Debug label combining the date and time of GetCurDateTime.
    /// </summary>
    public static string GetTime()
    {
        DateTime dateTime = GameTime.GetCurDateTime;
        string ymd = dateTime.ToString("yyyy/MM/dd");
        string hm = dateTime.ToString("HH/mm/ss");
        return string.Format("GS Time --> Data {0} Time {1}", ymd, hm);
    }

    /// <summary>
    /// Localized duration: minutes and seconds always appear, while hours and days are prepended
    /// only when non-zero. 90061 gives 1 day, 1 hour, 1 minute, 1 second, and 59 gives 0 minutes 59
    /// seconds.
    /// </summary>
    public static string GetTimeDescrip(ulong timeData)
	{
        ulong day = timeData / oneDaySecond;
        timeData = timeData % oneDaySecond;
        ulong hour = timeData / oneHourSecond;
        timeData = timeData % oneHourSecond;
        ulong minute = timeData / oneMinuteSecond;
        ulong second = timeData % oneMinuteSecond;
        string time_Str = string.Format("{0}{1}{2}{3}", minute, Locale.TextManager.GetText_S(Locale.TextDef.minute), second, Locale.TextManager.GetText_S(Locale.TextDef.B_4));

        if (hour > 0)
            time_Str = hour.ToString() + Locale.TextManager.GetText_S(Locale.TextDef.hour) + time_Str;
        if (day > 0)
            time_Str = day.ToString() + Locale.TextManager.GetText_S(Locale.TextDef.closet_day) + time_Str;

        return time_Str;
    }
	//天,小时，分钟，秒
	public static string GetTimeDescrip2(ulong timeData)
	{
        ulong day = timeData / oneDaySecond;
        timeData = timeData % oneDaySecond;
        ulong hour = timeData / oneHourSecond;
        timeData = timeData % oneHourSecond;
        ulong minute = timeData / oneMinuteSecond;
        ulong second = timeData % oneMinuteSecond;
		string allTime = "";

		string dayStr = "";
		string hourStr = "";
		string minuteStr = "";
		string secondStr = "";
        dayStr = day < 10 ? "0" + day : day.ToString();
        hourStr = hour < 10 ? "0" + hour : hour.ToString();
        minuteStr = minute < 10 ? "0" + minute : minute.ToString();
        secondStr = second < 10 ? "0" + second : second.ToString();

		string hourAndMin = string.Format("{0}{1}{2}",minuteStr, ":",secondStr);
		hourAndMin = hourStr + ":" + hourAndMin;
	
		allTime = dayStr + Locale.TextManager.GetText_S(Locale.TextDef.closet_day) + hourAndMin;

		return allTime;
    }

	/// <summary>
	/// 时间"MM/dd HH:mm"格式字符串转换
	/// </summary>
	/// <param name="time"></param>
	/// <returns></returns>
	public static string GetTimeMDHM(DateTime time)
	{
		string timeStr = string.Empty;
		timeStr = time.ToString("MM/dd HH:mm");
		return timeStr;
	}
    /// <summary>
    /// 时间"yyyy/MM/dd"格式字符串转换
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
	public static string GetTimeYMD(DateTime time)
	{
		string timeStr = string.Empty;
		timeStr = time.ToString("yyyy/MM/dd");
		return timeStr;
	}

	/// <summary>
	/// 时间"yyyy/MM/dd HH:mm"格式字符串转换
	/// </summary>
	/// <param name="time"></param>
	/// <returns></returns>
	public static string GetTimeYMDHM(DateTime time)
	{
		string timeStr = string.Empty;
		timeStr = time.ToString("yyyy/MM/dd HH:mm");
		return timeStr;
	}
}
