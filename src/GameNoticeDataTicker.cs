/*
 * Drives notice playback for GameNoticeData. Once started, Update watches a 1-second timer; when
 * it expires and the current tick scene is in WorldState, it runs CheckNoticeDatas, then re-arms
 * the timer. CheckNoticeDatas walks the singleton's once and repeat ID lists, plays the notices
 * that are due and removes the ones that are done. It steps the loop index back after each
 * removal.
 */
using UnityEngine;
using Locale;
using SimpleJSON;
using Network;
using Network.Messages;
using Common;
using System.Collections.Generic;
using Database;
using GCGame;
using GCGame.Ini;
using Common.CommonHelper;

/// <summary>
/// 游戏公告数据循环线程脚本
/// </summary>
public class GameNoticeDataTicker : MonoBehaviour
{
    /// <summary>
    /// 是否已开启线程
    /// </summary>
    private bool m_started = false;

    /// <summary>
    /// 记时器
    /// </summary>
    Clocks m_tickerTimer = new Clocks(1f/*时间 秒*/, false, null, null);

    /// <summary>
    /// 启动线程
    /// </summary>
    public void StartTicker()
    {
        //修改线程脚本启动状态
        m_started = true;
        // Arms the first period. Update does nothing until this has run.
        m_tickerTimer.SetAlarm();
    }

	void Start ()
    {
	    
	}
	
	void Update ()
    {
	    if(m_started)
        {
            if(m_tickerTimer.OverTime())//线程执行间隔时间是否已到
            {
                IGameScene gameScene = GameSceneManager.sharedInstance.GetCurrentTickScene();//获取当前游戏场景
                if (gameScene != null && gameScene.GetCurrentState() is WorldState)//当前游戏场景是否为WorldState场景
                {
                    CheckNoticeDatas();//公告数据检查并播放
                }
                // Re-armed whether or not the check ran, so outside WorldState the notices wait
                // while their times keep passing.
                m_tickerTimer.SetAlarm();
            }
        }
	}

    /// <summary>
    /// 公告数据检查并播放
    /// </summary>
    void CheckNoticeDatas()
    {
        float timeNow = Time.time;

        //对一次播放类型公告数据进行播放
        List<long>  idList1 = Singleton<GameNoticeData>.Instance.noticeIDList_once_LS;
        Dictionary<long, GameNoticeData.PlayStruct> dict1 = Singleton<GameNoticeData>.Instance.notices_once_LS;
        int id1;
        GameNoticeData.PlayStruct ps1;
        if (idList1 != null)
        {
            for (id1 = 0; id1 < idList1.Count; id1++)
            {
                ps1 = null;
                if (dict1.TryGetValue(idList1[id1], out ps1))
                {
                    // A due once-notice is always removed. It plays only if this tick falls within
                    // its duration plus one second of slack, so a notice that became due while the
                    // player stayed outside WorldState longer than that is dropped unseen.
                    if (timeNow >= ps1.startTime)
                    {
                        //添加播放时间兼容到期时间1秒
                        if(timeNow <= ps1.startTime + ps1.noticeInfo.m_duration + 1f)//是否到期
                        {
                            Singleton<GameNoticeData>.Instance.AnnounceNotice(ps1.noticeInfo);//播放一次
                        }
                        Singleton<GameNoticeData>.Instance.RemoveData_Once_Normal(ps1.noticeInfo.m_id);//移除IdOnce数据
                        // Removal shifts the list left, so stepping back keeps the next ID from
                        // being skipped.
                        id1--;
                    }
                }
            }
        }

        //对循环播放类型公告数据进行播放
        List<long> idList2 = Singleton<GameNoticeData>.Instance.noticeIDList_repeat_LS;
        Dictionary<long, GameNoticeData.PlayStruct> dict2 = Singleton<GameNoticeData>.Instance.notices_repeat_LS;
        int id2;
        GameNoticeData.PlayStruct ps2;
        if (idList2 != null)
        {
            for (id2 = 0; id2 < idList2.Count; id2++)
            {
                ps2 = null;
                if (dict2.TryGetValue(idList2[id2], out ps2))
                {
                    // Expiry is checked before playing. A notice past startTime + duration is
                    // removed from both stores without a final play.
                    if (timeNow >= ps2.startTime + ps2.noticeInfo.m_duration)//此数据最后播放时间是否到期
                    {
                        Singleton<GameNoticeData>.Instance.RemoveData_Normal(idList2[id2]);//移除数据
                        id2--;
                    }    
                    else if (timeNow >= ps2.nextNoticeTime)//循环播放
                    {
                        // Advances by one interval per tick, so after a long pause the notice
                        // plays once per second until nextNoticeTime catches up with the current
                        // time.
                        ps2.nextNoticeTime += ps2.noticeInfo.m_interval;//播放时间已到，修改下次显示时间
                        Singleton<GameNoticeData>.Instance.AnnounceNotice(ps2.noticeInfo);//播放
                    }
                }
            }
        }
    }
}
