/*
 * Holds the client's notice state and turns server notice records into on-screen marquee messages.
 * Notices that arrive through SetNoticeData are either shown at once or stored in the once and
 * repeat dictionaries, each paired with an ascending ID list. A hidden GameNoticeDataTicker,
 * created in the constructor, walks those lists every second and calls AnnounceNotice and the
 * removal methods. The class also keeps server notice responses per type, whose signatures are
 * read back by type. It builds an MD5 over the stored IDs and parses the downloaded login-notice
 * JSON into startGameNoticeMessage.
 */
using UnityEngine;
using Locale;
using SimpleJSON;
using Network;
using Network.Messages;
using Common;
using System.Collections.Generic;
using System;
using Database;
using GCGame;
using GCGame.Ini;

/// <summary>
/// 游戏公告数据
/// </summary>
public class GameNoticeData : Singleton<GameNoticeData>
{
    #region 基础数据

    /// <summary>
    /// Guards only m_noticeMessage, through the noticeMessage property. The other static strings
    /// here are read and written without this lock.
    /// </summary>
    public static object noticeLocker = new object();
    private static string m_noticeMessage = string.Empty;

    public const string gameNoticePostAddress = "http://notice.example/";

    public const string gameNoticeClientIDPost = "client_id";
    public const string gameNoticeTypePost = "type";
    public const string gameNoticeTypeLogin = "login";

    /// <summary>
    /// ReadDownLoadedLoginNoticeText reads the data array only when the response's error_code
    /// equals this value.
    /// </summary>
    public const string gameNoticeListErrorCode = "P1111";

    public const string gameNoticeList_error_code = "error_code";
    public const string gameNoticeList_data        = "data";
    /// <summary>
    /// Used as the required value of an entry's type field, not as a key name.
    /// </summary>
    public const string gameNoticeList_type        = "login";
    public const string gameNoticeList_mode        = "text";   
    public const string gameNoticeList_status      = "show";
    #endregion

    /// <summary>
    /// Key that GetNoticeDownAddress reads from the SDK data.
    /// </summary>
    public static readonly string startGameNoticeNodeName = "notice";
    
    #region 存储数据
    
    /// <summary>
    /// 开始游戏公告内容
    /// </summary>
    public static string startGameNoticeMessage;
    /// <summary>
    /// 活动公告内容
    /// </summary>
    public static string activityNoticeMessage;

    /// <summary>
    /// Every get and every set takes noticeLocker. SetNoticeMessage writes through this property.
    /// </summary>
    public static string noticeMessage
    {
        get
        {
            lock (noticeLocker)
            {
                return m_noticeMessage;
            }
        }
        set
        {
            lock (noticeLocker)
            {
                m_noticeMessage = value;
            }
        }
    }

    /// <summary>
    /// 一次播放类型公告字典
    /// </summary>
    public Dictionary<long, PlayStruct> notices_once_LS = new Dictionary<long, PlayStruct>();
    /// <summary>
    /// 循环播放类型公告字典
    /// </summary>
    public Dictionary<long, PlayStruct> notices_repeat_LS = new Dictionary<long, PlayStruct>();
    /// <summary>
    /// 一次播放公告的ID集合
    /// </summary>
    public List<long> noticeIDList_once_LS = new List<long>();
    /// <summary>
    /// 循环播放公告的ID集合
    /// </summary>
    public List<long> noticeIDList_repeat_LS = new List<long>();

    /// <summary>
    /// 公告内容字典，Key为公告类型
    /// </summary>
    public Dictionary<byte, GS2U_XmlNoticeResponse> noticeLists_GS = new Dictionary<byte, GS2U_XmlNoticeResponse>();

    #endregion

    /// <summary>
    /// 游戏公告数据线程脚本
    /// </summary>
    GameNoticeDataTicker m_ticker = null;

    /// <summary>
    /// Creates a hidden GameObject that survives scene loads and carries the ticker, so notice
    /// playback runs for as long as this singleton exists. The ticker is started right away, but it
    /// skips its checks until WorldState is the current state.
    /// </summary>
    public GameNoticeData()
    {
        //游戏公告数据线程创建
        if(m_ticker == null)
        {
            GameObject tickerObject = new GameObject();
            tickerObject.name = "GameNoticeTicker";
            GameObject.DontDestroyOnLoad(tickerObject);
            tickerObject.hideFlags = HideFlags.HideInHierarchy;
            m_ticker = tickerObject.AddComponent<GameNoticeDataTicker>();
            if (m_ticker != null)
            {
                m_ticker.StartTicker();
            }
        }
    }

