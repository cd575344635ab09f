using System;
#if UNITY_EDITOR
using UnityEditorEx=Common.EditorEx;
#endif
using JsonFx.Json;
using System.Collections;
using System.Collections.Generic;
using JsonObject = System.Collections.Generic.IDictionary<string, object>;

using SimpleJSON;
using Database;
using UnityEngine;

public class GameLauncher : Singleton<GameLauncher>
{
    #region PC

    /// <summary>
    /// ----内部交换码（临时使用）----
    /// </summary>
    private const string _getClientId_PC = "YOUR_CLIENT_ID";

    /// <summary>
    /// 正式服 【windows】
    /// </summary>
    private const string _gameServerListURL_PC = "http://serverlist.example/serverlist";
    #endregion

    public class ServerListLauncher
    {  

        public const string gameServerListErrorCode_Succ = "P1111";
        // - - -ServerList.json文件 属性定义 （平台方提供的“猫大厅服务器”下的文件） - - -
        public static readonly string serverListNoodNameErrorCode = "error_code";
        #region
        public static readonly string serverListNoodNameJsonRoot = "data";
        public static readonly string serverListNoodNameJson = "list";
        public static readonly string serverListAnnouncementJson = "announcement";
        public static readonly string serverListWhiteKeyNodeJson = "white_key";
        /// <summary>
        /// key(postKey)
        /// </summary>
        public static readonly string serverListPostKey = "client_id";
        /// <summary>
        /// post value
        /// </summary>
        public static string serverListPostValue = string.Empty;
        /// <summary>
        /// post content
        /// </summary>
        public static string serverListPostContentStr = string.Empty;

        public static bool separedWhiteKey = false;

        private static object locker = new object();

        public enum LoginAnnouncement
        {
            mode,
            login,
            gameid,
            fgi,
            version,
            type,
            content
        }

        public enum LSInfoStateEnums
        {
            open, close, debug, hide
        }

        public enum LSInfoLabelEnums
        {
            censor = -1,
            general,
            hot,
            full,
            IsNew = 6,
            recommend,
        }

        /// <summary>
        /// 可能对应SDK提供的key。要在程序中使用一定要提前定义和SDK对应的枚举key类。放在这里，下标从0开始。
        /// </summary>
        public enum PlatFormSDKEveDataType
        {
            status,
            auth,
            callback,
            datacenter_service,
            log,
            pay,
            serverlist,
        }


        #endregion

        public class LSInfo
        {
            public string serverid;
            public string version;
            public string name;
            public string status;
            public string status_original;
            public string ip;
            public string port;
            public string white_key;
            public string openTime;
            public long releaseData;
            public bool censorMark;

            private int m_servID = 0;
            public int iserverid
            {
                get
                {
                    if (m_servID == 0)
                    {
                        int.TryParse(serverid, out m_servID);
                    }
                    return m_servID;
                }
            }

            public string displayName
            {
                get
                {
                    string val = Cfgserverstrings.ParseNotice(name);
                    int pos = val.IndexOf('_');
                    if (pos >= 0)
                    {
                        return val.Substring(pos + 1);
                    }
                    return val;
                }
            }

