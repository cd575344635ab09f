/*
 * Shows the wild boss panel: a carousel of bosses built from the daily manager's boss list, a
 * countdown for each boss, the selected boss's model, its reward items and the remaining daily
 * counters, and a challenge button that travels to the boss. Start runs once: it finds the child
 * widgets, builds the list through InitBossList and hands the entries to a WildBossSelectEd
 * carousel, whose selection callback drives SetCurBossInfo. Each entry's countdown lives in the
 * static m_bossInfos list; the static UpdateBossInfo overload refreshes it from server data and
 * the per-frame Update ticks it down. The UI camera opened in Start is closed, and the loaded
 * model unloaded, when the panel is destroyed.
 */
using System;
using System.Collections.Generic;
using Common;
using UniScene;
using Daily;
using Network.Messages;
using cambrian;
using HotBloodEvent;
using Database;
using Database.Exception;
using UnityEngine;
using Common.CommonHelper;
using PelnoTra;

public class WildBossPanel : MaximizeBasePanel
{
    private float m_cardInnerSize = 250f;

    const string modelBgPath = "Textures/UI/Base_Bg_24";
    /// <summary>
    /// Prefix joined with a boss's bust value to form the texture path of its list icon and
    /// selected icon.
    /// </summary>
    const string bossIconPath = "Textures/Image_npc/NpcShow_";
    //是否初始化
    bool isInit = false;
    //挑战按钮
    GameObject m_challengeBtn = null;
    //奖励父节点
    GameObject m_rewardParent = null;
    List<GameObject> m_goodsObj = new List<GameObject>();
    GameObject m_curBoss = null;
    //BOSS名称
    UILabel m_bossNamaLab = null;
    UILabel m_getAwardLab = null;
    UILabel m_KillBossLab = null;
    /// <summary>
    /// State for one entry of the boss list: its absolute refresh time in server time, the seconds
    /// left until then, and the widgets under its cloned item. The constructor expects the item
    /// transform to have State, Dead, Icon and Select children.
    /// </summary>
    public class BossInfo
    {
        public int mapId;
        public float remaindTime;
        public ulong refreshTime;
        public GameObject normalIcon;
        public UILabel stateLab;
        public GameObject deadObj;
        public GameObject selectObj;
        public Cfgwildboss wildBossDb;

        public BossInfo(Cfgwildboss wildBossDb, ulong refreshTime, Transform trs)
        {
            mapId = wildBossDb.mapID;
            this.wildBossDb = wildBossDb;
            // refreshTime is unsigned, so this only matches zero; the boss then counts as already
            // refreshed, with remaindTime left at 0 and refreshTime set to now.
            if (refreshTime <= 0)
            {
                this.refreshTime = GameTime.GetCurServeTime;
            }
            else
            {
                // Example: a refresh at server time 1000 with now at 940 gives 60 seconds left; a
                // refresh time already past gives 0.
                remaindTime = WildBossPanel.UlongCalc(refreshTime, GameTime.GetCurServeTime);
                this.refreshTime = refreshTime;
            }
            stateLab = trs.FindChild("State").GetComponent<UILabel>();
            deadObj = trs.FindChild("Dead").gameObject;
            normalIcon = trs.FindChild("Icon").gameObject;
            selectObj = trs.FindChild("Select").gameObject;
        }
    }
    //当前BOSS信息
    BossInfo m_curWildBoss = null;
    //boss列表
    public static List<BossInfo> m_bossInfos = new List<BossInfo>();
    static GameObject m_clickObj = null;
    //右边模型
    EntitySkin m_monsterSkinUI;
    Transform m_modelParent;

    /// <summary>
    /// 打开野外BOSS界面
    /// </summary>
    public static WildBossPanel Open()
    {
        WildBossPanel wildPanel = Common.UIManager.Instance.FindUISceneByType<WildBossPanel>(true);
        if (wildPanel == null)
        {
            wildPanel = Common.UIManager.Instance.OpenScene<WildBossPanel>("UI/Panel/DailyPanel/WildBossPanel", true, true);
        }

        return wildPanel;
    }

    /// <summary>
    /// Returns a - b as a float, or 0 when b is not smaller, which avoids the wraparound an
    /// unsigned subtraction would give.
    /// </summary>
    static float UlongCalc(ulong a, ulong b)
    {
        if (a > b)
            return a - b;
        return 0;
    }

