/*
 * Shows a notice panel with a swipeable picture page, an activity page with reward items, an
 * update-notes page and an about-game page, and decides per role whether the panel may open on its
 * own. On resource load it subscribes to setting changes and asks the platform for the activity
 * message; OnStart then binds UI nodes, sends one server request for activity notices and one for
 * new content, and writes localized titles. Server replies come back through OnXmlNoticeResponse,
 * are stored in the GameNoticeData singleton and then rendered. A role's choice to skip
 * auto-opening for the day is kept in PlayerPrefs through a shared static dictionary, written when
 * the panel is destroyed.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Common.CommonHelper;
using static Common.CommonHelper.ContainerUtils;
using Locale;
using Network.Messages;
using Network;
using SimpleJSON;
using PelnoTra;
using Engine;
using Engine.Utility;
using GCGame;
using Utility.HighPerformanceTimer;
using GCGame.Table;
using GCGame.Table.PetTableData;
using UICommon;
using Module.UIExtension.UIDragItemToObj;
using Database;
using UnityLoader;


/// <summary>
/// The UI lifecycle matters here: OnUIResLoaded sets tempTran, which InitPanelObj relies on when
/// OnStart runs, and OnPreDestroy undoes subscriptions and releases textures.
/// </summary>
public class NoticePanel : UIScene
{

    /// <summary>
    /// PlayerPrefs key whose value is a list of "roleid_date;" entries written by SaveSetting and
    /// read by LoadSetting.
    /// </summary>
    const string KeyOfNoticePushSetting = "key_of_notice_push_setting";

    /// <summary>
    /// Role id to the day auto-opening was turned off; shared by all panel instances and filled on
    /// first use by LoadSetting.
    /// </summary>
    static Dictionary<string, DateTime> s_disableDay = null;

    /// <summary>
    /// Rebuilds the static dictionary from PlayerPrefs, dropping entries whose day has passed so
    /// only today's opt-outs stay in memory.
    /// </summary>
    protected static void LoadSetting()
    {
        if(s_disableDay == null)
        {
            s_disableDay = new Dictionary<string, DateTime>();
        }

        // Clearing first lets a repeat call reload from storage instead of hitting duplicate-key
        // errors on Add.
        s_disableDay.Clear();

        var now = DateTime.Now;
        var res = PlayerPrefs.GetString(KeyOfNoticePushSetting, "");
        // An empty stored value splits into one empty string, which has one part and is skipped by
        // the length check below.
        foreach(var line in res.Split(';'))
        {
            // Each entry must split into exactly two parts on '_', so an entry whose role id or
            // date text holds another underscore is skipped.
            var parts = line.Split('_');
            if(parts.Length != 2) continue;

            var roleid = parts[0];

            DateTime date = DateTime.Parse(parts[1]);

            // An entry counts as overdue when the current year, month or day number is greater
            // than the stored one; a date stored today gives false for all three and is kept.
            var overdue = now.Year > date.Year || now.Month > date.Month || now.Day > date.Day;

            if(roleid.Length > 0 && !overdue)
            {
                // Add throws on a repeated role id, so the stored string is expected to hold each
                // role once, which SaveSetting keeps by writing from the dictionary.
                s_disableDay.Add(roleid, date);
            }
        }
    }

    /// <summary>
    /// Serializes the whole dictionary back to PlayerPrefs, using the DateTime's default string
    /// form so DateTime.Parse in LoadSetting can read it back; does nothing if the dictionary was
    /// never created.
    /// </summary>
    protected static void SaveSetting()
    {
        if(s_disableDay != null)
        {
            var res = "";
            foreach(var kv in s_disableDay)
            {
                res += kv.Key + "_" + kv.Value + ";";
            }

            PlayerPrefs.SetString(KeyOfNoticePushSetting, res);
        }
    }

    /// <summary>
    /// Records that the role chose not to see the panel again today, replacing any older date, and
    /// saves at once.
    /// </summary>
    protected static void DisableAutoOpen(string roleid)
    {
        if(s_disableDay == null)
        {
            LoadSetting();
        }

        // Removing first lets Add below act as an overwrite for a role that already has an entry.
        if(s_disableDay.ContainsKey(roleid))
        {
            s_disableDay.Remove(roleid);
        }

        var now = DateTime.Now;
        s_disableDay.Add(roleid, now);

        SaveSetting();
    }

    /// <summary>
    /// Returns true when the role has no opt-out entry or its entry is from an earlier day; returns
    /// false while the opt-out date is still today.
    /// </summary>
    public static bool CanAutoOpen(string roleid)
    {
        if(s_disableDay == null)
        {
            LoadSetting();
        }

        DateTime date;
        if(s_disableDay.TryGetValue(roleid, out date))
        {
            var now = DateTime.Now;
            var overdue = now.Year > date.Year || now.Month > date.Month || now.Day > date.Day;
            if(overdue)
            {
                // The stale entry is only dropped from memory here; the stored string changes on
                // the next SaveSetting call.
                s_disableDay.Remove(roleid);
            }

            return overdue;
        }

        return true;
    }

    #region 属性

    /// <summary>
    /// Server notice replies cached by type in the GameNoticeData singleton, read for request signs
    /// and activity data.
    /// </summary>
    private Dictionary<byte, GS2U_XmlNoticeResponse> gameNoticeLists_GS
    {
        get
        {
            return Singleton<GameNoticeData>.Instance.noticeLists_GS;
        }
    }

    #endregion


    #region 客户端配置参数
    public enum TypeNotice
    {
        Texture = 0,
        Event = 1,
        Message = 2
    }

    /// <summary>
    /// Page toggles recolored by UpdateToggleLblColor; selected labels get selectColor, others
    /// normalColor.
    /// </summary>
    private List<UIToggle> toggles = new List<UIToggle>();
    private Color selectColor = new Color((255f / 255f), (237f / 255f), (189f / 255f));
    private Color normalColor = new Color((124f / 255f), (82f / 255f), (36f / 255f));
    private Transform tempTran;

    private GameObject m_textureNoticeNode;
    private GameObject m_eventNoticeNode;
    private GameObject m_aboutGameNode;
    private GameObject m_newGamePlayNode;
    private GameObject m_newSubstanceNode;
    [SerializeField]
    private UIGrid m_texturePage;
    [SerializeField]
    private GameObject m_noNotice;
    [SerializeField]
    private UITexture m_noticeTexture;
    /// <summary>
    /// Index into the login picture list of the picture now shown; changed by horizontal drags on
    /// the notice texture.
    /// </summary>
    Int32 m_curShowTextureSite = 0;
    /// <summary>
    /// The single runtime-created picture texture; replaced textures are destroyed in _LoadTexture
    /// and the last one in OnPreDestroy.
    /// </summary>
    Texture2D m_loadedPicTexture = null;


    #region 活动页面
    GameObject m_eventNoticeFrameExtend = null;
    UIScrollView m_eventNoticeDragPanelScrollView = null;
    UIScrollView m_eventContentLabelScrollView = null;
    UILabel m_eventContentLabel = null;
    #endregion 活动页面

    #region 更新公告
    UIScrollView m_updateGameLabelScrollView = null;
    UILabel m_updateGameLabel = null;
    #endregion 更新公告

    #region 关于游戏 页面
    Transform m_aboutGameSocialLabelTrans = null;
    UIScrollView m_aboutGameLabelScrollView = null;
    UILabel m_aboutGameLabel = null;
    GameObject m_activationCode = null;                         //激活码输入界面 入口
    GameObject m_feedBack = null;                               //反馈界面 入口
    //社交功能
    GameObject m_FBFun_Btn = null;                      //FaceBook功能  入口
    //TW
    GameObject m_Office_Btn_TW = null;                  //取得最新消息(官方Facebook)入口
    GameObject m_BAHA_Btn_TW = null;                    //讨论游戏疑问(巴哈姆特)入口
    GameObject m_feedBack_TW = null;                    //反馈功能入口
    GameObject m_activationCode_TW = null;              //激活码入口
    GameObject m_gameCenter_TW = null;                  //游戏中心入口
    //XIAOMI
    GameObject m_FaceBook_Btn_XMT = null;               //FaceBook入口
    GameObject m_Community_Btn_XMT = null;              //社区入口
    GameObject m_FaceBook_Share_Btn_XMT = null;         //FaceBook分享入口
    GameObject m_FaceBook_Invitation_Btn_XMT = null;    //好友邀请入口
    #endregion 关于游戏 页面

    #region 关于游戏NPC
    GameObject m_npcBG, m_npcPic1, m_npcPic2;
    UITexture m_npcBGTexture, m_npcTexture1, m_npcTexture2;

    /// <summary>
    /// UnityEngine.Random.Range with ints excludes the upper bound, so this yields 1 to 27.
    /// </summary>
    Int32 getPicNum { get { return UnityEngine.Random.Range(1, 28); } }
    static readonly String msr_picPreName = "NpcShow_";
    const string msr_aboutGameNPCPicPath = "Textures/Image_npc/";
    const string msr_npcBGTexturePath = "Textures/UI/playerback";
    static String ms_npc1 = "NpcShow_4";
    static String ms_npc2 = "NpcShow_15";
    #endregion  关于游戏喵喵

    UILabel lblAboutGame = null;

    GameObject m_closeBtn;
    GameObject m_B_closeBtn;


    public static bool showByCommand_qq = true; // pp专用， 美版AppStore审核期间暂时屏蔽关于游戏中qq群信息
    public static bool showByCommand_actCode = false; // TW版本激活码开关
    public static int autoShowLevel = 8;//玩家达到8级 自动弹出NoticePanel
    
    /// <summary>
    /// Cached grid positions for rewards, grown on demand by GetRewardsGridPosByIndex.
    /// </summary>
    private List<int[,]> m_eventGrid = new List<int[,]>();
    private List<int[,]> m_rewardsGrid = new List<int[,]>();
    readonly int m_grid_width = 200;
    readonly int m_grid_height = 80;
    /// <summary>
    /// Horizontal spacing between reward slots; with start x of -185, slot i sits at x = -185 + 100
    /// * i.
    /// </summary>
    readonly int m_rewardsGrid_width = 100;
    static UnityEngine.Vector2 ms_eventScrollOffset = new UnityEngine.Vector2(0f, -5f);
    static UnityEngine.Vector2 ms_newStubScrollOffset = new UnityEngine.Vector2(0f, -60f);
    static UnityEngine.Vector2 ms_aboutGameScrollOffset = new UnityEngine.Vector2(-225f, -5f);
    readonly int[,] m_grid_startPos = new int[1, 2] { { -335, 180 } };
    readonly int[,] m_rewardsGrid_startPos = new int[1, 2] { { -185, 0 } };
    readonly int m_grid_col = 1;
    /// <summary>
    /// Static, so the parsed activity list is shared across panel instances; ClearEventNotice
    /// empties it before each rebuild.
    /// </summary>
    private static List<EventNotice> m_eventNotices = new List<EventNotice>();

    /// <summary>
    /// One activity entry: display title, description text, and reward items grouped by item type,
    /// each group mapping item id to count.
    /// </summary>
    public class EventNotice
    {
        public string title = string.Empty;
        public string content = string.Empty;
        public Common.CommonHelper.ContainerUtils.DictionaryOptimised_NormalType<byte, DictionaryOptimised_NormalType<uint, int>> items = new Common.CommonHelper.ContainerUtils.DictionaryOptimised_NormalType<byte, DictionaryOptimised_NormalType<uint, int>>();

        public EventNotice()
        {
        }
    }

    /// <summary>
    /// JSON keys read from the server's activity and new-content payloads.
    /// </summary>
    private static readonly string msr_eventNotice_activeNode = "active_name";
    private static readonly string msr_newSubstance_descNode = "desc";
    private static readonly string msr_newSubstance_itemsNode = "items";
    private static readonly string msr_newSubstance_textNode = "text";
    private static readonly string msr_newSubstance_colorNode = "color";

    CacheDataByCommand<GameObject> m_cacheEventComponent;
    #endregion

    #region 资源
    private const string msr_tw_reportCenterSite = @"http://www.service-center.example/Service.html";
    #endregion

    #region 场景状态机
    /// <summary>
    /// Set by the Choose toggle; together with m_autoOpened it decides in OnPreDestroy whether
    /// today's auto-opening is turned off for the role.
    /// </summary>
    bool m_disableNextPush;
    bool m_autoOpened;
    #endregion

    #region 场景默认重载函数

    /// <summary>
    /// Requests the activity message only when none is cached, so reopening the panel does not ask
    /// again; OnUpdate fills the label once it arrives.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        //获取公告当前活动数据
        if(string.IsNullOrEmpty(GameNoticeData.activityNoticeMessage))
        {
            PlatformInterface.ReqNotice("activity");
        }

        if(rootTransform != null)
        {
            tempTran = rootTransform;
            // Removing before adding keeps exactly one subscription even if resources load more
            // than once.
            Game.Sig.Setting.slot_RecvSettingInfoEX -= GameEventListener;
            Game.Sig.Setting.slot_RecvSettingInfoEX += GameEventListener;
        }
    }

    /// <summary>
    /// Binding nodes must come before InitPanelFunc, which attaches click handlers to the buttons
    /// found by InitPanelObj.
    /// </summary>
    protected override void OnStart()
    {
        InitPanelObj();
        InitPanelFunc();
        InitPanelObjFont();

        Transform choose = rootTransform.FindChild("Anchor/Offset/Choose");
        if(choose != null)
        {
            // The do-not-push-again option is only offered when the panel was opened
            // automatically, since only then does OnPreDestroy act on it.
            choose.gameObject.SetActive(m_autoOpened);
            UIEventListener.Get(choose.gameObject).onClick = OnClickChoose;
        }
    }

    protected override void OnPreDestroy()
    {
        // Unsubscribing stops setting changes from reaching a destroyed panel.
        Game.Sig.Setting.slot_RecvSettingInfoEX -= GameEventListener;
        {
            if(m_npcTexture1 != null)
            {
            
                var texture = m_npcTexture1.mainTexture as Texture2D;
                TextureLoader.UnloadTexture(ref texture); // 场景销毁 释放内存
                m_npcTexture1.mainTexture = null;
            }

            if(m_npcTexture2 != null)
            {
            
                var texture = m_npcTexture2.mainTexture as Texture2D;
                TextureLoader.UnloadTexture(ref texture); // 场景销毁 释放内存
                m_npcTexture2.mainTexture = null;
            }

            if(m_npcBGTexture != null)
            {
            
                var texture = m_npcBGTexture.mainTexture as Texture2D;
                TextureLoader.UnloadTexture(ref texture); // 场景销毁 释放内存
                m_npcBGTexture.mainTexture = null;
            }
        }

        if(m_loadedPicTexture != null)
        {
            Destroy(m_loadedPicTexture);
            m_loadedPicTexture = null;
        }

        if(m_cacheEventComponent != null)
        {
            m_cacheEventComponent.Release();
            m_cacheEventComponent = null;
        }

        // Only an auto-opened panel whose player ticked the option records the opt-out, keyed by
        // the local player's numeric role id as text; without a local player nothing is stored.
        if(m_disableNextPush && m_autoOpened)
        {
            var scene = WorldState.activeScene;
            var lp = (scene == null) ? null : scene.GetLocalPlayer();
            if(lp != null)
            {
                DisableAutoOpen(lp.props.GetBaseProp<UInt64>(RolebaseAttribute.RoleID).ToString());
            }
        }
    }

    /// <summary>
    /// Countdown in seconds so the work in OnUpdate runs about once per second instead of every
    /// frame.
    /// </summary>
    private float updateDelta = 1.0f;
    public override void OnUpdate()
    {
        // Example: at 60 frames per second the delta is about 0.0167, so the body runs after
        // roughly 60 frames and the countdown resets to 1.
        updateDelta -= Time.deltaTime;
        if(updateDelta > 0.0f)
            return;
        updateDelta = 1.0f;

        if(m_updateGameLabel != null)
        {
            m_updateGameLabel.ResizeCollider();
        }

        // Copies the platform activity message into the about-game label once, when the label is
        // still empty and the message has arrived.
        if(lblAboutGame != null && string.IsNullOrEmpty(lblAboutGame.text) && !string.IsNullOrEmpty(GameNoticeData.activityNoticeMessage))
            lblAboutGame.text = GameNoticeData.activityNoticeMessage;
    }

    #endregion

    #region 初始化公告版面
    /// <summary>
    /// Finds every UI node under tempTran, hides platform-specific buttons, then builds the
    /// activity page and the picture page; tempTran must already be set by OnUIResLoaded.
    /// </summary>
    private void InitPanelObj()
    {
        m_textureNoticeNode = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/Texture_Notice");
        // These Find and GetComponent calls have no null checks, so the Texture_Notice hierarchy
        // must contain Page, Texture and Texture/NoNotice.
        m_texturePage = m_textureNoticeNode.transform.Find("Page").GetComponent<UIGrid>();
        m_noNotice = m_textureNoticeNode.transform.Find("Texture/NoNotice").gameObject;
        m_noticeTexture = m_textureNoticeNode.transform.Find("Texture").GetComponent<UITexture>();

        m_eventNoticeNode = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/Event_Notice");
        if(m_eventNoticeNode != null)
        {
            Transform eventNoticeTrans = m_eventNoticeNode.transform;
            m_eventNoticeDragPanelScrollView = UIHelps.RequireComponentInChild<UIScrollView>(eventNoticeTrans, "DragPanel");
            {
                m_eventNoticeFrameExtend = UIHelps.GetGameObject(eventNoticeTrans, "ContentPanel/Frame_Extend");
                m_eventContentLabelScrollView = UIHelps.RequireComponentInChild<UIScrollView>(eventNoticeTrans, "ContentPanel/Frame_Content/DragableLabel_Component");
                m_eventContentLabel = UIHelps.RequireComponentInChild<UILabel>(eventNoticeTrans, "ContentPanel/Frame_Content/DragableLabel_Component/Label");
            }
        }

        m_aboutGameNode = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame");
        if(m_aboutGameNode != null)
        {
            Transform aboutGameTrans = m_aboutGameNode.transform;
            m_aboutGameLabel = UIHelps.GetComponentInChild<UILabel>(aboutGameTrans, "DragableLabel_Component/Label");
            if(m_aboutGameLabel != null)
            {
                // The label is shown or hidden by the static flag, which SetShowByCommand can
                // change before or after the panel opens.
                m_aboutGameLabel.enabled = showByCommand_qq;
                if(showByCommand_qq)
                    m_aboutGameLabel.ResizeCollider();
            }

            m_aboutGameLabelScrollView = UIHelps.RequireComponentInChild<UIScrollView>(aboutGameTrans, "DragableLabel_Component");
        }

        m_newGamePlayNode = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/New_GamePlay");

        m_newSubstanceNode = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/New_Substance");
        if(m_newSubstanceNode != null)
        {
            Transform newSubstanceTrans = m_newSubstanceNode.transform;
            m_updateGameLabelScrollView = UIHelps.RequireComponentInChild<UIScrollView>(newSubstanceTrans, "DragableLabel_Component");
            m_updateGameLabel = UIHelps.GetComponentInChild<UILabel>(newSubstanceTrans, "DragableLabel_Component/Label");
        }

        m_closeBtn = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Other_Btn/Close_Button");
        m_B_closeBtn = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Other_Btn/B_Close_Button");
        m_activationCode = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/ActivationCode_Btn");
        {
            if(m_activationCode != null)
                m_activationCode.SetActive(Singleton<LocalVersion>.Instance.developer);
        }

        m_feedBack = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/FeedBack_Btn");
        {
            if(m_feedBack != null && m_feedBack != null)
            {
                m_feedBack.SetActive(false);
            }
        }

        m_npcBG = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/BG");
        m_npcBGTexture = UIHelps.GetComponentInChild<UITexture>(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/BG");
        m_npcPic1 = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/BG/Pic1");
        m_npcPic2 = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/BG/Pic2");
        m_npcTexture1 = UIHelps.GetComponentInChild<UITexture>(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/BG/Pic1");
        m_npcTexture2 = UIHelps.GetComponentInChild<UITexture>(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/BG/Pic2");
        m_aboutGameSocialLabelTrans = tempTran.FindChild("Anchor/Offset/Contents/AboutGame/DragableLabel_Component");

        m_FBFun_Btn = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/FBFun_Btn_TW");
        m_Office_Btn_TW = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/Office_Btn_TW");
        m_BAHA_Btn_TW = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/BAHA_Btn_TW");
        m_feedBack_TW = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/FeedBack_Btn_TW");
        m_activationCode_TW = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/ActivationCode_Btn_TW");
        m_gameCenter_TW = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/GameCenter_Btn_TW");

        m_FaceBook_Btn_XMT = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/FaceBook_Btn_XMT");
        m_Community_Btn_XMT = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/Community_Btn_XMT");
        m_FaceBook_Share_Btn_XMT = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/FaceBook_Share_Btn_XMT");
        m_FaceBook_Invitation_Btn_XMT = UIHelps.GetGameObject(tempTran, "Anchor/Offset/Contents/AboutGame/DragPanel/FacebookInvitation_Btn_XMT");
        // Found without null checks, so the about-game node must exist and hold this label path.
        lblAboutGame = m_aboutGameNode.transform.Find("ContentPanel/Frame/DragableLabel/Label").GetComponent<UILabel>();

        if(null != m_closeBtn)
        {
            UIEventListener.Get(m_closeBtn).onClick += ClosePanel_Click;
        }
        if(null != m_B_closeBtn)
        {
            UIEventListener.Get(m_B_closeBtn).onClick += ClosePanel_Click;
        }

        // The social and platform buttons below all start hidden; nothing in this class shows them
        // again.
        if(m_Office_Btn_TW != null)
        {
            m_Office_Btn_TW.SetActive(false);
        }
        if(m_BAHA_Btn_TW != null)
        {
            m_BAHA_Btn_TW.SetActive(false);
        }
        if(m_feedBack_TW != null)
        {
            m_feedBack_TW.SetActive(false);
        }
        if(m_activationCode_TW != null)
        {
            m_activationCode_TW.SetActive(false);
        }

        if(m_gameCenter_TW != null)
        {
            m_gameCenter_TW.SetActive(false);
        }
        if(m_FaceBook_Btn_XMT != null)
        {
            m_FaceBook_Btn_XMT.SetActive(false);
        }
        if(m_Community_Btn_XMT != null)
        {
            m_Community_Btn_XMT.SetActive(false);
        }
        if(m_FaceBook_Share_Btn_XMT != null)
        {
            m_FaceBook_Share_Btn_XMT.SetActive(false);
        }
        if(m_FaceBook_Invitation_Btn_XMT != null)
        {
            m_FaceBook_Invitation_Btn_XMT.SetActive(false);
        }

        RefreshEventNotice();
        InitPicNotice();
    }

    /// <summary>
    /// Sends the activity and new-content requests with the sign of any cached reply of that type,
    /// or an empty sign when none is cached; replies arrive in OnXmlNoticeResponse.
    /// </summary>
    void InitPanelFunc()
    {
        U2GS_XmlNoticeRequest request_event = new U2GS_XmlNoticeRequest();
        request_event.m_type = (byte)XmlConfigType.XMLCONFIGTYPE_ACTIVITY;
        request_event.m_sign = GetSignByType(request_event.m_type);
        Networker.Instance.SendMessage(request_event);

        U2GS_XmlNoticeRequest request_newSubstance = new U2GS_XmlNoticeRequest();
        request_newSubstance.m_type = (byte)XmlConfigType.XMLCONFIGTYPE_NEWSUBSTANCE;
        request_newSubstance.m_sign = GetSignByType(request_newSubstance.m_type);
        Networker.Instance.SendMessage(request_newSubstance);


        // Handlers are bound only on the buttons found by InitPanelObj, so this must run after it.
        UIHelps.SetUIEventVoidDelegate(m_feedBack, OnClick_FeedBack);
        UIHelps.SetUIEventVoidDelegate(m_activationCode, OnClick_ActivationCode);
        UIHelps.SetUIEventVoidDelegate(m_FBFun_Btn, OnClick_FBFunBtn);
    }

    void InitPanelObjFont()
    {
        WriteTitle(m_eventNoticeNode, TextManager.GetText_S(TextDef.gameNotice_eventNotice));
        WriteTitle(m_aboutGameNode, TextManager.GetText_S(TextDef.gameNotice_aboutGame));
        WriteTitle(m_newGamePlayNode, TextManager.GetText_S(TextDef.gameNotice_newGamePlay));
        WriteTitle(m_newSubstanceNode, TextManager.GetText_S(TextDef.gameNotice_newSubstance));

        WriteChildLabel(m_activationCode, TextManager.GetText_S(TextDef.notice_AboutGame_ActivationCode));
        WriteChildLabel(m_feedBack, TextManager.GetText_S(TextDef.notice_AboutGame_FeedBack));
        // Called without a null check on the transform, so the about-game DragableLabel_Component
        // must exist.
        WriteChildLabel(m_aboutGameSocialLabelTrans.gameObject, TextManager.GetText_S(TextDef.notice_AboutGame_Socialization));
        WriteChildLabel(m_FBFun_Btn, TextManager.GetText_S(TextDef.notice_AboutGame_FBFun));
        WriteChildLabel(m_Office_Btn_TW, TextManager.GetText_S(TextDef.notice_AboutGame_OfficeSite));
        WriteChildLabel(m_BAHA_Btn_TW, TextManager.GetText_S(TextDef.notice_AboutGame_BAHA));
        WriteChildLabel(m_activationCode_TW, TextManager.GetText_S(TextDef.notice_AboutGame_ActivationCode));
        WriteChildLabel(m_feedBack_TW, TextManager.GetText_S(TextDef.notice_AboutGame_FeedBack));
        WriteChildLabel(m_gameCenter_TW, TextManager.GetText_S(TextDef.notice_AboutGame_GameCenter));
    }

    private void ClosePanel_Click(GameObject go)
    {
        UIManager.Instance.CloseScene(this);
    }
    #endregion

    #region 接受服务器发送公告消息
    /// <summary>
    /// Ignores replies that arrive before the panel has loaded or after it closed, so no UI is
    /// touched on a panel not ready or gone; otherwise caches the reply and redraws the matching
    /// page.
    /// </summary>
    public void OnXmlNoticeResponse(GS2U_XmlNoticeResponse data)
    {
        if(!hasLoaded || hasClosed)
            return;

        Singleton<GameNoticeData>.Instance.SetNoticeData(data);

        if(data.m_type == (byte)XmlConfigType.XMLCONFIGTYPE_ACTIVITY)
        {
            // Clearing here and again inside InitEventNoticesList keeps the shared list from
            // keeping entries of an earlier reply.
            ClearEventNotice();
            InitEventNoticesList();
            RefreshEventNotice();
        }
        else if(data.m_type == (byte)XmlConfigType.XMLCONFIGTYPE_NEWSUBSTANCE)
        {
            if(m_updateGameLabel != null && !string.IsNullOrEmpty(data.m_content))
            {
                // The payload is JSON; only its text, after optional color handling, reaches the
                // label, and an empty result leaves the old text shown.
                string newContent = GetNewSubstanceContent(data.m_content);
                if(!string.IsNullOrEmpty(newContent))
                {
                    m_updateGameLabel.text = Cfgserverstrings.ParseNotice(newContent);
                    // Color takes 0..1 components, so each channel is divided by 255.
                    m_updateGameLabel.color = new Color(95f / 255f, 62f / 255f, 33f / 255f);
                    m_updateGameLabel.ResizeCollider();
                }
            }
        }
    }
    #endregion


    #region 过程事件
    /// <summary>
    /// Flips the opt-out flag and shows or hides the check mark to match; the flag is only acted on
    /// in OnPreDestroy.
    /// </summary>
    void OnClickChoose(GameObject go) // 下次不再推送
    {
        m_disableNextPush = !m_disableNextPush;

        var tran = rootTransform.FindChild("Anchor/Offset/Choose/Select");
        if(tran)
        {
            tran.gameObject.SetActive(this.m_disableNextPush);
        }

    }
    /// <summary>
    /// 创建活动公告list
    /// </summary>
    private void InitEventNoticesList()
    {
        // Reads the cached activity reply, a JSON array whose elements carry a title, a
        // description and an items array of item_id and item_num string pairs.
        GS2U_XmlNoticeResponse data = null;
        if(gameNoticeLists_GS.TryGetValue((byte)XmlConfigType.XMLCONFIGTYPE_ACTIVITY, out data))
        {
            ClearEventNotice();

            if(data != null)
            {
                string contentStr = data.m_content;
                if(!string.IsNullOrEmpty(contentStr))
                {
                    JSONNode itemsJSONNode = JSON.Parse(contentStr);
                    if(itemsJSONNode != null)
                    {
                        JSONNode newItemTemp = null;
                        for(int i = 0; i < itemsJSONNode.Count; i++)
                        {
                            newItemTemp = itemsJSONNode[i];
                            if(newItemTemp != null)
                            {
                                EventNotice newEventItem = new EventNotice();
                                newEventItem.title = Cfgserverstrings.ParseNotice((string)newItemTemp[msr_eventNotice_activeNode]);
                                newEventItem.content = Cfgserverstrings.ParseNotice((string)newItemTemp[msr_newSubstance_descNode]);
                                // An entry with no items node is never added to m_eventNotices, so
                                // only activities carrying an items node appear in the list.
                                JSONNode itemsTemp = newItemTemp[msr_newSubstance_itemsNode];
                                if(itemsTemp != null)
                                {
                                    DictionaryOptimised_NormalType<uint, int> rewardsItems = new DictionaryOptimised_NormalType<uint, int>();
                                    for(int j = 0; j < itemsTemp.Count; j++)
                                    {
                                        JSONNode itemKVTemp = itemsTemp[j];
                                        if(itemKVTemp != null)
                                        {
                                            uint itemID;
                                            Int32 itemCount;
                                            // A pair with a missing or non-numeric id or count is
                                            // skipped; a repeated id keeps the later count because
                                            // the indexer overwrites.
                                            if(uint.TryParse((string)itemKVTemp["item_id"], out itemID) && Int32.TryParse((string)itemKVTemp["item_num"], out itemCount))
                                            {
                                                rewardsItems[itemID] = itemCount;
                                            }

                                            // This runs once per reward entry with the same key,
                                            // so the indexer sets it rather than adding it again.
                                            newEventItem.items[(byte)ItemType.ITEMTYPE_PROPERTY] = rewardsItems;
                                        }
                                    }

                                    m_eventNotices.Add(newEventItem);
                                }
                            }
                        }
                    }
                }
            }
        }
    }



    /// <summary>
    /// Colors each toggle's DragVieweContent label by whether that toggle is on.
    /// </summary>
    private void UpdateToggleLblColor()
    {
        foreach(var toggle_e in toggles)
        {
            if(toggle_e != null)
            {
                UILabel lbl = toggle_e.transform.FindChild("DragVieweContent").GetComponent<UILabel>();
                if(lbl != null)
                    lbl.color = toggle_e.value ? selectColor : normalColor;
            }
        }
    }
    #endregion

    #region 图片推送
    /// <summary>
    /// Loads an image file from disk into a new texture and shows it; a missing file leaves the
    /// current texture unchanged.
    /// </summary>
    void _LoadTexture(String path, UITexture trans)
    {
        if(!File.Exists(path))
            return;

        // The 1x1 size is a starting size; LoadImage resizes the texture to the decoded image.
        Texture2D aTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
        aTexture.filterMode = FilterMode.Trilinear;
        using(FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            byte[] buffer = new byte[fs.Length];
            fs.Read(buffer, 0, buffer.Length);
            aTexture.LoadImage(buffer);
        }

        // Only one loaded texture is kept at a time, so the previous one is destroyed before the
        // new one takes its place.
        if(m_loadedPicTexture != null)
            Destroy(m_loadedPicTexture);
        m_loadedPicTexture = aTexture;
        trans.mainTexture = aTexture;
    }

    /// <summary>
    /// Shows one page toggle per login picture whose file exists, cloning the first toggle when
    /// there are more pictures than toggle children, then loads the current picture.
    /// </summary>
    void InitPicNotice()
    {
        List<Picture_notice> receiveTexturesList = Singleton<LoginLogic>.Instance.loginInfo.m_picNotice;
        var count = receiveTexturesList == null ? 0 : receiveTexturesList.Count;
        int floatedCount = 0;
        for(int i = 0; i < count; i++)
        {
            string fullPath = Singleton<LoginLogic>.Instance.GetFullPath(receiveTexturesList[i]);
            if(File.Exists(fullPath))
            {
                if(i < m_texturePage.transform.childCount)
                {
                    m_texturePage.transform.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    // The first child serves as the template, so Page must always hold at least
                    // one toggle child.
                    GameObject newToggle = GameObject.Instantiate(m_texturePage.transform.GetChild(0).gameObject) as GameObject;
                    newToggle.transform.parent = m_texturePage.transform;
                    newToggle.SetActive(true);
                }

                ++floatedCount;
            }
        }
        
        // With no picture files on disk the NoNotice hint is shown and the pager hidden, and no
        // press or drag handlers are attached.
        if(count == 0 || floatedCount == 0)
        {
            m_noNotice.SetActive(true);
            m_texturePage.gameObject.SetActive(false);
        }
        else
        {
            UIEventListener.Get(m_noticeTexture.gameObject).onPress = OnPressTexture;
            UIEventListener.Get(m_noticeTexture.gameObject).onDrag = onDragTexture;
            

            // The pager only appears when two or more pictures are available; a single picture
            // needs no page markers.
            m_texturePage.gameObject.SetActive(floatedCount > 1);
            m_texturePage.Reposition();
            LoadPicNotice(m_curShowTextureSite);
        }
        
    }

    /// <summary>
    /// The index selects both the picture in the login list and the toggle child at the same
    /// position, and the picture data is stored on the texture's listener for OpenWebURL.
    /// </summary>
    void LoadPicNotice(int index)
    {
        List<Picture_notice> receiveTexturesList = Singleton<LoginLogic>.Instance.loginInfo.m_picNotice;
        string fullPath = Singleton<LoginLogic>.Instance.GetFullPath(receiveTexturesList[index]);
        _LoadTexture(fullPath, m_noticeTexture);

        m_texturePage.transform.GetChild(index).GetComponent<UIToggle>().SetValue(true);
        UIEventListener.Get(m_noticeTexture.gameObject).parameter = receiveTexturesList[index];
    }

    bool pressTexture = false;
    bool changed = false;
    float dragMove = 0.0f, clickDistance = 20f, dragDistance = 100f;
    /// <summary>
    /// A press followed by release with less than 20 units of net horizontal drag counts as a click
    /// and opens the picture's link.
    /// </summary>
    void OnPressTexture(GameObject go, bool isPress)
    {
        pressTexture = isPress;
        if(!pressTexture)
        {
            // Resetting changed on release allows the next drag to switch pages again, so each
            // press switches at most one page.
            changed = false;
            if(Mathf.Abs(dragMove) < clickDistance)
            {
                OpenWebURL();
            }
        }
        // Cleared on both press and release so each gesture measures its own drag.
        dragMove = 0.0f;
    }

    /// <summary>
    /// Accumulates horizontal drag; past 100 units left it shows the next picture, past 100 units
    /// right the previous one, clamped to the list ends.
    /// </summary>
    void onDragTexture(GameObject go, Vector2 v)
    {
        if(!changed)
        {
            dragMove += v.x;
            if(dragMove < -dragDistance)
            {
                changed = true;
                // Example: at index 0 with 3 pictures, a leftward drag gives Min(1, 2) = 1; at
                // index 2 it gives Min(3, 2) = 2, so the page stays on the last picture.
                m_curShowTextureSite = Mathf.Min(m_curShowTextureSite += 1, Singleton<LoginLogic>.Instance.loginInfo.m_picNotice.Count - 1);
                LoadPicNotice(m_curShowTextureSite);

            }
            else if(dragMove > dragDistance)
            {
                changed = true;
                m_curShowTextureSite = Mathf.Max(m_curShowTextureSite -= 1, 0);
                LoadPicNotice(m_curShowTextureSite);
            }
        }
    }
    /// <summary>
    /// Opens the link stored on the current picture, doing nothing when there is no picture or the
    /// link is empty.
    /// </summary>
    void OpenWebURL()
    {
        Picture_notice noticeData = UIEventListener.Get(m_noticeTexture.gameObject).parameter as Picture_notice;
        if(noticeData != null && !string.IsNullOrEmpty(noticeData.m_target))
        {
            Application.OpenURL(noticeData.m_target);
        }
    }

    /// <summary>
    /// 活动页面刷新
    /// </summary>
    void RefreshEventNotice()
    {
          
    }

    /// <summary>
    /// 填充数据到UI活动公告页面 (现在已经不用list下 在这个函数了)
    /// </summary>
    void FillEventNoticeDataToUI(EventNotice noticeData)
    {
        if(noticeData != null)
        {
            FillContent_Label(noticeData.title + "\n" + noticeData.content + "\n");
            if(noticeData.items == null || noticeData.items.Count == 0)
            {
                if(m_eventNoticeFrameExtend != null)
                    NGUITools.SetActive(m_eventNoticeFrameExtend, false);
            }
            else
            {
                if(m_eventNoticeFrameExtend != null)
                {
                    NGUITools.SetActive(m_eventNoticeFrameExtend, true);
                    // m_count and m_noticeData are shared with the cached delegates, so they must
                    // be set before ForEach runs; m_count starting at zero puts the first slot at
                    // the first grid position.
                    m_count = 0;
                    m_noticeData = noticeData;
                    noticeData.items.ForEach(action_ItemForeach);
                }
            }
        }
    }

    /// <summary>
    /// Appends rather than replaces the label text, then resets the parent scroll view and resizes
    /// the collider to the new text size.
    /// </summary>
    void FillContent_Label(string contentStr)
    {
        if(m_eventContentLabel != null)
        {
            m_eventContentLabel.text += contentStr;
            if(m_eventContentLabel.parent != null)
            {
                var parentScrollView = m_eventContentLabel.parent.GetComponent<UIScrollView>();
                if(parentScrollView != null)
                {
                    parentScrollView.ResetPosition();
                }
            }

            m_eventContentLabel.ResizeCollider();
        }
    }

    /// <summary>
    /// Places one reward slot under RewardsView at the grid position for the index, 18 units lower
    /// than the grid row, and opens item tips on click.
    /// </summary>
    void FillContent_Extend(byte itemType, uint itemID, int itemCount, int index)
    {
        
        GameObject sendRewards = m_eventNoticeFrameExtend.transform.FindChild("RewardsView").gameObject;
        if(sendRewards != null)
        {
            var itemSlot = ItemSet.SetItem(sendRewards, (int)itemID,  (uint)(itemCount), false);
            if(itemSlot != null)
            {
                // Example: index 2 gives x = -185 + 100 * 2 = 15 and y = 0, so the slot ends at
                // (15, -18).
                var pos = GetRewardsGridPosByIndex(index);
                itemSlot.transform.localPosition = new UnityEngine.Vector2(pos[0, 0], pos[0, 1]);
                itemSlot.transform.localPosition = itemSlot.transform.localPosition + new Vector3(0f, -18f, 0f);    
                var scrollView = sendRewards.GetComponent<UIScrollView>();
                if (scrollView != null)
                {
                    // The drag component and an 85 by 85 collider are only added when RewardsView
                    // scrolls, letting drags on a slot move the list and clicks hit the slot.
                    var dragScroll = itemSlot.AddComponent<UIDragScrollView>();
                    if(dragScroll != null)
                    {
                        dragScroll.scrollView = scrollView;
                    }
                    var collideEntity = itemSlot.AddComponent<BoxCollider>();
                    if(collideEntity != null)
                    {
                        collideEntity.center = Vector3.zero;
                        collideEntity.size = new Vector3(85f, 85f, 0f);
                    }
                }
                
                // itemID is captured per slot, so each slot's click shows tips for its own item.
                UIEventListener.Get(itemSlot).onClick += (_go) => {
                    Singleton<BaseTips>.Instance.TipsPanelShow((int)itemID, itemSlot);
                };
            }
        }
    }

    /// <summary>
    /// Empties the shared activity list and destroys every generated child under the DragPanel's
    /// Grid.
    /// </summary>
    void ClearEventNotice()
    {
        m_eventNotices.Clear();
        GameObject itemGrid = m_eventNoticeDragPanelScrollView.transform.FindChild("Grid").gameObject;
        if(itemGrid != null)
        {
            // Destroy takes effect at the end of the frame, so childCount and child indexes stay
            // stable while this loop runs.
            for(Int32 destroyIndex = 0; destroyIndex < itemGrid.transform.childCount; destroyIndex++)
            {
                Destroy(itemGrid.transform.GetChild(destroyIndex).gameObject);
            }
        }

        FillContent_Label(string.Empty);
    }
    #endregion

    #region 供外界调用

    /// <summary>
    /// Updates the static flag and, if the label was found, shows or hides the about-game text with
    /// its fixed brown color.
    /// </summary>
    public void ShowForApproval(bool toShow)
    {
        showByCommand_qq = toShow;

        if(m_aboutGameLabel != null)
        {
            m_aboutGameLabel.enabled = showByCommand_qq;
            // Color components are clamped to 0..1, so each channel is divided by 255.
            m_aboutGameLabel.color = new Color(95f / 255f, 62f / 255f, 33f / 255f);
            if(showByCommand_qq)
                m_aboutGameLabel.ResizeCollider();
        }
    }

    /// <summary>
    /// The activation code button stays visible on developer builds whatever the flag says.
    /// </summary>
    public void ShowForActCode(bool toShow)
    {
        showByCommand_actCode = toShow;

        if(m_activationCode != null)
            m_activationCode.SetActive(Singleton<LocalVersion>.Instance.developer || showByCommand_actCode);
    }
    #endregion
    private void OnClick_FeedBack(GameObject go)
    {
        //开启BUG反馈界面
        FeedbackPanel.Open();
    }
    /// <summary>
    /// Developer builds open the service web page; other builds only fetch the activation code
    /// panel from SinglePanelMgr.
    /// </summary>
    private void OnClick_ActivationCode(GameObject go)
    {
        //开启激活码输入界面
        if(Singleton<LocalVersion>.Instance.developer)
        {
            Application.OpenURL(msr_tw_reportCenterSite);
        }
        else
        {
            var panel = Singleton<SinglePanelMgr>.Instance.activationCodeInputPanel;
        }

    }
    private void OnClick_FBFunBtn(GameObject go)
    {
    }
    private void OnClick_OfficeBtn_TW(GameObject go)
    {
    }
    private void OnClick_BAHABtn_TW(GameObject go)
    {
    }
    private void OnClick_FeedBackBtn_TW(GameObject go)
    {
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.personality_noPicFunc));
    }
    private void OnClick_GameCenter_TW(GameObject go)
    {
        PlatformInterface.OpenGameCenter();
    }

    GameObject developerFrame;
    UIWidget developerUIW;

    int _frameCount = -1;
    /// <summary>
    /// Returns true at most once per rendered frame; example: the first call in frame 100 returns
    /// true and stores 100, a second call in frame 100 returns false.
    /// </summary>
    bool FrameCounterCheckSucc()
    {
        bool succ = _frameCount != Time.frameCount;
        if(succ)
        {
            _frameCount = Time.frameCount;
        }
        return succ;
    }

    /// <summary>
    /// Reads the "text" and "color" fields of a JSON object; a numeric color sends both to
    /// EasyMath.DecodeUInt32ToString, a non-numeric one returns text as is, and anything not an
    /// object returns an empty string.
    /// </summary>
    string GetNewSubstanceContent(string jsonContent)
    {
        var itemsJSONNode = JSON.Parse(jsonContent);
        if(itemsJSONNode != null)
        {
            var jsonClass = itemsJSONNode as JSONClass;
            if(jsonClass != null)
            {
                string textStr = (string)jsonClass[msr_newSubstance_textNode];
                string colorTemp = (string)jsonClass[msr_newSubstance_colorNode];
                Int32 newColorInt32 = 0;
                if(Int32.TryParse(colorTemp, out newColorInt32))
                {
                    return EasyMath.DecodeUInt32ToString(textStr, newColorInt32);
                }

                return textStr;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Instantiates the cached prefab under parent's Grid child and hooks it to the given scroll
    /// view; returns null when the cache has no prefab yet.
    /// </summary>
    private GameObject AddChildScrollViewComponent(GameObject parent, UIScrollView dragScroll, object data, Int32 index = 0,
        UIEventListener.VoidDelegate func = null)
    {
        GameObject prefab = m_cacheEventComponent.GetCacheData();
        if(prefab == null)
        {
            return null;
        }

        GameObject itemGrid = parent.transform.FindChild("Grid").gameObject;
        GameObject addChild = NGUITools.AddChild(itemGrid, prefab);
        if(addChild != null)
        {
            addChild.name = "tempComponent";
            var uiDragScroll = addChild.GetComponent<UIDragScrollView>();
            if(uiDragScroll != null && dragScroll != null)
            {
                uiDragScroll.scrollView = dragScroll;
            }

            // Data is attached and a click handler added only when a handler is given, so items
            // without one get no click behavior.
            if(func != null)
            {
                UICustomDataHolder.Get(addChild).data = data;
                UIEventListener.Get(addChild).onClick += func;
            }
             
        }

        return addChild;
    }

    
    

    /// <summary>
    /// 数据代理
    /// </summary>
    public delegate void MyFunc();






    /// <summary>
    /// 将滑动到中间偏离滑动到最左边（0，0）
    /// </summary>
    private void SetScrollViewOffsetManually(UIScrollView scrollView, UnityEngine.Vector2 offset)
    {
        if(scrollView != null)
        {
            scrollView.movement = UIScrollView.Movement.Vertical;
            scrollView.relativePositionOnReset = new Vector2(0.5f, 0.5f);
            scrollView.ResetPosition();
            // Moving by the negated local position cancels whatever offset centering left, so the
            // final offset is measured from zero.
            scrollView.MoveRelative(-scrollView.transform.localPosition);
            scrollView.MoveRelative(offset);
        }
    }

    private void RefreshAllScrollViewOffset()
    {
        SetScrollViewOffsetManually(m_eventContentLabelScrollView, ms_eventScrollOffset);
        SetScrollViewOffsetManually(m_aboutGameLabelScrollView, ms_aboutGameScrollOffset);
    }

    /// <summary>
    /// Returns the position of reward slot index, appending missing positions from the list's
    /// current count up to index so later calls reuse them.
    /// </summary>
    private int[,] GetRewardsGridPosByIndex(int index)
    {
        if(m_rewardsGrid != null)
        {
            if(index > m_rewardsGrid.Count - 1)
            {
                for(int i = m_rewardsGrid.Count; i < index + 1; i++)
                {
                    m_rewardsGrid.Add(new int[1, 2] { { m_rewardsGrid_startPos[0, 0] + m_rewardsGrid_width * i, 0 } });
                }
                
            }
            
            return m_rewardsGrid[index];
        }

        // Used only when the list is null, giving the start position for every index.
        return m_rewardsGrid_startPos;
    }



    /// <summary>
    /// Coroutine that runs funcA, waits waitTime seconds of scaled time, then runs funcB; either
    /// may be null.
    /// </summary>
    private IEnumerator FuncDoFunc(MyFunc funcA, float waitTime, MyFunc funcB)
    {
        if(funcA != null)
            funcA();
        yield return new WaitForSeconds(waitTime);
        if(funcB != null)
            funcB();
    }

    /// <summary>
    /// Writes the title to both the normal and the highlighted label of a tab button, only when
    /// both labels exist.
    /// </summary>
    private void WriteTitle(GameObject node, string title)
    {
        if(node != null)
        {
            Transform markTrans = node.transform.FindChild("Button/Mark");
            Transform lightTrans = node.transform.FindChild("Button/High_Light/Label");
            if(markTrans != null && lightTrans != null)
            {
                UILabel markLabel = markTrans.GetComponent<UILabel>();
                UILabel lightLabel = lightTrans.GetComponent<UILabel>();
                if(markLabel != null && lightLabel != null)
                {
                    markLabel.text = title;
                    lightLabel.text = title;
                }
            }
        }
    }

    /// <summary>
    /// Sets the text of the node's direct "Label" child, if present.
    /// </summary>
    private void WriteChildLabel(GameObject node, string lebelStr)
    {
        if(node != null)
        {
            Transform trans = node.transform.FindChild("Label");
            if(trans != null)
            {
                UILabel lebelClass = trans.GetComponent<UILabel>();
                if(lebelClass != null)
                {
                    lebelClass.text = lebelStr;
                }
            }
        }
    }

    /// <summary>
    /// Returns the sign of the cached reply of this type, or an empty string when no reply is
    /// cached.
    /// </summary>
    private string GetSignByType(byte type)
    {
        string result = string.Empty;
        GS2U_XmlNoticeResponse data = null;
        if(gameNoticeLists_GS.TryGetValue(type, out data))
        {
            result = data.m_sign;
        }
        return result;
    }

    /// <summary>
    /// Only exactly 1 counts as true; 0, 2 and any other value give false.
    /// </summary>
    static bool GetBool(uint value)
    {
        return value == 1;
    }
    /// <summary>
    /// Sets the static flag first, so a panel opened later picks it up in InitPanelObj, then
    /// updates an open panel if one is found.
    /// </summary>
    public static void SetShowByCommand(uint value)
    {
        showByCommand_qq = GetBool(value);
        NoticePanel np = Common.UIManager.Instance.FindUISceneByType<NoticePanel>(false);
        if (np != null)
        {
            np.ShowForApproval(showByCommand_qq);
        }
    }

    public static void SetShowByCommand_ActCode(uint value)
    {
        showByCommand_actCode = GetBool(value);
        NoticePanel np = Common.UIManager.Instance.FindUISceneByType<NoticePanel>(false);
        if (np != null)
        {
            np.ShowForActCode(showByCommand_actCode);
        }
    }

    /// <summary>
    /// Swaps in the loaded object as the background texture only when a texture was already bound
    /// and the object is a UITexture.
    /// </summary>
    private void NpcBGTextureLoad(UnityEngine.Object _texture)
    {
        if(null != m_npcBGTexture && null != _texture)
        {
            UITexture cacheTexture = _texture as UITexture;
            if(null != cacheTexture)
            {
                m_npcBGTexture = cacheTexture;
            }
        }
    }

    private void NpcTexture1Load(UnityEngine.Object _texture)
    {
        if(null != m_npcTexture1 && null != _texture)
        {
            UITexture cacheTexture = _texture as UITexture;
            if(null != cacheTexture)
            {
                m_npcTexture1 = cacheTexture;
            }
        }
    }

    private void NpcTexture2Load(UnityEngine.Object _texture)
    {
        if(null != m_npcTexture2 && null != _texture)
        {
            UITexture cacheTexture = _texture as UITexture;
            if(null != cacheTexture)
            {
                m_npcTexture2 = cacheTexture;
            }
        }
    }
    
    

    /// <summary>
    /// Marks the managed panel as auto-opened for any nonzero argument, which decides whether the
    /// opt-out option shows in OnStart.
    /// </summary>
    public static void OpenPanel(Int32 autoOpen)
    {
        NoticePanel noticePanel = Singleton<SinglePanelMgr>.Instance.noticePanel;
        if(noticePanel)
        {
            noticePanel.m_autoOpened = (autoOpen == 0) ? false : true;

        }
    }
    #region 优化GC分配

    #region Event通知页

    /// <summary>
    /// Created once and reused so filling rewards does not allocate a new closure on each call; for
    /// each item type it stores the type and walks that type's items.
    /// </summary>
    private Action<byte, DictionaryOptimised_NormalType<uint, int>> action_ItemForeach
    {
        get
        {
            if(this._action_ItemForeach == null)
            {
                this._action_ItemForeach = (_k, _v) =>
                    {
                        m_itemType = _k;
                        // Looks up the group again through m_noticeData by key, so m_noticeData
                        // must be the entry being iterated.
                        var items = m_noticeData.items[m_itemType];
                        if(items != null)
                            items.ForEach(action_FillContent_Extend);
                    };
            }

            return this._action_ItemForeach;
        }
    }

    /// <summary>
    /// Cached like action_ItemForeach; each call places one slot at the running m_count and
    /// advances it, so slots of all item types are laid out one after another.
    /// </summary>
    private Action<uint, int> action_FillContent_Extend
    {
        get
        {
            if(this._action_FillContent_Extend == null)
            {
                this._action_FillContent_Extend = (_itemKey, _itemVal) =>
                    {
                        // Example: two types with 2 and 3 items produce slot indexes 0 to 4 in a
                        // single row.
                        FillContent_Extend(m_itemType, _itemKey, _itemVal, m_count);
                        m_count++;
                    };
            }

            return this._action_FillContent_Extend;
        }
    }

    Int32 m_count = 0;
    EventNotice m_noticeData = null;
    byte m_itemType = 0;
    Action<byte, DictionaryOptimised_NormalType<uint, int>> _action_ItemForeach;
    Action<uint, int> _action_FillContent_Extend;
    #endregion

    #endregion

    #region Debug
    /// <summary>
    /// Writes a prefixed line to the RunningLog file through the shared log instance.
    /// </summary>
    public static void LogToFile(string msg)
    {
        ULogFile.sharedInstance.LogEx("RunningLog", string.Format("NoticePanel.LOG -- {0}", msg));
    }

    #endregion

    #region 游戏设置 响应
    /// <summary>
    /// Reacts to the server's hide-bug-report setting by showing or hiding the feedback button
    /// according to the stored boolean.
    /// </summary>
    void GameEventListener(GameSettingData.GameSettingType type)
    {
        switch(type)
        {
            case GameSettingData.GameSettingType.GlobalBitVarReadOnly_Hide_BugReport:
                {
                    if(this.m_feedBack != null)
                        this.m_feedBack.SetActive(Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((uint)GameSettingData.MSGCODE.MC_GlobalBitVarReadOnly_Hide_BugReport));
                }
                break;
        }
    }
    #endregion

    #region 场景默认覆盖(不能删除)

    public override UISceneType sceneType
    {
        get { return UISceneType.NORMAL_RES_UI_SCENE; }
    }
    #endregion
}