            public static bool CompareTo(LSInfo l, LSInfo r)
            {
                if (l != null && r != null)
                {
                    if (l.serverid == r.serverid &&
                        l.version == r.version &&
                        l.name == r.name &&
                        l.status == r.status &&
                        l.ip == r.ip &&
                        l.port == r.port &&
                        l.white_key == r.white_key
                        )
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        // - - -ServerList.json文件 属性定义 （

        static string m_gameServerListURL = "";
        public static string gameServerListURL_Test = _gameServerListURL_PC;

        public static string gameServerListURL
        {
            get
            {
                if (string.IsNullOrEmpty(m_gameServerListURL))
                {
                    m_gameServerListURL=  Singleton<LocalVersion>.Instance.serverListURL;
                }
                return m_gameServerListURL;
            }
            set
            {
                m_gameServerListURL = value;
            }
        }
        public static string gameServerListGETURL
        {
            get
            {
                return string.Format("{0}?{1}={2}", gameServerListURL, serverListPostKey,GameLauncher.getClientId());
            }
        }

        public static string gameServerListGETURL_Test
        {
            get
            {
                return string.Format("{0}?{1}={2}", gameServerListURL_Test, serverListPostKey, getClientId_PC);
            }
        }



        /// <summary>
        /// 下载的service数据
        /// </summary>
        private string m_serverListText = string.Empty;
        public string serverListText
        {
            get
            {
                System.Object objLock;
                lock (objLock = locker)
                {
                    return m_serverListText;
                }
            }
            set
            {
                System.Object objLock;
                lock (objLock = locker)
                {
                    m_serverListText = value;
                }

            }
        }
        private string m_serverListText_Test = string.Empty;
        public string serverListText_Test
        {
            get
            {
                System.Object objLock;
                lock (objLock = locker)
                {
                    return m_serverListText_Test;
                }
            }
            set
            {
                System.Object objLock;
                lock (objLock = locker)
                {
                    m_serverListText_Test = value;
                }
            }
        }

        // ------------
        // DownLoad Status
        // ------------
        private bool m_downloadServerListTextSuccessed = false;
        public bool downloadServerListTextSuccessed
        {
            get
            {
                System.Object objLock;
                lock (objLock = locker)
                {
                    if (Singleton<LocalVersion>.Instance.developer)
                    {
                        return m_downloadServerListTextSuccessed && m_downloadServerListTextSuccessed_Test;
                    }
                    return m_downloadServerListTextSuccessed;
                }
            }
            set
            {
                System.Object objLock;
                lock (objLock = locker)
                {
                    m_downloadServerListTextSuccessed = value;
                }
            }
        }

        private bool m_downloadServerListTextSuccessed_Test = false;
        public bool downloadServerListTextSuccessed_Test
        {
            get
            {
                System.Object objLock;
                lock (objLock = locker)
                {
                    return m_downloadServerListTextSuccessed_Test;
                }
            }
            set
            {
                System.Object objLock;
                lock (objLock = locker)
                {
                    m_downloadServerListTextSuccessed_Test = value;
                }
            }
        }

        // ------------
        // Server List Readed Status
        // ------------
        //解析json数据状态
        public JSONNode serverListJSON = null;
        public JSONNode serverListJSON_Test = null;

        public bool readServerListSuccessed = false;

        public bool readServerListSuccessed_Test = false;

        public bool serverListReaded
        {
            get
            {
                if (Singleton<LocalVersion>.Instance.developer)
                {
                    return readServerListSuccessed && readServerListSuccessed_Test;
                }
                return readServerListSuccessed;
            }
            set
            {
                readServerListSuccessed = value;
                readServerListSuccessed_Test = value;
            }
        }

        //---设置网络下载本地后的文件数据string地址
        public static void SetserverListText(string text)
        {
            System.Object objLock;
            lock (objLock = locker)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    Singleton<GameLauncher>.Instance.serverListLauncher.serverListText = text;
                    Singleton<GameLauncher>.Instance.serverListLauncher.downloadServerListTextSuccessed = true;
                }
            }
        }

        public static void SetserverListText_Test(string text)
        {
            System.Object objLock;
            lock (objLock = locker)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    Singleton<GameLauncher>.Instance.serverListLauncher.serverListText_Test = text;
                    Singleton<GameLauncher>.Instance.serverListLauncher.downloadServerListTextSuccessed_Test = true;
                }
            }
        }

        //---
        public void ReadDownLoadedServerListText(string textStr)
        {
            try
            {
                //json数据------
                JSONNode node = JSON.Parse(textStr);
                if (node != null)
                {
                    serverListJSON = node;
                    readServerListSuccessed = true;
                    LoginModuleEx.ParseServerList(textStr);
                }
            }
            catch (System.Exception ex)
            {
                LogErrorToFile(string.Format("Read ServerList FAILED : Error[{0}]", ex.ToString()));
            }
            finally
            {
                if (serverListJSON == null)
                {
                    readServerListSuccessed = false;
                    LogErrorToFile(string.Format("Read Load ServerList FAILED : address[{0}]", ServerListLauncher.gameServerListURL));
                }
            }
        }



