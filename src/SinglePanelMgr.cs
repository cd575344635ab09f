/*
 * Gives gameplay code one place to obtain UI panels. Nearly every member asks
 * GlobalUI.sharedInstance for a panel type in the Default group, using Get where the result is
 * used directly and TryGet where the code null-checks it. Several accessors strip the BoxCollider
 * from the panel before returning it. A few run setup on the panel or on a companion logic
 * singleton after fetching it, so callers get a panel already prepared for that use. The
 * resource-exchange accessors work through UIManager and the NewShopPanel that hosts the exchange
 * view, and can send a server request when exchange data is still empty.
 */
using UnityEngine;
using PelnoTra;
using System.Collections.Generic;
using Goods;
using Common;
using ST;
using UI.World;
using Game;

/// <summary>
/// The method name does not always say which lookup runs. GetNewAchievementPanel,
/// GetAchievementPanel, GetNewNpcDialoguePanel, GetResolvePanel, GetShowOnePanel, GetShowTwoPanel
/// and the getEquipSelectpanel property all call TryGet, and the code treats a TryGet result as
/// possibly null, so their callers must handle null.
/// </summary>
public class SinglePanelMgr : Singleton<SinglePanelMgr>
{
    /// <summary>
    /// Removes every BoxCollider on the panel's GameObject, because GetComponents returns all of
    /// them; the inline accessors below use GetComponent and remove only the first one. Unity
    /// defers Destroy to the end of the frame, so the colliders are still present on the returned
    /// panel for the rest of the current frame.
    /// </summary>
    T DestoryBoxCollider<T>() where T : UIScene
    {
        T panel = GlobalUI.sharedInstance.Get<T>(GlobalUI.GroupId.Default);
        BoxCollider[] boxList = panel.GetComponents<BoxCollider>();
        if (boxList != null)
        {
            for (int i = 0; i < boxList.Length; i++)
            {
                GameObject.Destroy(boxList[i]);
            }
        }
        return panel;
    }
    /// <summary>
    /// Static, so it can be called without the singleton. It does nothing when TryGet finds no
    /// panel of type T, and otherwise hands the panel to UIManager to close.
    /// </summary>
    public static void ClosePanel<T>() where T : UIScene
    {
        T panel = GlobalUI.sharedInstance.TryGet<T>(GlobalUI.GroupId.Default);
        if (panel != null)
        {
            var scene = panel as UIScene;
            UIManager.Instance.CloseScene(scene);
        }
    }

