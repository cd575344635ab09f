/*
 * Drives the character-creation screen through three pages in order: an intro movie, a
 * career-and-sex picker showing six preview models, and a customisation page with race, sex, head,
 * body, weapon and name controls. OnUIResLoaded builds all three pages up front, and OnUpdate
 * advances whichever page m_curPage names, ticking the preview models and an eased camera move.
 * Selections live in the m_select* fields, which the reset methods, click handlers and model
 * loader all read and write. Creation sends one request message; the server's result and
 * map-change messages, registered at load, then carry the player into the game.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using GameLogic;
using Database;
using Common;
using MMT;
using Module;
using Network;
using Locale;
using System;
using Network.Messages;
using EquipmentDefine;
using System.Text.RegularExpressions;
using UniScene;
using PelnoTra;
public partial class CreatePlayerPanel : UIScene
{
    /// <summary>
    /// Instance generator used only to pick a random sex when a career button is clicked without
    /// choosing a sex.
    /// </summary>
    private System.Random m_random = new System.Random();

    private NetMessageReg m_msgReg;

    /// <summary>
    /// Handle of the pending random-name timer, or -1 when none has been set; it is cancelled
    /// before each new timer and on teardown.
    /// </summary>
    private int romNameTimerId = -1;

    public bool m_playMovie = true;
    /// <summary>
    /// Movie path assigned in InitCG and compared in OnUpdate, so the replay logic only acts on
    /// this clip.
    /// </summary>
    string CG_3 = "Video/loginMovie_3.ogv";
    #region 角色选择和DIY面板显示状态控制
    private Transform m_DIYPage;//人物自定义界面
    private Transform m_careerPage;//角色选择界面
    private Transform m_CGPage;//cg动画界面
    /// <summary>
    /// Which page is live; OnUpdate picks its per-frame work from this value, and PanelDestroy
    /// resets it to None.
    /// </summary>
    private CurPage m_curPage;
    /// <summary>
    /// 状态刷新，用于控制面板显示
    /// </summary>
    private bool m_pageChanged = false;
    #endregion
    #region 职业选择界面
    /// <summary>
    /// Movie player added to the CG page at runtime in InitCG; CGFinished receives it back when
    /// playback ends or is skipped.
    /// </summary>
    private MobileMovieTexture m_mobileMovieTexture;
    private bool isUseRaceSelectPage = false;
    //所有职业和性别索引
    private int[][] career_sex = new int[6][]{
        new int[2]{101,0},
        new int[2]{101,1},
        new int[2]{201,0},
        new int[2]{201,1},
        new int[2]{301,0},
        new int[2]{301,1},
    };

    private GameObject[] m_allCareer_SexButton;
    private Transform m_playerListTrans;
    /// <summary>
    /// One preview model per career_sex row, in the same order; a slot stays null when its config
    /// row lacks a two-entry showRace, and the update and destroy loops stop at the first null.
    /// </summary>
    private PlayerSkinUI[] m_allModels;
    #endregion
    #region 人物自定义界面
    private Transform m_showModelTrans;
    private Transform m_cameraNode;
    //种族选择按钮
    private UIToggle m_humanToggle;
    private UIToggle m_spiritToggle;
    /// <summary>
    /// Indexed by race id: slot 0 is null, 1 is human and 2 is spirit, so m_selectRace can index it
    /// directly.
    /// </summary>
    private UIToggle[] m_raceToggles;
    //性别选择按钮
    private UIToggle m_maleToggle;
    private UIToggle m_femaleToggle;
    /// <summary>
    /// Indexed by sex value: 0 is female and 1 is male, matching the Female and Male buttons on the
    /// career page.
    /// </summary>
    private UIToggle[] m_sexToggles;
    //随机名字按钮
    private Transform m_randomNameButton;
    //名字输入框
    private UIInput m_PlayerNameInput;

    //职业信息
    private Transform m_careerInfo;
    private UISprite m_careerIcon;
    private UILabel m_careerName;
    private UILabel m_careerDesc;
    //职业能力值
    private Transform m_power;
    //职业转换动态表
    private Transform m_transfers;
    //种族描述
    private UILabel m_raceDescLabel;

    //头像
    private Transform m_headList;
    //衣服
    private Transform m_bodyList;
    //武器
    private Transform m_weaponList;

    //当前选中的 职业
    private int m_selectRace = 1;
    //当前选择的 性别
    private int m_selectSex = 1;
    //当前选择的 头像
    private int m_selectHead = 1;
    //当前选择的 身体 (具体数值在： cfgplayer_desc - DIYBody)
    private int m_selectBody = 1;
    //当前选择的 武器 (具体数值在： cfgplayer_desc - DIYWeapon)
    private int m_selectWeapon = 1;
    //当前选择的 职业
    private int m_selectCareer = 101;
    //展示模型对象
    private PlayerSkinUI m_showModel;
    //旋转拖动对象
    private GameObject m_dragModel;
    //旋转平台对象
    private GameObject m_point;

    /// <summary>
    /// Upper bound passed to the random name-row pick; ResetDIY sets it to the name table's row
    /// count and PanelDestroy restores the default.
    /// </summary>
    private int m_nameConfNumCount = m_defaultNameConfNumCount;
    /// <summary>
    /// Static fields are initialised before instance fields, so the instance field above starts at
    /// 1 even though this line comes later.
    /// </summary>
    private static int m_defaultNameConfNumCount = 1;
    #region 镶嵌的宠物角色以及特效
    //header body weapon，左右脚，左右手
    string[] plusModelPath = new string[6]{
        "Prefab/role/monster/m_68",
        "",
        "Prefab/role/monster/m_802",
        "VFX/other/vfx_26_119",
        "Prefab/role/monster/m_800",
        "Prefab/role/monster/m_801",
    };

    /// <summary>
    /// Parallel to plusModelPath by index: each entry names the skin slot that receives the extra
    /// model of the same index, and entry 1 pairs with the empty path.
    /// </summary>
    UniScene.SkinComponentsType[] slots = new UniScene.SkinComponentsType[6] { 
        UniScene.SkinComponentsType.RightFoot, //猫的右脚
        UniScene.SkinComponentsType.Count, 
        UniScene.SkinComponentsType.LeftFoot, //鸟的左脚
        UniScene.SkinComponentsType.RightHand, //节杖 右手拿
        UniScene.SkinComponentsType.RightHand, //铁盾 右手拿
        UniScene.SkinComponentsType.RightHand, //双刀 右手拿
    };
    #endregion
    #endregion

    /// <summary>
    /// Camera travel speed in local units per second; moving a distance of 6 takes 6 / 12 = 0.5
    /// seconds.
    /// </summary>
    public float moveSpeed = 12f;
    private Vector3 m_cameraOriginalPos = Vector3.zero;
    private Vector3 m_cameraOriginalRotation = Vector3.zero;

    /// <summary>
    /// Indexed by race id like m_raceToggles, so only entries 1 and 2 map to real races.
    /// </summary>
    Locale.TextDef[] m_raceName = { TextDef.checkIn_everyTitle, TextDef.race_human, TextDef.race_spirit, TextDef.checkIn_everyTitle };
    /// <summary>
    /// Read by SetCareerInfo with m_selectRace as the index; entry 1 is the human description and
    /// entry 2 the spirit one.
    /// </summary>
    Locale.TextDef[] m_raceDescrible = { TextDef.checkIn_everyTitle, TextDef.race_des_human, TextDef.race_des_spirit, TextDef.checkIn_everyTitle };

    #region 新的UI界面
    UIInput m_playerName;
    #endregion 新的UI界面

    bool isOpenDevil = false;

    GameObject m_InputNormalBg;
    GameObject m_InputOnSelectBg;

    #region 单例
    /// <summary>
    /// 打开创建角色 选择界面
    /// </summary>
    /// <returns></returns>
    public static CreatePlayerPanel Open()
    {
        // Reuses a panel that already exists and only re-activates it, so a second Open does not
        // load the prefab again.
        CreatePlayerPanel panel = UIManager.Instance.FindUISceneByType<CreatePlayerPanel>();
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<CreatePlayerPanel>("UI/Panel/LoginProccessPanel/CreatePlayerPanel", false, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    /// <summary>
    /// 关闭创建角色 选择界面
    /// </summary>
    public static void Close()
    {
        // Does nothing if no panel of this type is open.
        CreatePlayerPanel panel = UIManager.Instance.FindUISceneByType<CreatePlayerPanel>();
        if (null != panel)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }
    #endregion

    #region UIScene

    /// <summary>
    /// Sets up every page in one pass while the career and DIY pages stay hidden, so only the movie
    /// page shows at first.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        UIManager.Instance.OpenCamera(Common.CameraType.CREATE_PLAYER_UI);
        base.OnUIResLoaded();

        // Handlers are registered before any page is usable, so a server reply can always reach
        // this panel; DestoryMsg disposes them in PanelDestroy.
        RegisterMessage();
        m_CGPage = _rootTransform.Find("CGBG");
        m_careerPage = _rootTransform.Find("CareerPanel");
        m_DIYPage = _rootTransform.Find("DIYPanel");

        // Both pages are hidden here; CGFinished later reveals the career page and the click
        // handlers swap to the DIY page.
        m_careerPage.gameObject.SetActive(false);
        m_DIYPage.gameObject.SetActive(false);

        // Career id 0 matches no career button, so no career counts as chosen until the player
        // clicks one.
        m_selectCareer = 0;
        InitCareerPanel();
        InitDIYPanel();

        // Must run after InitCareerPanel, because the movie handlers use m_sceneCamera, which is
        // found there.
        InitCG();

        m_curPage = CurPage.CG;

        // True only when the stored player list has m_unlockNewRace set to 1.
        isOpenDevil = (Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList.m_unlockNewRace == 1);
    }

    /// <summary>
    /// Runs PanelDestroy first, which cancels the name timer, removes the mask and unregisters
    /// messages, then releases the camera and all preview models.
    /// </summary>
    protected override void OnPreDestroy()
    {
        PanelDestroy();
        UIManager.Instance.CloseCamera(Common.CameraType.CREATE_PLAYER_UI);
        if (m_showModel != null)
        {
            m_showModel.Destroy();
        }

        if(m_allModels != null)
        {
            // Stops at the first null slot, so models after a missing one are not reached.
            for (int i = 0; i < m_allModels.Length && m_allModels[i] != null; ++i)
            {
                m_allModels[i].Destroy();
            }
        }
    }

    /// <summary>
    /// Does nothing until the UI resources have loaded, because the page fields are set in
    /// OnUIResLoaded.
    /// </summary>
    public override void OnUpdate()
    {
        if (!hasLoaded)
        {
            return;
        }
        
        // While the intro clip plays, the 3D scene camera is kept off so the movie plane is not
        // drawn over. If the clip stops while this page is still live, playback restarts after
        // more than 0.2 seconds of stopped time.
        if (m_curPage == CurPage.CG && m_mobileMovieTexture != null && m_mobileMovieTexture.Path == CG_3)
        {
            if (m_mobileMovieTexture.IsPlaying)
            {
                m_sceneCamera.enabled = false;
            }
            else
            {
                // Builds up only while stopped and is zeroed on each restart, so restarts happen
                // at most once per 0.2 seconds.
                replayDelta += Time.deltaTime;
                if (replayDelta > 0.2f)
                {
                    replayDelta = 0;
                    m_mobileMovieTexture.Play();
                }
            }
        }

        // Only the page on screen animates its models: all career previews on the career page, the
        // single custom model on the DIY page.
        if (m_curPage == CurPage.Career_Page && m_allModels != null)
        {
            for (int i = 0; i < m_allModels.Length && m_allModels[i] != null; ++i)
            {
                m_allModels[i].Update();
            }
        }

        if (m_curPage == CurPage.DIY_Page && m_showModel != null)
        {
            m_showModel.Update();
            m_showModel.UpdateSkinAnimEvent();
        }

        // Advances the eased camera move started by CalculateCameraMove; the last frame may pass
        // moveTime, and CameraMoving's clamped lerps hold the camera at the end pose.
        if (isMoving)
        {
            useTime += Time.deltaTime;
            CameraMoving();
            if (useTime >= moveTime)
            {
                isMoving = false;
            }
        }
    }

    #endregion

    #region CG 选择
    private Camera m_sceneCamera;

    /// <summary>
    /// Seconds the intro clip has been stopped since the last restart; used only by OnUpdate.
    /// </summary>
    private float replayDelta;

    /// <summary>
    /// Adds the movie player to the CG page, gives its Plane child a fresh material from the
    /// YCbCr-to-RGB shader and plays the clip once. Both the movie's finish event and the skip
    /// button lead to CGFinished.
    /// </summary>
    private void InitCG()
    {
        m_mobileMovieTexture = m_CGPage.gameObject.AddComponent<MobileMovieTexture>();

        Shader shader = Shader.Find("Ares/UI/YCbCrtoRGB");
        MeshRenderer renderTo = m_mobileMovieTexture.transform.Find("Plane").GetComponent<MeshRenderer>();
        // The same material array is given to the renderer and to the movie player, so decoded
        // frames reach the plane that is drawn.
        Material[] materials = new Material[] { new Material(shader) };
        renderTo.materials = materials;
        m_mobileMovieTexture.MovieMaterial = materials;

        m_mobileMovieTexture.Path = CG_3;
        m_mobileMovieTexture.LoopCount = 1;
        m_mobileMovieTexture.onFinished += CGFinished;
        UIRoot root = Common.UIManager.Instance.root.GetComponent<UIRoot>();
        // The plane is scaled in x and z to screen size divided by 10 plus 0.1, times the root's
        // pixel adjustment; at 1280 by 720 with adjustment 1 that is 128.1 by 72.1.
        renderTo.transform.localScale = new Vector3(ScreenTool.width / 10f + 0.1f, 0, ScreenTool.height / 10f + 0.1f) * root.pixelSizeAdjustment;

        GameObject go = m_CGPage.Find("TopRight/SkipButton").gameObject;
        go.SetActive(true);
        UIEventListener.Get(go).onClick += OnClick_SkipAnimation;
    }

    /// <summary>
    /// Ends the intro from either path: the movie finishing or the skip button. It turns the scene
    /// camera back on, stops playback and shows the career page.
    /// </summary>
    private void CGFinished(MobileMovieTexture mobile)
    {
        m_sceneCamera.enabled = true;

        if (mobile != null)
        {
            mobile.Stop();
        }

        m_CGPage.gameObject.SetActive(false);
        m_careerPage.gameObject.SetActive(true);

        m_curPage = CurPage.Career_Page;
    }
    #endregion

    #region 职业页面初始化

    /// <summary>
    /// Finds the shared 3D backdrop and its camera, saves the camera's starting pose for the return
    /// trip, loads the six preview models, then wires each career button and its Female and Male
    /// sub-buttons.
    /// </summary>
    private void InitCareerPanel()
    {
        GameObject selectBg = PanelTool.FindCreatAndSelectBg(false);
        Transform selPlayerBg = selectBg.transform;

        m_cameraNode = selPlayerBg.Find("BgCamera");
        m_sceneCamera = m_cameraNode.GetComponent<Camera>();
        // Saved once so OnClick_ShowCareersPage can send the camera back here after the DIY page
        // has moved it.
        m_cameraOriginalPos = m_cameraNode.localPosition;
        m_cameraOriginalRotation = m_cameraNode.localEulerAngles;
        
        m_playerListTrans = selPlayerBg.Find("PlayerList");
        m_showModelTrans = selPlayerBg.Find("DIYShowModel");

        //职业选择按钮
        Transform carrers = m_careerPage.Find("Center/Careers");

        //三组姿势（战士2个，牧师2个，弓箭手2个）
        LoadAllModle();

        // Sized to match career_sex; the loop below fills index i*2 with Female and i*2+1 with
        // Male, which stays in range for up to three career children.
        m_allCareer_SexButton = new GameObject[6];

        //摄像机信息切换到相机
        Camera cameraNode = m_cameraNode.GetComponent<Camera>();

        //页面Camera 信息
        Camera ngguiCamera = UIManager.Instance.camera;

        // Each career child gets two handlers: a click on the career itself picks a random sex,
        // and a click on a sex button picks that exact career_sex row.
        for (int i = 0; i < carrers.childCount; ++i)
        {
            GameObject go = carrers.GetChild(i).gameObject;
            UIEventListener.Get(go).onClick += OnClick_SelectCareer;
            //这里男女
            {
                // Even indices are female rows of career_sex, so child 0 maps to row 0 (career
                // 101, sex 0).
                int index = i * 2;
                Transform btnTrans = go.transform.Find("Female");
                UIEventListener listener = UIEventListener.Get(btnTrans.gameObject);
                listener.onClick += OnClick_SelectCareerAndSex;
                listener.parameter = index;
                m_allCareer_SexButton[index] = listener.gameObject;

                //Camera  cameraNode 投射到当前页面的摄像机
                Vector3 viewPort = cameraNode.WorldToViewportPoint(m_allModels[index].skin.root.position);
                // The model's root is projected to the 3D camera's viewport and back out through
                // the UI camera, placing the button over its model; z is set to 0 to keep it on
                // the UI plane.
                Vector3 target = ngguiCamera.ViewportToWorldPoint(viewPort);
                btnTrans.position = new Vector3(target.x, target.y, 0);
            }

            {
                // Odd indices are male rows, so child 0's Male button maps to row 1 (career 101,
                // sex 1).
                int index = i * 2 + 1;
                Transform btnTrans = go.transform.Find("Male");
                UIEventListener listener = UIEventListener.Get(btnTrans.gameObject);
                listener.onClick += OnClick_SelectCareerAndSex;
                listener.parameter = index;
                m_allCareer_SexButton[index] = listener.gameObject;

                //Camera  cameraNode 投射到当前页面的摄像机
                Vector3 viewPort = cameraNode.WorldToViewportPoint(m_allModels[index].skin.root.position);
                Vector3 target = ngguiCamera.ViewportToWorldPoint(viewPort);
                btnTrans.position = new Vector3(target.x, target.y, 0);
            }
        }
        
        // The back button leaves creation entirely; see OnClick_BackSelPlayer.
        UIEventListener.Get(m_careerPage.Find("BottomLeft/Back").gameObject).onClick += OnClick_BackSelPlayer;
    }

    /// <summary>
    /// Builds one login-pose preview per career_sex row. The race comes from the config's showRace
    /// entry for that row's sex, and the model is placed and parented under the player list only
    /// when the config gives show positions.
    /// </summary>
    private void LoadAllModle()
    {
        m_allModels = new PlayerSkinUI[6];

        for (int i = 0; i < career_sex.Length; ++i)
        {
            int index = career_sex[i][0];
            int sex = career_sex[i][1];
            //根据ID和性别获取数据
            Cfgplayer_desc desc = Cfgplayer_desc.Get(index);
			// Rows whose showRace is missing or not exactly two entries get no model, leaving that
			// slot null.
			if(desc.showRace != null && desc.showRace.Length ==2){
	            PlayerSkinUI skin = new PlayerSkinUI(desc.showRace[sex], sex, index, desc.showHead, 0, desc.showEquips[1],
					desc.WingLevel, UniScene.LayerUtils.Role, "login");
	            skin.normalAnim = "login";

	            if (desc.showModelPos != null)
	            {
                    // The row index i selects the extra model, so row 1 (career 101, sex 1) adds
                    // nothing because its path is empty.
                    AddPlusModel(skin,i);
	                skin.SetPTR(desc.showModelPos[sex], desc.showModelRotation[sex], 1);
	                skin.SetModelParent(m_playerListTrans.gameObject, m_playerListTrans.gameObject, Vector3.zero, 1);
	            }

	            m_allModels[i] = skin;
			}
        }
    }

    /// <summary>
    /// Attaches plusModelPath[index] to slots[index] on the skin; an empty path is skipped.
    /// </summary>
    private void AddPlusModel(PlayerSkinUI skin , int index)
    {
        if (!plusModelPath[index].Equals(""))
        {
            skin.skin.SetSkinPath(slots[index], plusModelPath[index]);
        }
    }

    /// <summary>
    /// 返回选择人物页面
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_BackSelPlayer(GameObject go)
    {
        // Chooses where the login flow goes next: back to login when the stored player list is
        // missing or empty, otherwise back to role selection. The panel closes either way.
        if (GameSceneManager.curScene != null)
        {
            var curState = GameSceneManager.curScene.GetCurrentState() as CreatePlayerState;
            if (curState != null && Singleton<LoginLogic>.Instance != null)
            {
                var playerList = Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList;
                if (playerList == null || playerList.m_info == null || playerList.m_info.Count == 0)
                {
                    curState.login_state = true;
                }
                else
                {
                    curState.seletPlayer_state = true;
                }
            }
        }

        Close();
    }

    /// <summary>
    /// The button parameter is the career_sex row index set in InitCareerPanel; for example index 3
    /// gives career 201 and sex 1.
    /// </summary>
    private void OnClick_SelectCareerAndSex(GameObject go)
    {

        int index = (int)UIEventListener.Get(go).parameter;
        //根据下表重新设置职业和性别
        m_selectCareer = career_sex[index][0];
        m_selectSex = career_sex[index][1];

        Transform carrers = m_careerPage.Find("Center/Careers");
        // Two rows belong to each career button, so index / 2 is the matching career child (3 / 2
        // = 1).
        UIToggle toggle = carrers.GetChild(index / 2).GetComponent<UIToggle>();
        if (toggle != null)
        {
            toggle.SetValue(true);
        }
        m_careerPage.gameObject.SetActive(false);
        m_DIYPage.gameObject.SetActive(true);
        m_curPage = CurPage.DIY_Page;

        Cfgplayer_desc desc = Cfgplayer_desc.Get(m_selectCareer);
        // Race follows from the career config for the chosen sex, and both toggle groups are set
        // to match before ResetDIY reads them.
        m_selectRace = desc.showRace[m_selectSex];
        m_sexToggles[m_selectSex].SetValue(true);
        m_raceToggles[m_selectRace].SetValue(true);
        m_selectHead = desc.showHead;

        // Rebuilds the name, info panel, lists and model for the new selection.
        ResetDIY();

    }

    /// <summary>
    /// Toggles every career preview; the loop has no null check, so it relies on every slot being
    /// filled.
    /// </summary>
    private void HideSelectSex_Career(bool isHide)
    {
        for (int i = 0; i < m_allModels.Length; ++i)
        {
            m_allModels[i].skin.hideTransform = isHide;
        }
    }

    /// <summary>
    /// Returns the career_sex row matching the current career and sex, or -1 when none matches.
    /// </summary>
    private int GetIndexOfSelectCareer_Sex()
    {
        for (int i = 0; i < career_sex.Length; ++i)
        {
            if (career_sex[i][0] == m_selectCareer && career_sex[i][1] == m_selectSex)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// 选择职业按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_SelectCareer(GameObject go)
    {
        // Button names map to career ids; any other name leaves m_selectCareer unchanged.
        string name = go.name;
        if (name.Equals("Warrior"))
        {
            m_selectCareer = 101;
        }
        else if (name.Equals("Magician"))
        {
            m_selectCareer = 201;
        }
        else if (name.Equals("Bravo"))
        {
            m_selectCareer = 301;
        }
        m_careerPage.gameObject.SetActive(false);
        m_DIYPage.gameObject.SetActive(true);
        m_curPage = CurPage.DIY_Page;
        // Next() never returns a negative value, so the remainder is always 0 (female) or 1
        // (male).
        m_selectSex = this.m_random.Next() % 2;

        Cfgplayer_desc desc = Cfgplayer_desc.Get(m_selectCareer);
        m_selectRace = desc.showRace[m_selectSex];
        m_sexToggles[m_selectSex].SetValue(true);
        m_raceToggles[m_selectRace].SetValue(true);
        m_selectHead = desc.showHead;

        ResetDIY();
    }
    #endregion

    #region 自定变页面
    /// <summary>
    /// 消息提示框
    /// </summary>
    /// <param name="text"></param>
    private void MessageShow(string text)
    {
        // Shows a system message with a single confirm button that has no callback.
        ButtonInformation confirmButtonInfo = new ButtonInformation();
        confirmButtonInfo.buttonName = TextManager.Instance.GetTextConfirm();
        confirmButtonInfo.buttonFunc = null;
        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, text, confirmButtonInfo);
    }

    /// <summary>
    /// DIY人物界面初始化
    /// </summary>
    public void InitDIYPanel()
    {
        // Component lookup must run first, because InitDIYEvent attaches handlers to the objects
        // it finds.
        FindDIYComponent();
        InitDIYEvent();
    }

    /// <summary>
    /// Caches every DIY-page control by hierarchy path; a missing path ends in a null reference at
    /// the first lookup that fails.
    /// </summary>
    private void FindDIYComponent()
    {
        //旋转拖动对象
        m_dragModel = m_DIYPage.FindChild("Bottom/Model").gameObject;

        //旋转平台对象
        m_point = m_DIYPage.FindChild("Bottom/Model/Point").gameObject;

        //职业信息
        m_careerInfo = m_DIYPage.Find("TopLeft/CareerInfo");

        //职业图标
        m_careerIcon = m_careerInfo.Find("Icon").GetComponent<UISprite>();

        //职业名称
        m_careerName = m_careerInfo.Find("Name").GetComponent<UILabel>();

        //职业描述文本
        m_careerDesc = m_careerInfo.Find("Desc").GetComponent<UILabel>();

        //职业能力值
        m_power = m_careerInfo.Find("Power");
        
        //职业转换动态表
        m_transfers = m_careerInfo.Find("TransferCareers");
        //种族描述文本
        m_raceDescLabel = m_DIYPage.Find("Top/RaceDesc/Desc").GetComponent<UILabel>();

        // Race and sex toggles and the three item lists are looked up only when this frame exists.
        Transform sexFrame = m_DIYPage.FindChild("TopRight/Offset").transform;

        if (sexFrame != null)
        {
            //种族按钮
            m_humanToggle = sexFrame.FindChild("RaceGroup/Human").GetComponent<UIToggle>();
            m_spiritToggle = sexFrame.FindChild("RaceGroup/Spirit").GetComponent<UIToggle>();
            // The null first entry lets race ids 1 and 2 index this array directly.
            m_raceToggles = new UIToggle[]{ null, m_humanToggle, m_spiritToggle };

            //性别按钮
            m_maleToggle = sexFrame.FindChild("SexGroup/Male").GetComponent<UIToggle>();
            m_femaleToggle = sexFrame.FindChild("SexGroup/Female").GetComponent<UIToggle>();
            // Order is female then male, so index equals the sex value used in career_sex.
            m_sexToggles = new UIToggle[]{ m_femaleToggle, m_maleToggle };

            //头像列表
            m_headList = sexFrame.Find("HeadList/List");

            //衣服列表
            m_bodyList = sexFrame.Find("BodyList/List");

            //武器列表
            m_weaponList = sexFrame.Find("WeaponList/List");
        }

        //随机起名按钮
        m_randomNameButton = m_DIYPage.FindChild("Bottom/Player_Name/Random_Name");

        //输入框
        Transform inputTf = m_DIYPage.FindChild("Bottom/Player_Name/Input");
        // This input is the one read when creating the player and written by BuildName.
        m_playerName = inputTf.GetComponent<UIInput>();
    }

    /// <summary>
    /// Swaps the input's normal and selected backgrounds; it does nothing unless both are set.
    /// </summary>
    public void InputBoxSelectChanged(bool isSelected)
    {
        // Both backgrounds must be set; with either missing, the call has no effect.
        if (m_InputNormalBg != null && m_InputOnSelectBg != null)
        {
            m_InputNormalBg.SetActive(!isSelected);
            m_InputOnSelectBg.SetActive(isSelected);
        }
    }

    /// <summary>
    /// Both race toggles share one handler and both sex toggles share another; each handler scans
    /// its group to find the active toggle.
    /// </summary>
    private void InitDIYEvent()
    {
        UIEventListener.Get(m_humanToggle.gameObject).onClick += OnClick_ChangeRace;
        UIEventListener.Get(m_spiritToggle.gameObject).onClick += OnClick_ChangeRace;
        UIEventListener.Get(m_maleToggle.gameObject).onClick += OnClick_ChangeSex;
        UIEventListener.Get(m_femaleToggle.gameObject).onClick += OnClick_ChangeSex;

        UIEventListener.Get(m_randomNameButton.gameObject).onClick += OnClick_RandomName;
        UIEventListener.Get(m_transfers.gameObject).onClick += OnClick_ShowTransCareers;
        UIEventListener.Get(m_DIYPage.Find("BottomLeft/Back").gameObject).onClick += OnClick_ShowCareersPage;
        UIEventListener.Get(m_DIYPage.Find("BottomRight/Next").gameObject).onClick += OnClick_CreatePlayer;
    }
    /// <summary>
    /// 设置职业信息
    /// </summary>
    private void SetCareerInfo()
    {
        // Fills the career info block from the selected career's config and restarts the
        // race-description fade, then rebuilds the head, body and weapon lists. The lists are
        // rebuilt even when the config row is missing.
        Cfgplayer_desc desc = Cfgplayer_desc.Get(m_selectCareer);
        if (desc != null)
        {
            //种族描述
            m_raceDescLabel.text = TextManager.GetText_S(m_raceDescrible[m_selectRace]);
            //此处加淡出
            UIWidget widget = m_raceDescLabel.transform.parent.gameObject.GetComponent<UIWidget>();
            TweenAlpha alpha = widget.GetComponent<TweenAlpha>();
            alpha.ResetToBeginning();
            alpha.PlayForward();

            //职业图标等
            m_careerIcon.spriteName = PlayerCareer.GetCareerIcon(desc.id);
            m_careerName.text = desc.name;
            m_careerDesc.text = string.Format(TextManager.GetText_S(TextDef.creatPlayer_careerDesc), desc.describles[m_selectRace]);
            // Resets the head choice to the career default before ResetHead, so ResetHead
            // highlights that head in the list.
            m_selectHead = desc.showHead; //两种族头像

            //职业能力值
            for (int i = 0; i < m_power.childCount; i++)
            {
                // Progress bar i shows show_para[i], so the config needs at least as many values
                // as there are Power children.
                Transform childTransform = m_power.GetChild(i);
                childTransform.Find("ProgressBar").GetComponent<UIProgressBar>().value = desc.show_para[i];
            }

            // Icon i comes from list[i], so the next-stage list needs at least as many entries as
            // there are TransferCareers children.
            List<int> list = Cfgplayer_desc.GetNextStageCareers(m_selectCareer);
            for (int i = 0; i < m_transfers.childCount; i++)
            {
                Transform transferChilTransform = m_transfers.GetChild(i);
                transferChilTransform.Find("Icon").GetComponent<UISprite>().spriteName = PlayerCareer.GetCareerIcon(list[i]);
            }
        }

        //更新头像列表
        ResetHead();
        //更新身体列表
        ResetBody();
        //更新武器列表
        ResetWeapon();
    }

    /// <summary>
    /// Hides every head slot, then shows one per head config row that has a model, reusing existing
    /// children or cloning child 0 when more are needed. Afterwards it selects the slot whose id
    /// matches m_selectHead.
    /// </summary>
    private void ResetHead()
    {
        Transform tempTF = null;
        // Hiding and unchecking every slot first means leftovers from a previous rebuild do not
        // stay visible.
        for (int i = 0; i < m_headList.childCount; i++)
        {
            tempTF = m_headList.GetChild(i);
            tempTF.GetComponent<UIToggle>().value = false;
            tempTF.gameObject.SetActive( false );
        }

        Cfgbasic_head[] headArray = Cfgbasic_head.GetAll();
        // Child 0 is the template for clones, so the list must keep at least one child.
        GameObject tempGo = m_headList.GetChild(0).gameObject;


        Cfgbasic_head oneHead = null;
        int selectIndex = 0;
        UISprite headSprite = null;
        for (int i = 0; i < headArray.Length; ++i)
        {
            oneHead = headArray[i];
            // Rows without a model are skipped, but the slot index still follows the config index,
            // so a skipped row leaves its slot hidden.
            if (oneHead.model == null || oneHead.model.Length == 0)
            {
                continue;
            }

            // Existing children are reused by index; extra ones are cloned from the template into
            // the same parent.
            if (i < m_headList.childCount)
            {
                tempTF = m_headList.GetChild(i);
            }
            else
            {
                tempTF = UnityEngine.Object.Instantiate(tempGo, m_headList).transform;
            }
            tempTF.gameObject.SetActive(true);

            tempTF.Reset();

            // The slot's name holds the head id; OnClick_ChangeHead and the final selection both
            // parse it back.
            tempTF.name = oneHead.id.ToString();
            headSprite = tempTF.GetComponent<UISprite>();
            PlayerCareer.SetHeadIconServer(m_selectRace, m_selectSex, m_selectCareer, oneHead.id, headSprite);

            // The handler is removed before being added, so a reused slot never ends up with
            // duplicate handlers.
            UIEventListener.Get(tempTF.gameObject).onClick -= OnClick_ChangeHead;
            UIEventListener.Get(tempTF.gameObject).onClick += OnClick_ChangeHead;

            // Remembers the config index whose id equals the current head; it stays 0 when no id
            // matches.
            if (oneHead.id == m_selectHead)
            {
                selectIndex = i;
            }
        }

        UIGrid uiGrid = m_headList.GetComponent<UIGrid>();
        uiGrid.Reposition();

        UIScrollView uiSv = m_headList.GetComponent<UIScrollView>();
        uiSv.ResetPosition();

        // With more than one child, the slot at selectIndex is checked and its name becomes
        // m_selectHead; for example, a slot named "5" sets the head to 5.
        if (m_headList.childCount > 1)
        {
            tempTF = m_headList.GetChild(selectIndex);
            tempTF.GetComponent<UIToggle>().value = true;
            this.m_selectHead = int.Parse(tempTF.name);
        }
    }

    /// <summary>
    /// Rebuilds the body list from the career's DIYBody rows. Each row has three values: a kind (0
    /// for equipment, 1 for fashion) followed by the female and male item ids.
    /// </summary>
    private void ResetBody()
    {
        Transform tempTF = null;
        for (int i = 0; i < m_bodyList.childCount; i++)
        {
            tempTF = m_bodyList.GetChild(i);
            tempTF.GetComponent<UIToggle>().value = false;
            tempTF.gameObject.SetActive(false);
        }

        // Row values and the first career id are read before the loop; CalculateFirstCareer gives
        // the base career that selects a fashion icon.
        Cfgplayer_desc desc = Cfgplayer_desc.Get(m_selectCareer);
        GameObject tempGo = m_bodyList.GetChild(0).gameObject;
        int firstCareer = Cfgplayer_desc.CalculateFirstCareer(m_selectCareer);

        if (desc != null && desc.DIYBody.Length > 0)
        {
            for (int i = 0; i < desc.DIYBody.Length; ++i)
            {
                int[] bodyInfo = desc.DIYBody[i];
                // Rows without exactly three values are skipped; their slot index stays hidden.
                if (bodyInfo.Length != 3)
                {
                    continue;
                }
                if (i < m_bodyList.childCount)
                {
                    tempTF = m_bodyList.GetChild(i);
                }
                else
                {
                    tempTF = UnityEngine.Object.Instantiate(tempGo, m_bodyList).transform;
                }
                tempTF.gameObject.SetActive(true);

                tempTF.Reset();

                //设置显示
                UISprite itemsSprite = tempTF.GetComponent<UISprite>();
                // The sex picks the item column: sex 0 reads bodyInfo[1] and sex 1 reads
                // bodyInfo[2].
                if (bodyInfo[0] == 0)
                {
                    // Equipment rows take their icon from the equipment table and name the slot
                    // after the equipment id.
                    Cfgequipment eTableLine = Cfgequipment.GetFromDict(bodyInfo[m_selectSex + 1]);
                    if (eTableLine != null)
                    {
                        itemsSprite.name = eTableLine.ID.ToString();
                        UIResourPath.SetAllIcon(ResourceType.Equip, itemsSprite, eTableLine.Icon.ToString());
                    }
                }
                else if (bodyInfo[0] == 1)
                {
                    // Fashion rows use the icon at position firstCareer - 1, so base career 1
                    // reads Icon[0].
                    Cfgfashion fashion = Cfgfashion.Get(bodyInfo[m_selectSex + 1]);
                    if (fashion != null)
                    {
                        itemsSprite.name = fashion.Id.ToString();
                        UIResourPath.SetAllIcon(ResourceType.Item, itemsSprite, fashion.Icon[firstCareer - 1].ToString());
                    }
                }

                //绑定事件
                UIEventListener lis = UIEventListener.Get(tempTF.gameObject);
                lis.onClick -= OnClick_ChangeBody;
                lis.onClick += OnClick_ChangeBody;
                // The whole row array is stored on the listener, so OnClick_ChangeBody can read
                // both the kind and the sex-specific id.
                lis.parameter = bodyInfo;
                tempTF.GetComponent<UIToggle>().value = false;

                // The first row's value at index 1, the female column, becomes the default body,
                // whatever the current sex.
                if (i == 0)
                {
                    this.m_selectBody = bodyInfo[1];
                }
            }
        }

        UIGrid uiGrid = m_bodyList.GetComponent<UIGrid>();
        uiGrid.Reposition();

        UIScrollView uiSv = m_bodyList.GetComponent<UIScrollView>();
        uiSv.ResetPosition();
        uiSv.onDragFinished = OnDragBodyList;

        // At rest the list shows its start, so the Pre arrow is hidden; OnDragBodyList updates
        // both arrows after each drag.
        Transform button = m_bodyList.parent.Find("Pre");
        button.gameObject.SetActive(false);
        // With more than one child, the first slot is shown as checked.
        if (m_bodyList.childCount > 1)
        {
            tempTF = m_bodyList.GetChild(0);
            tempTF.GetComponent<UIToggle>().value = true;
        }
    }

    /// <summary>
    /// Same rebuild as ResetBody for the weapon list, except that DIYWeapon rows have two values: a
    /// kind (0 for equipment, 1 for fashion) and one item id shared by both sexes.
    /// </summary>
    private void ResetWeapon()
    {
        Transform tempTF = null;
        for (int i = 0; i < m_weaponList.childCount; i++)
        {
            tempTF = m_weaponList.GetChild(i);
            tempTF.GetComponent<UIToggle>().value = false;
            tempTF.gameObject.SetActive(false);
        }

        Cfgplayer_desc desc = Cfgplayer_desc.Get(m_selectCareer);
        GameObject tempGo = m_weaponList.GetChild(0).gameObject;
        int firstCareer = Cfgplayer_desc.CalculateFirstCareer(m_selectCareer);

        if (desc != null && desc.DIYWeapon.Length > 0)
        {
            for (int i = 0; i < desc.DIYWeapon.Length; ++i)
            {
                int[] weaponInfo = desc.DIYWeapon[i];

                // Rows without exactly two values are skipped.
                if (weaponInfo.Length != 2)
                {
                    continue;
                }

                if (i < m_weaponList.childCount)
                {
                    tempTF = m_weaponList.GetChild(i);
                }
                else
                {
                    tempTF = UnityEngine.Object.Instantiate(tempGo, m_weaponList).transform;
                }
                tempTF.gameObject.SetActive(true);

                tempTF.Reset();

                //设置显示
                UISprite itemsSprite = tempTF.GetComponent<UISprite>();
                // Kind 0 reads the equipment table and kind 1 the fashion table, both keyed by
                // weaponInfo[1].
                if (weaponInfo[0] == 0)
                {
                    Cfgequipment eTableLine = Cfgequipment.GetFromDict(weaponInfo[1]);
                    if (eTableLine != null)
                    {
                        itemsSprite.name = eTableLine.ID.ToString();
                        UIResourPath.SetAllIcon(ResourceType.Equip, itemsSprite, eTableLine.Icon.ToString());
                    }
                }
                else if (weaponInfo[0] == 1)
                {
                    Cfgfashion fashion = Cfgfashion.Get(weaponInfo[1]);
                    if (fashion != null)
                    {
                        itemsSprite.name = fashion.Id.ToString();
                        UIResourPath.SetAllIcon(ResourceType.Item, itemsSprite, fashion.Icon[firstCareer - 1].ToString());
                    }
                }

                //绑定事件
                UIEventListener lis = UIEventListener.Get(tempTF.gameObject);
                lis.onClick -= OnClick_ChangeWeapon;
                lis.onClick += OnClick_ChangeWeapon;
                lis.parameter = weaponInfo;
                tempTF.GetComponent<UIToggle>().value = false;

                // The first row's item id becomes the default weapon.
                if (i == 0)
                {
                    this.m_selectWeapon = weaponInfo[1];
                }
            }
        }

        UIGrid uiGrid = m_weaponList.GetComponent<UIGrid>();
        uiGrid.Reposition();

        UIScrollView uiSv = m_weaponList.GetComponent<UIScrollView>();
        uiSv.ResetPosition();
        uiSv.onDragFinished = OnDragWeaponList;

        // Arrow state matches ResetBody: Pre is hidden at rest, and the drag callback updates both
        // arrows.
        Transform button = m_weaponList.parent.Find("Pre");
        button.gameObject.SetActive(false);
        if (m_weaponList.childCount > 1)
        {
            tempTF = m_weaponList.GetChild(0);
            tempTF.GetComponent<UIToggle>().value = true;
        }
    }

    /// <summary>
    /// Refreshes the name-row bound from the table before ResetShowInfo, because BuildName draws
    /// rows up to that bound.
    /// </summary>
    private void ResetDIY()
    {
        m_nameConfNumCount = Cfgrndname.rowCount;
        ResetShowInfo();
    }

    /// <summary>
    /// Skip uses the same path as a finished movie.
    /// </summary>
    private void OnClick_SkipAnimation(GameObject go)
    {
        CGFinished(m_mobileMovieTexture);
    }

    /// <summary>
    /// 点击人物种族换按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_ChangeRace(GameObject go)
    {
        // Reads the new race from whichever toggle is now checked, taking the first checked one,
        // and rebuilds only when it differs from before.
        int lastSelectRace = m_selectRace;
        for (int i = 0; i < m_raceToggles.Length; ++i)
        {
            if (m_raceToggles[i] != null && m_raceToggles[i].value)
            {
                m_selectRace = i;
                break;
            }
        }

        // Clicking the race already selected leaves the lists and model untouched.
        if (m_selectRace != lastSelectRace)
        {
            SetCareerInfo();
            LoadModel();
        }
    }

    /// <summary>
    /// 点击人物性别按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_ChangeSex(GameObject go)
    {
        // Same scan as the race handler, over the female and male toggles.
        int lastSelectSex = m_selectSex;
        for (int i = 0; i < m_sexToggles.Length; ++i)
        {
            if (m_sexToggles[i] != null && m_sexToggles[i].value)
            {
                m_selectSex = i;
                break;
            }
        }
        if (lastSelectSex != m_selectSex)
        {
            SetCareerInfo();
            LoadModel();
        }
    }

    /// <summary>
    /// 点击人物头像按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_ChangeHead(GameObject go)
    {
        // The clicked slot's name is the head id written in ResetHead; a name that does not parse,
        // or the current head, is ignored.
        int idd = 0;
        // TryParse guards against slots whose name is not numeric.
        if (int.TryParse(go.name, out idd) && idd != this.m_selectHead)
        {
            this.m_selectHead = idd;
            if (m_showModel != null)
            {
                m_showModel.SetHead(m_selectHead, 0);
            }
        }
    }

    /// <summary>
    /// 点击衣服按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_ChangeBody(GameObject go)
    {
        // The parameter is the DIYBody row stored in ResetBody; rows that are missing or of the
        // wrong length are ignored.
        int[] bodyInfo = (int[])UIEventListener.Get(go).parameter;
        if (bodyInfo == null || bodyInfo.Length != 3)
        {
            return;
        }

        // Takes the column for the current sex: index 1 for female, 2 for male.
        this.m_selectBody = bodyInfo[m_selectSex + 1];

        if (m_showModel != null)
        {
            // For an equipment body the body fashion is cleared first, so the breastplate is what
            // shows; a fashion body is applied as a single-item fashion list.
            if (bodyInfo[0] == 0)
            {
                m_showModel.SetFashion(SkinComponentsType.Body, 0,0);
                m_showModel.SetEquip(EquipmentType.Breastplate, this.m_selectBody);
            }
            else if (bodyInfo[0] == 1)
            {
                m_showModel.SetFashion(new List<int>() { m_selectBody });
            }
        }
    }

    /// <summary>
    /// 点击武器按钮事件
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_ChangeWeapon(GameObject go)
    {
        // The parameter is the DIYWeapon row stored in ResetWeapon; only two-value rows are used.
        int[] weaponInfo = (int[])UIEventListener.Get(go).parameter;
        if (weaponInfo == null || weaponInfo.Length != 2)
        {
            return;
        }

        this.m_selectWeapon = weaponInfo[1];

        if (m_showModel != null)
        {
            // For an equipment weapon the left-hand fashion is cleared before the weapon is
            // equipped; a fashion weapon is applied as a single-item fashion list.
            if (weaponInfo[0] == 0)
            {
                m_showModel.SetFashion(SkinComponentsType.LeftHand, 0, 0);
                m_showModel.SetEquip(EquipmentType.Weapon, this.m_selectWeapon);
            }
            else if (weaponInfo[0] == 1)
            {
                m_showModel.SetFashion(new List<int>() { m_selectWeapon });
            }
        }
    }

    /// <summary>
    /// 拖到衣服列表的事件
    /// </summary>
    void OnDragBodyList()
    {
        // Pre shows once the drag amount is above 0 and Next while it is below 1, so both show
        // mid-list and one hides at each end.
        UIScrollView uiSv = m_bodyList.GetComponent<UIScrollView>();

        float y = uiSv.curDragAmountX;

        m_bodyList.parent.Find("Pre").gameObject.SetActive(y > 0);
        m_bodyList.parent.Find("Next").gameObject.SetActive(y < 1);
    }

    /// <summary>
    /// Same arrow logic as OnDragBodyList, applied to the weapon list.
    /// </summary>
    void OnDragWeaponList()
    {
        UIScrollView uiSv = m_weaponList.GetComponent<UIScrollView>();

        float y = uiSv.curDragAmountX;

        m_weaponList.parent.Find("Pre").gameObject.SetActive(y > 0);
        m_weaponList.parent.Find("Next").gameObject.SetActive(y < 1);
    }

    /// <summary>
    /// 随机起昵称
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_RandomName(GameObject go)
    {
        // Swaps the button's background for a looping sprite animation while a name is being
        // picked.
        go.transform.FindChild("Background").gameObject.SetActive(false);
        go.transform.FindChild("animation").gameObject.SetActive(true);
        UISpriteAnimation anim = go.transform.FindChild("animation").GetComponent<UISpriteAnimation>();

        List<string> newSprites = new List<string>()
      {
          "Bones_0",
          "Bones_1",
          "Bones_2",
          "Bones_3",
          "Bones_4",
          "Bones_5"
      };
        // Six frames at 12 frames per second is one loop every 0.5 seconds, the same as the timer
        // below.
        anim.SetSprites(newSprites);
        anim.isLoop = true;
        anim.framesPerSecond = 12;
        anim.Play();
        // Cancelling the pending timer first means rapid clicks produce one name, 0.5 seconds
        // after the last click.
        TimerUtil.RemoveTimeOut(romNameTimerId);
        // After 0.5 seconds the animation hides, the background returns and a new name is written
        // to the input. The null checks cover objects destroyed before the timer fires.
        romNameTimerId = TimerUtil.SetTimeOut(0.5f, () =>
        {
            if (null != anim && null != anim.gameObject)
            {
                anim.gameObject.SetActive(false);
            }
            Transform Back = go.transform.FindChild("Background");
            if (null != Back)
            {
                Back.gameObject.SetActive(true);
            }

            BuildName();
        });
    }

    /// <summary>
    /// 转回主界面
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_ShowCareersPage(GameObject go)
    {
        // Returns to the career page: the previews reappear, the camera starts back to its saved
        // pose and the custom model is destroyed.
        m_careerPage.gameObject.SetActive(true);

        HideSelectSex_Career(false);
        // isBack is true, so the move targets the pose saved in InitCareerPanel.
        CalculateCameraMove(true);

        m_DIYPage.gameObject.SetActive(false);
        m_curPage = CurPage.Career_Page;

        // The custom model is destroyed and cleared here; LoadModel makes a new one when the DIY
        // page opens again.
        if (m_showModel != null)
        {
            m_showModel.Destroy();
            m_showModel = null;
        }
    }

    /// <summary>
    /// Opens the transfer-career view for the current race, sex and career.
    /// </summary>
    private void OnClick_ShowTransCareers(GameObject go)
    {
        TransferCareersPanel.Open(m_selectRace, m_selectSex, m_selectCareer);
    }

    /// <summary>
    /// 创建玩家按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_CreatePlayer(GameObject go)
    {
        // Only a name that passes every check in CheckPlayerName is sent, and that check also
        // masks the panel; the result handler or PanelDestroy removes the mask.
        string name;
        if (CheckPlayerName(m_playerName.value, out name))
        {
            U2GS_RequestCreatePlayer msg = new U2GS_RequestCreatePlayer();
            msg.m_name = name;
            msg.m_camp = 1;
            msg.m_race = (sbyte)m_selectRace;
            msg.m_sex = (sbyte)this.m_selectSex;
            msg.m_head = m_selectHead;
			// Race 3 sends career 4 in place of the career chosen on screen.
			if (m_selectRace == 3)
				m_selectCareer = 4;
            msg.m_career = (uint)m_selectCareer;
            Networker.Instance.SendMessage(msg);

             // The request is sent at this point; the outcome arrives in
             // OnPS2U_CreatePlayerResult.
             PlatformInterface.LogMark(19);
            //请求创建
        }
    }
    /// <summary>
    /// 重新布局显示信息
    /// </summary>
    private void ResetShowInfo()
    {
        // Order matters: BuildName reads m_selectSex, and SetCareerInfo resets m_selectHead and
        // the body and weapon choices before LoadModel builds the model.
        BuildName();
        SetCareerInfo();
        LoadModel();
    }

    /// <summary>
    /// Takes the surname from one random row and the given name from another, picking the boy or
    /// girl column by sex, with spaces removed. If either row is missing, the input is set to an
    /// empty string.
    /// </summary>
    private void BuildName()
    {
        StringBuilder allName = new StringBuilder();

        Cfgrndname surnameRow = GetName();
        Cfgrndname givenNameRow = GetName();
        // Both rows must exist; otherwise nothing is appended.
        if (surnameRow != null && givenNameRow != null)
        {
            //取倒数第二个字为姓
            allName.Append(surnameRow.firstname.Replace(" ", ""));
            //取倒数第一个字为名
            if (m_selectSex == 1)
                allName.Append(givenNameRow.boyname.Replace(" ", ""));
            else
                allName.Append(givenNameRow.girlname.Replace(" ", ""));
        }
        // The input may not exist yet, in which case the built name is dropped.
        if (m_playerName != null)
        {
            m_playerName.value = allName.ToString();
        }
    }

    /// <summary>
    /// Unity's integer Random.Range excludes the upper bound, so this draws ids from 1 to
    /// m_nameConfNumCount - 1; when both bounds are 1 it returns 1.
    /// </summary>
    private Cfgrndname GetName()
    {
        int seed = UnityEngine.Random.Range(1, m_nameConfNumCount);
        //获取数据
        return Cfgrndname.Get(seed);
    }

    //名称中是否只含有字母和数字
    public static bool IsNameLegal(string str)
    {
        // Null or empty input fails before the pattern check.
        if (string.IsNullOrEmpty(str))
            return false;
        return Regex.IsMatch(str, "^([\u0800-\uD7FF,a-zA-Z0-9])+$");
    }

    /// <summary>
    /// Runs the checks in order: empty, too long, too short, illegal characters, filtered words.
    /// Each failure shows its own message and returns false, leaving newName equal to the input.
    /// </summary>
    public static bool CheckPlayerName(string name, out string newName)
    {
        // Set before any check so the out parameter is assigned on every path.
        newName = name;

        bool rtn = false;
        if (!string.IsNullOrEmpty(name))
        {
            // The length and keyword checks use the trimmed text.
            string tmpName = name.Trim();

            // Length is counted in the units StringUtils.ByteLength returns, and compared with the
            // role-name limits from RoleDefine.
            int len = StringUtils.ByteLength(tmpName);

            if (len > RoleDefine.nameMaxNum)
            {
                ButtonInformation confirmButtonInfo = new ButtonInformation();
                confirmButtonInfo.buttonName = TextManager.Instance.GetTextConfirm();
                confirmButtonInfo.buttonFunc = null;
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, string.Format(TextManager.GetText_S(TextDef.player_nameWordsMoreThanMax), RoleDefine.nameMaxNum), confirmButtonInfo);
            }
            else if (len < RoleDefine.nameMinNum)
            {
                ButtonInformation confirmButtonInfo = new ButtonInformation();
                confirmButtonInfo.buttonName = TextManager.Instance.GetTextConfirm();
                confirmButtonInfo.buttonFunc = null;
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, string.Format(TextManager.GetText_S(TextDef.player_nameWordsLessThanMin), RoleDefine.nameMinNum), confirmButtonInfo);
            }
            else if (!IsNameLegal(name))
            {
                // This branch tests the untrimmed name against the pattern.
                ButtonInformation confirmButtonInfo = new ButtonInformation();
                confirmButtonInfo.buttonName = TextManager.Instance.GetTextConfirm();
                confirmButtonInfo.buttonFunc = null;
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.pet_rename_has_invalid_word), confirmButtonInfo);
            }
            else
            {
                var unfilteredName = tmpName;
                // A name counts as clean only if the keyword replacement leaves it unchanged; any
                // replaced word makes the strings differ.
                tmpName = Cfgoffstringingame.ReplaceKeyWords(tmpName);
                if (string.Compare(tmpName, unfilteredName) != 0)
                {
                    ButtonInformation confirmButtonInfo = new ButtonInformation();
                    confirmButtonInfo.buttonName = TextManager.Instance.GetTextConfirm();
                    confirmButtonInfo.buttonFunc = null;
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.sensitiveWord), confirmButtonInfo);
                }
                else
                {
                    // On success the panel is masked for up to 20 seconds while the request is
                    // pending.
                    PanelTool.Mask_Panel(20f);
                    // The caller receives the trimmed name through newName.
                    newName = tmpName;
                    rtn = true;
                }
            }
        }
        else
        {
            // Null or empty names reach this branch.
            ButtonInformation confirmButtonInfo = new ButtonInformation();
            confirmButtonInfo.buttonName = TextManager.Instance.GetTextConfirm();
            confirmButtonInfo.buttonFunc = null;
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.player_nameEmpty), confirmButtonInfo);
        }
        return rtn;
    }

    #endregion

    #region 角色创建处理相关
    /// <summary>
    /// Pairs the create-result and change-map message types with their handlers; the registration
    /// lives in m_msgReg until DestoryMsg disposes it.
    /// </summary>
    private void RegisterMessage()
    {
        m_msgReg = new NetMessageReg(
              NetMessageReg.MakePair.Invoke(MessageType.MSG_GS2U_CreatePlayerResult, this.OnPS2U_CreatePlayerResult)
              , NetMessageReg.MakePair.Invoke(MessageType.MSG_Any_ChangeMap, this.On_ChangeMap));
    }

    private void DestoryMsg()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    /// <summary>
    /// A nonzero role id means success: the id is stored in several places, entry to the game is
    /// requested and the role is reported to the platform. A zero id means failure: the mask is
    /// removed and a message is shown.
    /// </summary>
    private void OnPS2U_CreatePlayerResult(BaseMessage msg)
    {
        GS2U_CreatePlayerResult recvMsg = msg as GS2U_CreatePlayerResult;

        if (recvMsg != null)
        {
            ulong roleId = recvMsg.m_roleID;
            // Zero is the failure value here; every nonzero id is treated as a created role.
            if (roleId != 0)
            {
                //记录创建成功的角色
                PanelTool.WriteRecordRoleID(roleId);
                // Entering the game leads the server to send a map change, which On_ChangeMap
                // handles.
                Singleton<LoginLogic>.Instance.SendEnterGameMessage(roleId);
                LPersistentData.lpRoleId = roleId;
                SkillComponent.autoDefaultSkillRoleId = roleId;

                // Counts the stored player list, 0 when the list or its entries are missing, and
                // saves that count under SelectPlayerPanel's last-selected key.
                int playerNum = 0;
                var playerList = Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList;
                if (playerList != null)
                {
                    if (playerList.m_info != null && playerList.m_info.Count != 0)
                    {
                        playerNum = playerList.m_info.Count;
                    }
                }

				PlayerPrefs.SetInt (SelectPlayerPanel.m_lastSelectPlayer, playerNum);

                GameSettingData.InitBaseSubmitServerInfo(
                    Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.serverid,
                    Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.name);

                PlatformInterface.SetGameGoldBalance(0);

				PlatformInterface.SetRoleInfo(
                          this.m_playerName.value,
                          roleId.ToString(),
                          m_selectCareer.ToString(),
                          0,
                          0,
                          0);
                // Both times passed to the platform event are read from the same clock here.
                string createTime = GameTime.GetCurTime.ToString();
                string archiveTime = GameTime.GetCurTime.ToString();
				PlatformInterface.CreatRoleEvent (
					this.m_playerName.value,
					roleId.ToString(),
					Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.serverid,
					Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.name, 
					createTime, 
					archiveTime);

            }
            else
            {
                // The mask set by CheckPlayerName is removed so the player can edit and resend.
                PanelTool.UN_MaskPanel();
                ButtonInformation confirmButtonInfo = new ButtonInformation();
                confirmButtonInfo.buttonName = TextManager.Instance.GetTextConfirm();
                confirmButtonInfo.buttonFunc = null;
                // A nonzero error code shows its mapped text, and nothing is shown if the code has
                // no text. Code 0 with no role id is reported as a repeated name.
                if (recvMsg.m_errorCode != 0)
                {
                    string tip;
                    int type;
                    if (ErrorCode.GetCodeDesc(recvMsg.m_errorCode, out tip, out type))
                    {
                        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, tip, confirmButtonInfo);
                    }
                }
                else
                {
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.player_repeatName), confirmButtonInfo);
                }
            }
        }
    }

    /// <summary>
    /// On a map change, stores the target map on the current creation state when that map has a
    /// config row. It then reloads login panel data, saves a setting keyed by the career and starts
    /// first-time loading into that map.
    /// </summary>
    private void On_ChangeMap(BaseMessage msg)
    {
        Any_ChangeMap recvmsg = msg as Any_ChangeMap;
        if (recvmsg != null)
        {
            // The state's map id is only set when the map exists in the map settings table.
            Cfgmapsetting mapData = Cfgmapsetting.Get(recvmsg.m_mapId);
            if (mapData != null)
            {
                var curState = GameSceneManager.curScene.GetCurrentState() as CreatePlayerState;
                if (curState != null)
                {
                    curState.enterMapID = recvmsg.m_mapId;
                }
            }
            //兼容旧界面（确保进入新场景过程中，读取的是正确界面配置数据）
            Singleton<PanelLogicManager>.Instance.EnterToLoginInitData();

            // The selected career is saved under the ResurrectTime setting key before loading
            // begins.
            PlayerSetting.SavePlayerSettings(GamePlayerSettings.ResurrectTime, m_selectCareer);
            //进入游戏
            SceneLoadingState.SetfirstTimeToMap(true, 0, recvmsg.m_mapId);
        }
    }
    #endregion

    #region 界面清理

    /// <summary>
    /// Shared teardown called from OnPreDestroy: cancels the name timer, removes the mask,
    /// unregisters messages and resets the name bound and current page.
    /// </summary>
    void PanelDestroy()
    {
        TimerUtil.RemoveTimeOut(romNameTimerId);
        //最后Unmask
        PanelTool.UN_MaskPanel();
        DestoryMsg();
        // Returns the bound to its default, 1, so a later panel starts from that value until
        // ResetDIY sets it again.
        m_nameConfNumCount = m_defaultNameConfNumCount;
        m_curPage = CurPage.None;
    }
    #endregion

    #region DIY界面 模型相关

    /// <summary>
    /// Replaces the custom preview: hides the career previews, destroys any previous model, builds
    /// a new one in the pose animation from the career config, and starts the camera toward that
    /// config's per-sex pose.
    /// </summary>
    private void LoadModel()
    {
        // The career previews share the 3D backdrop, so they are hidden while the single custom
        // model is shown.
        HideSelectSex_Career(true);
        if (m_showModel != null)
        {
            m_showModel.Destroy();
            m_showModel = null;
        }

        Cfgplayer_desc desc = Cfgplayer_desc.Get(m_selectCareer);
        if (desc != null)
        {
            // The model uses the chosen race, sex and career but the config's default head and
            // equipment; later clicks change them.
            m_showModel = new PlayerSkinUI(m_selectRace, m_selectSex, m_selectCareer, desc.showHead, desc.showEquips[0],
                desc.showEquips[1], desc.WingLevel, UniScene.LayerUtils.Role, "pose");
            if (desc.showModelPos != null)
            {
                m_showModel.SetPTR(desc.showModelPos[m_selectSex], desc.showModelRotation[m_selectSex], 1);
                // Parented under the show-model node with the drag object passed as the second
                // argument, with a 180-degree y rotation, so dragging turns the model.
                m_showModel.SetModelParent(m_showModelTrans.gameObject, m_dragModel, new Vector3(0.0f, 180.0f, 0.0f), 340);
            }

            // The camera target depends on the current sex, so each sex change moves the camera
            // again.
            CalculateCameraMove(false,desc);
        }
    }

    /// <summary>
    /// Starts a camera move from the current pose to either the saved original pose (isBack) or the
    /// config's per-sex pose; with neither target it returns without starting a move.
    /// </summary>
    private void CalculateCameraMove(bool isBack,Cfgplayer_desc desc = null)
    {
        startPos = m_cameraNode.localPosition;
        startAngle = m_cameraNode.localEulerAngles;
        // The back target ignores desc, so the default null argument is enough when returning.
        if (isBack)
        {
            endPos = m_cameraOriginalPos;
            endAngle = m_cameraOriginalRotation;
        }
        else if (desc != null)
        {
            endPos = desc.cameraPos[m_selectSex];
            endAngle = desc.cameraRotation[m_selectSex];
        }
        else
        {
            return;
        }
        // The y angles are wrapped once into 0–360 before the lerp; for example, an end angle of
        // -30 becomes 330.
        if (startAngle.y > 360)
        {
            startAngle.y -= 360;
        }
        else if (startAngle.y < 0)
        {
            startAngle.y += 360;
        }
        if (endAngle.y > 360)
        {
            endAngle.y -= 360;
        }
        else if (endAngle.y < 0)
        {
            endAngle.y += 360;
        }
        // Duration follows distance, so every move runs at the same speed; a move of 3 units at
        // speed 12 takes 0.25 seconds.
        Vector3 moveNum = endPos - startPos;
        moveTime = moveNum.magnitude / moveSpeed;
        useTime = 0;
        isMoving = true;
    }

    /// <summary>
    /// Start and end pose of the current camera move, written by CalculateCameraMove and read each
    /// frame by CameraMoving.
    /// </summary>
    Vector3 startPos = Vector3.zero;
    Vector3 startAngle = Vector3.zero;
    Vector3 endPos = Vector3.zero;
    Vector3 endAngle = Vector3.zero;

    /// <summary>
    /// Set when a move starts and cleared in OnUpdate once useTime reaches moveTime.
    /// </summary>
    private bool isMoving = false;
    private float moveTime = 0;
    private float useTime = 0;
    /// <summary>
    /// Places the camera at fraction useTime / moveTime of the way along the move. Position and y
    /// angle are interpolated, while x and z jump straight to the end values.
    /// </summary>
    void CameraMoving()
    {
        // Unity's Lerp clamps the factor to 0–1, so a frame that passes moveTime still lands
        // exactly on the end pose.
        float factor = useTime / moveTime;

        m_cameraNode.localPosition = Vector3.Lerp(startPos,endPos,factor);

        // The y angle is interpolated as a plain number, so 350 to 10 turns through 180 rather
        // than across 0.
        float y = Mathf.Lerp(startAngle.y, endAngle.y,factor);
        m_cameraNode.localEulerAngles = new Vector3(endAngle.x,y,endAngle.z);
    }
    #endregion
}