        public void ReadDownLoadedServerListText_Test(string textStr)
        {
            try
            {
                JSONNode node = JSON.Parse(textStr);
                if (node != null)
                {
                    serverListJSON_Test = node;
                    readServerListSuccessed_Test = true;
                }
            }
            catch (System.Exception ex)
            {
                LogWarningToFile(string.Format("(Local area)ServerList_Test.json Read FAILED : Error[{0}]", ex.ToString()));
            }
            finally
            {
                if (serverListJSON_Test == null)
                {
                    readServerListSuccessed_Test = false;
                    LogWarningToFile(string.Format("(Local area)ServerList_Test.json Read FAILED : address[{0}]", ServerListLauncher.gameServerListURL_Test));
                }
            }
        }

        public void GetServerListURLFromSDK()
        {
            string retVal = GetInfoFromJsonClassNode(Singleton<GameLauncher>.Instance.SDKEveData, PlatFormSDKEveDataType.serverlist.ToString());
            {
                if (!string.IsNullOrEmpty(retVal))
                {
                    //设置serverList URL
                    gameServerListURL = retVal;
                    gameServerListURL += PlatFormSDKEveDataType.serverlist.ToString();
                }
                else
                {
                    gameServerListURL = "";
                }
            }
            LogToFile(string.Format("ServerList DownLoad URL is : [{0}] ", retVal));
        }

        //卸载serverlist
        public void UnLoadServerList()
        {
            if (serverListJSON != null)
            {
                serverListJSON = null;
            }
            if (serverListJSON_Test != null)
            {
                serverListJSON_Test = null;
            }
            readServerListSuccessed = false;
            readServerListSuccessed_Test = false;

            serverListText = null; ;
            downloadServerListTextSuccessed = false;

            serverListText_Test = null; ;
            downloadServerListTextSuccessed_Test = false;
        }

        private static Dictionary<string, LSInfo> m_logedLSInfo = new Dictionary<string, LSInfo>();

        private static bool CheckLSIsNotBeLog(LSInfo info)
        {
            if (info != null)
            {
                LSInfo old = null;
                if (m_logedLSInfo.TryGetValue(info.serverid, out old))
                {
                    if (LSInfo.CompareTo(info, old))
                    {
                        return false;
                    }
                }
                m_logedLSInfo[info.serverid] = info;
                return true;
            }
            return false;
        }

        public static string GetServerNameByID(string id)
        {
            string name = string.Empty;
            if (!string.IsNullOrEmpty(id))
            {
                LSInfo info = null;
                if (m_logedLSInfo.TryGetValue(id, out info))
                {
                    if (info != null)
                    {
                        name = info.name;
                    }
                }
            }
            return name;
        }

