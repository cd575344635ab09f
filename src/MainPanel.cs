/*
 * Builds and runs the main in-game HUD. When its UI resources load, it finds the anchor nodes by
 * path, attaches the sub-panel components, wires click handlers and subscribes to game signals for
 * attribute change, level up, map change, scene entry, task completion and settings, plus
 * red-point and floating-stone progress callbacks. Map and level changes both lead into
 * UpdateBtnState, which shows or hides whole HUD regions from map-type checks, so the cached m_map
 * is the state most methods read. Update animates the floating-stone bar each frame, and OnUpdate
 * runs the red-envelope countdown and the guild-recruit popup timeout. OnPreDestroy cancels the
 * four timers, tears down the sub-panels and removes each subscription made on load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Common;
using Network;
using Network.Messages;
using PelnoTra;
using Database;
using Locale;
using UIVirtualController;
using Guild;
using PlayerInfo_Panel;
using FloatCountdown;
using GuideSys;
using UniScene;
using Daily;


/// <summary>
/// Implements IGuideActionLayer so the guide system can be paused against this panel
/// (OnClick_System calls Pause(this) when the system menu opens) and can ask whether a guide step
/// aimed at the system or activity button is already satisfied.
/// </summary>
public class MainPanel : UIScene, IGuideActionLayer
{
    /// <summary>
    /// Effect slots for the stone-piece animation: indexes 0 to 2 hold the trail effects attached
    /// to the three flying nodes, and index 3 holds the burst loaded when the first trail arrives.
    /// A slot's old effect is unloaded before a new one is stored, so each slot owns at most one
    /// loaded effect.
    /// </summary>
    private VFXffect[] m_floatStonevfx = new VFXffect[4];

    /// <summary>
    /// Static handle to the live panel, set in OnUIResLoaded and cleared to null in OnPreDestroy,
    /// so it is null while no main panel is loaded.
    /// </summary>
    public static MainPanel m_mainPanel = null;
    /// <summary>
    /// Main style flag, read from a server setting in OnUIResLoaded. The lookup starts from 1, so
    /// the flag stays true unless the server supplies a different value.
    /// </summary>
    public bool isOne = true;
    const string m_hangUpVfx = "ui/vfx_25_49";

    OtherHeadPanel m_otherHead;
    public OtherHeadPanel M_OtherHead
    {
        get { return m_otherHead; }
    }

    /// <summary>
    /// 主面板子面板
    /// </summary>
    public RoleAttributePanel m_roleAttribute;
    public RolePetHead m_rolePet;
    public ActivityPanel m_activity;
    public ControlPadPanel m_controlSkill;
    public ControlPadInput m_controlInput;
    public MiniSystemInfo m_miniSystenInfo;
    public MainLeft m_mainLeft;
    public ItemUse m_itemUse;
    public SimpleChatPanel m_simpleChat;
    public PhizPanel m_phizPanel;

    /// <summary>
    /// 右上角天气
    /// </summary>
    public GameObject m_dayNight;

    /// <summary>
    /// Prompt badge under the role attribute head; SetPrompt hides it for a count of zero and
    /// otherwise shows the count in m_promptLb.
    /// </summary>
    GameObject m_prompt = null;		    //提示
    UILabel m_promptLb = null;             //提示数量

    private Transform bottom; // 下右信息
    private Transform bottomLeft; //系统
    private Transform BottomRight;  // 下右按钮
    private Transform TopLeft; // 左上信息
    public Transform TopRight;  // 右上定时
    private Transform Left; //右下QQ组界面

    //BUFF
    GameObject m_floatStoneBtn;
    UISprite m_floatStoneIcon;
    Transform m_stoneLinght;
    UISprite m_stoneBar = null;
    /// <summary>
    /// Target fill fraction (0 to 1) that StoneProgress moves the bar toward; UpdateStoneProgress
    /// writes it.
    /// </summary>
    float m_StoneProgress = 0f;
    /// <summary>
    /// Bar fill at the moment a new target arrived; it is the start value of the lerp in
    /// StoneProgress.
    /// </summary>
    float m_oldStoneProgress = 0f;
    float m_StoneTotal = 0f;
    /// <summary>
    /// Fill currently displayed. StoneProgress only does work while this differs from
    /// m_StoneProgress, so matching them stops the animation.
    /// </summary>
    float m_curStoneProgress = 0f;
    /// <summary>
    /// Seconds since the current transition began. It is used directly as the lerp factor, so each
    /// transition lasts at most one second and ends when it reaches 1.
    /// </summary>
    float m_CurTime = 0f;
    /// <summary>
    /// True from the start of ShowStonePieceVFX until the first trail arrives; trail effects that
    /// finish loading after that are unloaded instead of attached.
    /// </summary>
    bool isShowingStoneVFX = false;

    GameObject m_backpackBtn = null;
    GameObject m_museiconBtn = null;
    GameObject m_PetlandBtn = null;
    GameObject m_PushFriendBtn = null;
    UISprite b_backpackSpr = null;                //背包图片
    UISprite b_backpckRedPoint = null;           //红点

    GameObject m_systemBtn = null;          //展开按钮
    public bool m_isShowSystem = false;    //主面板显示开关
    GameObject m_powerUP = null;           //战力提升按钮

    private Transform m_topTrs;
    private Transform m_hangUp;
    private Transform m_menuTwoTrs;

    /// <summary>
    /// Level seen on the previous OnPlayerLevelChange call. It is zero until the first call, which
    /// lets that first call (usually from EnterScene) skip the skill-unlock red-point mark.
    /// </summary>
    private int lvTmp = 0;

    /// <summary>
    /// Last visibility requested through SetActivityTipsBtn; UpdateBtnState reuses it so a map
    /// change does not reveal a tip that was switched off.
    /// </summary>
    bool activityactive = false;

    Transform m_allSkill = null;
    Transform m_Expbtn = null;

    GameObject goGuildRecruited = null;
    /// <summary>
    /// Time.time when the guild recruit popup was shown, or 0 while it is hidden. OnUpdate hides
    /// the popup once 300 seconds have passed since this value.
    /// </summary>
    float lastShowGuildRecruitedTime = 0;

    #region 红包
    private Transform m_singleRedEnvelope;
    private Transform m_moreRedEnvelope;
    UIGrid m_redList;
    /// <summary>
    /// True while the world red-envelope countdown runs; OnUpdate calls TimeUp when the countdown
    /// reaches zero, and TimeUp clears this flag.
    /// </summary>
    bool m_isShowRed;
    /// <summary>
    /// Seconds left on the world red-envelope countdown. AttributeChange resets it to 60, and
    /// OnUpdate lowers it by Time.deltaTime every frame.
    /// </summary>
    float m_redLastTime;
    UILabel m_lastTime;
    #endregion
    private Transform m_hintFunction;
    private Transform m_playMethod;
    private Transform m_playMethodRedPoint;

    public Database.CfgMainmenu_FunctionOpen hint;
    Database.Cfgmapsetting m_map;

    GameObject m_activityTips;		//限时活动
    int m_DaliyIndex = 0;
    TweenPosition tweenChat;
    TweenPosition tweenBottomRSkill;
    private Transform headRedPoint;
    private Transform rightMenuRedPoint;
    private Transform LevelUpSprite;


    #region 活动性特效
    VFXBase m_LevelUpVFV = null;
    VFXBase m_HangUpVFV = null;

    VFXBase m_StoneVFV = null;
    VFXBase m_ActiveVFV = null;
    #endregion

    #region 社交
    GameObject socialBtn;
    Transform socialRedPoint;
    Animation socialAnimation;
    UISprite socialSprite;
    UILabel socialLabel;

    Transform friendApplyBtn;
    UILabel friendApplyLab;
    #endregion

    #region 通用倒计时
    GameObject commCountDownObj;
    UILabel commCountDownLabel;
    Countdown commonCountDown;
    #endregion

    /// <summary>
    /// Direct children of the root that SetMianPanelAnchorShow never toggles, so the controls,
    /// corners and top bar stay visible when the rest of the HUD is hidden.
    /// </summary>
    Transform[] ms_dontHideMainPanelAnchor;

    #region Muse
    private Transform m_meditation;
    VFXBase m_meditationVFV;
    #endregion
    #region 平台跨服比赛
    /// <summary>
    /// Screen size in UI units, computed on load as pixel size times UIRoot.pixelSizeAdjustment;
    /// both values stay 0 until a MainPanel has loaded.
    /// </summary>
    public static float ScreenWidth { get { return mScreenWidth; } }
    public static float ScreenHeight { get { return mScreenHeight; } }
    private static float mScreenWidth = 0f;
    private static float mScreenHeight = 0f;
    private Transform m_raceVfxRoot;
    VFXBase m_raceVfx;
    VFXBase m_battleVfx;
    #endregion

    private Transform triggerBtnParent;
    public Transform TriggerBtnParent
    {
        get { return triggerBtnParent; }
    }



    GameObject medicineItem;


    GameObject teamInviteBtn = null;
    UILabel teamInviteCount = null;

    public GameObject GetActivityTips
    {
        get { return m_activityTips; }
    }


    GameObject planesTips_battle;
    GameObject planesTips;
    GameObject planesIcon;

    public ActivityPanel activityPanel
    {
        get { return m_activity; }
    }

    public GameObject GetbackpackBtn
    {
        get { return m_backpackBtn; }
    }

    #region ArPartner
    private Transform m_GiftVFXTrans = null;
    private VFXBase m_GiftVFX = null;
    #endregion
    GameObject itemQuickUsePanel = null;
    public ItemQuickUse itemQuickUse = null;


    Transform BottomNode_LifeSkill;
    Transform BottomNode_ShowGrid;
    Transform BottomNode_GuildRecruited;
    Transform BottomNode_YMTalkOffset;
    Transform BottomNode_Chat_Social;
    Transform BottomNode_Chat_GoodsPrompt;
    Transform BottomNode_Chat_camera;
    Transform BottomNode_Phiz;
    Transform BottomNode_teamInvite;
    Transform BottomNode_BeibaoButton;
    Transform BottomNode_null;
    Transform BottomNode_raceVfx;
    GameObject SwitchNode;
    GameObject cameraBtn;

    public Main_YMTalkFunction main_YMTalkFunc;
    GameObject main_YMTalkFuncRoot;
    GameObject m_detectionBox;


    /// <summary>
    /// Runs once after the panel prefab loads. Order matters here: the anchor transforms must be
    /// found before AddComponent, which reads them and sets m_controlInput and m_backpackBtn that
    /// are used below. Signal and manager subscriptions come near the end, after the fields their
    /// handlers read are assigned.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        // Preloads the two effects that ShowStonePieceVFX and InitStonevfx load later, so the
        // piece animation does not wait on their first load.
        VFXManager.Instance.PreloadPrefab("VFX/ui/vfx_25_201",true, true);
        VFXManager.Instance.PreloadPrefab("VFX/ui/vfx_25_200",true, true);
        UIRoot uiRoot = Common.UIManager.Instance.root.GetComponent<UIRoot>();
        // For example, a 1920-pixel-wide screen with a pixelSizeAdjustment of 0.5 gives a
        // ScreenWidth of 960 UI units.
        mScreenWidth = ScreenTool.width * uiRoot.pixelSizeAdjustment;
        mScreenHeight = ScreenTool.height * uiRoot.pixelSizeAdjustment;
        triggerBtnParent = rootTransform.Find("TriggerBtns");

        m_mainPanel = this;

        bottom = rootTransform.FindChild("Bottom/BottomNode");
        bottomLeft = rootTransform.FindChild("BottomLeft");
        BottomRight = rootTransform.FindChild("BottomRight");
        TopLeft = rootTransform.FindChild("TopLeft");
        TopRight = rootTransform.FindChild("TopRight");
        Left = rootTransform.FindChild("Left");
        m_topTrs = rootTransform.FindChild("Top");
        m_dayNight = TopRight.transform.Find("MapName").gameObject;

        m_Expbtn = TopRight.transform.Find("ActivityOffset/Expbutton");

        m_singleRedEnvelope = rootTransform.Find("RedEnvelope/Single");
        m_moreRedEnvelope = rootTransform.Find("RedEnvelope/More");
        m_lastTime = m_moreRedEnvelope.Find("Time").GetComponent<UILabel>();
        m_redList = rootTransform.Find("RedEnvelope/List").GetComponent<UIGrid>();

        // Must run before the array below because it assigns m_controlInput, whose transform goes
        // into the array.
        AddComponent();
        ms_dontHideMainPanelAnchor = new Transform[] { 
            m_controlInput.transform,
            TopLeft, 
            bottomLeft, 
            BottomRight, 
            m_topTrs, 
            TopRight
        };


        m_powerUP = TopLeft.FindChild("PowerUp").gameObject;
        m_meditation = m_topTrs.Find("Meditation");
        m_hangUp = m_topTrs.Find("HangUpShow");
        LevelUpSprite = m_topTrs.Find("LevelUp");

        m_hintFunction = TopRight.FindChild("HintFunction");
        // Starts hidden; UpdateHintBtn fills the icon and labels while a hint exists and hides the
        // button when there is none.
        m_hintFunction.gameObject.SetActive(false);

        UIEventListener.Get(m_hintFunction.gameObject).onClick += OpenhintFunc;

        headRedPoint = TopLeft.Find("MyHeadOffset/redPoint");
        rightMenuRedPoint = bottomLeft.Find("System/redPoint");

        itemQuickUsePanel = TopRight.Find("itemQuickUse").gameObject;
        itemQuickUse = itemQuickUsePanel.AddComponent<ItemQuickUse>();

        m_playMethod = TopRight.FindChild("PlayMethod");
        m_playMethodRedPoint = TopRight.FindChild("PlayMethod/redPoint");

        // Opening the daily panel also stops the player's auto path-finding toward the current
        // task target.
        UIEventListener.Get(m_playMethod.gameObject).onClick += delegate(GameObject _go)
        {
            NewDailyPanel.Open();
            TaskManager.GetInstance().StopFindTaskTarget();
        };

        //赠送或集字活动状态图标//
        m_activityTips = TopRight.FindChild("btnActivityTips").gameObject;
        m_activityTips.SetActive(false);
        // Lowers the render order of the activity tip so overlapping HUD widgets draw on top of
        // it.
        Common.UnityUtils.SetRenderOrder(m_activityTips.transform, -2);
        if (m_activityTips != null)
        {
            UIEventListener.Get(m_activityTips).onClick += OnActivityClick;
        }

        medicineItem = BottomRight.FindChild("SkillOffset/OtherBtns/Item").gameObject;

        m_raceVfxRoot = bottom.Find("raceVfx");

        tweenChat = bottom.GetComponent<TweenPosition>();
        friendApplyBtn = bottom.FindChild("ShowGrid/NewApply");
        friendApplyLab = friendApplyBtn.FindChild("Label").GetComponent<UILabel>();

        teamInviteBtn = bottom.Find("ShowGrid/teamInvite").gameObject;
        teamInviteCount = bottom.Find("ShowGrid/teamInvite/value").GetComponent<UILabel>();
        // Plain assignment replaces any handler already on the button, so repeated loads cannot
        // stack several panel opens on one click.
        UIEventListener.Get(teamInviteBtn).onClick = (GameObject o) =>
        {
            NewTeamInvitationPanel.Open();
        };


        tweenBottomRSkill = BottomRight.FindChild("SkillOffset").GetComponent<TweenPosition>();
        m_allSkill = tweenBottomRSkill.transform.FindChild("AllSkill");


        commCountDownObj = TopRight.FindChild("ActivityOffset/countDown").gameObject;
        commCountDownLabel = TopRight.FindChild("ActivityOffset/countDown/value").GetComponent<UILabel>();
        // Attaches a Countdown to the label, or reuses one already there; SetMainPanelCountDown
        // feeds it through commonCountDown.
        commonCountDown = commCountDownLabel.gameObject.RequireComponent<Countdown>();

        planesTips_battle = _rootTransform.Find("Center/PlanesTips/battleTips").gameObject;
        planesTips = _rootTransform.Find("Center/PlanesTips/tips").gameObject;
        planesIcon = _rootTransform.Find("Center/PlanesTips/Icon").gameObject;

        m_GiftVFXTrans = _rootTransform.Find("Center/VFXffect/GiftVFXffect");

        BottomNode_LifeSkill = bottom.Find("LifeSkill");
        BottomNode_ShowGrid = bottom.Find("ShowGrid");
        BottomNode_GuildRecruited = bottom.Find("GuildRecruited");
        BottomNode_YMTalkOffset = bottom.Find("YMTalkOffset");
        BottomNode_Chat_Social = bottom.Find("Chat/Social");
        BottomNode_Chat_GoodsPrompt = bottom.Find("Chat/GoodsPrompt");
        BottomNode_Chat_camera = bottom.Find("Chat/camera");
        BottomNode_Phiz = bottom.Find("Phiz");
        BottomNode_teamInvite = bottom.Find("ShowGrid/teamInvite");
        BottomNode_BeibaoButton = bottom.Find("BeibaoButton");
        BottomNode_null = bottom.Find("null");
        BottomNode_raceVfx = bottom.Find("raceVfx");
        SwitchNode = TopLeft.Find("MyHeadOffset/SwitchNode").gameObject;

        // The prompt badge sits under the role attribute head, so this relies on AddComponent
        // having set m_roleAttribute.
        m_prompt = m_roleAttribute.transform.FindChild("Prompt").gameObject;
        if (m_prompt != null)
        {
            m_promptLb = m_prompt.transform.FindChild("PromptCount").GetComponent<UILabel>();
        }

        //get mainStyle from setting
        uint config_value = 1;
        // Copies the server's main-style setting into config_value when it exists; otherwise the
        // default of 1 remains.
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((UInt16)35004, ref config_value);
        isOne = config_value == 1;

        // Hides the prompt badge until a caller supplies a non-zero count.
        SetPrompt(0);

        //添加 好友申请 点击事件
        UIEventListener.Get(friendApplyBtn.gameObject).onClick = (GameObject _go) =>
        {
            ApplyFriendPanel.Open();
        };

        // Seeds the friends red-point flag from cached chats, so unread chats loaded before this
        // panel still raise the flag.
        bool coolFlag = Singleton<FriendsManager>.Instance.cashAllChats.Count > 0;
        Singleton<FriendsManager>.Instance.redPointFlag = coolFlag;

        b_backpackSpr = m_backpackBtn.transform.FindChild("Sprite").GetComponent<UISprite>();
        b_backpckRedPoint = m_backpackBtn.transform.FindChild("NewMsg").GetComponent<UISprite>();
        // Package red point starts invisible; UpdateRedPoint sets its alpha to 1 or 0 from the
        // red-point state.
        b_backpckRedPoint.alpha = 0;
        SetBackPack(Singleton<Goods.BackpackInfoManager>.Instance.BackPackIsfull());

        //加战力提升按钮事件
        UIEventListener.Get(m_powerUP).onClick += delegate(GameObject _go)
        {
            MainMenuPanel.MainMenuFunc(TMenuType.ImproveForcePanel, 0);
        };

        goGuildRecruited = bottom.FindChild("GuildRecruited").gameObject;
        // Clicking the recruit popup hides it and asks the player to confirm joining. The answer
        // is sent as U2GS_AgreeRecruit with m_agree 1 for accept and 0 for refuse. The guild and
        // role IDs are read from the guild manager when the player answers, so they reflect the
        // manager's state at that moment.
        UIEventListener.Get(goGuildRecruited).onClick += delegate(GameObject _go)
        {
            ShowGuildRecruited(false);
            GuildManager mgr = Singleton<GuildManager>.Instance;
            ConfirmPanel.OpenWith(mgr.recruitRoleName + TextManager.GetText_S(TextDef.guild_invite) + mgr.recruitGuildInfo.m_guildName,
                TextManager.GetText_S(TextDef.C_4), TextManager.GetText_S(TextDef.D_4),
                delegate(bool isOk)
                {
                    U2GS_AgreeRecruit msg = new U2GS_AgreeRecruit();
                    msg.m_agree = isOk ? (byte)1 : (byte)0;
                    msg.m_guildID = mgr.recruitGuildInfo.m_guildID;
                    msg.m_roleID = mgr.recruitRoleID;
                    Networker.Instance.SendMessage(msg);
                }
            );
        };

        #region  活动
        main_YMTalkFuncRoot = bottom.FindChild("YMTalkOffset").gameObject;
        // Attaches or reuses the voice-talk component on its node; it is initialised here and torn
        // down through its own OnPreDestroy in this panel's OnPreDestroy.
        main_YMTalkFunc = main_YMTalkFuncRoot.RequireComponent<Main_YMTalkFunction>();
        main_YMTalkFunc.OnUIResLoaded();
        #endregion

        #region 设置子面板打开的情况下不能移动
        // Dividing by the root's z scale turns a fixed offset of 9 into local units. For example,
        // a root z scale of 0.0025 gives a local z of 3600.
        float newZ = 9.0f / UIManager.Instance.root.transform.localScale.z;
        m_detectionBox = rootTransform.FindChild("Center/Box").gameObject;
        // The full-screen detection box is active only while the system menu is closed.
        // OnClick_System switches it off when the menu opens and back on when it closes.
        if (m_isShowSystem) { m_detectionBox.SetActive(false); }
        else { m_detectionBox.SetActive(true); }
        m_detectionBox.transform.localPosition = new Vector3(0, 0, newZ);
        // onPress fires on both press and release; only the press (bol true) closes the open
        // popups through DetectionUI.
        UIEventListener.Get(m_detectionBox).onPress += delegate(GameObject _go, bool bol)
        {
            if (bol) { DetectionUI(); }
        };
        #endregion

        m_lifeSkillBtn = bottom.Find("LifeSkill").gameObject;
        // The life-skill button stays hidden until ShowLifeSkillBtn finds a matching NPC.
        m_lifeSkillBtn.gameObject.SetActive(false);

        UIEventListener.Get(m_singleRedEnvelope.gameObject).onClick += OnClick_TakeSingleRed;
        UIEventListener.Get(m_moreRedEnvelope.gameObject).onClick += OnClick_TakeMoreRed;

        // Each subscription below is removed in OnPreDestroy; a new signal handler needs a
        // matching removal there, or the destroyed panel keeps receiving calls.
        Game.Sig.property.slot_AttributeChange_int += AttributeChange;
        Game.Sig.property.slot_LevelUpTo += OnPlayerLevelChangeHandel;
        Game.Sig.scene.slot_ChangeMap += OnChangeMap;        
        Game.Sig.scene.slot_EnterScene += EnterScene;
        Game.Sig.task.slot_CompleteTask += TaskComplete;

        Game.Sig.Setting.slot_RecvSettingInfoEX += GameEventListener;

        // FloatingStoneManager calls UpdateStoneProgress whenever stone progress changes; the
        // handler is detached in OnPreDestroy.
        Singleton<FloatingStoneManager>.Instance.m_updateStoneProgressHandle += UpdateStoneProgress;

        // UpdateRedPoint is called with one of these types whenever its state changes.
        // OnPreDestroy removes the handler with its own type list, so a type added here should
        // also be added there.
        Singleton<RedPointManager>.Instance.AddRedPointUpdateUI(UpdateRedPoint, new RedPointType[]{
        RedPointType.Goddess,RedPointType.Skill,RedPointType.Package,RedPointType.GoddessRes,
        RedPointType.EquipRefining,RedPointType.EquipUpStar,RedPointType.EquipInlay,RedPointType.EquipSmelt,RedPointType.EquipRecast,
        RedPointType.Closet,
        RedPointType.Welfare,RedPointType.Daily,RedPointType.ActiveReward,RedPointType.Wing,
        RedPointType.PetRebron,RedPointType.PetWeaponUp,RedPointType.SevenDayTarget,RedPointType.Achievement,RedPointType.WeaponImprove,
        RedPointType.Email,RedPointType.Friend,
        RedPointType.ApplayFriend,RedPointType.ResourceMake,RedPointType.PetLand,RedPointType.PushFirend,RedPointType.FloatStone,
        RedPointType.MarriageSkillUpgrade,RedPointType.MarriageRingUpgrade,RedPointType.MonsterHandbook,
        RedPointType.Guild,RedPointType.GuildGodBless,RedPointType.GuildUpgrade,RedPointType.GuildPray
    });

        // Forces these types to be re-evaluated now, so the HUD shows the correct markers right
        // after loading instead of waiting for the next change.
        Singleton<RedPointManager>.Instance.MarkRedPointChange(new RedPointType[]
            {
                RedPointType.Fashion, RedPointType.Skill, RedPointType.EquipRefining,RedPointType.Daily,RedPointType.EquipUpStar,RedPointType.ActiveReward
            });

        // Loads the looping effects for the stone icon and the play-method button; they attach
        // asynchronously once loaded.
        LoadVFX();
    }

    /// <summary>
    /// Attaches or reuses the sub-panel components on the anchor children and wires the bottom
    /// buttons. It relies on bottom, bottomLeft, BottomRight, TopLeft, TopRight and Left already
    /// being found, so OnUIResLoaded calls it right after locating them.
    /// </summary>
    private void AddComponent()
    {
        m_miniSystenInfo = bottomLeft.FindChild("MiniSystemInfo").gameObject.RequireComponent<MiniSystemInfo>();


        m_roleAttribute = TopLeft.FindChild("MyHeadOffset").gameObject.RequireComponent<RoleAttributePanel>();
        m_rolePet = TopLeft.FindChild("PetHeadOffset").gameObject.RequireComponent<RolePetHead>();
        m_otherHead = TopLeft.FindChild("OtherHeadOffset").gameObject.RequireComponent<OtherHeadPanel>();

        m_activity = TopRight.FindChild("ActivityOffset").gameObject.RequireComponent<ActivityPanel>();

        m_controlSkill = BottomRight.FindChild("SkillOffset").gameObject.RequireComponent<ControlPadPanel>();
        m_controlInput = rootTransform.FindChild("ControlOffset").gameObject.RequireComponent<ControlPadInput>();

        m_itemUse = BottomRight.FindChild("SkillOffset/OtherBtns").gameObject.RequireComponent<ItemUse>();

        m_simpleChat = bottom.FindChild("Chat").gameObject.RequireComponent<SimpleChatPanel>();
        m_phizPanel = bottom.FindChild("Phiz").gameObject.RequireComponent<PhizPanel>();

        //跳转背包
        m_backpackBtn = bottom.FindChild("BeibaoButton").gameObject;
        // Opens the player info panel on the package page, with refining as the strengthen
        // sub-page.
        UIEventListener.Get(m_backpackBtn).onClick = (GameObject _go) =>
        {
            PlayerInfoPanel.Open(PlayerInfoPanel.PageType.Package, RoleIntensify.IntensifyPage.Refining);
        };

        m_museiconBtn = bottom.FindChild("ShowGrid/MuseIcon").gameObject;
        UIEventListener.Get(m_museiconBtn).onClick = (GameObject go) =>
        {
            Welfare.NewWelfarePanel mup = Welfare.NewWelfarePanel.Open(Welfare.WelfareType.Undefine);
            mup.OpenMusePanel();
        };

        m_PetlandBtn = bottom.FindChild("ShowGrid/PetLand").gameObject;
        UIEventListener.Get(m_PetlandBtn).onClick = (GameObject go) =>
        {
            Singleton<MountAndPet.MAndPManager>.Instance.RequestQueryTerritoryInfo(true);
        };

        m_PushFriendBtn = bottom.FindChild("ShowGrid/PushFriend").gameObject;
        UIEventListener.Get(m_PushFriendBtn).onClick = (GameObject go) =>
        {
            // Opening the recommended-friends panel hides this button; UpdateRedPoint shows it
            // again when the push list has entries.
            PushFriendPanel.Open();
            m_PushFriendBtn.gameObject.SetActive(false);
        };

        socialBtn = bottom.Find("Chat/Social").gameObject;
        socialAnimation = bottom.Find("Chat/Social").GetComponent<Animation>();
        socialSprite = bottom.Find("Chat/Social/Sprite").GetComponent<UISprite>();
        socialLabel = bottom.Find("Chat/Social/Name").GetComponent<UILabel>();
        socialRedPoint = bottom.Find("Chat/Social/NewMsg");
        UIEventListener.Get(socialBtn).onClick = OnClick_Social;

        cameraBtn = bottom.Find("Chat/camera").gameObject;
        UIEventListener.Get(cameraBtn).onClick = (GameObject o) =>
        {
            CameraPanel.Open();
        };

        m_systemBtn = bottomLeft.FindChild("System").gameObject;
        UIEventListener.Get(m_systemBtn).onClick += OnClick_System;

        m_mainLeft = Left.gameObject.RequireComponent<MainLeft>();

        m_floatStoneBtn = TopRight.FindChild("FloatingStoneTips").gameObject;
        m_stoneLinght = m_floatStoneBtn.transform.Find("Progress/Light");
        m_stoneBar = m_floatStoneBtn.transform.Find("Progress/Bar").GetComponent<UISprite>();
        m_floatStoneIcon = TopRight.FindChild("FloatingStoneTips/icon").GetComponent<UISprite>();

        // The floating-stone feature switch comes from a server setting. UpdateBtnState and
        // GameEventListener re-check the same setting, combined with the map type.
        bool isFloatingOpen = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673670u);
        m_floatStoneBtn.SetActive(isFloatingOpen);
        UIEventListener.Get(m_floatStoneBtn).onClick += delegate(GameObject _go)
        {
            FloatingStonePanel.Open();
        };

        // Opened together with the HUD and closed in OnPreDestroy.
        ForceChangePanel.Open();
    }

    /// <summary>
    /// The count label is updated even when the button is hidden, so it is already correct when the
    /// button is shown later.
    /// </summary>
    public void ShowTeamInvite(bool isShow, int count)
    {
        teamInviteBtn.SetActive(isShow);
        teamInviteCount.text = count.ToString();
    }

    /// <summary>
    /// Sets the activity tips button.
    /// </summary>
    public void SetActivityTipsBtn(int index,bool isShow)
    {
        // The index selects three config rows: the daily interface name, the daily state and the
        // limited-time icon; a row that is missing leaves its widget unchanged. The tip is shown
        // only on map type 0, and while no map is cached its visibility is left as it was.
        // activityactive keeps the request so UpdateBtnState can apply it after a map change.
        m_DaliyIndex = index;
        var dailyInterface = CfgDailyInterface.Get(index);
        if (dailyInterface != null)
            m_activityTips.transform.Find("Name").GetComponent<UILabel>().text = dailyInterface.name;
        if (m_map != null)
            m_activityTips.SetActive(isShow && m_map.type == 0);
        // state
        DailyInfo daily = Daily.DailyManager.Instance.GetDailyInfo((DailyType)index);
        if (daily != null)
        {
            m_activityTips.transform.Find("state").GetComponent<UILabel>().text = Daily.DailyManager.Instance.GetActivityTipsStateStr(daily.state);
        }
        // icon
        var dayIcon = Cfgdailyinterface_index.Get(index);
        if (dayIcon != null)
        {
            UIResourPath.SetAllIcon(ResourceType.MainMenu, m_activityTips.transform.Find("icon").GetComponent<UISprite>(), dayIcon.limited_icon.ToString());
        }
        activityactive = isShow;
    }

    public void SetMianPanelAnchorShow(bool toShow)
    {
        // Does nothing before the panel has loaded, because the anchor array is built in
        // OnUIResLoaded.
        if (!hasLoaded)
        {
            return;
        }
        // Only direct children of the root are toggled. For example, a false argument hides
        // Bottom, Left and Center but leaves the control pad, the four corners and Top alone
        // because they are listed in ms_dontHideMainPanelAnchor.
        for (int i = 0; i < rootTransform.childCount; i++)
        {
            Transform childTransform = rootTransform.GetChild(i);
            if (childTransform != null)
            {
                bool dontHide = false;
                for (int j = 0; j < ms_dontHideMainPanelAnchor.Length; ++j)
                {
                    if (ms_dontHideMainPanelAnchor[j] == childTransform)
                    {
                        dontHide = true;
                        break;
                    }
                }

                if (!dontHide)
                {
                    childTransform.gameObject.SetActive(toShow);
                }
            }
        }
    }

    /// <summary>
    /// Showing stamps the current time for the 300-second timeout in OnUpdate; hiding resets the
    /// stamp to 0, which turns the timeout off.
    /// </summary>
    public void ShowGuildRecruited(bool show)
    {
        goGuildRecruited.SetActive(show);
        if (show)
        {
            lastShowGuildRecruitedTime = Time.time;
        }
        else
        {
            lastShowGuildRecruitedTime = 0;
        }
    }

    public void CloseBottomLeftFunc(bool openOrClose)
    {
        // Moves the system menu to the requested state and only toggles when the state differs:
        // shown with false closes it, hidden with true opens it, and any other pair does nothing.
        // The toggle goes through OnClick_System, so its 1.5-second cooldown can swallow a request
        // made too soon after the last one.
        if (m_isShowSystem && !openOrClose)
        {
            OnClick_System(null);
            return;
        }
        if (!m_isShowSystem)
        {
            if (openOrClose)
            {
                OnClick_System(null);
            }
        }
    }

    public void CheckTopRightFunc(bool openOrClose)
    {
        // Same pattern as CloseBottomLeftFunc for the activity panel's first-line state:
        // ShowActivity toggles it, so it is called only when the current state differs from the
        // requested one.
        if (activityPanel.m_isLineOne && !openOrClose)
        {
            activityPanel.ShowActivity(null);
            return;
        }
        if (!activityPanel.m_isLineOne)
        {
            if (openOrClose)
            {
                activityPanel.ShowActivity(null);
            }
        }

    }

    #region 生活技能

    #region Load Resource

    private GameObject m_lifeSkillBtn;

    #endregion

    public void ShowLifeSkillBtn(bool isShow, PelnoTra.Npc target)
    {
        // When showing, target must be a real NPC. Config type 16 with the fishing menu unlocked
        // shows the fishing sprite, and type 17 with the mining menu unlocked shows the mining
        // sprite; any other case leaves the button as it was. EnterScene passes null only together
        // with false.
        if (isShow)
        {
            Cfgnpc npcData = Cfgnpc.Get(target.id);
            if (npcData.type == 16 && MainMenuPanel.IsMenuActive(TMenuType.Fishing))
            {
                m_lifeSkillBtn.GetComponent<UISprite>().spriteName = "Fishing_0";
                m_lifeSkillBtn.gameObject.SetActive(true);
            }
            else if (npcData.type == 17 && MainMenuPanel.IsMenuActive(TMenuType.Mining))
            {
                m_lifeSkillBtn.GetComponent<UISprite>().spriteName = "Mine_0";
                m_lifeSkillBtn.gameObject.SetActive(true);
            }
            // Rebinding with assignment puts the button back into "start" mode even if it was left
            // in "finish" mode by OnClick_UseLifeSkill.
            UIEventListener.Get(m_lifeSkillBtn).onClick = OnClick_UseLifeSkill;
        }
        else
        {
            m_lifeSkillBtn.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Events

    void OnClick_Social(GameObject go = null)
    {
        // The social button does nothing while the player is in a cross-server area.
        if (PanelTool.IsInCross())
        {
            return;
        }
        // Mail takes priority: if the mail logic reports a red point, the friends panel opens
        // directly on the email tab.
        if (Singleton<MailPanelLogic>.Instance.UpdateRedPoint())
        {
            NewFriendsPanel friendsPanel = NewFriendsPanel.Open();
            friendsPanel.OpenPanel(NewFriendsPanel.PanelType.Email);
        }
        else
        {
            NewFriendsPanel.Open();
        }
    }

    void OnClick_System(GameObject go = null)
    {
        // A 1.5-second cooldown keeps the slide tweens from being restarted mid-animation; clicks
        // inside the window are ignored.
        if (!OperateCD.OpCdHandle(OperateCD.OpCdTag.SwitchMainPanelBtn, false, 1.5f))
        {
            return;
        }
        // The flag flips first, so the branches below read the new state: true means the menu has
        // just opened.
        SetSystemShow(!m_isShowSystem);
        main_YMTalkFunc.CloseListRoot();
        if (m_isShowSystem)
        {
            // Guides are paused while the system menu is open, so a guide step does not point at
            // widgets the menu is covering.
            GuideSys.GuideSysManager.GetInstance().Pause(this);

            MainMenuPanel mmp = SinglePanelMgr.Instance.MainMenuPanel;

            if (!tweenChat.enabled)
            {
                tweenChat.enabled = true;
            }
            if (!tweenBottomRSkill.enabled)
            {
                tweenBottomRSkill.enabled = true;
            }

            // Forward plays slide the chat and skill pad out of the menu's way; the close branch
            // plays the same tweens in reverse.
            tweenChat.PlayForward();
            tweenBottomRSkill.PlayForward();

            //拖动
            m_detectionBox.gameObject.SetActive(false);
            var ys = Common.UIManager.Instance.FindUISceneByType<SpecificEventPanel>(false);
            if (ys != null) ys.HidePanel(true);

            m_controlInput.isHideControl(false);
        }
        else
        {
            MainMenuPanel mmp = Common.UIManager.Instance.FindUISceneByType<MainMenuPanel>(false);
            if (mmp != null)
            {
                // Closing the system menu also closes any open MainMenuPanel, so the two do not
                // get out of step.
                mmp.OnClose(mmp.gameObject);
            }

            if (!tweenChat.enabled)
            {
                tweenChat.enabled = true;
            }
            if (!tweenBottomRSkill.enabled)
            {
                tweenBottomRSkill.enabled = true;
            }

            tweenChat.PlayReverse();
            tweenBottomRSkill.PlayReverse();

            //拖动
            m_detectionBox.gameObject.SetActive(true);
            var ys = Common.UIManager.Instance.FindUISceneByType<SpecificEventPanel>(false);
            if (ys != null) ys.HidePanel(false);
        }
    }

    void OnActivityClick(GameObject go)
    {
        // Jumping to the daily panel is blocked on guild-grab maps, where the player gets a system
        // prompt instead. Elsewhere the daily panel opens on config entry 1.
        bool canJump = true;
        var si = WorldState.activeScene;
        if (si != null)
        {
            var mapConf = Cfgmapsetting.Get(si.mapId);
            if (mapConf != null && MapUtil.MapIsGuildGrab(mapConf))
                canJump = false;
        }
        if (canJump)
        {
            var nextPanel = NewDailyPanel.OpenByConfId(1);
            if (nextPanel != null)
            {
                return;
            }
        }
        else
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.guildGrabNoJump));
        }
    }

    void OpenhintFunc(GameObject go)
    {
        // Toggles the function-preview panel: it opens when none exists and closes the existing
        // instance otherwise.
        HintFunctionPanel hintpanel = Common.UIManager.Instance.FindUISceneByType<HintFunctionPanel>(false);
        if (hintpanel == null)
        {
            HintFunctionPanel.Open();
        }
        else
        {
            Common.UIManager.Instance.CloseScene(hintpanel);
        }
    }

    void OpenThirtyDaysPanel(GameObject go)
    {
        ThirtyDaysLandingPanel.Open();
    }

    #endregion

    public void EnterScene(int mapid)
    {
        // Refreshes level-dependent HUD state with the local player's level, or with 0 when no
        // properties exist yet. This does not play the level-up animation.
        RolePropertyComponent props = LPersistentData.props;
        if (props != null)
        {
            OnPlayerLevelChange(props.GetBaseProp<int>(RolebaseAttribute.Level));
        }
        else
            OnPlayerLevelChange(0);

        //添加请求申请好友列表
        if (Singleton<FriendsManager>.Instance.applyListInfo != null)
        {
            Singleton<FriendsManager>.Instance.RequestApplyList(Singleton<FriendsManager>.Instance.applyListInfo.m_page);
        }
        else
        {
            Singleton<FriendsManager>.Instance.RequestApplyList(0);
        }
        // A new scene has no life-skill NPC targeted yet, so the button is hidden.
        ShowLifeSkillBtn(false, null);
    }

    private void OnPlayerLevelChangeHandel(int level)
    {
        // Unlike EnterScene, a real level up also plays the level-up banner.
        OnPlayerLevelChange(level);
        PlayLevelUp();
    }

    void TaskComplete(int taskid)
    {
        // Completing a task can satisfy a task-based hint, so the hint is recomputed.
        HintFunc();
    }

    #region 悬浮水晶

    void UpdateStoneProgress(int lastCuleId, int stoneId, int pieceId, float progress, float total, bool isInit)
    {
        // Ignores updates whose piece id has no config row. With isInit the bar is set at once
        // from the manager's current state; otherwise the icon switches to the new piece and a new
        // lerp target is set.
        CfgFloatingPiece piece = CfgFloatingPiece.Get(pieceId);
        var lastCule = CfgFloatingClue.Get(lastCuleId);
        if (piece != null)
        {
            if (isInit)
            {
                InitStoneProgress(Singleton<FloatingStoneManager>.Instance.curStone, Singleton<FloatingStoneManager>.Instance.curPiece, Singleton<FloatingStoneManager>.Instance.curProgress, Singleton<FloatingStoneManager>.Instance.curTotal);
            }
            else
            {
                m_floatStoneBtn.transform.Find("icon").GetComponent<UISprite>().spriteName = piece.icon + "_0";

                // After clue types 1 and 7 the bar update waits 2 seconds; other clue types update
                // right away.
                if (lastCule.type == 1 || lastCule.type == 7)
                {
                    // The timer id is kept so OnPreDestroy can cancel it, and hasClosed guards the
                    // case where the panel closed while the timer was still pending.
                    timer1 = TimerUtil.SetTimeOut(2, delegate()
                    {
                        if (hasClosed) { return; }

                        // A zero ratio becomes a full bar: progress 0 with total 5 gives a target
                        // of 1. StoneProgress then fills the bar and, unless every stone is
                        // collected, empties it again. A non-zero ratio such as 2 of 5 gives 0.4.
                        m_StoneProgress = progress / total == 0 ? 1f : progress / total;
                        m_StoneTotal = total;
                        // The lerp starts from whatever fill is displayed now, so an update that
                        // arrives mid-animation continues smoothly from the current position.
                        m_oldStoneProgress = m_stoneBar.fillAmount;
                    });
                }
                else
                {
                    m_StoneProgress = progress / total;
                    m_StoneTotal = total;
                    m_oldStoneProgress = m_stoneBar.fillAmount;
                }
            }
        }
    }
    void StoneProgress()
    {
        // Lerps from m_oldStoneProgress to m_StoneProgress using the elapsed time as the factor.
        // For example, from 0.2 to 0.6, after 0.5 seconds the bar shows 0.4, and at one second it
        // reaches 0.6 and stops.
        if (m_curStoneProgress != m_StoneProgress)
        {
            m_CurTime += Time.deltaTime;
            m_curStoneProgress = Mathf.Lerp(m_oldStoneProgress, m_StoneProgress, m_CurTime);
            m_stoneBar.fillAmount = m_curStoneProgress;
            if (m_curStoneProgress == m_StoneProgress || m_CurTime >= 1f)
            {
                m_CurTime = 0f;
                // A finished full bar wraps to empty unless the manager reports that every stone
                // is collected, ready for the next piece. Setting both values to 0 makes them
                // equal again, which stops further updates.
                if (m_StoneProgress == 1f && !Singleton<FloatingStoneManager>.Instance.getAll)
                {
                    m_StoneProgress = 0f;
                    m_curStoneProgress = 0f;
                    m_stoneBar.fillAmount = 0f;
                }
            }
            if (m_StoneProgress > 0)
            {
                m_stoneLinght.gameObject.SetActive(true);
                // The light sweeps clockwise with the fill: 0.25 rotates it to -90 degrees and a
                // full bar to -360.
                m_stoneLinght.localEulerAngles = new Vector3(0, 0, m_curStoneProgress * -360);
            }
            else
            {
                m_stoneLinght.gameObject.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        StoneProgress();
    }

    /// <summary>
    /// Sets the bar at once, with no animation; a total of 0 gives an empty bar. It does not touch
    /// the lerp fields, so the next non-init update starts its lerp from the fill set here.
    /// </summary>
    private void InitStoneProgress(int stoneId, int pieceId, float progress, float total)
    {
        CfgFloatingPiece piece = CfgFloatingPiece.Get(pieceId);
        if (piece != null)
        {
            Transform ThisStoneLight = m_floatStoneBtn.transform.Find("Progress/Light");
            UISprite ThisStoneBar = m_floatStoneBtn.transform.Find("Progress/Bar").GetComponent<UISprite>();
            ThisStoneBar.fillAmount = total == 0 ? 0 : progress / total;
            m_floatStoneBtn.transform.Find("icon").GetComponent<UISprite>().spriteName = piece.icon + "_0";
            if (progress / total > 0)
            {
                ThisStoneLight.gameObject.SetActive(true);
                ThisStoneLight.localEulerAngles = new Vector3(0, 0, progress / total * -360);
            }
            else
            {
                ThisStoneLight.gameObject.SetActive(false);
            }
        }
    }

    public void ShowStonePieceVFX(Vector3 startpos)
    {
        // Set before the trails start loading; the trail load callbacks check it, and the first
        // trail's arrival clears it.
        isShowingStoneVFX = true;
        Transform vfxtransParent = m_floatStoneBtn.transform.FindChild("vfx");

        vfxtransParent.gameObject.SetActive(true);

        BethelMove vfx1 = m_floatStoneBtn.transform.FindChild("vfx/1").gameObject.RequireComponent<BethelMove>();
        BethelMove vfx2 = m_floatStoneBtn.transform.FindChild("vfx/2").gameObject.RequireComponent<BethelMove>();
        BethelMove vfx3 = m_floatStoneBtn.transform.FindChild("vfx/3").gameObject.RequireComponent<BethelMove>();

        TaskManager.GetInstance().TaskUIModule.GetTaskTipsPanel();
        // Start and end are flattened to z 0, so the flight moves only in the UI plane.
        Vector3 start = new Vector3(startpos.x, startpos.y, 0);

        Vector3 end = new Vector3(vfxtransParent.transform.position.x, vfxtransParent.transform.position.y, 0);
        EventSound.play("floatingsys_03");
        // The three trails share a start and end point but use different curve control points, so
        // they fan out. Only the first trail has an end callback, which unloads all three trails,
        // loads the arrival burst into slot 3 and plays the second sound.
        InitStonevfx(vfx1, 0, start, new Vector3(0.5f, 0f, 0), new Vector3(1.2f, 0f, 0), end, delegate()
        {
            isShowingStoneVFX = false;
            // Only trail slots 0 to 2 are cleared here; slot 3 is replaced inside the burst's load
            // callback.
            for (int i = 0; i < 3; i++)
            {
                if (m_floatStonevfx[i] != null)
                {
                    VFXManager.Instance.Unload(m_floatStonevfx[i]);
                }
                m_floatStonevfx[i] = null;
            }

            VFXManager.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_201", false, delegate(VFXffect vfx, object[] arrobj)
            {
                // Any earlier burst is unloaded before the new one is stored, so repeated
                // animations keep a single burst loaded.
                if (m_floatStonevfx[3] != null)
                {
                    VFXManager.Instance.Unload(m_floatStonevfx[3]);
                }
                // If the target node is gone by the time loading finishes, the new effect is
                // unloaded so it does not leak.
                if (vfx != null && vfxtransParent != null)
                {
                    vfx.transform.parent = vfxtransParent.transform;
                    vfx.transform.localPosition = Vector3.zero;
                    vfx.ResetScale();

                    Common.UnityUtils.SetLayerRecursively(vfx.transform, vfxtransParent.gameObject.layer);
                    m_floatStonevfx[3] = vfx;
                    UIVFXRenderQueue.SetUIVFXRenderQueue(vfx, m_floatStoneIcon, true);                    
                }
                else
                {
                    if (vfx != null)
                    {
                        VFXManager.Instance.Unload(vfx);
                    }
                }
            });

            EventSound.play("floatingsys_04");
        });
        InitStonevfx(vfx2, 1, start, new Vector3(0.5f, 0.4f, 0), new Vector3(1.3f, 0.4f, 0), end);
        InitStonevfx(vfx3, 2, start, new Vector3(0.8f, 0.3f, 0), new Vector3(1.2f, 0.4f, 0), end);
    }

    private void InitStonevfx(BethelMove bethel, int ffectIndex, Vector3 startpos, Vector3 pos1, Vector3 pos2, Vector3 endPos, BethelMove.MoveEndAction endevent = null)
    {
        // Sets up the curve from start through the two control points to the end, using 2 for the
        // timing arguments, and then restarts the movement.
        bethel.InitBethelMove(bethel.gameObject, startpos, pos1, pos2, endPos, 2f, endevent, 2f, true);
        bethel.PlayAgain();
        // A trail is loaded only when its slot is empty, so a slot that still holds a trail keeps
        // it without reloading.
        if (m_floatStonevfx[ffectIndex] == null)
        {
            VFXManager.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_200", false, new Action<VFXffect, object[]>((vfx, arrobj) =>
            {
                // Another load may have filled the slot in the meantime; that effect is unloaded
                // so the slot keeps only the newest one.
                if (m_floatStonevfx[ffectIndex] != null)
                {
                    VFXManager.Instance.Unload(m_floatStonevfx[ffectIndex]);
                }
                // A trail that finishes loading after the animation has ended (isShowingStoneVFX
                // false) or after its node is gone is unloaded instead of attached.
                if (vfx != null && bethel != null && isShowingStoneVFX)
                {
                    vfx.transform.parent = bethel.transform;
                    Common.UnityUtils.SetLayerRecursively(vfx.transform, bethel.gameObject.layer);
                    vfx.transform.localPosition = Vector3.zero;
                    vfx.ResetScale();
					// The local scale of 500 is set after ResetScale and therefore overrides it.
					vfx.transform.localScale = 500*Vector3.one;
                    m_floatStonevfx[ffectIndex] = vfx;

                    UIVFXRenderQueue.SetUIVFXRenderQueue(vfx, m_floatStoneIcon, true);                    
                }
                else
                {
                    if (vfx != null)
                    {
                        VFXManager.Instance.Unload(vfx);
                    }
                }
            }));
        }
    }

    #endregion

    #region 功能提示

    void HintFunc()
    {
        // Picks the first config entry, in GetAll order, whose unlock condition the player has not
        // met yet. Type 1 entries are compared with the player's level and type 2 entries with the
        // current main task id; other types are skipped. For example, at level 30 with type 1
        // entries for levels 20 and 35, the first is skipped and the second becomes the hint.
        CfgMainmenu_FunctionOpen[] all_hintfunc = CfgMainmenu_FunctionOpen.GetAll();
        LocalPlayer lp = CommonHelper.EntityHelps.GetLP();

        // With no main task the id stays 0, so the first type 2 entry whose param is above 0
        // qualifies.
        int curTaskId = 0;
        if (TaskManager.GetInstance().CurMainTask != null)
        {
            curTaskId = TaskManager.GetInstance().CurMainTask.ID;
        }

        // The hint is cleared first. If there is no local player the method returns here without
        // calling UpdateHintBtn, so the button keeps its previous content.
        hint = null;
        if (lp == null)
        {
            return;
        }

        for (int i = 0; i < all_hintfunc.Length; i++)
        {
            if (all_hintfunc[i].type == 1)
            {
                if (lp.GetProp_Level() >= all_hintfunc[i].param)
                {
                    continue;
                }
                else
                {
                    hint = all_hintfunc[i];
                    break;
                }
            } else if (all_hintfunc[i].type == 2)
            {
                if (curTaskId < all_hintfunc[i].param)
                {
                    hint=all_hintfunc[i];
                    break;
                }
            }
        }
        UpdateHintBtn();
    }

    void OnPlayerLevelChange(int level)
    {
        // Caches the current scene's map config when none is cached yet; OnChangeMap replaces it
        // on every map change.
        int openlevel = Cfgglobalsetup.GetInt("transformopenlevel");

        Scene si = WorldState.activeScene;
        if (m_map == null)
            m_map = si == null ? null : Cfgmapsetting.Get(si.mapId);

        // 技能解锁
        if (lvTmp != 0 && !Singleton<SkillManager>.Instance.playerLevelUpFlag)
        {
            Singleton<SkillManager>.Instance.playerLevelUpFlag = true;
            Singleton<RedPointManager>.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.Skill });
        }

        lvTmp = level;

        // Equipment and mount red points depend on level, so they are re-evaluated only when their
        // menus are unlocked.
        if (MainMenuPanel.IsMenuActive(TMenuType.EquipRefining))
        {
            Singleton<RedPointManager>.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.EquipRefining, RedPointType.EquipUpStar });
        }

        if (MainMenuPanel.IsMenuActive(TMenuType.Mount))
        {
            Singleton<RedPointManager>.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.PetWeaponUp});
        } 

        HintFunc();
        UpdateBtnState(m_map);
    }

    void PlayLevelUp()
    {
        // Both tweens restart from their beginning, so a second level up during the banner replays
        // it from the start.
        LevelUpSprite.gameObject.SetActive(true);
        TweenPosition tweenPos = LevelUpSprite.GetComponent<TweenPosition>();
        TweenAlpha tweenAlpha = LevelUpSprite.GetComponent<TweenAlpha>();
        tweenPos.ResetToBeginning();
        tweenAlpha.ResetToBeginning();
        tweenPos.PlayForward();
        tweenAlpha.PlayForward();
        // Adds up both tweens' delays and durations, which is never shorter than the longer tween
        // alone. For example, alpha 0.5 + 1 and position 0 + 1 give 2.5 seconds, and the banner
        // hides 0.2 seconds after that.
        float animationTime = tweenAlpha.delay + tweenAlpha.duration + tweenPos.delay + tweenPos.duration;
        timer2 = TimerUtil.SetTimeOut(animationTime + 0.2f, delegate()
        {
            if(hasClosed) 
            {
                return;
            }
            LevelUpSprite.gameObject.SetActive(false);
        }
        );
    }

    #endregion

    #region 交叉地图
    /// <summary>
    /// A null map falls back to the active scene's config, and the result becomes the cached m_map.
    /// The system button is hidden on arena, cross-server, wedding and homestead maps.
    /// UpdateBtnState then sets the same button again from its own map list, and its result is what
    /// remains unless the map is null.
    /// </summary>
    void OnChangeMap(Database.Cfgmapsetting map)
    {
        Scene si = WorldState.activeScene;
        if (map == null)
            map = si == null ? null : Cfgmapsetting.Get(si.mapId);
        m_map = map;

        if (MapUtil.MapIsArena(map) || MapUtil.MapIsInCross(map) || MapUtil.MapIsWedding(map) || MapUtil.MapIsHomestead(map))
        {
            m_systemBtn.SetActive(false);
            CloseBottomLeftFunc(false);
        }
        else
        {
            m_systemBtn.SetActive(true);
        }

        UpdateBtnState(map);
        // The system menu is always closed after a map change, so the slide tweens start from
        // their closed position on the new map.
        CloseBottomLeftFunc(false);
    }

    #endregion

    #region 红点
    void UpdateRedPoint(RedPointType type)
    {
        // Refreshes the HUD markers tied to the changed type. After the switch, the right-menu red
        // point is recomputed from its own type list whatever type arrived.
        switch (type)
        {
            case RedPointType.Skill:
            case RedPointType.EquipRefining:
            case RedPointType.EquipUpStar:
            case RedPointType.EquipInlay:
            case RedPointType.EquipSmelt:
            case RedPointType.EquipRecast:
            case RedPointType.GoddessRes:
                // The head red point lights for skill or package red points, and for equipment red
                // points only while the strengthen panel is not open, so it does not repeat what
                // that panel already shows.
                headRedPoint.gameObject.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Skill, RedPointType.Package) || (!RoleIntensify.m_panelOpened && Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.EquipRefining, RedPointType.EquipUpStar, RedPointType.EquipInlay, RedPointType.EquipSmelt, RedPointType.EquipRecast)));
            break;
            case RedPointType.Package:
                b_backpckRedPoint.alpha = Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Package) ? 1 : 0;
                headRedPoint.gameObject.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Skill, RedPointType.Package) || (!RoleIntensify.m_panelOpened && Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.EquipRefining, RedPointType.EquipUpStar, RedPointType.EquipInlay, RedPointType.EquipSmelt, RedPointType.EquipRecast)));
            break;
            case RedPointType.Friend:
            case RedPointType.Email:
                // The social button has three states, in priority order: new mail, then new friend
                // messages, then idle. Only the idle state stops the shake animation, levels its
                // rotation and shrinks the red point to zero scale.
                socialSprite.transform.localPosition = Vector3.zero;
                if (Singleton<MailPanelLogic>.Instance.UpdateRedPoint())
                {
                    UIResourPath.SetAllIcon(ResourceType.MainMenu, socialSprite, "19");
                    socialLabel.text = TextManager.GetText_S(TextDef.newinformation);
                    socialAnimation.enabled = true;
                }
                else if (Singleton<FriendsManager>.Instance.GetNewMsg())
                {
                    UIResourPath.SetAllIcon(ResourceType.MainMenu, socialSprite, "23");
                    socialSprite.transform.localPosition = new Vector3(0, 0, -10);
                    socialLabel.text = TextManager.GetText_S(TextDef.newmail);
                    socialAnimation.enabled = true;
                }
                else
                {
                    UIResourPath.SetAllIcon(ResourceType.MainMenu, socialSprite, "22");
                    socialLabel.text = TextManager.GetText_S(TextDef.socialization);
                    socialAnimation.enabled = false;
                    socialAnimation.transform.localEulerAngles = Vector3.zero;
                    socialRedPoint.localScale = Vector3.zero;
                }
                break;
            case RedPointType.ApplayFriend:
                // The application button shows the count of pending friend applications and is
                // hidden when there are none.
                if (Singleton<FriendsManager>.Instance.GetApply() > 0)
                {
                    friendApplyBtn.gameObject.SetActive(true);
                    friendApplyLab.text = Singleton<FriendsManager>.Instance.GetApply().ToString();
                }
                else
                {
                    friendApplyBtn.gameObject.SetActive(false);
                }
                break;
            case RedPointType.Copy:
            break;
            case RedPointType.Fashion:
            break;
            case RedPointType.Goddess:
            break;
            case RedPointType.PetLand:
               // The pet-land button is shown only while a territory being exploited is recorded
               // (id above 0).
               if(Singleton<MountAndPet.MAndPManager>.Instance.ExploitPetlandId>0)
                {
                    m_PetlandBtn.gameObject.SetActive(true);
                  
                }
                else
                {
                    m_PetlandBtn.gameObject.SetActive(false);
                }
                break;

            case RedPointType.PetRebron:
                break;
            case RedPointType.PushFirend:
                // The recommended-friends button is shown while the push list has at least one
                // entry.
                if (Singleton<FriendsManager>.Instance.pushListInfo!=null && Singleton<FriendsManager>.Instance.pushListInfo.Count > 0)
                {
                    m_PushFriendBtn.gameObject.SetActive(true);
                }
                else
                {
                    m_PushFriendBtn.gameObject.SetActive(false);
                }
                break ;
            case RedPointType.ActiveReward:
                 // Scale 0 hides the red point while leaving its object active.
                 m_playMethodRedPoint.localScale=Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.ActiveReward)?Vector3.one:Vector3.zero;
                 break;
            case RedPointType.FloatStone:
                UnityEngine.Transform _rp = m_floatStoneBtn.transform.Find("RedPoint");
                _rp.localScale = Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.FloatStone) ? Vector3.one : Vector3.zero; 
                break;
        }
        // These types light the system-menu dot. SetSystemShow shrinks the dot to zero scale while
        // the menu is open.
        rightMenuRedPoint.gameObject.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(
            RedPointType.Closet,
            RedPointType.PetRebron,
            RedPointType.Guild,
            RedPointType.GuildGodBless, RedPointType.GuildUpgrade, RedPointType.GuildPray,
            RedPointType.MarriageRingUpgrade, RedPointType.MarriageSkillUpgrade, RedPointType.MonsterHandbook,
            RedPointType.Home_Pick, RedPointType.Home_Insert,
            RedPointType.LifeSkill));
    }
    #endregion

    #region 按钮状态切换
    private void UpdateBtnState(Cfgmapsetting cfgMap)
    {
        // Returns at once on a null map, which leaves every widget as it was. The TopRight block
        // reads m_map rather than cfgMap, so callers store m_map first; both callers in this class
        // do.
        if (cfgMap == null)
            return;
        // The system button and the backpack button are hidden on the same nine map kinds.
        if (m_systemBtn != null)
            m_systemBtn.gameObject.SetActive(
                !MapUtil.MapIsDate(cfgMap) && 
                !MapUtil.MapIsArena(cfgMap) && 
                !MapUtil.MapIsSokoban(cfgMap) && 
                !MapUtil.MapIsPoolParty(cfgMap) && 
                !MapUtil.MapIsFindTreasure(cfgMap) && 
                !MapUtil.MapIsGuildPVPBattle(cfgMap) && 
                !MapUtil.MapIsRace(cfgMap) && 
                !MapUtil.MapIsBattleRoyale(cfgMap) && 
                !MapUtil.MapIsHomestead(cfgMap)
                );
        if (Left != null)
            Left.gameObject.SetActive(!MapUtil.MapIsDate(cfgMap));
        if (socialBtn != null)
            socialBtn.gameObject.SetActive(!MapUtil.MapIsDate(cfgMap));
        if (TopRight != null)
        {
            m_dayNight.SetActive(cfgMap.id != 8001 && !MapUtil.MapIsDate(cfgMap) && !MapUtil.MapIsSokoban(cfgMap) && !MapUtil.MapIsPoolParty(cfgMap) && !MapUtil.MapIsFindTreasure(cfgMap));
            // The activity tip needs both the request saved by SetActivityTipsBtn and a normal
            // field map.
            m_activityTips.SetActive(activityactive && m_map.GetMapType() == TMapType.Map);

            // On normal field maps the shared countdown is hidden; on other map types it keeps
            // whatever SetMainPanelCountDown last set.
            if (m_map.GetMapType() == TMapType.Map)
            {
                commCountDownObj.SetActive(false);
            }

            bool isFloatingOpen = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673670u);
            m_floatStoneBtn.SetActive(m_map.GetMapType() == TMapType.Map && isFloatingOpen);

            TopRight.gameObject.SetActive(!MapUtil.MapIsHomestead(cfgMap));
        }

        if (BottomRight != null)
            BottomRight.gameObject.SetActive(!MapUtil.MapIsSokoban(cfgMap) && !MapUtil.MapIsPoolParty(cfgMap) && !MapUtil.MapIsRace(cfgMap) && !MapUtil.MapIsHomestead(cfgMap));
        if (m_Expbtn != null)
        {
            m_Expbtn.gameObject.SetActive(cfgMap.subtype == 5 || cfgMap.subtype == 22);
        }
        if (m_backpackBtn != null)
        {
            m_backpackBtn.gameObject.SetActive(
                !MapUtil.MapIsDate(cfgMap) && 
                !MapUtil.MapIsArena(cfgMap) && 
                !MapUtil.MapIsSokoban(cfgMap) && 
                !MapUtil.MapIsPoolParty(cfgMap) && 
                !MapUtil.MapIsFindTreasure(cfgMap) && 
                !MapUtil.MapIsGuildPVPBattle(cfgMap) && 
                !MapUtil.MapIsRace(cfgMap) && 
                !MapUtil.MapIsBattleRoyale(cfgMap)  && 
                !MapUtil.MapIsHomestead(cfgMap)
                );
        }
        if (m_activity != null)
            m_activity.UpdateLeaveMapBtnState(cfgMap);
        if (m_itemUse != null)
        {
            // Item shortcuts are hidden in arenas and guild PvP, and hang-up availability is
            // refreshed for the new map.
            m_itemUse.gameObject.SetActive(!MapUtil.MapIsArena(cfgMap) && !MapUtil.MapIsGuildPVPBattle(cfgMap));
            m_itemUse.UpdateHangupEnable();
        }

        if (medicineItem != null)
        {
            medicineItem.SetActive(!MapUtil.MapIsBattleRoyale(cfgMap));
        }


        if (m_rolePet)
            m_rolePet.gameObject.SetActive(!MapUtil.MapIsSokoban(m_map) && !MapUtil.MapIsPoolParty(cfgMap) && !MapUtil.MapIsDate(cfgMap) && !MapUtil.MapIsFindTreasure(cfgMap) && !MapUtil.MapIsRace(cfgMap) && !MapUtil.MapIsHomestead(cfgMap) && !MapUtil.MapIsBattleRoyale(cfgMap));
        if (bottom != null)
            bottom.gameObject.SetActive(!MapUtil.MapIsRace(cfgMap));
        if (SwitchNode != null)
            SwitchNode.SetActive(!MapUtil.MapIsRace(cfgMap) && !MapUtil.MapIsBattleRoyale(cfgMap));
        if (TopLeft != null)
            TopLeft.gameObject.SetActive(!MapUtil.MapIsHomestead(cfgMap));

        // These helpers run last because they depend on the visibility choices above and on the
        // hint from HintFunc.
        UpdateHintBtn();
        UpdatePowerUpBtn(cfgMap);
        UpdatePlayeMethodBtn(cfgMap);

        UpdateBottomBtnsForBattle(cfgMap);
    }

    void UpdateBottomBtnsForBattle(Cfgmapsetting map)
    {
        // On battle-royale maps the bottom buttons shrink to zero scale instead of being
        // deactivated, so their objects and scripts stay active. The chained assignment gives
        // every listed node the same scale.
        bool battle = MapUtil.MapIsBattleRoyale(map);
        BottomNode_raceVfx.localScale = BottomNode_BeibaoButton.localScale =
          BottomNode_teamInvite.localScale = BottomNode_Phiz.localScale =
          BottomNode_Chat_camera.localScale = BottomNode_Chat_GoodsPrompt.localScale =
          BottomNode_YMTalkOffset.localScale = BottomNode_GuildRecruited.localScale =
          BottomNode_ShowGrid.localScale = BottomNode_Chat_Social.localScale = BottomNode_LifeSkill.localScale = battle ? Vector3.zero : Vector3.one;
    }

    void UpdateHintBtn()
    {
        // Fills the hint button's icon, description and function name from the current hint, and
        // needs a cached map to do so. With no hint the button is hidden.
        if (hint != null)
        {
            Scene si = WorldState.activeScene;
            if (m_map == null && si != null)
                m_map = si == null ? null : Cfgmapsetting.Get(si.mapId);
            if (m_map == null)
                return;

            UISprite icon = m_hintFunction.FindChild("Sprite").GetComponent<UISprite>();
            icon.spriteName = hint.icon;

            UILabel desc = m_hintFunction.FindChild("Name").GetComponent<UILabel>();
            desc.text = hint.namedescribe;

            UILabel openfun = m_hintFunction.FindChild("Func").GetComponent<UILabel>();
            openfun.text = hint.name.ToString();
            return;
        }

        m_hintFunction.gameObject.SetActive(false);
    }
    bool powerUpState = false;
    void UpdatePowerUpBtn(Cfgmapsetting cfgMap)
    {
        // The cached state records whether this map and the menu unlock allow the button at all;
        // ShowPowerUpBtn can only hide it further, never show it where this is false.
        powerUpState = MainMenuPanel.IsMenuActive(TMenuType.ImproveForcePanel) && cfgMap != null && cfgMap.ImprovePower_open == 1;

        m_powerUP.SetActive(powerUpState);
    }

    public void ShowPowerUpBtn(bool show)
    {
        m_powerUP.SetActive(show && powerUpState);
    }

    void UpdatePlayeMethodBtn(Cfgmapsetting cfgMap)
    {
        // The daily play-method button appears only on normal field maps once its menu is
        // unlocked.
        m_playMethod.gameObject.SetActive(MainMenuPanel.IsMenuActive(TMenuType.PlayMethod) && cfgMap.GetMapType() == TMapType.Map);
    }

    #endregion

    #region 系统按钮显示控制
    /// <summary>
    /// 设置系统按钮的显示状态
    /// </summary>
    /// <param name="state">系统按钮的显示状态</param>
    public void SetSystemShow(bool state)
    {
        // The arrow is rotated 180 degrees while closed and 0 while open. The system-menu red dot
        // is shrunk to zero scale while the menu is open.
        m_isShowSystem = state;
        m_systemBtn.transform.localRotation = Quaternion.Euler(0, 0, (m_isShowSystem == false ? 180 : 0));
        rightMenuRedPoint.localScale = m_isShowSystem ? Vector3.zero : Vector3.one;
    }
    #endregion

    #region 隐藏主面板
    public void ShowMainPanelByTSD(bool isShow)
    {
        // Shows or hides most HUD regions together; the shared countdown is set the opposite way,
        // so it is visible while the rest is hidden.
        tweenBottomRSkill.gameObject.SetActive(isShow);
        bottomLeft.FindChild("System").gameObject.SetActive(isShow);
        BottomRight.gameObject.SetActive(isShow);
        TopLeft.gameObject.SetActive(isShow);
        if (TopRight != null)
        {
            m_dayNight.SetActive(isShow);
            m_activityTips.SetActive(isShow);
            commCountDownObj.SetActive(!isShow);
            m_floatStoneBtn.SetActive(isShow);
        }
        if (m_activity != null)
        {
            m_activity.SetTopRightFunShow(isShow);
        }
        m_playMethod.gameObject.SetActive(isShow);
        Left.gameObject.SetActive(isShow);
        m_topTrs.gameObject.SetActive(isShow);

        MainMenuPanel mmp = Common.UIManager.Instance.FindUISceneByType<MainMenuPanel>(false);
        if (mmp != null)
        {
            mmp.gameObject.SetActive(isShow);
        }

        ActivityPanel ap = Common.UIManager.Instance.FindUISceneByType<ActivityPanel>(false);
        if (ap != null)
        {
            ap.gameObject.SetActive(isShow);
        }

        // The task tips and team panels follow the same visibility.
        TaskManager.GetInstance().TaskUIModule.ShowTaskTipsAndTeamPanel(isShow);
    }

    public void ShowMainPanelByRoom(bool isShow)
    {
         
    }

    #endregion

    #region 右上头像

    public static void SetTargetHead(Character character)
    {
        // Static so that code without a panel reference can set the targeted character's head; it
        // does nothing when no MainPanel is loaded.
        MainPanel mp = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
        if (mp != null && mp.m_otherHead != null)
        {
            mp.m_otherHead.SetRole(character);
        }
    }

    #endregion


    #region 交易按钮
    public void SetBackPack(bool isfFull)
    {
    }
    #endregion

    public void SetMainStyle(bool isOne)
    {
        this.isOne = isOne;
    }

    public void SetCrossMainPanelShow(bool isInCross)
    {
        // Zero scale hides the top bar and the left panel in cross-server areas while keeping them
        // active.
        Vector3 scale = isInCross ? Vector3.zero : Vector3.one;
        m_topTrs.localScale = scale;
        m_mainLeft.transform.localScale = scale;
    }

    public void ShowExpMapUI(int mapID, bool isShow)
    {

    }

    public void SetMainPanelCountDown(bool isShow, string time, uint uintTime = 0, bool isShowFloatCountdown = true)
    {
        // The countdown is set even when hidden. The floating countdown is started only when the
        // countdown is shown and the caller allows it.
        commCountDownObj.SetActive(isShow);
        commonCountDown.SetTime(uintTime);
        if (isShow)
        {
            if (isShowFloatCountdown)
            {
                FloatCountdown.FloatCountdown.Instance.SetTime(uintTime);
            }
        }
    }

    public override void OnUpdate()
    {
        // The red-envelope countdown goes down every frame, but it is acted on only while
        // m_isShowRed is set.
        m_redLastTime -= Time.deltaTime;
        if (m_isShowRed)
        {
            if (m_redLastTime <= 0)
            {
                TimeUp();
            }
            else
            {
                if (m_lastTime.isActiveAndEnabled)
                    m_lastTime.text = string.Format("[00ff00]00:{0}{1}", m_redLastTime > 10 ? "" : "0", ((int)m_redLastTime).ToString());
            }
        }

        //玩家一段时间不操作会弹出公会招募的小窗口
        if (lastShowGuildRecruitedTime != 0 && 
            (Time.time - lastShowGuildRecruitedTime) >= 300f)
        {
            ShowGuildRecruited(false);
        }
    }

    /// <summary>
    /// Ids of the pending timeouts: timer1 for the delayed stone update, timer2 for hiding the
    /// level-up banner, and timer3 and timer4 for hiding the plane tips. OnPreDestroy cancels all
    /// four.
    /// </summary>
    int timer1 = 0, timer2 = 0;
    int timer3 = 0, timer4 = 0;

    protected override void OnPreDestroy()
    {
        // Timers are cancelled first so no delayed callback runs against a panel being torn down.
        TimerUtil.RemoveTimeOut(timer1);
        TimerUtil.RemoveTimeOut(timer2);
        TimerUtil.RemoveTimeOut(timer3);
        TimerUtil.RemoveTimeOut(timer4);
        // Sub-panel teardown is wrapped so that an exception there still lets the unsubscriptions
        // below run.
        try
        {
            if(m_meditationVFV != null && Singleton<VFXManager>.Instance != null)
            {
                Singleton<VFXManager>.Instance.Unload(m_meditationVFV);
            }
            ForceChangePanel.Close();
            m_roleAttribute.Destroy();
            m_rolePet.Destroy();

            if (m_otherHead != null)
            {
                m_otherHead.Destroy();
            }
            m_activity.Destroy();
            m_controlSkill.Destroy();
            m_mainLeft.Destroy();
            m_itemUse.Destroy();
            m_simpleChat.Destory();
            m_mainPanel = null;
            main_YMTalkFunc.OnPreDestroy();
        }
        catch (Exception e)
        { }

        // Each removal mirrors a subscription in OnUIResLoaded; leaving one out would keep calling
        // a destroyed panel.
        Game.Sig.property.slot_AttributeChange_int -= AttributeChange;
        Game.Sig.property.slot_LevelUpTo -= OnPlayerLevelChangeHandel;
        Game.Sig.scene.slot_ChangeMap -= OnChangeMap;
        Game.Sig.scene.slot_EnterScene -= EnterScene;
        Game.Sig.task.slot_CompleteTask -= TaskComplete;
        Game.Sig.Setting.slot_RecvSettingInfoEX -= GameEventListener;

        if (Singleton<FloatingStoneManager>.Instance != null)
        {
            Singleton<FloatingStoneManager>.Instance.m_updateStoneProgressHandle -= UpdateStoneProgress;
        }

        if (Singleton<RedPointManager>.Instance != null)
        {
            Singleton<RedPointManager>.Instance.RemoveRedPointUpdateUI(UpdateRedPoint, new RedPointType[]{
            RedPointType.Goddess,RedPointType.Skill,RedPointType.Package,RedPointType.GoddessRes,
            RedPointType.EquipRefining,RedPointType.EquipUpStar,RedPointType.EquipInlay,RedPointType.EquipInlay,RedPointType.EquipSmelt,RedPointType.EquipRecast,
            RedPointType.Closet,
            RedPointType.Welfare,RedPointType.Daily,RedPointType.ActiveReward,RedPointType.Wing,
            RedPointType.PetRebron,RedPointType.PetWeaponUp,RedPointType.SevenDayTarget,RedPointType.Achievement,RedPointType.WeaponImprove,
            RedPointType.Email,RedPointType.Friend,RedPointType.ApplayFriend,RedPointType.ResourceMake,RedPointType.PetLand,RedPointType.PushFirend,RedPointType.FloatStone,
            RedPointType.MarriageRingUpgrade,RedPointType.MarriageSkillUpgrade,RedPointType.MonsterHandbook,
            RedPointType.Guild,RedPointType.GuildGodBless,RedPointType.GuildUpgrade,RedPointType.GuildPray
        });
        }
    }

    public void countDownExpPanel()
    {
        // Unity's InvokeRepeating calls a method on this component by the name given, first at
        // once and then every second. The name is resolved at run time, so renaming the target
        // breaks this without a compile error.
        InvokeRepeating("CountDown", 0, 1);
    }

    public void SetPrompt(int promptCount)
    {
        if (m_prompt != null)
        {
            // A count of 0 hides the badge; any other count shows it with that number.
            if (promptCount == 0)
            {
                m_prompt.SetActive(false);
            }
            else
            {
                m_prompt.SetActive(true);
                m_promptLb.text = promptCount.ToString();
            }
        }
    }

    public static void SetTempActivityBtn(string showName, string iconName, System.Action action = null)
    {
    }

    public static void HideTempActivityBtn()
    {
    }

    public void DetectionUI()
    {
        // Called when the background detection box is pressed: it closes the PK-mode menu, both
        // buff popups and the voice-talk list.
        m_roleAttribute.OnClick_ChangePKMode(null, false);
        m_roleAttribute.CloseBufShowPanel();
        m_otherHead.CloseBufShowPanel();

        main_YMTalkFunc.CloseListRoot();
    }

    public void SetTopShow(bool isShow)
    {
        // Looks the Top node up by path each time instead of using the cached m_topTrs.
        rootTransform.Find("Top").gameObject.SetActive(isShow);
    }

    #region 红包

    public void ShowSingleRedEnvelope(bool show)
    {
        m_singleRedEnvelope.gameObject.SetActive(show);
    }

    public void SetMoreRedEnvelopeList(List<redEnvelopeBaseInfo> list)
    {
        // Reuses existing children and clones the first child for any extra entries, so the grid
        // must always keep at least one template child. For example, five envelopes over three
        // children clones two, and one envelope over three hides the last two.
        Transform redTrans = null;
        m_redList.gameObject.SetActive(true);
        for (int i = 0; i < list.Count; i++)
        {
            if (i < m_redList.transform.childCount)
            {
                redTrans = m_redList.transform.GetChild(i);
                redTrans.gameObject.SetActive(true);
            }
            else
            {
                GameObject red = GameObject.Instantiate(m_redList.transform.GetChild(0).gameObject) as GameObject;
                redTrans = red.transform;
                redTrans.parent = m_redList.transform;

            }
            redTrans.Reset();
            // Each entry's name is set to the envelope's UID; OnClick_TakeRed parses the name back
            // to know which envelope to grab.
            redTrans.name = list[i].m_redUID.ToString();
            UIEventListener.Get(redTrans.gameObject).onClick = OnClick_TakeRed;
        }
        for (int j = list.Count; j < m_redList.transform.childCount; j++)
        {
            m_redList.transform.GetChild(j).gameObject.SetActive(false);
        }
        // The grid is repositioned after children are shown, hidden or added, so it lays out only
        // the visible entries.
        m_redList.transform.GetComponent<UIGrid>().Reposition();
    }
    #endregion

    public void AttributeChange(Character character, RolebaseAttribute type, Int32 value, bool relativeValue)
    {
        // Only the local player's attribute changes are handled.
        if (character != null && character.IsLocalPlayer())
        {
            switch (type)
            {
                case RolebaseAttribute.PriProp_WorldRedEnvelope:
                    // The world-envelope button follows the value (shown for 1), and any change
                    // restarts the 60-second countdown.
                    m_moreRedEnvelope.gameObject.SetActive(value == 1);
                    m_redLastTime = 60f;
                    m_isShowRed = true;
                    break;
                case RolebaseAttribute.PriProp_MeditationExp:
                    MuseBthswitch(character);
                    break;
                case RolebaseAttribute.CrossFlaging:
                    // A change in cross-server state can hide or show the play-method button, so
                    // it is re-evaluated for the player's current map.
                    Cfgmapsetting ms = Cfgmapsetting.Get(character.scene.mapId);
                    if (ms != null)
                    {
                        UpdatePlayeMethodBtn(ms);
                    }
                    break;

            }
        }
    }

    public void MuseBthswitch(Character character = null)
    {
        // Reads the character's meditation exp and level and looks up the offline-exp cap for that
        // level; the zero-cap branch runs before the ratio so the division never sees 0.
        if (character!=null)
        {
            Int32 value = character.props.GetBaseProp<Int32>(RolebaseAttribute.PriProp_MeditationExp);

            Int32 lv = character.props.GetBaseProp<Int32>(RolebaseAttribute.Level);

            CfgindexFunction ifun = CfgindexFunction.Get(lv);

            if (ifun!=null)
            {
                Int32 freemax = ifun.OffLineExpFreeAll;
                float freetime = Cfgglobalsetup.GetFloat("exp_autoget")/10000;
                if (freemax==0)
                {
                    m_museiconBtn.SetActive(false);
                }
                else
                {
                    if (((float)value / freemax) > 0.125)
                    {
                        m_museiconBtn.SetActive(false);
                    }
                    else
                    {
                        m_museiconBtn.SetActive(false);
                    } 
                }
                
            } 
        }
        else
        { 
            m_museiconBtn.SetActive(false);
        }
    } 

    void TimeUp()
    {
        // The manager handles the expiry; clearing the flag stops OnUpdate from calling this every
        // frame afterwards.
        Singleton<RedEnvelopeManager>.Instance.TimeUp();
        m_isShowRed = false;
    }

    void OnClick_TakeMoreRed(GameObject go)
    {
        Singleton<RedEnvelopeManager>.Instance.RedEnvelopeQuery(1);
    }

    void OnClick_TakeRed(GameObject go)
    {
        // The object's name holds the envelope UID set in SetMoreRedEnvelopeList. After one grab
        // the whole list is hidden.
        Singleton<RedEnvelopeManager>.Instance.RobRedEnvelope(ulong.Parse(go.name));
        go.transform.parent.gameObject.SetActive(false);
    }

    void OnClick_TakeSingleRed(GameObject go)
    {
        Singleton<RedEnvelopeManager>.Instance.RobFriendRedEnvelope();
    }

    //生活技能

    void OnClick_UseLifeSkill(GameObject go)
    {
        // In two specific player states the skill is refused with a prompt and the button does not
        // change.
        uint stateId = LPersistentData.localPlayer.fsm.GetCurrentState().GetId();
        if (stateId == 2 || stateId == 11)
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.lifeskill_fish_autofind), null, null, 0,
                MsgPriority.Low, true, true);
            return;
        }

        bool started = false;
        // The target NPC comes from the player controller's blackboard, not from
        // ShowLifeSkillBtn's argument.
        Npc lifeSkillNpc = (LPersistentData.localPlayer.actionCmdController as PlayerController).blackboard.lifeSkillNpc;
        Cfgnpc npcData = Cfgnpc.Get(lifeSkillNpc.id);
        if (npcData.type == 16)
        {
            started = Singleton<LifeSkillManager>.Instance.UseLifeSkill(LifeSkillType.Fishing, lifeSkillNpc.code);
        }
        else if (npcData.type == 17)
        {
            // Mining first checks whether the player may mine this NPC; if not, a prompt is shown
            // and nothing starts.
            if (Singleton<LifeSkillManager>.Instance.CheckCanMining(npcData.id))
            {
                started = Singleton<LifeSkillManager>.Instance.UseLifeSkill(LifeSkillType.Mining, lifeSkillNpc.code);
            }
            else
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.equipExchange_levelLower), null, null, 0,
                    MsgPriority.Low, true, true);
            }
        }
        // Only when the skill actually starts does the button switch to its "_1" sprite and rebind
        // to the finish handler, making it a toggle.
        if (started)
        {
            UIEventListener.Get(go).onClick = OnClick_FinishLifeSkill;
            if (npcData.type == 16)
            {
                m_lifeSkillBtn.GetComponent<UISprite>().spriteName = "Fishing_1";
            }
            else if (npcData.type == 17)
            {
                m_lifeSkillBtn.GetComponent<UISprite>().spriteName = "Mine_1";
            }
        }
    }

    void OnClick_FinishLifeSkill(GameObject go)
    {
        // Stops whichever skill the blackboard NPC belongs to, restores the "_0" sprite and
        // prompt, and rebinds the start handler.
        Npc lifeSkillNpc = (LPersistentData.localPlayer.actionCmdController as PlayerController).blackboard.lifeSkillNpc;
        Cfgnpc npcData = Cfgnpc.Get(lifeSkillNpc.id);
        if (npcData.type == 16)
        {
            Singleton<LifeSkillManager>.Instance.FinishLifeSkill(LifeSkillType.Fishing);
            m_lifeSkillBtn.GetComponent<UISprite>().spriteName = "Fishing_0";
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.fish_stop), null, null, 0,
                MsgPriority.High, true, true);
        }
        else if (npcData.type == 17)
        {
            Singleton<LifeSkillManager>.Instance.FinishLifeSkill(LifeSkillType.Mining);
            m_lifeSkillBtn.GetComponent<UISprite>().spriteName = "Mine_0";
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.dig_stop), null, null, 0,
                MsgPriority.High, true, true);
        }
        UIEventListener.Get(go).onClick = OnClick_UseLifeSkill;
    }

    #region IGuideActionLayer Members

    /// <summary>
    /// Explicit interface property; the guide system reads it after PreGuideAction.
    /// </summary>
    bool? IGuideActionLayer.PreGuideActionDone { get; set; }

    void IGuideActionLayer.PreGuideAction()
    {
        // The property is an explicit interface member, so it is reachable only through an
        // interface-typed reference.
        IGuideActionLayer selfLayer = this;

        // No preparation is needed before a guide step, so it reports done at once.
        selfLayer.PreGuideActionDone = true;
    }

    void IGuideActionLayer.AfterGuideAction()
    {
    }

    bool IGuideActionLayer.CouldBeSkip(GameObject uiTarget)
    {
        // A guide step is skippable when its target button is already in the state the guide
        // wants: the system menu already open, or the activity panel already on its first line.
        if (uiTarget == null)
        {
            return false;
        }
        if (uiTarget == m_systemBtn)
        {
            return m_isShowSystem;
        }
        else if (uiTarget == activityPanel.ShowBtn)
        {
            if (activityPanel == null)
            {
                return false;
            }
            return activityPanel.m_isLineOne;
        }

        return false;
    }

    #endregion

    public void ShowMeditation(bool show)
    {
        // The meditation effect is loaded once and kept in m_meditationVFV; later calls replay it
        // instead of loading again.
        m_meditation.gameObject.SetActive(show);

        if (m_meditationVFV != null)
        {
            m_meditationVFV.Play(true, true, true);
        }
        else
        {
            VFXManager.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_86", false, delegate(VFXffect vfx, object[] arrobj)
            {
                // The check on this drops the load result when the panel was destroyed while
                // loading.
                if (vfx != null && this!=null)
                {
                    vfx.transform.parent = m_meditation;
                    vfx.transform.Reset();

                    Common.UnityUtils.SetLayerRecursively(vfx.transform, m_meditation.gameObject.layer);
                    vfx.Play(true, true, true);
                    m_meditationVFV = vfx;
                }
            });
        }
    }

    #region 平台跨服比赛

    public void ShowRaceSignUpVfx(bool isShow)
    {
        // Showing loads a fresh effect each time. The callback unloads any previous race effect
        // before storing the new one, so only one stays loaded; hiding unloads it.
        if (isShow)
        {
            VFXManager.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_123", false, delegate(VFXffect vfx, object[] arrobj)
            {
                if (vfx != null && this != null)
                {
                    if (m_raceVfx != null)
                    {
                        VFXManager.Instance.Unload(m_raceVfx);
                        m_raceVfx = null;
                    }
                    vfx.transform.parent = m_raceVfxRoot;
                    vfx.transform.Reset();
                    Common.UnityUtils.SetLayerRecursively(vfx.transform, m_raceVfxRoot.gameObject.layer);
                    vfx.Play(true, true, true);

                    // The scale of 500 is applied before ResetScale, so the final size is whatever
                    // ResetScale leaves.
                    vfx.transform.localScale = Vector3.one * 500;
                    vfx.ResetScale();

                    m_raceVfx = vfx;
            
                }
            });
        }
        else
        {
            if (m_raceVfx != null)
            {
                VFXManager.Instance.Unload(m_raceVfx);
                m_raceVfx = null;
            }
        }

    }

    public void ShowBattleSignUpVfx(bool isShow)
    {
        // Same load-and-replace pattern as the race effect, under the same root but tracked in its
        // own field.
        if (isShow)
        {
            VFXManager.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_129", false, delegate(VFXffect vfx, object[] arrobj)
            {
                if (vfx != null && this != null)
                {
                    if (m_battleVfx != null)
                    {
                        VFXManager.Instance.Unload(m_battleVfx);
                        m_battleVfx = null;
                    }
                    vfx.transform.parent = m_raceVfxRoot;
                    vfx.transform.Reset();
                    Common.UnityUtils.SetLayerRecursively(vfx.transform, m_raceVfxRoot.gameObject.layer);
                    vfx.Play(true, true, true);

                    vfx.transform.localScale = Vector3.one * 500;
                    vfx.ResetScale();

                    m_battleVfx = vfx;

                }
            });
        }
        else
        {
            if (m_battleVfx != null)
            {
                VFXManager.Instance.Unload(m_battleVfx);
                m_battleVfx = null;
            }
        }
    }

    #endregion

    public void LoadVFX()
    {
        // The last argument travels with the request. A callback that gets a null argument list,
        // or runs after the panel was destroyed, unloads the effect instead of attaching it.
        VFXManager.Instance.LoadVFX<VFXffect>("ui/vfx_25_202", true, delegate(VFXffect vfx_stone, object[] arrObj)
        {
            if (vfx_stone == null) { return; }
            if (arrObj == null || this == null)
            {
                VFXManager.Instance.Unload(vfx_stone);
                return;
            }

            // Attached under the stone icon and drawn in the icon's render queue, so the effect
            // layers correctly with the icon.
            vfx_stone.transform.SetParent(m_floatStoneIcon.transform);
            vfx_stone.transform.localPosition = Vector3.zero;
            vfx_stone.ResetScale();
            Common.UnityUtils.SetLayerRecursively(vfx_stone.transform, m_floatStoneIcon.gameObject.layer);

            UIVFXRenderQueue.SetUIVFXRenderQueue(vfx_stone, m_floatStoneIcon, true);

            m_StoneVFV = vfx_stone;
        }, m_hangUp
        );

        VFXManager.Instance.LoadVFX<VFXffect>("ui/vfx_25_214", true, delegate(VFXffect vfx_active, object[] arrObj)
        {
            if (vfx_active == null) { return; }
            if (arrObj == null || this == null)
            {
                VFXManager.Instance.Unload(vfx_active);
                return;
            }

            // Parented to the play-method button's VFXTrans node and ordered against the button's
            // sprite.
            vfx_active.transform.SetParent(m_playMethod.FindChild("VFXTrans"));
            vfx_active.transform.localPosition = Vector3.zero;
            vfx_active.ResetScale();
            Common.UnityUtils.SetLayerRecursively(vfx_active.transform, m_playMethod.gameObject.layer);

            UIVFXRenderQueue.SetUIVFXRenderQueue(vfx_active, m_playMethod.GetComponent<UISprite>(), true);

            m_ActiveVFV = vfx_active;
        }, m_playMethod
        );

    }

    public void ShowLevelUPVfx()
    {
        // Loaded on first use and replayed afterwards.
        if (m_LevelUpVFV != null)
        {
            m_LevelUpVFV.Play(true, true, true);
        }
        else
        {
            VFXManager.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_47", false, delegate(VFXffect vfx, object[] arrobj)
            {
                if (vfx != null && this != null)
                {
                    vfx.transform.parent = LevelUpSprite;
                    vfx.transform.Reset();
                    Common.UnityUtils.SetLayerRecursively(vfx.transform, LevelUpSprite.gameObject.layer);
                    vfx.Play(true, true, true);
                    m_LevelUpVFV = vfx;
                }
            });
        }
    }

    #region ARPartner

    public void ShowGiftVFX(GS2U_GiveGiftEfects msg)
    {
        // Any previous gift effect is unloaded first, so only one gift effect plays at a time.
        if (m_GiftVFX != null)
        {
            Singleton<UniScene.VFXManager>.Instance.Unload(m_GiftVFX);
        }
        // The setting is a list separated by '/', each entry holding comma-separated fields: item,
        // count and effect name. Both fields are matched with Contains on their text, and the last
        // matching entry wins. For example, in 5,1,a/6,9,b an item 6 with count 9 picks b. With no
        // match, nothing loads.
        string str = Database.Cfgglobalsetup.GetString("giveGiftVIP_num_client");
        var arry = str.Split('/');
        string vfxName = string.Empty;
        for (int i = 0; i < arry.Length; ++i)
        {
            var detail = arry[i].Split(',');
            if (detail[0].Contains(msg.m_itemID.ToString()) && detail[1].Contains(msg.m_itemCount.ToString()))
            {
                vfxName = detail[2];
            }
        }
        if (!string.IsNullOrEmpty(vfxName))
        {
            Singleton<UniScene.VFXManager>.Instance.LoadVFX<VFXffect>("VFX/ui/" + vfxName, false, delegate(VFXffect vfx, object[] arrobj)
            {
                if (vfx != null && this != null)
                {
                    vfx.transform.parent = m_GiftVFXTrans;
                    vfx.transform.Reset();
                    Common.UnityUtils.SetLayerRecursively(vfx.transform, m_GiftVFXTrans.gameObject.layer);
                    // The effect is scaled to a fixed size of 250 under the gift node before
                    // playing.
                    vfx.SetScaleSize(250f);
                    vfx.Play(true, true, true);

                    m_GiftVFX = vfx;
                }
            });
        }
    }

    #endregion

    public void ShowMainByGuildFacilities(bool isShow)
    {
        // TopRight and the task and team panels are hidden through zero scale; the other regions
        // are deactivated.
        TopRight.localScale = isShow ? Vector3.one : Vector3.zero;
        m_systemBtn.SetActive(isShow);

        BottomRight.gameObject.SetActive(isShow);
        TopLeft.gameObject.SetActive(isShow);
        bottom.Find("ShowGrid").gameObject.SetActive(isShow);

        TaskSys.TaskTipsPanel ttp = Common.UIManager.Instance.FindUISceneByType<TaskSys.TaskTipsPanel>(false);
        if (ttp)
        {
            ttp.transform.localScale = isShow ? Vector3.one : Vector3.zero;
        }

        TeamFasterPanel tfp = Common.UIManager.Instance.FindUISceneByType<TeamFasterPanel>(false);
        if (tfp)
        {
            tfp.transform.localScale = isShow ? Vector3.one : Vector3.zero;
        }
    }

    /// <summary>
    /// Handles a change of a game setting.
    /// </summary>
    /// <param name="type">Type.</param>
    void GameEventListener(GameSettingData.GameSettingType type)
    {
        // Only the floating-stone switch is handled. The button follows the server flag and is
        // shown only on normal field maps; it waits until a map is cached.
        switch (type)
        {
            case GameSettingData.GameSettingType.GlobalBitVarReadOnly_Floating:
                if (m_floatStoneBtn != null && m_map != null)
                {
                    bool isFloatingOpen = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673670u);
                    m_floatStoneBtn.SetActive(m_map.GetMapType() == TMapType.Map && isFloatingOpen);
                }
                break;

        }
    }

    public void ShowPlanesTips(bool isBattle)
    {
        // The icon is shown with one tip variant, and both hide 3 seconds later. The timer ids are
        // kept so OnPreDestroy can cancel pending hides, and hasClosed guards a panel that closed
        // in between.
        planesIcon.SetActive(true);
        if (isBattle)
        {
            planesTips.SetActive(false);
            planesTips_battle.SetActive(true);
            timer3 = TimerUtil.SetTimeOut(3, delegate()
           {
               if (hasClosed) { return; }
               planesTips_battle.SetActive(false);
               planesIcon.SetActive(false);
           });
        }
        else
        {
            planesTips.SetActive(true);
            planesTips_battle.SetActive(false);
            timer4 = TimerUtil.SetTimeOut(3, delegate()
           {
               if (hasClosed) { return; }
               planesTips.SetActive(false);
               planesIcon.SetActive(false);
           });

        }
    }
}