    /// <summary>
    /// 通用的公告信息ID列表md5值
    /// </summary>
    public string NoticeIDListMD5_Normal()
    {
        // Hashes the ID string, joined with no separator, and lower-cases the digest. When nothing
        // is stored, the result is an empty string rather than the hash of an empty input.
        string idList = GetIDList_Normal();
        if (!string.IsNullOrEmpty(idList))
        {
            return Common.StringUtils.ConvertToMd5(idList).ToLower();
        }

        return string.Empty;
    }
    /// <summary>
    /// 通用的公告信息ID列表
    /// </summary>
    /// <returns></returns>
    public string GetIDList_Normal(string comma = "")
    {
        // Appends each ID followed by comma. Example: IDs 3 and 12 with the default empty comma
        // give "312"; with "," they give "3,12," including a trailing separator.
        string idList = string.Empty;
        List<long> list = GetCombinedList_Normal();
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                idList += (list[i] + comma);
            }
        }
        return idList;
    }

    public enum NoticeResponseType
    {
        GameUpdate = 1,
        GameEvent = 2
    }

    /// <summary>
    /// 从服务器查询的单个公告列表的MD5()
    /// </summary>
    public string NoticeIDListMD5_Panel(NoticeResponseType type)
    {
        // Returns the m_sign stored for that type, or an empty string when no response of that
        // type has been stored.
        string sign = string.Empty;
        GS2U_XmlNoticeResponse responseData = null;
        if
        (
            noticeLists_GS != null
            &&
            noticeLists_GS.TryGetValue((byte)type, out responseData)
            &&
            responseData != null
        )
        {
            sign = responseData.m_sign;
        }

        return sign;
    }
    /// <summary>
    /// 存储数据包装
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private PlayStruct MakeStruct(NoticeInfo info)
    {
        // Times are in Time.time seconds. startTime is when the notice begins, and nextNoticeTime
        // is the first repeat play, which is the start delay reduced by whole intervals. Example:
        // now 100, m_afterSecondStart 25 and m_interval 10 give startTime 125 and nextNoticeTime
        // 105, so a repeat notice first plays at 105, then at 115, 125 and so on.
        PlayStruct playStruct = new PlayStruct()
        {
            noticeInfo         =    info,
            startTime          =    Time.time + info.m_afterSecondStart,
            nextNoticeTime     =    Time.time + Mathf.Abs(info.m_afterSecondStart % info.m_interval),
        };

        return playStruct;
    }
    /// <summary>
    /// 播放公告
    /// </summary>
    public void AnnounceNotice(NoticeInfo noticeInfo)
    {
        // Content goes through Cfgserverstrings.ParseNotice before display. m_pos 0 shows it
        // uncolored, 1 and 2 show it colored by m_color, and any other value shows nothing.
        noticeInfo.m_content = Cfgserverstrings.ParseNotice(noticeInfo.m_content);
        if (noticeInfo.m_pos == 0)
        {
            Singleton<SinglePanelMgr>.Instance.MarqueeShow(noticeInfo.m_content.ToString(), 1, false, 100f);
        }
        //跑马灯
        if (noticeInfo.m_pos == 1)
        {
            Singleton<SinglePanelMgr>.Instance.MarqueeShow(StrAddColorForLabel(noticeInfo.m_content.ToString(), noticeInfo.m_color), 1, false, 100f);
        }
        //世界聊天
        if (noticeInfo.m_pos == 2)
        {
            // Position 2 takes the same marquee call as position 1.
            Singleton<SinglePanelMgr>.Instance.MarqueeShow(StrAddColorForLabel(noticeInfo.m_content.ToString(), noticeInfo.m_color), 1, false, 100f);
        }
    }
    /// <summary>
    /// 给字符串添加颜色
    /// </summary>
    /// <param name="str"></param>
    /// <param name="color"></param>
    /// <returns></returns>
    private string StrAddColorForLabel(string str, int color)
    {
        // A null string gives an empty result instead of reaching the decoder.
        if (str != null)
        {
            return EasyMath.DecodeUInt32ToString(str, color);
        }
        return string.Empty;
    }

    /// <summary>
    /// 设置公告数据
    /// </summary>
    /// <param name="info"></param>
    private void SetNoticeData(NoticeInfo info)
    {
        // NORMAL notices are never stored: if the current tick scene is not in WorldState when one
        // arrives, it is dropped. The two timed types go to the once store or the repeat store,
        // and unknown types are ignored.
        switch (info.m_type)
        {
            case (sbyte)NoticeInfoType.NOTICEINFO_NORMAL://一次性播放，立即播放
                {
                    GameSceneManager gm = GameSceneManager.sharedInstance;
                    if (gm != null)
                    {
                        IGameScene currentIGameScene = gm.GetCurrentTickScene();
                        if (currentIGameScene != null && currentIGameScene.GetCurrentState() is WorldState)//通知只能在高层显示
                        {
                            AnnounceNotice(info);
                        }
                    }
                } break;
            case (sbyte)NoticeInfoType.NOTICEINFO_REPEAT_PLAY://一次性播放，按时播放
                {
                    AddDataToOnce_Normal(info);
                }break;
            case (sbyte)NoticeInfoType.NOTICEINFO_REPEAT://循环播放，按时播放
                {
                    AddDataToRepeat_Normal(info);
                }break;
            default:break;
        }
    }

    /// <summary>
    /// 设置公告的数据，字典、ID集合（数据）
    /// </summary>
    public void SetNoticeData(List<NoticeInfo> infos)
    {
        if (infos != null && infos.Count > 0)
        {
            for (int i = 0; i < infos.Count; i++)
            {
                SetNoticeData(infos[i]);
            }
        }
    }
    public void RemoveData_Normal(long id)
    {
        // Clears the ID from both stores; a store that does not hold it is left unchanged.
        RemoveData_Once_Normal(id);
        RemoveData_Repeat_Normal(id);
    }
    public void RemoveData_Normal(List<long> ids)
    {
        if (ids != null && ids.Count > 0)
        {
            for (int i = 0; i < ids.Count; i++)
            {
                RemoveData_Normal(ids[i]);
            }
        }
    }

    public void RemoveData_Once_Normal(long id)
    {
        // The ID list is changed only when the dictionary held the key, which keeps the two in
        // step.
        if (notices_once_LS.Remove(id))
        {
            noticeIDList_once_LS.Remove(id);
        }
    }

    public void RemoveData_Repeat_Normal(long id)
    {
        if (notices_repeat_LS.Remove(id))
        {
            noticeIDList_repeat_LS.Remove(id);
        }
    }
    /// <summary>
    /// 设置一次性播放类型公告数据
    /// </summary>
    private void AddDataToOnce_Normal(NoticeInfo info)
    {
        // A new ID is added to both the dictionary and the list, and the list is re-sorted
        // ascending. A known ID only gets a fresh PlayStruct, which restarts its timing from now
        // without adding a second list entry.
        if (!notices_once_LS.ContainsKey(info.m_id))
        {
            notices_once_LS.Add(info.m_id, MakeStruct(info));
            noticeIDList_once_LS.Add(info.m_id);
            noticeIDList_once_LS.Sort((x, y) =>
            {
                if (x > y)
                    return 1;

                if (x < y)
                    return -1;

                return 0;
            });//排序
        }
        else
        {
            notices_once_LS[info.m_id] = MakeStruct(info);
        }
    }
    /// <summary>
    /// 设置循环播放类型公告数据
    /// </summary>
    private void AddDataToRepeat_Normal(NoticeInfo info)
    {
        // Follows the same rules as AddDataToOnce_Normal, applied to the repeat store.
        if (!notices_repeat_LS.ContainsKey(info.m_id))
        {
            notices_repeat_LS.Add(info.m_id, MakeStruct(info));
            noticeIDList_repeat_LS.Add(info.m_id);
            noticeIDList_repeat_LS.Sort((x, y) =>
            {
                if (x > y)
                    return 1;

                if (x < y)
                    return -1;

                return 0;
            });//排序
        }
        else
        {
            notices_repeat_LS[info.m_id] = MakeStruct(info);
        }
    }

    /// <summary>
    /// 获取公告ID集合
    /// </summary>
    /// <returns></returns>
    private List<long> GetCombinedList_Normal()
    {
        if (noticeIDList_once_LS != null && noticeIDList_repeat_LS != null)
        {
            // Copies both lists, so sorting here does not reorder the stored ones. An ID present
            // in both stores appears twice.
            List<long> combinedList = new List<long>(noticeIDList_once_LS);
            combinedList.AddRange(noticeIDList_repeat_LS);
            combinedList.Sort((x, y) =>
            {
                if (x > y)
                    return 1;

                if (x < y)
                    return -1;

                return 0;
            });//排序
            return combinedList;
        }

        return null;
    }

    /// <summary>
    /// 序列化公告对象列表(GS2U_XmlNoticeResponse类型)
    /// </summary>
    /// <param name="data"></param>
    public void SetNoticeData(GS2U_XmlNoticeResponse data)
    {
        if (data != null)
        {
            // Keyed by the response's m_type, so the dictionary holds at most one response per
            // type.
            Common.CommonHelper.ContainerUtils.DictionaryAdd<byte, GS2U_XmlNoticeResponse>(noticeLists_GS, data.m_type, data);
        }
    }

    public void DeleteNoticeData(GS2U_XmlNoticeResponse data)
    {
        // Removes whatever response is stored under the same type, whether or not it is this
        // object.
        noticeLists_GS.Remove(data.m_type);
    }

    /// <summary>
    /// 开始游戏公告地址
    /// </summary>
    /// <returns></returns>
    public static  string GetNoticeDownAddress()
    {
        string address = string.Empty;
        // Returns an empty string when the SDK data is missing.
        JSONNode jsonNode = Singleton<GameLauncher>.Instance.SDKEveData;
        if (jsonNode != null)
        { 
           address =  (string)jsonNode[startGameNoticeNodeName];
        }

        return address;
    }
   
    public enum LoginNoticeTypeEnum
    {
        /// <summary>
        /// Member names become JSON keys through ToString(), so renaming a member changes the key
        /// that is read.
        /// </summary>
        error_code,                     //错误码
        message,                        //错误信息
        data,                            //数据
    }

    public enum LoginNoticeType
    {
        /// <summary>
        /// As with LoginNoticeTypeEnum, these member names are used directly as JSON field keys.
        /// </summary>
        type,                           //公告类型 login：登录公告 
	    version,                        //版本号
	    mode,                           //内容格式 text/link
	    link,                           //链接地址
	    content,                        //内容
        start_time,                     //开始时间
        end_time,                       //结束时间
        status,                         //状态 show/hidden
        game,                           //渠道分包  android/ios
        fgi,                            //渠道
        sort,                           //排序 值越大显示越靠后
    }

    /// <summary>
    /// Scheduling record for one stored notice. The ticker advances nextNoticeTime after each
    /// repeat play.
    /// </summary>
    public class PlayStruct
    {
        /// <summary>
        /// 公告数据
        /// </summary>
        public NoticeInfo noticeInfo;
        /// <summary>
        /// 开始播放时间
        /// </summary>
        public float startTime;
        /// <summary>
        /// 下次播放时间（循环播放用）
        /// </summary>
        public float nextNoticeTime;
    }

    public static void SetNoticeMessage(string str)
    {
        noticeMessage = str;
    }

    /// <summary>
    /// 解析下载的启动游戏 公告 数据
    /// </summary>
    /// <param name="textStr"></param>
    public void ReadDownLoadedLoginNoticeText(string textStr)
    {
        try
        {
            // Any parse or cast failure is caught below and logged, and startGameNoticeMessage
            // keeps its previous value.
            JSONNode jsonNode = JSON.Parse(textStr);
            if (jsonNode != null)
            {
                string errorCode = (string)jsonNode[LoginNoticeTypeEnum.error_code.ToString()];//得到服务器返回码
                JSONNode data = jsonNode[LoginNoticeTypeEnum.data.ToString()];
                JSONNode jInfoNode;
                if (errorCode == gameNoticeListErrorCode && data != null && data != null)
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        jInfoNode = data[i];
                        if (jInfoNode != null)
                        {
                            string type = (string)jInfoNode[LoginNoticeType.type.ToString()];
                            string mode = (string)jInfoNode[LoginNoticeType.mode.ToString()];
                            string status = (string)jInfoNode[LoginNoticeType.status.ToString()];
                            // An entry qualifies only when its type, mode and status equal the
                            // expected strings. When several qualify, the last one in the array
                            // wins, because each overwrites the message.
                            if (type == gameNoticeList_type
                                && mode == gameNoticeList_mode
                                && status == gameNoticeList_status
                                )
                            {
                                startGameNoticeMessage = (string)jInfoNode[LoginNoticeType.content.ToString()];
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            ULogFile.sharedInstance.LogErrorEx("RunningLog", "DownLoadedLoginNoticeJSON error : " + e.ToString());
        }
    }


}