        // 序列化一个LSIinfo数据
        public static LSInfo ReadServerElementFormData(JSONNode serverNodeJSON)
        {
            LSInfo retinfo = null;
            string strserevrId = string.Empty;
            if (serverNodeJSON != null)
            {
                strserevrId = serverNodeJSON[ServerAttributes.serverid.ToString()];
                if (!string.IsNullOrEmpty(strserevrId))
                {
                    try
                    {
                        bool forceToShowServer = false;
                        retinfo = new LSInfo();
                        retinfo.name = TrimStr(serverNodeJSON[ServerAttributes.name.ToString()]);
                        retinfo.name = Cfgserverstrings.ParseNotice(retinfo.name);
                        var keyVal = TrimStr(serverNodeJSON[ServerAttributes.white_key.ToString()]);
                        retinfo.white_key = TrimStr(string.IsNullOrEmpty(_globalWhiteKey) ? keyVal : _globalWhiteKey);
                        retinfo.serverid = TrimStr(strserevrId);
                        retinfo.version = TrimStr(serverNodeJSON[ServerAttributes.version.ToString()]);
                        string status = TrimStr(serverNodeJSON[ServerAttributes.status.ToString()]);
                        string label = TrimStr(serverNodeJSON[ServerAttributes.label.ToString()]);
                        retinfo.status = SpellLoginServerState(status, label, ref retinfo.censorMark, ref forceToShowServer, retinfo.white_key);
                        retinfo.status_original = status;
                        retinfo.ip = TrimStr(serverNodeJSON[ServerAttributes.ip.ToString()]);
                        retinfo.port = TrimStr(serverNodeJSON[ServerAttributes.port.ToString()]);
                        string openTime = TrimStr(serverNodeJSON[ServerAttributes.open_time.ToString()]);
                        retinfo.releaseData = GetDataStrDateTimeInfoSec(openTime);
                        retinfo.openTime = openTime;
                        CheckLSIsNotBeLog(retinfo);
                        if (!forceToShowServer)
                        {
                            return null;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        LogErrorToFile(string.Format("ReadServerElementFormData (json) Exception : [{0}]", ex.ToString()));
                    }

                }

            }
            return retinfo;
        }

        private string GetInfoFromJsonClassNode(JSONNode JsonClassNode, string key)
        {
            string retStr = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(key) && JsonClassNode != null)
                {
                    retStr = JsonClassNode[key];
                }
            }
            catch (System.Exception ex)
            {
                LogErrorToFile(string.Format("Get JSONNode FAILED, NodeName[{0}] Exception : {1}", key, ex.ToString()));
            }
            return retStr;
        }

        /// <summary>
        /// 从解析的service中读取登录服务器信息
        /// </summary>
        public List<LSInfo> GetLSInfos()
        {
            List<LSInfo> retInfo = new List<LSInfo>();
            tempUserID = Singleton<LoginLogic>.Instance.loginInfo.userID;
            try
            {
                ms_fakeServerOpenTime = 1000;
                if (Singleton<LocalVersion>.Instance.developer && serverListJSON_Test != null)
                {
                    ReadServerListNode(serverListJSON_Test, retInfo);
                }
                if (serverListJSON != null)
                {
                    ///  写死Jsn格式　！！
                    ReadServerListNode(serverListJSON, retInfo);
                }
                else
                {
                    LogWarningToFile("Server List Is NULL!!!");
                }
            }
            catch (System.Exception ex)
            {
                LogErrorToFile(string.Format("Read LoginServer Info FAILED : Exception[{0}]", ex.ToString()));
            }
            finally
            {
                if (retInfo == null || retInfo.Count == 0)
                {
                    LogErrorToFile("Server List Is NULL!!!");
                }
            }

            return retInfo;
        }

        static int ms_fakeServerOpenTime = 1000;
        private static string tempUserID = string.Empty;
        private static string _globalWhiteKey = string.Empty;

        private void ReadServerListNode(JSONNode serverListJSON, List<LSInfo> retInfo)
        {
            JSONNode nameErrCodeNode = serverListJSON[serverListNoodNameErrorCode];
            if (nameErrCodeNode != null)
            {
                if (nameErrCodeNode.Value != gameServerListErrorCode_Succ)
                {
                    return;
                }
            }
            _globalWhiteKey = string.Empty;
            JSONNode whiteKeynode = serverListJSON[serverListWhiteKeyNodeJson];
            if (whiteKeynode != null)
            {
                _globalWhiteKey = whiteKeynode.Value;
                if (!string.IsNullOrEmpty(_globalWhiteKey))
                {
                    LogToFile(string.Format("Global white_key[{0}]", _globalWhiteKey));
                    _globalWhiteKey = _globalWhiteKey.Replace(";", ",");
                }
            }

            //读取 “data”节点
            JSONNode rootDataNode = serverListJSON[serverListNoodNameJsonRoot];
            if (rootDataNode != null)
            {
                //读取“list”节点
                JSONNode jsonSvrList = rootDataNode[serverListNoodNameJson];
                if (jsonSvrList != null)
                {
                    for (int i = 0; i < jsonSvrList.Count; ++i)
                    {
                        var lsInfo = ReadServerElementFormData(jsonSvrList[i]);
                        if (lsInfo != null)
                        {
                            retInfo.Add(lsInfo);
                        }
                    }
                }
            }
        }

        public string ReadAnnouncementNoticeInfo()
        {
            if (serverListJSON != null)
            {
                JSONNode anNode = serverListJSON[serverListAnnouncementJson];
                if (anNode != null)
                {
                    string val = anNode[LoginAnnouncement.content.ToString()];
                    if (!string.IsNullOrEmpty(val))
                    {
                        return val;
                    }
                }
            }
            return string.Empty;
        }

        private static void LogToFile(string msg)
        {
            Common.ULogFile.sharedInstance.LogEx(Common.ULogFolderEnum.RunningLog, string.Format("LoginModule.{0}", msg));
        }

        private static void LogWarningToFile(string msg)
        {
            Common.ULogFile.sharedInstance.LogWarningEx(Common.ULogFolderEnum.RunningLog, string.Format("LoginModule.{0}", msg));
        }

        private static void LogErrorToFile(string msg)
        {
            Common.ULogFile.sharedInstance.LogErrorEx(Common.ULogFolderEnum.RunningLog, string.Format("LoginModule.{0}", msg));
        }

        private static string SpellLoginServerState(string states, string labels, ref bool setSpecialMark, ref bool forceToShowServer, string whiteKey = null)
        {
            string retLSInfo = string.Empty;

            if (string.IsNullOrEmpty(states))
            {
                return retLSInfo;
            }

            string[] ss = states.Split(',');
            if (ss != null)
            {
                foreach (var item in ss)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        if (item.Trim().ToLower() == LSInfoLabelEnums.censor.ToString())
                        {
                            setSpecialMark = true;
                            break;
                        }
                    }
                }
                for (int i = 0, len = ss.Length; i < len; ++i)
                {
                    string val = ss[i];
                    if (!string.IsNullOrEmpty(val))
                    {
                        if (val == LSInfoStateEnums.open.ToString())
                        {
                            retLSInfo += 0.ToString();
                            retLSInfo += ",";
                            retLSInfo += SpellLoginServerLabel(labels);
                            forceToShowServer = true;
                            continue;
                        }
                        if (val == LSInfoStateEnums.close.ToString())
                        {
                            retLSInfo += 5.ToString();
                            forceToShowServer = false;
                            continue;
                        }
                        if (val == LSInfoStateEnums.hide.ToString())
                        {
                            if (!string.IsNullOrEmpty(whiteKey))
                            {
                                //是否在测试白名单里面
                                if (CheckWhiteKey(whiteKey, out forceToShowServer))
                                {
                                    retLSInfo += 4.ToString();
                                    retLSInfo += ",";
                                    retLSInfo += SpellLoginServerLabel(labels);
                                    forceToShowServer = true;
                                }
                                else
                                {
                                    retLSInfo += 5.ToString();
                                    forceToShowServer = false;
                                }
                            }
                            else
                            {
                                retLSInfo += 5.ToString();
                                forceToShowServer = false;
                            }

                            continue;
                        }
                        if (val == LSInfoStateEnums.debug.ToString())
                        {
                            retLSInfo += 3.ToString();
                            retLSInfo += ",";
                            retLSInfo += SpellLoginServerLabel(labels);
                            forceToShowServer = true;
                            continue;
                        }
                    }
                }
            }
            return retLSInfo;
        }



        private static string SpellLoginServerLabel(string labels)
        {
            string retlabelsStr = string.Empty;

            if (string.IsNullOrEmpty(labels))
            {
                return retlabelsStr;
            }

            string[] newls = labels.Split(',');
            if (newls != null)
            {
                for (int i = 0, len = newls.Length; i < len; i++)
                {
                    string j = newls[i];
                    if (!string.IsNullOrEmpty(j))
                    {
                        if (j.Trim().ToLower() == "new")
                        {
                            retlabelsStr += 6.ToString();
                            retlabelsStr += ",";
                        }
                        if (j.Trim().ToLower() == LSInfoLabelEnums.full.ToString())
                        {
                            retlabelsStr += 2.ToString();
                            retlabelsStr += ",";
                        }
                        if (j.Trim().ToLower() == LSInfoLabelEnums.hot.ToString())
                        {
                            retlabelsStr += 1.ToString();
                            retlabelsStr += ",";
                        }
                        if (j.Trim().ToLower() == LSInfoLabelEnums.recommend.ToString())
                        {
                            retlabelsStr += 7.ToString();
                            retlabelsStr += ",";
                        }
                    }
                }
            }
            return retlabelsStr;
        }

        /// <summary>
        /// 内部测试玩家的特权判断
        /// </summary>
        public static bool CheckWhiteKey(string keys, out bool forceToShowServer)
        {
            bool isOk = true;
            forceToShowServer = false;
            if (!string.IsNullOrEmpty(keys))
            {

                var wlKeys = keys.Split(',');
                if (wlKeys != null && wlKeys.Length > 0)
                {
                    string currUserID = tempUserID;
                    if (!string.IsNullOrEmpty(currUserID))
                    {
                        for (int i = 0, istop = wlKeys.Length; i < istop; ++i)
                        {
                            var key = wlKeys[i];
                            if (!string.IsNullOrEmpty(key))
                            {
                                if (key != currUserID)
                                {
                                    isOk = false;
                                }
                                else
                                {
                                    isOk = true;
                                    forceToShowServer = true;
                                    LogToFile("This is a White_Key PLayer, force show this server : UserID == " + currUserID);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        isOk = false;
                    }
                }
            }
            return isOk;
        }

        public static long GetDataStrDateTimeInfoSec(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                System.DateTime t = new System.DateTime(100);
                if (System.DateTime.TryParse(data, out t))
                {
                    long zeroTicksInSec = (t.Ticks) / 10000 / 1000;
                    return zeroTicksInSec;
                }
            }
            return ms_fakeServerOpenTime--;
        }

        private static string TrimStr(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                return str.Trim();
            }
            return string.Empty;
        }




    }

    public static string getClientId_PC
    {
        get {
            return _getClientId_PC;
        }
    }

    /// <summary>
    /// Pc版（只在同一台电脑存储日志，暂作为开发）
    /// </summary>
    public static string gameServerListURL_PC
    {
        get
        {
            LogToFile(string.Format("gameServerListURL_PC is : [{0}]",_gameServerListURL_PC));
            return _gameServerListURL_PC;
        }
    }

    public SimpleJSON.JSONNode SDKEveData
    {
        get
        {
            string jsonStr = string.Empty;
            try
            {
                jsonStr = PlatformInterface.GetEveData();
                LogToFile("PlatformInterface.GetEveData : " + jsonStr);
            }
            catch(System.Exception e)
            {
                LogErrorToFile(string.Format("Get (EveData) From SDK FAILED, Exception : [{0}]", e.ToString()));
            }
            try
            {
                if (!string.IsNullOrEmpty(jsonStr))
                {
                    JSONNode jsonNode = JSON.Parse(jsonStr);
                    if (jsonNode != null)
                        return jsonNode;
                }
            }
            catch(System.Exception e)
            {
                LogErrorToFile(string.Format("Get (EveData) From SDK FAILED, Json data error [{0}]", e.ToString()));
            }
            return null;
        }
    }

    public GameLauncher() : base()
    {
        if (serverListLauncher == null)
        {
            serverListLauncher = new ServerListLauncher();
        }
    }

    public static string getClientId()
    {
        return PlatformInterface.GetClientId();
    }

    public ServerListLauncher serverListLauncher;



    public override void Uninitialize()
    {
    }

    public static void LogToFile(string msg)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            Common.ULogFile.sharedInstance.LogEx(Common.ULogFolderEnum.RunningLog, string.Format("GameLauncher. {0}", msg));
        }
    }

    public static void LogWarningToFile(string msg)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            Common.ULogFile.sharedInstance.LogWarningEx(Common.ULogFolderEnum.RunningLog, string.Format("GameLauncher. {0}", msg));
        }
    }

    public static void LogErrorToFile(string msg)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            Common.ULogFile.sharedInstance.LogErrorEx(Common.ULogFolderEnum.RunningLog, "GameLauncher. {0}", msg);
        }
    }
}

