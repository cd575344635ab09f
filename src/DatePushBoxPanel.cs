/*
 * Runs the HUD for a box-pushing date activity. Open hands it the server's welcome message, and
 * InitPanel then reads layout values from config and starts the pre-game countdown. OnUIResLoaded
 * collects widget references and starts InitBoxNpc, which gives every scene NPC a beam effect that
 * serves as a direction arrow. Once the countdown ends, Update runs CheckCollision every frame.
 * When the player is close enough to a box, it sends one push request, and sending stays locked
 * until the server replies or a timer runs out. Server replies arrive through UpdateBoxNpcState
 * and ResetBox, and setScore moves the score widgets. OnPreDestroy unloads every effect and
 * restores the camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using PelnoTra;
using Common.CommonHelper;
using Database;
using FloatCountdown;
using Daily;
using Locale;
using UnityEngine;
using Network;
using Network.Messages;
using UniScene;
using UniScene.VFX;

public class DatePushBoxPanel : UIScene
{
    //启动特效ID
    private const string VFX_PUSH_BOX = "other/vfx_26_50";
    private const string ChargeEffectSlot = "p_m_origin";
    private LocalPlayer playerTran;
    private Vector2 m_curPlayerPos;
	
	
	private ulong m_endWaitTime = 1;			//UIScene未倒计时结束前倒计时时间
	private float m_beginWaitTime = 1;			//开始倒计时的倒记时时间
    /// <summary>
    /// Length of the send lock that follows a push request. Update reopens sending once Time.time
    /// passes m_touchBoxInitTime, which is set to now plus this value.
    /// </summary>
    private float m_touchBoxWaitTime = 1;       //触碰盒子等待时间
    private float m_reffushArrowWaitTime = 1;   //刷新箭头方向时间
	private Countdown m_Countdown;				//UIScene倒计时的倒计时
	private UILabel m_timeLabel;				//剩余时间counter
	private int m_reffushTime;					//倒计时刷新时间，减25s后的倒计时

    private UILabel m_curIntegral;              //当前积分数
    private UIProgressBar m_pressbar;           //进度条
	
	private Transform m_beginTime;				//开始倒计时
	private UISprite m_beginCountdownSp;		//开始倒计时读秒信息
	private int m_beginCountDown;				//开始倒计时读秒倒计时
	private int m_endCountDown;				    //UIScene倒计时读秒倒计时
	
	private bool m_isBegin;						//倒计时是否结束
	
	private ulong m_endInitTime;				//UIScene倒计时标记
	private float m_beginInitTime;				//开始倒计时标记
    private float m_touchBoxInitTime;           //触碰盒子等待时间标记
    private float m_reffushArrowInitTime;       //刷新箭头方向标记
	private float m_reffushCDInitTime;			//UIScene的CD计时器是否标记
	private ulong m_hours_0;					//剩余结束时间
	private ulong m_minutes_0;
	private ulong m_seconds_0;
	
	private ulong m_hours_1;					//开始倒计时
	private ulong m_minutes_1;
	private ulong m_seconds_1;
	
	private ulong m_hours_2;					//刷新CD
	private ulong m_minutes_2;
	private ulong m_seconds_2;

    private int m_scoreMax;                     //当前地图的最大积分
	/// <summary>
	/// Filled by InitPanel from the first two entries of the "date_nbox_endpoint" config array,
	/// with scene x in x and scene z in y.
	/// </summary>
	private Vector2 m_endPoint = new Vector2();             //终点坐标
	/// <summary>
	/// A pushed box whose new position lands closer than half of this to m_endPoint is requested
	/// for deletion.
	/// </summary>
	private float m_endDistence = 0;				//终点距离
    /// <summary>
    /// Push step length from "date_nbox_instance". Half of it is also the reach within which the
    /// player touches a box.
    /// </summary>
    private float m_distence;                   //一步的距离
	
	//小海星
    private Dictionary<int,GameObject> m_DicSocreItem = new Dictionary<int, GameObject>();
    private bool m_isExpandPebble = true;
	private Transform m_pebbleBar;				//所有的小海星
	private Transform m_pebbleButton;			//展开小海星的按钮

    private Transform m_nodePebble;				//小海星节点
    private Transform m_ItemVrlist;				//所有的道具
    private Transform m_comboGr;				//combo面板
    private UISprite m_combofilled;				//combo进度条
    private UILabel m_comboNum;					//combo个数
    private UILabel m_txtNoReward;              //奖励取消提示
	
	
	private uint m_curMyEffectIndex;            //我身上光束特效的
	private uint m_curOtherEffectIndex;         //别人身上光束特效的索引

    private Transform m_socreItem;              //小海星节点
    private GS2U_DatePushBox_Welcome_Sync m_welcome;
    private int m_curScore;

    private Transform m_arrowClone;             //箭头模版
    private Transform m_arrowGruop;             //箭头集合
    private Camera m_mainCamera;                //主相机
    private Camera mUiCamera;                   //UI相机
    private int m_arroWidth;                    //箭头宽高

    private List<Npc> m_lstNpcs;                //场景中的npc
    /// <summary>
    /// Holds each NPC's beam effect transform, which is reused as an arrow pointing from the player
    /// to that NPC.
    /// </summary>
    private Dictionary<Npc, Transform> m_arrowDic;//指向宝箱的箭头
	private VFXBase m_VFXBase = null;
    /// <summary>
    /// Handles of all beam effects, kept so that ResetBox and OnPreDestroy can unload them.
    /// </summary>
    private List<uint> m_vfxIndex;              //存储VFXIndex
    /// <summary>
    /// Cleared when a push request is sent. It is set again by the server reply or by Update once
    /// the touch timer expires, so at most one request is in flight.
    /// </summary>
    private bool m_isCanSendMsg = true;         //可以发送碰撞请求
    private int m_EnterCount;                   //进入次数
    private int m_MaxNum;                       //最大次数
    private int m_curViewType;

	/// <summary>
	/// Reuses an already open panel by reactivating it, and otherwise opens the scene from its
	/// resource path. Either way the welcome message is stored and InitPanel runs again, so a
	/// repeated welcome resets the countdown and score.
	/// </summary>
	public static DatePushBoxPanel Open(GS2U_DatePushBox_Welcome_Sync msg)
	{
		DatePushBoxPanel panel = Common.UIManager.Instance.FindUISceneByType<DatePushBoxPanel>();

		if (panel == null)
		{
			panel = Common.UIManager.Instance.OpenScene<DatePushBoxPanel>("UI/Panel/DateUndergroundCity/DatePushBoxPanel");
		}
		else
		{
			panel.gameObject.SetActive(true);
		}
        panel.m_welcome = msg;
        // InitPanel uses m_beginTime, m_curIntegral and other references fetched in OnUIResLoaded,
        // so those must already be set when this runs.
        panel.InitPanel();
		
		return panel;
	}

	/// <summary>
	/// Caches the widgets and wires up the buttons. It also decides whether the reward notice and
	/// the first-time tutorial appear, switches the camera to the box view, and starts the NPC
	/// setup coroutine.
	/// </summary>
	protected override void OnUIResLoaded()
	{
        m_arrowDic = new Dictionary<Npc, Transform>();
        m_vfxIndex = new List<uint>();
        m_curIntegral = rootTransform.Find("Anchor/missTextInfo/Offset/0/curIntegral").GetComponent<UILabel>();
        m_pressbar = rootTransform.Find("Anchor/missTextInfo/Offset/0/pressbar").GetComponent<UIProgressBar>();
		m_timeLabel = rootTransform.Find("Anchor/Time/countDown/txt").GetComponent<UILabel>();
		m_Countdown = m_timeLabel.gameObject.AddComponent<Countdown>();
		UIEventListener.Get(rootTransform.Find("Anchor/Time/LeaveCopyMap").gameObject).onClick =  ActivityPanel.OnClickLeaveCopyMap;

		rootTransform.Find("Anchor/BattleInfo").GetComponent<UIAnchor>().uiCamera = UIManager.Instance.camera;
		m_pebbleBar = rootTransform.Find("Anchor/missTextInfo/Offset");
		rootTransform.Find("Anchor/missTextInfo").GetComponent<UIAnchor>().uiCamera = UIManager.Instance.camera;
		rootTransform.Find("Anchor/Time").GetComponent<UIAnchor>().uiCamera = UIManager.Instance.camera;

        m_beginTime = rootTransform.Find("Anchor/beginTime");
        m_beginTime.gameObject.SetActive(false);
        m_beginCountdownSp = m_beginTime.Find("beginCountdown").GetComponent<UISprite>();
        BoxCollider beginBoxCollider = UIHelps.CreateMaskCollider(UIHelps.GetGameObject(m_beginTime, "Bg"));
        if(beginBoxCollider != null)
        {
            beginBoxCollider.enabled = true;
        }

        //控制灵魂面板
        m_pebbleButton = rootTransform.Find("Anchor/missTextInfo/Offset/Button");
        m_pebbleButton.gameObject.SetActive(true);
        UIEventListener.Get(m_pebbleButton.gameObject).onClick += OnButtonExpandInfo;

        //道具
        m_ItemVrlist = rootTransform.Find("Anchor/missTextInfo/Offset/0/ItemVrlist");
        //小海星
        m_socreItem = rootTransform.Find("Anchor/missTextInfo/Offset/0/Item");
        m_socreItem.gameObject.SetActive(false);

        //处理combo
        m_comboGr = rootTransform.Find("Anchor/BattleInfo/comboGr/");
        m_combofilled = m_comboGr.FindChild("combofilled").GetComponent<UISprite>();
        m_comboNum = m_comboGr.FindChild("comboNum").GetComponent<UILabel>();
        m_comboGr.gameObject.SetActive(false);

        //箭头相关
        m_arrowGruop = rootTransform.Find("Anchor/Time/arrowGruop");
        m_arrowClone = rootTransform.Find("Anchor/Time/arrowGruop/arrowClone_0");
        m_arroWidth = m_arrowClone.GetComponent<UISprite>().width;

        m_txtNoReward = rootTransform.Find("Anchor/missTextInfo/Offset/txtNoReward").GetComponent<UILabel>();
        // Compares today's entry count with the daily limit from appointment config 2. Once the
        // count goes over the limit, the no-reward label shows, and setScore and
        // updateIntegralPanel skip their reward parts.
        m_EnterCount = Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailyType_Date_PushBox);
        Cfgappointment appoint = Cfgappointment.Get(2);
        if (appoint != null) {
            m_MaxNum = appoint.daily_count;
        }
        //进入次数超过上限后取消奖励
        m_txtNoReward.gameObject.SetActive(m_EnterCount>m_MaxNum);

        //播放玩法教程
        UIEventListener.Get(rootTransform.Find("Anchor/Time/TutorialBtn").gameObject).onClick += OnOpenTutorialPanel;

        // These are the two beam prefabs that InitBoxNpc and CreateEffect alternate between.
        Singleton<VFXManager>.Instance.PreloadPrefab("other/vfx_26_51");
        Singleton<VFXManager>.Instance.PreloadPrefab("other/vfx_26_52");

        int roldID_tmp = 0;
        if (LPersistentData.props != null)
        {
            roldID_tmp = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.RoleID);
        }
        // The key is the role ID followed by the panel name, so the tutorial opens automatically
        // once per role. Without player props the role ID falls back to 0.
        int isSHow_tmp = PlayerPrefs.GetInt(roldID_tmp.ToString() + "DatePushBoxPanel");

        if (isSHow_tmp == 0)
        {
            PlayerPrefs.SetInt(roldID_tmp.ToString() + "DatePushBoxPanel", 1);
            TheTutorialPanel.Open(appoint);
        }

        CameraControl cameraControl = Scene.GetCameraControl();
        if (cameraControl != null)
        {
            cameraControl.curViewType = ViewType.VIEW_DATE_BOX;
            cameraControl.ResetViewSetting(false);
        }
        //打开场景调用协成创建NPC
        Root.coro.StartCoroutine(InitBoxNpc());
    }

    private void OnOpenTutorialPanel(GameObject go)
    {
        Cfgappointment appoint = Cfgappointment.Get(2);
        if (appoint != null)
        {
            TheTutorialPanel.Open(appoint);
        }
    }

    /// <summary>
    /// Slides the reward bar over 0.8 seconds, to x = 0 when expanded or to minus the "Back"
    /// sprite's width when collapsed. It also turns the toggle button to match.
    /// </summary>
    private void OnButtonExpandInfo(GameObject go)
    {
        m_isExpandPebble = !m_isExpandPebble;
        Vector3 pos = m_pebbleBar.transform.localPosition;
        float x = m_pebbleBar.Find("Back").GetComponent<UISprite>().width;
        pos.x = m_isExpandPebble ? 0 : -x;

        TweenPosition.Begin(m_pebbleBar.gameObject, 0.8f, pos);
        m_pebbleButton.localRotation = new Quaternion(0f, 0f, m_isExpandPebble ? -1 : 1, 1);
    }

    /// <summary>
    /// Collision checks only run after the start countdown has set m_isBegin.
    /// </summary>
    private void Update()
	{
        if (m_isBegin)
        {
            CheckCollision();
        }

        // This releases the send lock after the touch timer. Since the timer starts at 0, sending
        // is open from the first frame.
        if (m_touchBoxInitTime < Time.time)
        {
            m_isCanSendMsg = true;
        }

        //开始倒计时读秒
        if (m_beginCountDown > 0 && m_beginInitTime <= Time.time)
        {
            m_beginInitTime = Time.time + m_beginWaitTime;
            --m_beginCountDown;
            FloatCountdown.FloatCountdown.Instance.SetStartCountdown((byte)m_beginCountDown);
            m_beginCountdownSp.spriteName = "";
            if (m_beginCountDown <= 0)
            {
                m_isBegin = true;
                m_beginTime.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each frame, this first points every NPC's arrow at it. Then, for each box within m_distence
    /// / 2 of the player, it works out which side the player approaches from and targets one step
    /// in the opposite direction. It sends a push request only if the navigator does not report
    /// that target as blocked.
    /// </summary>
    private void CheckCollision()
    {
        if (playerTran == null)
        {
            return;
        }
        if (m_lstNpcs == null || m_lstNpcs.Count <= 0 || !m_isCanSendMsg)
        {
            return;
        }

        // Caches the player's push effect in case InitBoxNpc could not fetch it.
        if (m_VFXBase == null)
        {
            m_VFXBase = VFXManager.Instance.Get(m_curMyEffectIndex);
        }

        Vector2 playerPos = playerTran.position2d;
        
        for (int i = 0; i < m_lstNpcs.Count; i++)
        {
            ///重新箭头位置

            Transform curArrowTransform = null;
            bool bo = m_arrowDic.TryGetValue(m_lstNpcs[i], out curArrowTransform);
            // The arrow sits at the player and faces the NPC. NPCs with code 0 have their arrow
            // hidden.
            if (curArrowTransform != null)
            {
                if (m_lstNpcs[i].code == 0)
                {
                    curArrowTransform.gameObject.SetActive(false);
                }
                else
                {
                    curArrowTransform.gameObject.SetActive(true);
                    curArrowTransform.position = playerTran.position;
                    curArrowTransform.LookAt(m_lstNpcs[i].transform);
                }
            }
            

            // For example, with m_distence = 2 the player must be within 1 unit, in the x/z plane,
            // of the box.
            float distance = Vector2.Distance(playerPos, m_lstNpcs[i].position2d);
            if (distance <= m_distence/2)
            {
                // The direction runs from the box toward the player, and each branch pushes the
                // box the opposite way. For example, with the player at (5, 0), the box at (4, 0)
                // and m_distence = 2, the angle to right is 0, so the target x is 4 - 2 = 2.
                Vector2 dir = playerPos - m_lstNpcs[i].position2d;
                Vector3 dir3 = dir.normalized;
                //右方向
                float curAngleRight = Vector2.Angle(Vector2.right, dir3);
                //左方向
                float curAngleLeft = Vector2.Angle(Vector2.left, dir3);
                //上方向
                float curAngleUp = Vector2.Angle(Vector2.up, dir3);
                //下方向
                float curAngleDown = Vector2.Angle(Vector2.down, dir3);

                bool isCanCreate = false;
                Vector3 newPos;
                // The tests run in order: right, left, up, then everything else. An exact
                // 45-degree diagonal passes none of the strict tests, so it falls to the last
                // branch, which pushes toward +z.
                if (curAngleRight < 45)
                {
                    // position2d holds scene x and z, while the box's own height is kept for the
                    // blocked check.
                    newPos = new Vector3(m_lstNpcs[i].position2d.x - m_distence, m_lstNpcs[i].position.y, m_lstNpcs[i].position2d.y);
                    bool isBack = playerTran.scene.navigator.IsBlocked(newPos);
                    if (!isBack)
                    {
                        isCanCreate = true;
                    }
                }
                else if (curAngleLeft < 45)
                {
                    newPos = new Vector3(m_lstNpcs[i].position2d.x + m_distence, m_lstNpcs[i].position.y, m_lstNpcs[i].position2d.y);
                    bool isBack = playerTran.scene.navigator.IsBlocked(newPos);
                    if (!isBack)
                    {
                        isCanCreate = true;
                    }
                }
                else if (curAngleUp < 45)
                {
                    newPos = new Vector3(m_lstNpcs[i].position2d.x, m_lstNpcs[i].position.y, m_lstNpcs[i].position2d.y - m_distence);
                    bool isBack = playerTran.scene.navigator.IsBlocked(newPos);
                    if (!isBack)
                    {
                        isCanCreate = true;
                    }
                }
                else
                {
                    newPos = new Vector3(m_lstNpcs[i].position2d.x, m_lstNpcs[i].position.y, m_lstNpcs[i].position2d.y + m_distence);
                    bool isBack = playerTran.scene.navigator.IsBlocked(newPos);
                    if (!isBack)
                    {
                        isCanCreate = true;
                    }
                }

                if (isCanCreate && m_isCanSendMsg)
                {
                    // For example, with the end point at (10, 10) and m_endDistence = 4, a target
                    // closer than 2 units to (10, 10) sends m_isDelete = true.
                    float end = Vector2.Distance(new Vector2(newPos.x,newPos.z),m_endPoint);
                    m_isCanSendMsg = false;

                    m_touchBoxInitTime = Time.time + m_touchBoxWaitTime;
                    U2GS_DatePushBox_Request msg = new U2GS_DatePushBox_Request();
                    msg.m_code = m_lstNpcs[i].code;
                    msg.m_isDelete = end < m_endDistence / 2 ? true : false;
                    msg.m_x = newPos.x;
                    msg.m_z = newPos.z;
                    Networker.Instance.SendMessage(msg);
                }
            }
        }
    }

    /// <summary>
    /// 界面反馈服务器更新
    /// </summary>
    /// <param name="msg"></param>
    public void UpdateBoxNpcState(GS2U_DatePushBox_Succeed_Sync msg)
    {
        // Finds the first NPC whose code matches. On a delete, it hides that NPC's arrow, removes
        // the NPC from the list, shows the score gained, and applies the new score. A reply that
        // does not delete only releases the send lock.
        if(msg != null)
        {
            for (int i = 0; i < m_lstNpcs.Count; i++)
            {
                if (m_lstNpcs[i].code == msg.m_code)
                {
                    if (msg.m_isDelete)
                    {
                        Transform curArrowTransform = null;
                        bool bo = m_arrowDic.TryGetValue(m_lstNpcs[i], out curArrowTransform);
                        if (curArrowTransform != null)
                        {
                            curArrowTransform.gameObject.SetActive(false);
                        }
                        m_lstNpcs.Remove(m_lstNpcs[i]);
                        // The gain is computed before setScore overwrites m_curScore. For example,
                        // server 30 minus current 20 shows 10.
                        int addScore = msg.m_score - m_curScore;
                        EggRewardPanel.Open(string.Format(TextManager.GetText_S(TextDef.date_box_connect), addScore));
                        setScore(msg.m_score);
                    }
                    break;
                }
            }

        }
        // Runs even for a null or unmatched reply, so a server answer always reopens sending.
        m_isCanSendMsg = true;
    }
    /// <summary>
    /// 盒子刷新信息
    /// </summary>
    /// <param name="msg"></param>
    public void ResetBox(GS2U_Date_ResetBox_Sync msg)
    {
        EggRewardPanel.Open(TextManager.GetText_S(TextDef.date_box_reset));
        //移除所有宝箱添加的光束
        for (int i = 0; i < m_vfxIndex.Count; i++)
        {
            VFXManager.Instance.Unload(m_vfxIndex[i]);
        }
        m_vfxIndex.Clear();
        m_arrowDic.Clear();

        Root.coro.StartCoroutine(CreateEffect());
    }

    /// <summary>
    /// Waits one second and then reads the active scene's NPC list. It fetches the local player
    /// once, with cameras and the push effect. It then spawns one beam per NPC at the player's
    /// position.
    /// </summary>
    IEnumerator InitBoxNpc()
    {
        yield return new WaitForSeconds(1f);
        m_lstNpcs = WorldState.activeScene.entities.listNpc;
        if(playerTran == null && EntityHelps.GetLP() != null)
        {
            playerTran = EntityHelps.GetLP();
            m_curPlayerPos = playerTran.position2d;
            m_mainCamera = EntityHelps.getMainCamera;
            mUiCamera = Common.UIManager.Instance.camera;
            if (VFXHelper.PlayEntitySlotVFX(playerTran, VFX_PUSH_BOX, ChargeEffectSlot, out m_curMyEffectIndex, true))
            {
                m_VFXBase = VFXManager.Instance.Get(m_curMyEffectIndex);
            }
        }

        for (int i = 0; i < m_lstNpcs.Count; i++)
        {
            uint vfxIndex = 0;
            VFXBase vfxBase = null;
            // Even indexes use vfx_26_51 and odd ones use vfx_26_52. Dictionary.Add throws if the
            // same NPC appears twice.
            int beamVariant = i % 2 == 0 ? 1 : 2;
            
            vfxIndex = VFXManager.Instance.PlayAt("other/vfx_26_5" + beamVariant, playerTran.position, LayerUtils.SceneObject);
            vfxBase = VFXManager.Instance.Get(vfxIndex);
            m_arrowDic.Add(m_lstNpcs[i], vfxBase.transform);

            m_vfxIndex.Add(vfxIndex);
        }
    }

    /// <summary>
    /// Rebuilds beams the same way InitBoxNpc does, using a fresh dictionary. It reuses the player
    /// fetched there.
    /// </summary>
    IEnumerator CreateEffect()
    {
        yield return new WaitForSeconds(1f);
        m_lstNpcs = WorldState.activeScene.entities.listNpc;
        m_arrowDic = new Dictionary<Npc, Transform>();
        for (int i = 0; i < m_lstNpcs.Count; i++)
        {
            uint vfxIndex = 0;
            VFXBase vfxBase = null;
            int beamVariant = i % 2 == 0 ? 1 : 2;

            vfxIndex = VFXManager.Instance.PlayAt("other/vfx_26_5" + beamVariant, playerTran.position, LayerUtils.SceneObject);
            vfxBase = VFXManager.Instance.Get(vfxIndex);
            m_arrowDic.Add(m_lstNpcs[i], vfxBase.transform);

            m_vfxIndex.Add(vfxIndex);
        }
    }

    public void CreateBoxSuccsee(GS2U_DatePushBox_GreateNPC_Sync msg)
    {
    }

    public DatePushBoxPanel()
    {
    }

    /// <summary>
    /// Reads the end point as [x, z, radius], then the push step and the maximum score from global
    /// config. It then sets up both countdowns from the welcome message.
    /// </summary>
    private void InitPanel()
    {
        float x = Cfgglobalsetup.GetFloatArray("date_nbox_endpoint")[0];
        float y = Cfgglobalsetup.GetFloatArray("date_nbox_endpoint")[1];
        m_endDistence = Cfgglobalsetup.GetFloatArray("date_nbox_endpoint")[2];
        m_endPoint = new Vector2(x, y);

        m_distence = Cfgglobalsetup.GetFloatArray("date_nbox_instance")[0];

        m_scoreMax = Cfgglobalsetup.GetIntArray("date_nbox_scoreMax")[0];

        m_beginCountDown = m_welcome.m_timeForBegin;
        // With a start countdown of 0 or less, the node stays hidden and play starts at once.
        m_beginTime.gameObject.SetActive(m_beginCountDown > 0);
        m_beginInitTime = Time.time + m_beginWaitTime;
        if (m_beginCountDown > 0)
        {
            FloatCountdown.FloatCountdown.Instance.SetStartCountdown((byte)m_beginCountDown);
        }
        m_isBegin = m_beginCountDown > 0 ? false : true;

        // The main panel timer covers the start countdown plus the play time. For example, 5 + 120
        // gives 125 seconds.
        m_endCountDown = m_welcome.m_timeForEnd + m_welcome.m_timeForBegin;
        if (m_endCountDown > 0)
        {
            MainPanel mianPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
            if (mianPanel)
            {
                mianPanel.SetMainPanelCountDown(true, Singleton<WeaponMaterialManager>.Instance.TransTimeFormat((uint)m_endCountDown), (uint)m_endCountDown, true);
            }
        }
        else
        {
            m_hours_0 = 0;
            m_minutes_0 = 0;
            m_seconds_0 = 0;
        }
        setScore(m_welcome.m_score);
        updateIntegralPanel();
    }

    /// <summary>
    /// Splits m_reffushTime seconds into hours, minutes and seconds. For example, 3725 becomes 1, 2
    /// and 5. Values of zero or less leave the fields unchanged.
    /// </summary>
    private void CalculationReffushCd()
	{
		if (m_reffushTime > 0)
		{
			//计算CD时间
			
			m_hours_2 = (ulong)m_reffushTime / 3600;
			m_minutes_2 = (ulong)((m_reffushTime % 3600) / 60);
			m_seconds_2 =(ulong)((m_reffushTime % 3600) % 60);

		}
	}

    ///活动积分面板infor
    private void updateIntegralPanel()
    {
        if (m_EnterCount > m_MaxNum)
        {
            return;
        }

        Cfgappointment_reward[] appoint_reward = Cfgappointment_reward.GetAll();
        if (appoint_reward != null)
        {
            //根据等级获取积分奖励
            Cfgappointment_reward apoint_tmp = null;
            int level = 0;
            if(LPersistentData.props != null)
            {
                level = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            }
            for (int i = 0; i < appoint_reward.Length; i++)
            {
                if (appoint_reward[i].id == 2 && level >= appoint_reward[i].level)
                {
                    apoint_tmp = appoint_reward[i];
                }
            }

            Transform socreItem = m_ItemVrlist.Find("Item");
            socreItem.gameObject.SetActive(false);
            // Clones made by Instantiate carry the template name plus "(Clone)". Destroying them
            // before rebuilding keeps repeated calls from stacking rows.
            foreach (Transform child in m_ItemVrlist)
            {
                if (child != socreItem && child.name == socreItem.name + "(Clone)")
                {
                    GameObject.Destroy(child.gameObject);
                }
            }
            m_DicSocreItem.Clear();
            // Each reward entry is read as [score threshold, item ID]. Entries with a threshold of
            // 0 are skipped, and for duplicate thresholds the first row's vfx is kept.
            for (int i = 0; i < apoint_tmp.reward.Length;i++ )
            {
                if(apoint_tmp.reward[i][0] != 0)
                {
                    //加载道具和小海星
                    GameObject pebbleItemGo = GameObject.Instantiate(socreItem.gameObject) as GameObject;
                    pebbleItemGo.transform.parent = m_ItemVrlist;
                    pebbleItemGo.transform.localScale = Vector3.one;
                    pebbleItemGo.transform.localPosition = Vector3.zero;
                    pebbleItemGo.SetActive(true);
                    pebbleItemGo.transform.Find("Score").GetComponent<UILabel>().text = apoint_tmp.reward[i][0].ToString();
                    showRewardItemList(pebbleItemGo.transform, apoint_tmp.reward[i][1]);
                    if (!m_DicSocreItem.ContainsKey(apoint_tmp.reward[i][0]))
                    {
                        m_DicSocreItem.Add(apoint_tmp.reward[i][0], pebbleItemGo.transform.Find("vfx").gameObject);
                    }
                }
            }
            m_ItemVrlist.GetComponent<UIGrid>().repositionNow = true;
        }
    }

    //显示道具
    private void showRewardItemList(Transform parent, int itemID)
    {
        Cfgitem item = null;
        GoodGrid goodGrid = null;
        bool isItem = itemID < 30000;
        if (isItem)
        {
            item = Cfgitem.GetFromDict(itemID);
        }
        if (isItem && item != null)
            goodGrid = GoodGrid.Create(item);

        if (item == null)
        {
            return;
        }

        goodGrid.transform.parent = parent;
        goodGrid.gameObject.name = itemID.ToString();
        goodGrid.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        goodGrid.transform.localPosition = Vector3.zero;

        // Puts the icon on depth 22, above its background, quality frame and count label on depth
        // 21.
        goodGrid.transform.Find("Icon").GetComponent<UISprite>().depth = 22;
        goodGrid.transform.Find("QualityBG").GetComponent<UISprite>().depth = 21;
        goodGrid.transform.Find("Bind").gameObject.SetActive(true);
        goodGrid.transform.Find("Num").GetComponent<UILabel>().depth = 21;

        Transform spriteBG = goodGrid.transform.Find("BG");
        spriteBG.GetComponent<UISprite>().depth = 21;

    }

    /// <summary>
    /// Always updates the label and the progress fraction, for example 45 / 100 = 0.45. The reward
    /// highlights update only while the entry count is within the daily limit.
    /// </summary>
    private void setScore(int score)
    {
        m_curScore = score;
        m_curIntegral.text = score.ToString();
        m_pressbar.value = (float)score / m_scoreMax;

        if(m_EnterCount > m_MaxNum)
        {
            return;
        }
        GameObject scoreItem = null;
        //设置海星值
        foreach (int key in m_DicSocreItem.Keys)
        {
            if(score >= key)
            {
                scoreItem = m_DicSocreItem[key];
                if(scoreItem != null)
                {
                    scoreItem.SetActive(true);
                }
            }
        }
        
    }

	/// <summary>
	/// Takes one second off the total and off the hours:minutes:seconds triple, borrowing from the
	/// larger units. For example, 0:01:00 becomes 00:00:59. When all three are already zero it
	/// returns without touching the label, and once the total reaches zero the label is blanked.
	/// </summary>
	private void CountDown(ref int time, ref ulong hours, ref ulong minutes, ref ulong seconds, UILabel textCountdown,string titleName = "")
	{
		--time;
		//秒
		if (seconds <= 0 )
		{
			//分
			if( minutes <= 0 ) 
			{
				//时
				if( hours <= 0 )
				{	
					return;
				}
				--hours;
				minutes = 59;
			}
			else{
				--minutes;
				seconds = 59;
			}
		}
		else{
			--seconds;
		}
		string hoursStr = hours < 10 ? "0"+ hours : hours.ToString();
		string minutesStr = minutes < 10 ? "0"+ minutes : minutes.ToString();
		string secondsStr = seconds < 10 ? "0" + seconds : seconds.ToString();
        textCountdown.text = titleName + string.Format("{0}:{1}:{2}", hoursStr, minutesStr, secondsStr);
		if(time <= 0 )
		{
			textCountdown.text = "";//00:00:00
		}
	}

	public static void ClosePanel()
	{
        DatePushBoxPanel panel = Common.UIManager.Instance.FindUISceneByType<DatePushBoxPanel>();
		if( panel != null )
		{
			Common.UIManager.Instance.CloseScene(panel);
		}
	}
	
	/// <summary>
	/// Unloads every beam and the player's push effect, then resets the camera view that
	/// OnUIResLoaded switched to box mode.
	/// </summary>
	protected override void OnPreDestroy()
	{
        for (int i = 0; i < m_vfxIndex.Count;i++)
        {
            VFXManager.Instance.Unload(m_vfxIndex[i]);
        }

        m_arrowDic.Clear();
        // The scene owns this NPC list, so only the reference is dropped here.
        m_lstNpcs = null;
		VFXManager.Instance.Unload(m_curMyEffectIndex);

        CameraControl cameraControl = Scene.GetCameraControl();
        if (cameraControl != null)
        {
            cameraControl.ResetViewSetting(true);
        }
		
	}
}
