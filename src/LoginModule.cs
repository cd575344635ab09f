/*
 * Provides a base for login-flow modules together with static HTTP and threading helpers. The HTTP
 * helpers build POST or GET requests with fixed headers and either return the response
 * synchronously or hand the response body string to a callback, logging any exception and
 * returning null. InitModule enables the main and UI cameras, stores the game scene, clears the
 * stop-login box and closes every scene except the mask panel; UnLoadModule closes them again.
 * Other static helpers check server state, show a blocking message box that disconnects and
 * returns to the start, and chain the login scene animation.
 */
using Common.ResourceManager;
using Common.GameManager;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Common;
using Object = UnityEngine.Object;
public class LoginModule
{
    public delegate void WWWDelegate(WWW www);

    public static class HttpWebResponseUtility
    {
        /// <summary>
        /// Shared by CreateInfo and the cached delegate: CreateInfo sets them and the delegate
        /// appends to them during the ForEach.
        /// </summary>
        private static StringBuilder sb;
        private static int indexer = 0;

        private static Action<string, string> _action_CombinePostInfo = null;

        /// <summary>
        /// Passed as the async state of BeginGetResponse so the completion callback can recover
        /// both the request and the body handler.
        /// </summary>
        public class WrapedData
        {
            public HttpWebRequest request;
            public Action<string> func;
        }