    void Start()
    {
        // isInit limits the lookups, list building and handler wiring to the first Start; OnEnable
        // and Update also wait for it.
        if (!isInit)
        {
            Common.UIManager.Instance.OpenCamera(Common.CameraType.UICamera);
            m_challengeBtn = m_panelOffset.FindChild("ButtonChallenge").gameObject;
            m_rewardParent = m_panelOffset.FindChild("Reward/List").gameObject;
            m_curBoss = m_panelOffset.FindChild("CurBoss").gameObject;
            m_bossNamaLab = m_panelOffset.FindChild("CurBoss/BossName/Label").GetComponent<UILabel>();
            m_modelParent = m_panelOffset.FindChild("CurBoss/Model");
            m_getAwardLab = m_panelOffset.FindChild("getAwardCount/Name").GetComponent<UILabel>();
            m_KillBossLab = m_panelOffset.FindChild("KillBossCount/Name").GetComponent<UILabel>();
            InitBossList();
            //添加背景底图
            AddTextrue(modelBgPath, m_panelOffset.FindChild("Texture"));
            //挑战
            UIEventListener.Get(m_challengeBtn).onClick = delegate(GameObject _go)
            {
                // Rewards left: a counter of 1 with a limit of 3 gives 2; a counter of 0, or one
                // above the limit, gives the full limit. The kill count below uses the same rule.
                int getTimes = Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailyType_WildBossEveryDayMust, 0);
                int getCount = Database.Cfgglobalsetup.GetInt("wildboss_times_must");
                int canGetTime = getTimes <= getCount && getTimes != 0 ? (getCount - getTimes) : getCount;
                int killTimes = Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailyType_WildBossEveryDay, 1);
                int killCount = Database.Cfgglobalsetup.GetInt("wildboss_times");
                int killTimesLeft = killTimes <= killCount && killTimes != 0 ? (killCount - killTimes) : killCount;
                // A reward run or a kill left lets the player go at once; otherwise a confirm box
                // and a system message are shown, and confirming still travels.
                if (killTimesLeft > 0 || canGetTime > 0)
                {
                    SendEnterMsg();
                    Common.UIManager.Instance.CloseScene(this, true);
                    NewDailyPanel.Close();
                }
                else
                {
                    ButtonInformation title = new ButtonInformation();
                    ButtonInformation button = new ButtonInformation();
                    button.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.D_4);
                    string desc = Locale.TextManager.GetText_S(Locale.TextDef.C_4);
                    UIEventListener.VoidDelegate onClickAddFriend = delegate(GameObject _goto)
                    {
                        SendEnterMsg();
                        Common.UIManager.Instance.CloseScene(this, true);
                        NewDailyPanel.Close();
                    };
                    Common.CommonHelper.UIHelps.ShowConfirmMessageBox(ref title, desc, onClickAddFriend);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, Locale.TextManager.GetText_S(Locale.TextDef.wildBoss_none), title, button, 0, MsgPriority.Low, true, true);
                }
                return;
            };

            //拖放
            UIEventListener.Get(m_panelOffset.FindChild("CurBoss/Drag").gameObject).onDrag = delegate(GameObject go, Vector2 m)
            {
                // The model may not exist yet, so the drag only turns it when root is present; the
                // rotation is about the vertical axis, opposite to the horizontal drag.
                if (m_monsterSkinUI != null && m_monsterSkinUI.root != null)
                {
                    m_monsterSkinUI.root.transform.Rotate(0, -m.x, 0);
                }
            };

            isInit = true;
        }
    }

    /// <summary>
    /// 发快捷传送地图消息
    /// </summary>
    void SendEnterMsg()
    {
        // Travels only when the selected boss's BossID is still present in the shared list.
        if (m_curWildBoss != null)
        {
            for (int i = 0; i < m_bossInfos.Count; i++)
            {
                if (m_bossInfos[i].wildBossDb.BossID == m_curWildBoss.wildBossDb.BossID)
                {
                    MoveToBossPos(m_curWildBoss.wildBossDb);
                    return;
                }
            }
        }
    }

    void OnEnable()
    {
        if (isInit)
        {
            //更新当前服务器时间,不然界面就不会刷新正确时间
            ulong time = GameTime.GetCurServeTime;
            // Each entry is rebuilt from its absolute refresh time, so time spent hidden is taken
            // into account.
            for (int i = 0; i < m_bossInfos.Count; i++)
            {
                m_bossInfos[i].remaindTime = UlongCalc(m_bossInfos[i].refreshTime, time);
            }
        }
    }
    //每一帧
    public void Update()
    {
        if (isInit)
        {
            // Ticks each entry's countdown through the BossInfo overload of UpdateBossInfo, not
            // the static WildBossInfo one.
            for (int i = 0; i < m_bossInfos.Count; i++)
            {
                UpdateBossInfo(m_bossInfos[i]);
            }
        }
    }

    /// <summary>
    /// Applies a refresh time received from server data to every list entry with the same BossID;
    /// ids not in the list are ignored. Because the list is static, this works without going
    /// through a panel instance.
    /// </summary>
    public static void UpdateBossInfo(WildBossInfo info)
    {
        for (int i = 0; i < m_bossInfos.Count; i++)
        {
            if (m_bossInfos[i] != null && m_bossInfos[i].wildBossDb.BossID == info.m_bossID)
            {
                m_bossInfos[i].refreshTime = info.m_refreshTime;
                m_bossInfos[i].remaindTime = UlongCalc(info.m_refreshTime, GameTime.GetCurServeTime);
            }
        }
    }

    private void SetCurBossInfo(BossInfo wildBoss)
    {
        // Null and the entry already shown are ignored, so reselecting does not reload the model
        // or rebuild the rewards.
        if (wildBoss == null) return;

        if (m_curWildBoss == wildBoss) return;

        // Moves the highlight: the previous entry's Select object is hidden before the new one is
        // shown.
        if (m_curWildBoss != null)
            m_curWildBoss.selectObj.SetActive(false);
        m_curWildBoss = wildBoss;
        m_curWildBoss.selectObj.SetActive(true);
        //获得奖励次数
        int getTimes = Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailyType_WildBossEveryDayMust, 0);
        int getCount = Database.Cfgglobalsetup.GetInt("wildboss_times_must");
        int canGetTime = getTimes <= getCount && getTimes != 0 ? (getCount - getTimes) : getCount;
        // Labels read as left/limit, for example "2/3".
        m_getAwardLab.text = string.Format("{0}/{1}", canGetTime.ToString(), getCount.ToString());
        //击杀BOSS次数
        int killTimes = Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailyType_WildBossEveryDay, 1);
        int killCount = Database.Cfgglobalsetup.GetInt("wildboss_times");
        int killTimesLeft = killTimes <= killCount && killTimes != 0 ? (killCount - killTimes) : killCount;
        m_KillBossLab.text = string.Format("{0}/{1}", killTimesLeft.ToString(), killCount.ToString());
        // Name and model are set only when the monster config exists; rewards are set either way.
        Cfgmonster boss = Cfgmonster.GetFromDict(wildBoss.wildBossDb.BossID);
        if (boss != null)
        {
            m_bossNamaLab.text = boss.ShowName;
            LoadModel(boss.ID);
        }
        //物品奖励
        SetGoodList(wildBoss.wildBossDb.item);
    }

    /// <summary>
    /// Pairs a server boss entry with its config so the list can be sorted by BossID before any
    /// items are created.
    /// </summary>
    struct WildBossInfoEx
    {
        public uint mapID;
        public ulong refreshTime;
        public Cfgwildboss bossInfo;
    }
    /// <summary>
    /// Orders ascending by BossID, which fixes the order of the items in the carousel.
    /// </summary>
    int Sort(WildBossInfoEx a, WildBossInfoEx b)
    {
        if (a.bossInfo.BossID == b.bossInfo.BossID)
            return 0;
        else if (a.bossInfo.BossID > b.bossInfo.BossID)
            return 1;
        return -1;
    }
    //初始化BOSS列表
    void InitBossList()
    {
        List<WildBossInfo> wildBossInfoArray = Singleton<DailyManager>.Instance.m_wildBossInfo;
        // Without server boss data the list stays empty and no carousel is attached.
        if (wildBossInfoArray == null)
        {
            return;
        }
        Transform trs = m_panelOffset.FindChild("BossList/List/Offset");
        GameObject dragContent = trs.gameObject;

        Transform itemTrs = trs.FindChild("Item");
        GameObject itemObj = itemTrs.gameObject;
        UILabel bossLab = itemTrs.FindChild("Name").GetComponent<UILabel>();

        int tCounter = 0;
        List<WildBossInfoEx> sortList = new List<WildBossInfoEx>();
        foreach (WildBossInfo info in wildBossInfoArray)
        {
            Cfgwildboss bossData = Cfgwildboss.Get((int)info.m_bossID);
            if (bossData != null)
            {
                WildBossInfoEx exInfo = new WildBossInfoEx();
                exInfo.mapID = info.m_mapID;
                exInfo.refreshTime = info.m_refreshTime;
                exInfo.bossInfo = bossData;
                sortList.Add(exInfo);
            }
        }
        // The shared list is cleared here, so it mirrors the items of the panel that last ran this
        // method.
        m_bossInfos.Clear();
        sortList.Sort(Sort);
        for (int i = 0; i < sortList.Count; i++)
        {
            Cfgwildboss bossData = sortList[i].bossInfo;
            if (bossData != null)
            {
                Cfgmonster boss = Cfgmonster.GetFromDict(bossData.BossID);
                if (boss != null)
                {
                    // The name is written onto the template before cloning, so each clone carries
                    // its own boss name.
                    bossLab.text = boss.ShowName;
                    GameObject tObj = NGUITools.AddChild(dragContent, itemObj);
                    if (tObj)
                    {
                        Transform tTrs = tObj.transform;
                        // Provisional row layout 215 apart; the carousel's Start later repositions
                        // every active item.
                        tTrs.localPosition = new Vector3(tCounter * 215, -17, 0);
                        BossInfo bossInfo = new BossInfo(bossData, sortList[i].refreshTime, tTrs);
                        m_bossInfos.Add(bossInfo);
                        AddTextrue(bossIconPath + bossData.bust, tTrs.FindChild("Icon"));
                        AddTextrue(bossIconPath + bossData.bust, tTrs.FindChild("Select/Select"));
                        // Calls the BossInfo overload, which fills the state label and dead marker
                        // right away.
                        UpdateBossInfo(bossInfo);
                        UIEventListener in_listener = UIEventListener.Get(tObj);
                        // The entry is stored on the listener so SelectBoss can recover it from
                        // the item.
                        in_listener.parameter = bossInfo;
                        in_listener.onClick += OnClick_Boss;
                        tCounter++;
                    }
                }
            }
        }
        //初始化穿插拖拉列表
        editor = dragContent.RequireComponent<WildBossSelectEd>();
        editor.spaceH = 140;
        editor.spaceW = 700;
        editor.Scale = 4;
        editor.Index = 0;
        editor.OnAction = SelectBoss;
        itemObj.SetActive(false);
    }

    WildBossSelectEd editor;

    /// <summary>
    /// Carousel callback for each settled selection: shows that entry and records the item.
    /// </summary>
    void SelectBoss(int Index, GameObject Obj)
    {
        UIEventListener listener = Obj.GetComponent<UIEventListener>();
        if (listener != null)
        {
            SetCurBossInfo((BossInfo)listener.parameter);
        }
        m_clickObj = Obj;
    }
    //设置物品列表
    void SetGoodList(int[] goodsId)
    {
        int distance = 0;
        // A null list keeps the previous rewards; otherwise the old items are destroyed and new
        // ones are laid out 100 apart, skipping ids that produce no item.
        if (goodsId != null)
        {
            for (int i = 0; i < m_goodsObj.Count; i++)
            {
                GameObject.DestroyImmediate(m_goodsObj[i]);
            }
            m_goodsObj.Clear();
            for (int j = 0; j < goodsId.Length; j++)
            {
                GameObject item = ItemSet.SetTipsItem(m_rewardParent, goodsId[j], 1, false, true, false);
                if (item)
                {
                    m_goodsObj.Add(item);
                    item.transform.localPosition = new Vector3(distance * 100, 0, 0);
                    distance++;
                }
            }
        }
    }

    //点击boss条目
    void OnClick_Boss(GameObject go)
    {
        m_clickObj = go;
    }
    /// <summary>
    /// Skin change callback: parents the model under the model slot, scales and turns it, and
    /// places it at the slot position adjusted by the body height.
    /// </summary>
    void OnSkinChange(int type, object param)
    {
        m_monsterSkinUI.root.parent = m_modelParent;
        m_monsterSkinUI.root.localScale = Vector3.one * 300;
        m_monsterSkinUI.root.localRotation = Quaternion.Euler(0, -150, 0);
        float scale = m_monsterSkinUI.body.height;
        m_monsterSkinUI.root.position = UIHelps.GetTargetObjectWorldPosAdjustedByUISize(m_modelParent.position, scale);
    }

    void LoadModel(int monsterID)
    {
        // Unloads any previous skin first, so only one preview model is kept; its placement is
        // done in OnSkinChange.
        if (m_monsterSkinUI != null)
        {
            EntitySkinManager.Instance.UnLoad(m_monsterSkinUI);
            m_monsterSkinUI = null;
        }
        m_monsterSkinUI = EntitySkinManager.Instance.NewEntitySkin<EntitySkin>(0, LayerUtils.UIRole, false);
        m_monsterSkinUI.SetChangeCallback(OnSkinChange);
        Cfgmonster info = Cfgmonster.GetFromDict(monsterID);
        if (info != null)
            m_monsterSkinUI.SetSkinPath(SkinComponentsType.Body, info.modelPath);
    }

    //加载贴图
    void AddTextrue(string path, Transform trans)
    {
        // When the load completes and the panel is gone, the texture is unloaded instead of
        // assigned. While the panel is alive, the texture is added to m_dynaUsedTextures before
        // being shown.
        TextureLoader.AsyncLoadTexture(path, delegate(UnityEngine.Object retObject)
        {
            Texture2D imageTexture = retObject as Texture2D;
            if (imageTexture != null)
            {
                if (m_dynaUsedTextures != null && this != null && this.rootTransform != null)
                {
                    m_dynaUsedTextures.Add(imageTexture);
                    if (trans != null)
                    {
                        UITexture uiTexture = trans.GetComponent<UITexture>();
                        if (uiTexture != null)
                        {
                            uiTexture.mainTexture = imageTexture;
                        }
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref imageTexture);
                }
            }
        }, 0);
    }

    string GetStateDesc(float remaindTime)
    {
        string state = string.Empty;
        // Positive seconds are formatted as a TimeSpan, so 3725 gives "01:02:05"; zero or less
        // shows the refresh text.
        if (remaindTime > 0)
        {
            System.TimeSpan span = System.TimeSpan.FromSeconds(remaindTime);
            state = span.ToString();
        }
        else
        {
            state = Locale.TextManager.GetText_S(Locale.TextDef.wildBoss_Refresh);
        }
        return state;
    }

    void UpdateBossInfo(BossInfo info)
    {
        // Entries whose time is negative are skipped, so once the countdown passes zero the label
        // and dead marker are set one last time and then left alone. Example: 0.01 left and a
        // 0.016 frame give -0.006, shown as 0, so the refresh text appears and Dead hides.
        if (!(info == null || info.remaindTime < 0))
        {
            info.remaindTime -= Time.deltaTime;
            {
                info.stateLab.text = GetStateDesc((int)info.remaindTime);
                info.deadObj.SetActive(info.remaindTime > 0);
            }
        }
    }

    /// <summary>
    /// 移动到对应的boss挑战地图
    /// </summary>
    /// <param name="wildBoss"></param>
    void MoveToBossPos(Cfgwildboss wildBoss)
    {
        // Travel is refused when no scene is active, when its map config is missing, or when its
        // map type is not 0, with a prompt in the last case.
        if (wildBoss != null)
        {
            PelnoTra.Scene scene = WorldState.activeScene;
            if (scene == null)
            {
                return;
            }
            Cfgmapsetting mapSetting = Cfgmapsetting.Get(scene.mapId);
            if (mapSetting == null)
            {
                return;
            }
            if (mapSetting.type != 0)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.guildGrabNoJump), null, null, 0, MsgPriority.Low, true, true);
                return;
            }
            Cfgmapsetting map = Cfgmapsetting.Get(wildBoss.mapID);
            if (map == null)
                return;
            // With the target scene's assets present, a flight is queued only when changing map,
            // then a move to the point (pos[0], 0, pos[1]).
            if (ResourcePatch.CheckSceneAssetFile(map.id, map.GetLevelName()))
            {
                if (WorldState.activeScene.mapId != wildBoss.mapID)
                {
                    ActionSequenceMaster.Instance.AddAction("WildBossPanel", new ActionSequence.AUDFlyToTreasureMap((uint)wildBoss.mapID));
                }
                //移动到BOSS身旁
                ActionSequenceMaster.Instance.AddAction("WildBossPanel", new ActionSequence.AUMoveToPosition(new Vector3(wildBoss.pos[0], 0, wildBoss.pos[1])
                    , 5f));
            }
            else
            {
                // Without the assets, a prompt is shown only when this server setting flag is on.
                if (Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673611u))
                {
                    string text = Locale.TextManager.GetText_S(Locale.TextDef.personality_noPicFunc);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, text, null, null, 0, MsgPriority.Low, true, true);
                }
            }
        }
    }

    /// <summary>
    /// Releases the model and the UI camera opened in Start when the panel is torn down.
    /// </summary>
    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        Destroy();
    }

    void Destroy()
    {
        if (m_monsterSkinUI != null)
        {
            EntitySkinManager.Instance.UnLoad(m_monsterSkinUI);
            m_monsterSkinUI = null;
        }
        if (Common.UIManager.Instance != null)
        {
            Common.UIManager.Instance.CloseCamera(Common.CameraType.UICamera);
        }
    }
}