    public BadgeObjectPanel BadgeObjectPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<BadgeObjectPanel>(GlobalUI.GroupId.Default);
        }
    }

    public NewAchievementPanel GetNewAchievementPanel()
    {
        return GlobalUI.sharedInstance.TryGet<NewAchievementPanel>(GlobalUI.GroupId.Default);
    }

    public NewAchievementPanel NewAchievementPanel
    {
        get
        {
            // The Get result is dereferenced without a null check, so this path relies on Get
            // returning a panel. Only the first BoxCollider is scheduled for removal.
            NewAchievementPanel panel = GlobalUI.sharedInstance.Get<NewAchievementPanel>(GlobalUI.GroupId.Default);
            BoxCollider box = panel.GetComponent<BoxCollider>();
            if (box != null)
                GameObject.Destroy(panel.GetComponent<BoxCollider>());
            return panel;
        }
    }

    public NewBadgeItemPanel NewBadgeItemPanel
    {
        get
        {
            // Goes through the shared helper, so all BoxColliders are removed rather than only the
            // first.
            return DestoryBoxCollider<NewBadgeItemPanel>();
        }
    }

    public AchievementPanel AchievementPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<AchievementPanel>(GlobalUI.GroupId.Default);
        }
    }

    public AchievementPanel GetAchievementPanel()
    {
        return GlobalUI.sharedInstance.TryGet<AchievementPanel>(GlobalUI.GroupId.Default);
    }

    public Treasure.TreasurePanel TreasurePanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<Treasure.TreasurePanel>(GlobalUI.GroupId.Default);
        }
    }

    /// <summary>
    /// Same collider removal as TryGetNewSystemGuidePanel, but it uses Get and dereferences the
    /// result unchecked.
    /// </summary>
    public Guide.NewSystemGuidePanel GetNewSystemGuidePanel()
    {
        Guide.NewSystemGuidePanel panel = GlobalUI.sharedInstance.Get<Guide.NewSystemGuidePanel>(GlobalUI.GroupId.Default);
        BoxCollider box = panel.GetComponent<BoxCollider>();
        if (box != null)
            GameObject.Destroy(panel.GetComponent<BoxCollider>());
        return panel;
    }

    public Guide.NewSystemGuidePanel TryGetNewSystemGuidePanel()
    {
        // Strips the collider only when a panel was found; a null result is returned unchanged.
        Guide.NewSystemGuidePanel panel = GlobalUI.sharedInstance.TryGet<Guide.NewSystemGuidePanel>(GlobalUI.GroupId.Default);
        if (panel != null)
        {
            BoxCollider box = panel.GetComponent<BoxCollider>();
            if (box != null)
                GameObject.Destroy(panel.GetComponent<BoxCollider>());
        }
        return panel;
    }

    /// <summary>
    /// Another name for Singleton&lt;SinglePanelMgr&gt;.Instance, so both names reach the same
    /// object.
    /// </summary>
    static public SinglePanelMgr sharedInstance
    {
        get
        {
            return Instance;
        }
    }

    public MainPanel mainPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<MainPanel>(GlobalUI.GroupId.Default);
        }
    }

    public MainPanel TryGetMainPanel()
    {
        return GlobalUI.sharedInstance.TryGet<MainPanel>(GlobalUI.GroupId.Default);
    }

    public NewNpcDialoguePanel GetNewNpcDialoguePanel()
    {
        return GlobalUI.sharedInstance.TryGet<NewNpcDialoguePanel>(GlobalUI.GroupId.Default);
    }

    public NewNpcDialoguePanel NewNpcDiaPanel
    {
        get
        {
            // GetNewNpcDialoguePanel above uses TryGet and strips nothing, while this property
            // uses Get and removes the first BoxCollider. The two can return the same panel with
            // different collider handling.
            NewNpcDialoguePanel panel = GlobalUI.sharedInstance.Get<NewNpcDialoguePanel>(GlobalUI.GroupId.Default);
            BoxCollider box = panel.GetComponent<BoxCollider>();
            if (box != null)
                GameObject.Destroy(panel.GetComponent<BoxCollider>());
            return panel;
        }
    }

    public void MessagePanel(MsgType msgType, string str, ButtonInformation btnOne = null, ButtonInformation btnTwo = null, int depth = 0, MsgPriority setPriority = MsgPriority.Low, bool isNeedClose = true, bool isMask = true)
    {
        // Fetches no panel itself. All arguments, including the defaults for depth, priority,
        // close and mask behaviour, go straight to MessageBoxManager.SetParameters.
        MessageBoxManager.Instance.SetParameters(msgType, str, btnOne, btnTwo, depth, setPriority, isNeedClose, isMask);
    }

    public SelectBtnPanel TryGetSelectBtnPanel()
    {
        return GlobalUI.sharedInstance.TryGet<SelectBtnPanel>(GlobalUI.GroupId.Default);
    }

    public SelectBtnPanel GetSelectBtnPanel()
    {
        return GlobalUI.sharedInstance.Get<SelectBtnPanel>(GlobalUI.GroupId.Default);
    }

    public NPCShopPanel NPCShopPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<NPCShopPanel>(GlobalUI.GroupId.Default);
        }
    }

    /// <summary>
    /// 兑换窗口（木头面板+资源兑换）
    /// </summary>
    public ResExchangePanel GetResExchangePanel(ResExchangeType type, ResExchangeNormalChildType childType = ResExchangeNormalChildType.None)
    {
        // requestSent records that the exchange data was empty and a request was just sent to the server.
        // In that case UpdateAll is skipped below, since refreshing now would draw from an empty
        // list.
        bool requestSent = false;
        if (EquipResolveManager.Instance.GetExchangeResource.Count == 0)
        {
            Network.Networker.Instance.SendMessage(new Network.Messages.U2GS_RequestExchangeResource());
            requestSent = true;
        }
        // The exchange view is held as m_ResExchange on a NewShopPanel, so the shop scene is found
        // first, through UIManager.
        NewShopPanel shopPanel = UIManager.Instance.FindUISceneByType<NewShopPanel>();
        // When an open shop already shows an exchange view of a different type, its contents are
        // cleared before the type is switched below, so entries from the previous type do not
        // carry over.
        if (shopPanel != null && shopPanel.m_ResExchange != null && shopPanel.m_ResExchange.GetPanelType() != type)
        {
            shopPanel.m_ResExchange.ClearAll();
        }

        // A new shop panel, in its ResExchangePanel mode, is opened only when none exists; an
        // existing one is reused.
        if (shopPanel == null)
        {
            shopPanel = NewShopPanel.Open(NewShopPanel.ShopPanelType.ResExchangePanel);
        }
        if (shopPanel != null)
        {
            // Type and child type are set before UpdateAll so that the refresh draws for the
            // requested type. Example: calling with a new type while a shop is open first clears
            // the view, then sets the type, then refreshes.
            shopPanel.m_ResExchange.SetPanelType(type);
            shopPanel.m_ResExchange.SetResExchangeNormalChildType(childType);
            // The exchange view is tested with its implicit bool conversion rather than != null.
            if ((requestSent == false) && shopPanel.m_ResExchange)
            {
                shopPanel.m_ResExchange.UpdateAll();
            }
        }
        return shopPanel != null ? shopPanel.m_ResExchange : null;
    }
    /// <summary>
    /// Never opens anything. It returns null when there is no shop panel, when the shop has no
    /// exchange view, or when the view shows a different ResExchangeType, so a non-null result
    /// always has the requested type.
    /// </summary>
    public ResExchangePanel TryGetResExchangePanel(ResExchangeType type)
    {
        NewShopPanel shopPanel = UIManager.Instance.FindUISceneByType<NewShopPanel>();
        if (shopPanel == null)
        {
            return null;
        }
        ResExchangePanel panel = shopPanel.m_ResExchange;
        if (panel == null || panel.GetPanelType() != type)
        {
            return null;
        }
        return panel;
    }

    public ResolvePanel ResolvePanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<ResolvePanel>(GlobalUI.GroupId.Default);
        }
    }

    public ResolvePanel GetResolvePanel()
    {
        return GlobalUI.sharedInstance.TryGet<ResolvePanel>(GlobalUI.GroupId.Default);
    }

    public ProgressBarPanel ProgressBarPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<ProgressBarPanel>(GlobalUI.GroupId.Default);
        }
    }

    public ProgressBarPanel TryGetProgressBarPanel()
    {
        return GlobalUI.sharedInstance.TryGet<ProgressBarPanel>(GlobalUI.GroupId.Default);
    }

    public Welfare.WelfarePanel WelfarePanel
    {
        get { return GlobalUI.sharedInstance.Get<Welfare.WelfarePanel>(GlobalUI.GroupId.Default); }
    }

    public Welfare.WelfarePanel TryWelfarePanel()
    {
        return GlobalUI.sharedInstance.TryGet<Welfare.WelfarePanel>(GlobalUI.GroupId.Default);
    }

    public MailPanel TryGetMailPanel()
    {
        return GlobalUI.sharedInstance.TryGet<MailPanel>(GlobalUI.GroupId.Default);
    }

    public MailPanel GetMailPanel()
    {
        // Get runs before InitDefault, so the panel exists before MailPanelLogic resets to its
        // default state. The mailPanel property below skips this step and returns the panel with
        // whatever state the logic already holds.
        MailPanel panel = GlobalUI.sharedInstance.Get<MailPanel>(GlobalUI.GroupId.Default);
        MailPanelLogic.Instance.InitDefault();
        return panel;
    }

    public FixedEquipExchangePanel TryGetFixedEquipExchangePanel()
    {
        return GlobalUI.sharedInstance.TryGet<FixedEquipExchangePanel>(GlobalUI.GroupId.Default);
    }

    public FixedEquipExchangePanel GetFixedEquipExchangePanel()
    {
        return GlobalUI.sharedInstance.Get<FixedEquipExchangePanel>(GlobalUI.GroupId.Default);
    }

    public MailPanel OpenWriteMailPanel(string senderName)
    {
        // Same order as GetMailPanel, but InitFromWrite prepares the logic with senderName, which
        // this method passes on without checking.
        MailPanel panel = GlobalUI.sharedInstance.Get<MailPanel>(GlobalUI.GroupId.Default);
        MailPanelLogic.Instance.InitFromWrite(senderName);
        return panel;
    }

    public MailPanel mailPanel
    {
        get { return GlobalUI.sharedInstance.Get<MailPanel>(GlobalUI.GroupId.Default); }
    }

    public WingPanel TryGetWingPanel()
    {
        return GlobalUI.sharedInstance.TryGet<WingPanel>(GlobalUI.GroupId.Default);
    }

    public WingPanel GetWingPanel()
    {
        return GlobalUI.sharedInstance.Get<WingPanel>(GlobalUI.GroupId.Default);
    }

    public DarkLandSideTipPanel GetDarkLandSideTipPanel()
    {
        DarkLandSideTipPanel panel = GlobalUI.sharedInstance.Get<DarkLandSideTipPanel>(GlobalUI.GroupId.Default);
        // Unlike most Get-based accessors, this one null-checks the result before removing the
        // collider.
        if (panel != null)
        {
            BoxCollider box = panel.GetComponent<BoxCollider>();
            if (box != null)
                GameObject.Destroy(box);
        }
        return panel;
    }

    public DarkLandSideTipPanel TryGetDarkLandSideTipPanel()
    {
        DarkLandSideTipPanel panel = GlobalUI.sharedInstance.TryGet<DarkLandSideTipPanel>(GlobalUI.GroupId.Default);
        if (panel != null)
        {
            BoxCollider box = panel.GetComponent<BoxCollider>();
            if (box != null)
                GameObject.Destroy(box);
        }
        return panel;
    }

    public CountDownPanel countDownPanel
    {
        get
        {
            // Get-based but still null-checked. TryGetCountDownPanel below applies the same
            // collider removal to the TryGet result.
            CountDownPanel panel = GlobalUI.sharedInstance.Get<CountDownPanel>(GlobalUI.GroupId.Default);
            if (panel != null)
            {
                BoxCollider box = panel.GetComponent<BoxCollider>();
                if (box != null)
                    GameObject.Destroy(panel.GetComponent<BoxCollider>());
            }
            return panel;
        }
    }

    public DescribeTips GetDescribeTips()
    {
        DescribeTips panel = GlobalUI.sharedInstance.Get<DescribeTips>(GlobalUI.GroupId.Default);
        if (panel != null)
        {
            // panel.transform.GetComponent searches the same GameObject as panel.GetComponent, so
            // this removes the same first BoxCollider as the other accessors.
            BoxCollider box = panel.transform.GetComponent<BoxCollider>();
            if (box != null)
                GameObject.Destroy(panel.transform.GetComponent<BoxCollider>());
        }
        return panel;
    }

    public DescribeTips TryGetDescribeTips()
    {
        DescribeTips panel = GlobalUI.sharedInstance.TryGet<DescribeTips>(GlobalUI.GroupId.Default);
        if (panel != null)
        {
            BoxCollider box = panel.transform.GetComponent<BoxCollider>();
            if (box != null)
                GameObject.Destroy(panel.transform.GetComponent<BoxCollider>());
        }
        return panel;
    }

    public CountDownPanel TryGetCountDownPanel()
    {
        CountDownPanel panel = GlobalUI.sharedInstance.TryGet<CountDownPanel>(GlobalUI.GroupId.Default);
        if (panel != null)
        {
            BoxCollider box = panel.GetComponent<BoxCollider>();
            if (box != null)
                GameObject.Destroy(panel.GetComponent<BoxCollider>());
        }
        return panel;
    }

    public GuardSkyCityPanel guardSkyCityPanel
    {
        get
        {
            GuardSkyCityPanel panel = GlobalUI.sharedInstance.Get<GuardSkyCityPanel>(GlobalUI.GroupId.Default);
            if (panel != null)
            {
                BoxCollider box = panel.GetComponent<BoxCollider>();
                if (box != null)
                    GameObject.Destroy(panel.GetComponent<BoxCollider>());
            }
            return panel;
        }
    }

    public GuardSkyCityPanel TryGetGuardSkyCityPanel()
    {
        GuardSkyCityPanel panel = GlobalUI.sharedInstance.TryGet<GuardSkyCityPanel>(GlobalUI.GroupId.Default);
        if (panel != null)
        {
            BoxCollider box = panel.GetComponent<BoxCollider>();
            if (box != null)
                GameObject.Destroy(panel.GetComponent<BoxCollider>());
        }
        return panel;
    }

    public LuckyCoinPanel luckyIconPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<LuckyCoinPanel>(GlobalUI.GroupId.Default);
        }
    }

    public LuckyCoinPanel GetLuckyIconPanel()
    {
        return GlobalUI.sharedInstance.Get<LuckyCoinPanel>(GlobalUI.GroupId.Default);
    }

    public LuckyCoinPanel TryGetLuckyIconPanel()
    {
        return GlobalUI.sharedInstance.TryGet<LuckyCoinPanel>(GlobalUI.GroupId.Default);
    }

    public PersonalityPanel personalityPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<PersonalityPanel>(GlobalUI.GroupId.Default);
        }
    }

    public PersonalityPanel GetPersonalityPanel()
    {
        return GlobalUI.sharedInstance.Get<PersonalityPanel>(GlobalUI.GroupId.Default);
    }

    public PetRoundBattleResultPanel TryGetPetRoundBattleResultPanel()
    {
        return GlobalUI.sharedInstance.TryGet<PetRoundBattleResultPanel>(GlobalUI.GroupId.Default);
    }

    public PetRoundBattleResultPanel GetPetRoundBattleResultPanel()
    {
        return GlobalUI.sharedInstance.Get<PetRoundBattleResultPanel>(GlobalUI.GroupId.Default);
    }

    public PersonalityPanel TryGetPersonalityPanel()
    {
        return GlobalUI.sharedInstance.TryGet<PersonalityPanel>(GlobalUI.GroupId.Default);
    }


    public MainMenuPanel MainMenuPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<MainMenuPanel>(GlobalUI.GroupId.Default);
        }
    }

    public WorldMap worldMapPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<WorldMap>(GlobalUI.GroupId.Default);
        }
    }

    public LoadingPanel loadingPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<LoadingPanel>(GlobalUI.GroupId.Default);
        }
    }

    public LogoTexAnimation LogoTexAnimationPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<LogoTexAnimation>(GlobalUI.GroupId.Default);
        }
    }

    public GameSetting gameSettingPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<GameSetting>(GlobalUI.GroupId.Default);
        }
    }

    public ImprovePanel ImprovePanel(int type = 0)
    {
        ImprovePanel panel = GlobalUI.sharedInstance.Get<ImprovePanel>(GlobalUI.GroupId.Default);
        // OpenByType runs on every call, so fetching the panel this way also switches it to the
        // given type, which defaults to 0.
        panel.OpenByType(type);
        return panel;
    }

    public void MarqueeShow(string str, int times = 1, bool addInHead = false, float speed = 100f)
    {
        MarqueePanel marqueePanel = GlobalUI.sharedInstance.Get<MarqueePanel>(GlobalUI.GroupId.Default);
        // times, addInHead and speed are forwarded as given, with defaults of 1, false and 100.
        marqueePanel.SetInfo(str, times, addInHead, speed);
    }

    public void LabaTipsShow(string name, string str, int times = 1, bool addInHead = false, float speed = 100f)
    {
        // Opened through LabaTipsPanel.Open rather than GlobalUI. SetInfo is skipped when the
        // implicit bool test on the result fails.
        LabaTipsPanel panal = LabaTipsPanel.Open();
        if (panal)
        {
            panal.SetInfo(name, str, times, addInHead, speed);
        }
    }

    public TeamPanel TeamPanel
    {
        get
        {
            return GlobalUI.sharedInstance.Get<TeamPanel>(GlobalUI.GroupId.Default);
        }
    }

    public CameraSetting CameraSettingPanel
    {
        get { return GlobalUI.sharedInstance.Get<CameraSetting>(GlobalUI.GroupId.Default); }
    }

    public NpcShowOnePanel NPCShowOnePanel
    {
        get
        {
            // Like NewNpcDiaPanel, the Get result is dereferenced unchecked and the first
            // BoxCollider is scheduled for removal. GetShowOnePanel below uses TryGet and leaves
            // the collider in place.
            NpcShowOnePanel panel = GlobalUI.sharedInstance.Get<NpcShowOnePanel>(GlobalUI.GroupId.Default);
            BoxCollider box = panel.GetComponent<BoxCollider>();
            if (box != null)
                GameObject.Destroy(panel.GetComponent<BoxCollider>());
            return panel;
        }
    }

    public NpcShowOnePanel GetShowOnePanel()
    {
        return GlobalUI.sharedInstance.TryGet<NpcShowOnePanel>(GlobalUI.GroupId.Default);
    }

    public NpcShowTwoPanel GetShowTwoPanel()
    {
        return GlobalUI.sharedInstance.TryGet<NpcShowTwoPanel>(GlobalUI.GroupId.Default);
    }

    public NpcShowTwoPanel NPCShowTwoPanel
    {
        get
        {
            NpcShowTwoPanel panel = GlobalUI.sharedInstance.Get<NpcShowTwoPanel>(GlobalUI.GroupId.Default);
            BoxCollider box = panel.GetComponent<BoxCollider>();
            if (box != null)
                GameObject.Destroy(panel.GetComponent<BoxCollider>());
            return panel;
        }
    }

    public UpdatingPanel updatingPanel
    {
        get { return GlobalUI.sharedInstance.Get<UpdatingPanel>(GlobalUI.GroupId.Default); }
    }

    public AutoUseItemPanel autoUseItemPanel
    {
        get { return GlobalUI.sharedInstance.Get<AutoUseItemPanel>(GlobalUI.GroupId.Default); }
    }

    public MissHintEffect SetMissHintEffect(Transform trs)
    {
        // Searches below the grandparent of trs, so trs needs at least two ancestors. If a
        // MissHintEffect already exists anywhere in that subtree, nothing is created and null is
        // returned, which keeps one effect per subtree.
        MissHintEffect sd = trs.parent.parent.GetComponentInChildren<MissHintEffect>();
        if (sd != null)
        {
            return null;
        }

        // The prefab is loaded synchronously and a fresh copy is instantiated on each call. The
        // MissHintEffect component is added at runtime and positioned against trs.parent, one
        // level below the searched root.
        GameObject panel = GameObject.Instantiate(Res.ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>("UI/Panel/UIToos/MissHintEffect")) as GameObject;
        MissHintEffect ss = panel.AddComponent<MissHintEffect>();
        if (ss != null)
        {
            ss.SetPosition(trs.parent);
        }
        return ss;
    }

    public ManualSelectionPanel manualSelectionPanel
    {
        get { return GlobalUI.sharedInstance.Get<ManualSelectionPanel>(GlobalUI.GroupId.Default); }
    }

    public NoticePanel noticePanel
    {
        get { return GlobalUI.sharedInstance.Get<NoticePanel>(GlobalUI.GroupId.Default); }
    }

    public LoginPanel loginPanel
    {
        get { return GlobalUI.sharedInstance.Get<LoginPanel>(GlobalUI.GroupId.Default); }
    }

    /// <summary>
    /// 激活码对话框
    /// </summary>
    public ActivationCodeInputPanel activationCodeInputPanel
    {
        get
        {
            // A boolean server setting, looked up by a fixed key, gates this dialog. When the
            // setting is off, reading the property shows a SystemPrompt message box and returns
            // null, so callers must handle null and expect that message as a side effect.
            if (Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673602u))
            {
                return GlobalUI.sharedInstance.Get<ActivationCodeInputPanel>(GlobalUI.GroupId.Default);
            }
            else
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.common_notyet_developed));
                return null;
            }
        }
    }
    public Daily.BattleRankPanel battleRankPanel
    {
        get { return GlobalUI.sharedInstance.Get<Daily.BattleRankPanel>(GlobalUI.GroupId.Default); }
    }

    public Daily.BattlePanel battlePanel
    {
        get { return GlobalUI.sharedInstance.Get<Daily.BattlePanel>(GlobalUI.GroupId.Default); }
    }

    public HelpPanel helpPanel
    {
        get { return GlobalUI.sharedInstance.Get<HelpPanel>(GlobalUI.GroupId.Default); }
    }

    public EquipSelectPanel getEquipSelectpanel
    {
        get { return GlobalUI.sharedInstance.TryGet<EquipSelectPanel>(GlobalUI.GroupId.Default); }
    }

    public ArenaChallengingPanel getArenaChallengingPanel
    {
        get { return GlobalUI.sharedInstance.Get<ArenaChallengingPanel>(GlobalUI.GroupId.Default); }
    }

    public EscortPanel TryGetEscortPanel
    {
        get { return GlobalUI.sharedInstance.TryGet<EscortPanel>(GlobalUI.GroupId.Default); }
    }

    public EscortPanel GetEscortPanel
    {
        get { return GlobalUI.sharedInstance.Get<EscortPanel>(GlobalUI.GroupId.Default); }
    }

    public PlunderPanel TryGetPlunderPanel
    {
        get { return GlobalUI.sharedInstance.TryGet<PlunderPanel>(GlobalUI.GroupId.Default); }
    }

    public PlunderPanel GetPlunderPanel
    {
        get { return GlobalUI.sharedInstance.Get<PlunderPanel>(GlobalUI.GroupId.Default); }
    }

    public SlaveDrawPanel TryGetSlaveDrawPanel
    {
        get { return GlobalUI.sharedInstance.TryGet<SlaveDrawPanel>(GlobalUI.GroupId.Default); }
    }

    public SlaveDrawPanel GetSlaveDrawPanel
    {
        get { return GlobalUI.sharedInstance.Get<SlaveDrawPanel>(GlobalUI.GroupId.Default); }
    }

    public ForServantsPanel TryGetForServantsPanel
    {
        get { return GlobalUI.sharedInstance.TryGet<ForServantsPanel>(GlobalUI.GroupId.Default); }
    }

    public ForServantsPanel GetForServantsPanel
    {
        get { return GlobalUI.sharedInstance.Get<ForServantsPanel>(GlobalUI.GroupId.Default); }
    }

    public PetRoundBattlePanel getPetRoundBattlePanel
    {
        get { return GlobalUI.sharedInstance.Get<PetRoundBattlePanel>(GlobalUI.GroupId.Default); }
    }

    public ReconnectTipsPanel getReconnectTipsPanel
    {
        get { return GlobalUI.sharedInstance.Get<ReconnectTipsPanel>(GlobalUI.GroupId.Default); }
    }

    public void EquipSelectpanel(EquipInfoDel func, SelectType type, List<EquipInfo> equips = null)
    {
        // The Get result is used unchecked. The callback, selection type and optional equipment
        // list (null by default) are passed to SetCallBack in one call.
        GlobalUI.sharedInstance.Get<EquipSelectPanel>(GlobalUI.GroupId.Default).SetCallBack(func, type, equips);
    }

    public void RoleLookInfo(GameObject obj, PelnoTra.RemotePlayer player)
    {
        RoleLookInfo roleLookInfoPanel = GlobalUI.sharedInstance.Get<RoleLookInfo>(GlobalUI.GroupId.Default);
        // Does nothing when no panel is returned, so the object and player are only applied to an
        // existing panel.
        if (roleLookInfoPanel != null)
        {
            roleLookInfoPanel.SetRoleInfo(obj, player);
        }
    }
}