        /// <summary>
        /// Called from the asynchronous completion of BeginGetResponse, so tmp.func may run off
        /// Unity's main thread.
        /// </summary>
        public static void AsyncFunc_Default(IAsyncResult ar)
        {
            if (ar != null)
            {
                var tmp = (WrapedData)ar.AsyncState;
                if (tmp != null && tmp.request != null)
                {
                    var request = tmp.request;
                    // EndGetResponse throws on HTTP or network errors; this callback catches and
                    // logs it.
                    try
                    {
                    using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar))
                    {
                        // With no handler the body is never read and the response is just
                        // disposed.
                        if (tmp.func != null)
                        {
                            using (StreamReader readerStream = new StreamReader(response.GetResponseStream()))
                            {
                                string readData = readerStream.ReadToEnd();
                                tmp.func(readData);
                            }
                        }
                        response.Close();
                    }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning("Http async no response : " + ex);
                    }
                }
            }
        }

        public static void CustomerDefaultFunc_Async(string obj)
        {
            if (obj != null)
            {
                Debug.LogWarning("HttpResponse OBJ " + obj.ToString());
            }
        }

        /// <summary>
        /// Returns null when the URL is empty or there are no parameters, on any exception, and
        /// always in async mode, where the body reaches customerFunc instead. In sync mode the
        /// caller owns the returned response and must dispose it.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url,
            CommonHelper.ContainerUtils.DictionaryOptimised_NormalType<string, string> parameters, int? timeout,
            string userAgent, Encoding requestEncoding,
            CookieCollection cookies,
            bool useAsync = false, AsyncCallback ar = null, Action<string> customerFunc = null)
        {
            if (string.IsNullOrEmpty(url) || parameters == null || parameters.Count == 0)
            {
                return null;
            }

            try
            {
                if (requestEncoding == null)
                {
                    requestEncoding = Encoding.UTF8;
                }

                HttpWebRequest request = null;

                request = (HttpWebRequest)WebRequest.Create(url);

                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // These defaults are overridden below by a non-empty userAgent and by timeout,
                // which is in milliseconds.
                request.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:19.0) Gecko/20100101 Firefox/19.0";
                request.Timeout = 10000;
                request.Headers[HttpRequestHeader.CacheControl] = "no-cache";
                request.Headers[HttpRequestHeader.Pragma] = "no-cache";
                if (!string.IsNullOrEmpty(userAgent))
                {
                    request.UserAgent = userAgent;
                }

                if (timeout.HasValue)
                {
                    request.Timeout = timeout.Value;
                }

                // Each request uses HTTP/1.0 without keep-alive, redirects or a proxy, so every
                // call opens a fresh direct connection.
                request.KeepAlive = false;
                request.ProtocolVersion = HttpVersion.Version10;
                request.AllowAutoRedirect = false;
                request.Proxy = null;
	            // Skips the 100-Continue handshake, so the form body is sent without waiting for
	            // the server's interim reply.
	            request.ServicePoint.Expect100Continue = false;
	            // Process-wide setting, reapplied on every call; it affects all connections opened
	            // afterwards, not only this request.
	            ServicePointManager.DefaultConnectionLimit = 20;

                if (cookies != null)
                {
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(cookies);
                }

                //发送POST数据  
                if (parameters != null && parameters.Count > 0)
                {
                    // Example: parameters a=1 and b="x y" produce the body a=1&b=x%20y.
                    string info = CreateInfo(parameters);
                    byte[] data = requestEncoding.GetBytes(info.ToString());

                    // Opening the request stream is where connection failures usually surface, and
                    // they are caught and logged below.
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }

                if (!useAsync)
                {
                    return request.GetResponse() as HttpWebResponse;
                }
                else
                {
                    var item = new WrapedData();
                    item.request = request;
                    item.func = customerFunc ?? CustomerDefaultFunc_Async;
                    // A custom ar replaces AsyncFunc_Default and must itself read WrapedData from
                    // AsyncState and end the response.
                    request.BeginGetResponse(ar ?? AsyncFunc_Default, item);
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("Http Post no response : " + ex);
            }

            return null;
        }

        /// <summary>
        /// Builds "k1=v1&amp;k2=v2" in iteration order, with keys and values URL-encoded. The
        /// static builder and counter are shared, so concurrent calls can mix their output.
        /// </summary>
        public static string CreateInfo(CommonHelper.ContainerUtils.DictionaryOptimised_NormalType<string, string> paramStr)
        {
            if (paramStr != null)
            {
                sb = StringUtils.newStringBuilder;
                // Reset so the first pair gets no leading ampersand.
                indexer = 0;
                paramStr.ForEach(action_CombinePostInfo);

                return sb.ToString();
            }

            return string.Empty;
        }

        private static Action<string, string> action_CombinePostInfo
        {
            get
            {
                // Created once and reused; it reads the static sb and indexer, so it writes into
                // whatever builder CreateInfo most recently assigned. Null keys or values become
                // empty strings before escaping.
                _action_CombinePostInfo = _action_CombinePostInfo ?? new Action<string, string>((key, value) =>
                {
                    if (indexer > 0)
                    {
                        sb.AppendFormat("&{0}={1}", Uri.EscapeDataString(key ?? string.Empty), Uri.EscapeDataString(value ?? string.Empty));
                    }
                    else
                    {
                        sb.AppendFormat("{0}={1}", Uri.EscapeDataString(key ?? string.Empty), Uri.EscapeDataString(value ?? string.Empty));
                    }

                    indexer++;
                });
                return _action_CombinePostInfo;
            }
        }

        /// <summary>
        /// Sends no body, so any query must already be in url. Unlike the POST helper it leaves
        /// keep-alive, protocol version, redirects and proxy at HttpWebRequest's defaults.
        /// </summary>
        public static HttpWebResponse CreateGetHttpResponse(string url,
            int? timeout,
            string userAgent,
            CookieCollection cookies,
            bool useAsync = false, AsyncCallback ar = null, Action<string> customerFunc = null)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    return null;
                }

                // A URL scheme that does not give an HttpWebRequest yields null here, and the next
                // line throws, which the catch below logs.
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

                request.Method = "GET";
                request.ContentType = "application/x-www-form-urlencoded";
                request.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:19.0) Gecko/20100101 Firefox/19.0";
                request.Timeout = 10000;
                request.Headers[HttpRequestHeader.CacheControl] = "no-cache";
                request.Headers[HttpRequestHeader.Pragma] = "no-cache";

                if (!string.IsNullOrEmpty(userAgent))
                {
                    request.UserAgent = userAgent;
                }

                if (timeout.HasValue)
                {
                    request.Timeout = timeout.Value;
                }

                if (cookies != null)
                {
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(cookies);
                }

                if (!useAsync)
                {
                    return request.GetResponse() as HttpWebResponse;
                }

                var item = new WrapedData();
                item.request = request;
                item.func = customerFunc ?? CustomerDefaultFunc_Async;
                request.BeginGetResponse(ar ?? AsyncFunc_Default, item);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("Http Get no response : " + ex);
            }

            return null;
        }
    }

 /// <summary>
    /// 线程函数，在后台启动线程
    /// </summary>
    public static void StartThread(System.Action instantFunc)
    {
        if (instantFunc != null)
        {
            Thread thread = null;
            thread = new Thread(delegate()
            {
                if (instantFunc != null)
                {
                    instantFunc();
                }
                ;
            });
            if (thread != null)
            {
                thread.Start();
            }
        }
    }

    #region 类成员变量
    /// <summary>
    /// 主角色像机
    /// </summary>
    protected GameObject m_mainCamera;

    /// <summary>
    /// UI相机
    /// </summary>
    protected Camera m_uiCamer;

    /// <summary>
    /// 游戏场景实例
    /// </summary>
    protected IGameScene m_gameScene;

    /// <summary>
    /// 游戏场景实例
    /// </summary>
    public IGameScene gameScene
    {
        get { return m_gameScene; }
        set
        {
            m_gameScene = value;
        }
    }
    #endregion

    #region 类成员方法
    /// <summary>
    /// 初始化功能点，设置相机渲染模式
    /// </summary>
    /// <param name="gamescene">游戏场景实例</param>
    /// <param name="arg">交互参数</param>
    public virtual void InitModule(IGameScene gamescene, object arg)
    {
        // Main Camera
        if (m_mainCamera == null)
        {
            // Found by name only while the field is still null, so later calls reuse the cached
            // object.
            m_mainCamera = GameObject.Find("Main Camera");
        }
        if (m_mainCamera != null)
        {
            NGUITools.SetActive(m_mainCamera, true);
        }

        // Root Camera
        if (m_uiCamer == null)
        {
            m_uiCamer = UIManager.Instance.camera;
        }
        if (m_uiCamer != null)
        {
            m_uiCamer.enabled = true;
            // Clearing only depth keeps whatever the main camera rendered visible beneath the UI.
            m_uiCamer.clearFlags = CameraClearFlags.Depth;
            m_uiCamer.backgroundColor = Color.black;
        }

        var topUiCamera = UIManager.Instance.CameraUITop;
        if (topUiCamera != null)
        {
            topUiCamera.enabled = true;
        }

        m_gameScene = gamescene;



        // Runs after the cameras and scene are set up, so the login module starts with no leftover
        // stop box and only the mask panel open.
        LoginLogic.ClearStopLoginStepBox();
        CloseMaskPanel();
    }

    /// <summary>
    /// 释放功能点资源
    /// </summary>
    public virtual void UnLoadModule()
    {
        CloseMaskPanel();
    }

    /// <summary>
    /// Per-frame hook that does nothing here; deltaTime is whatever the caller passes.
    /// </summary>
    public virtual void OnUpdateModule(float deltaTime)
    {
    }

    /// <summary>
    /// Returns false only for the forbid-login, closed and SpecCanVisable states; any other value,
    /// including one outside the enum, counts as accessible.
    /// </summary>
    public static bool GSAccessible(sbyte state)
    {
        bool ret = true;
        switch ((GameServer_State)state)
        {
            case GameServer_State.GameServer_State_ForbidLogin:
            case GameServer_State.GameServer_State_Closed:
            case GameServer_State.GameServer_State_SpecCanVisable:
        	{
	        	ret = false;
	        	break;
	       	}
        }
        return ret;
    }

    

    /// <summary>
    /// 停留在切换阶段的消息提示框
    /// </summary>
    /// <param name="btnStr"></param>
    /// <param name="messageStr"></param>
    public static void StopStepTipsMsgBox(string btnStr, string messageStr)
    {
        // 中断网络连接
        LoginLogic.DoNetDisconnect();

        // The disconnect above happens before the box is shown; the single button only returns to
        // the start of the game.
        var finalButtons = new ButtonInformation();
        finalButtons.buttonName = btnStr;
        finalButtons.buttonFunc = null;
        finalButtons.buttonDelegate = (_go) =>
        {
            LoginLogic.QuitToStartGame(null, true, true);
        };
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, messageStr, finalButtons, null, 0, MsgPriority.Low, true, true);

    }

    /// <summary>
    /// 使录入动画，前奏结束自动跳转底面动画
    /// </summary>
    protected static void AutoCrossFadeMainSceneAnime()
    {
        // 交错动画
        GameObject go = GameObject.Find("SceneRoot");
        // Without a SceneRoot object, or its denglu_longche child or Animation, nothing happens.
        if (go == null)
        {
            return;
        }
        Transform SceneRootTM = go.transform;
        Transform trans = SceneRootTM.Find("denglu_longche");
        if (trans != null)
        {
            Animation anim = trans.GetComponent(typeof(Animation)) as Animation;
            if (anim != null)
            {
                // Animation01 starts only when nothing is playing; Animation02 is then queued to
                // cross-fade in after whatever clip is current finishes.
                if (!anim.isPlaying)
                {
                    anim.Play("Animation01");
                }
                anim.CrossFadeQueued("Animation02");
            }
        }
    }

    /// <summary>
    /// 关闭除遮罩面板以外所有打开的scene面板
    /// </summary>
    protected void CloseMaskPanel()
    {
        // The panel type to keep comes from LoginLogic, and every other open scene is closed.
        var except = LoginLogic.SelectMaskPanel();
        UIManager.Instance.CloseAllSceneButTypeOf(except);
    }
    #endregion
}