public class ServerInfo
{
    public int id;
    public string serverid { get { return id.ToString(); } }
    public string version;
    public string name;
    public List<TServerLabel> labaels;
    public TServerState status;
    public string ip;
    public int port;
    public List<string> white_key = null;
    public string openTime;
    public long releaseData;
    public bool censorMark;

    public string displayName
    {
        get
        {
            string val = Cfgserverstrings.ParseNotice(name);
            int pos = val.IndexOf('_');
            if (pos >= 0)
            {
                return val.Substring(pos + 1);
            }
            return val;
        }
    }

    public GameLauncher.ServerListLauncher.LSInfo lsInfo
    {
        get
        {
            var info = new GameLauncher.ServerListLauncher.LSInfo()
            {
                ip = ip,
                port = port.ToString(),
                name = name,
                openTime = openTime,
                serverid = serverid.ToString(),
                status = status.ToString(),
                version = version,
                white_key = white_key != null ? string.Join(",", white_key.ToArray()) : string.Empty,
                releaseData = releaseData,
                censorMark = censorMark
            };
            return info;
        }
    }

    public static bool CompareTo(ServerInfo l, ServerInfo r)
    {
        if (l != null && r != null)
        {
            if (l.serverid == r.serverid &&
                l.version == r.version &&
                l.name == r.name &&
                l.status == r.status &&
                l.ip == r.ip &&
                l.port == r.port &&
                SameWhiteKeys(l.white_key, r.white_key)
                )
            {
                return true;
            }
        }
        return false;
    }

    private static bool SameWhiteKeys(List<string> a, List<string> b)
    {
        if (a == b)
            return true;
        if (a == null || b == null || a.Count != b.Count)
            return false;
        for (int i = 0; i < a.Count; i++)
        {
            if (a[i] != b[i])
                return false;
        }
        return true;
    }

    public bool CheckLable(TServerLabel label)
    {
        if (labaels == null || labaels.Count == 0)
            return false;
        for (int i = 0; i < labaels.Count; i++)
        {
            if (labaels[i] == label)
                return true;
        }
        return false;
    }
}

public class LoginServerRecord
{
	public int m_serverid;
	
	public ulong m_latestRoleID;
	public int m_latestRoleLevel;
	public int m_latestRoleRace;
	public int m_latestRoleSex;
	public int m_latestRoleCarrer;
	public int m_latestRoleHead;	
	public List<ulong> m_rolesID = new List<ulong>();
	
	public static string ToString(LoginServerRecord rd)
	{
		string serialized = "";
		if (rd != null && rd.m_serverid != 0)
		{
			serialized += rd.m_serverid + "&";
			serialized += rd.m_latestRoleID + "&";
			serialized += rd.m_latestRoleLevel + "&";
			serialized += rd.m_latestRoleRace + "&";
			serialized += rd.m_latestRoleSex + "&";
			serialized += rd.m_latestRoleCarrer + "&";
			serialized += rd.m_latestRoleHead + "&";
			serialized += rd.m_rolesID.Count.ToString() + "&";
			for (int i = 0; i < rd.m_rolesID.Count; i++)
			{
				serialized += rd.m_rolesID[i] + "&";
			}
		}		
		return serialized;
	}
	
	public static LoginServerRecord FromString(string str)
	{
		LoginServerRecord rd = null;
		if (!string.IsNullOrEmpty(str))
		{
			string[] s = str.Split(new char[]{'&'}, StringSplitOptions.RemoveEmptyEntries);
			if (s.Length >= 8)
			{
				rd = new LoginServerRecord();
				
				int.TryParse(s[0], out rd.m_serverid);
				
				ulong.TryParse(s[1], out rd.m_latestRoleID);
				int.TryParse(s[2], out rd.m_latestRoleLevel);
				int.TryParse(s[3], out rd.m_latestRoleRace);
				int.TryParse(s[4], out rd.m_latestRoleSex);
				int.TryParse(s[5], out rd.m_latestRoleCarrer);
				int.TryParse(s[6], out rd.m_latestRoleHead);
				
				int roleCount = 0;
				int.TryParse(s[7], out roleCount);
				roleCount += 8;
				
				for (int i = 8; i < roleCount; i++)
				{
					if (i < s.Length)
					{
						ulong roleID = 0;
						if (ulong.TryParse(s[i], out roleID))
						{
							rd.m_rolesID.Add(roleID);
						}
					}
				}
			}
		}
		return rd;
	}
}
