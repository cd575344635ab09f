using System;
using System.Collections.Generic;
using Common;
using Database;
using UnityEngine;
using MountAndPet;
using OperationActivity;
using PlayerInfo_Panel;

/// <summary>
/// The system menu screen of the main screen (UI/Panel/MainMenuPanel, through GlobalUI): one
/// button per main-menu function, named after its TMenuType and shown while the function is
/// open; a click opens the function's screen and closes the menu. Its static part tells whether a
/// function (TMenuType, a CfgmainMenu row) is open for the local player and opens the screen of a
/// function for the menu, the item source jumps and the improve-force screen.
/// </summary>
public class MainMenuPanel : UIScene
{
    /// <summary>Parent of the function buttons (each named after its TMenuType).</summary>
    public const string ButtonRoot = "Anchor/Grid";

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        Transform close = rootTransform.Find("Anchor/BtnClose");
        if (close != null)
            UIEventListener.Get(close.gameObject).onClick = OnClose;
        RefreshButtons();
        // The System click paused the guide while the menu opens; the menu is up, so the guide
        // goes on (a step may point at one of its functions).
        GuideSys.GuideSysManager.GetInstance().ReStart(this);
    }

    /// <summary>Shows the buttons of the open functions and binds their clicks.</summary>
    public void RefreshButtons()
    {
        Transform root = rootTransform.Find(ButtonRoot);
        if (root == null)
            return;
        for (int i = 0; i < root.childCount; i++)
        {
            Transform button = root.GetChild(i);
            TMenuType type;
            if (!Enum.TryParse(button.name, out type))
                continue;
            button.gameObject.SetActive(IsMenuActive(type));
            UIEventListener.Get(button.gameObject).onClick = go =>
            {
                MainMenuFunc(type);
                OnClose(go);
            };
        }
        UIGrid grid = root.GetComponent<UIGrid>();
        if (grid != null)
            grid.Reposition();
    }

    /// <summary>Closes the menu.</summary>
    public void OnClose(GameObject go)
    {
        Game.GlobalUI.sharedInstance.Remove<MainMenuPanel>();
        UIManager.Instance.CloseScene(this, true);
    }

    /// <summary>However the menu closes, the main screen's System button goes back to closed.</summary>
    protected override void OnPreDestroy()
    {
        MainPanel main = UIManager.Instance.FindUISceneByType<MainPanel>(false);
        if (main != null && main.m_isShowSystem)
        {
            main.CloseBottomLeftFunc(false);
            // Within 1.5 s of the System click the toggle is throttled; the state is set back anyway.
            main.SetSystemShow(false);
        }
    }

    /// <summary>Panels the server can switch on or off.</summary>
    public enum ServerActiveID
    {
        BattleRoyaleRank = 1,
    }

    /// <summary>Open condition kinds of CfgmainMenu.type and CfgDailyInterface.openconditions.</summary>
    public const int ConditionNone = 0;
    public const int ConditionLevel = 1;
    public const int ConditionTaskCompleted = 3;

    private static readonly Dictionary<ServerActiveID, bool> s_serverActive = new Dictionary<ServerActiveID, bool>();

    /// <summary>
    /// True when the function's open condition holds for the local player. A function with no
    /// CfgmainMenu row is open.
    /// </summary>
    public static bool IsMenuActive(TMenuType type)
    {
        CfgmainMenu cfg = CfgmainMenu.Get((int)type);
        if (cfg == null)
            return true;
        return IsMenuActive(cfg.type, cfg.Parameters);
    }

    /// <summary>
    /// True when an open condition (kind and parameter) holds for the local player: level reached or
    /// task completed.
    /// </summary>
    public static bool IsMenuActive(int condition, int parameter)
    {
        switch (condition)
        {
            case ConditionLevel:
                return GetLocalLevel() >= parameter;
            case ConditionTaskCompleted:
                return TaskManager.GetInstance().IsTaskCompleted(parameter);
            default:
                return true;
        }
    }

    /// <summary>
    /// IsMenuActive for an item source jump (menu id, sub kind): a daily sub kind must also be open.
    /// </summary>
    public static bool IsActiveMenuActive(int menuId, int sonType)
    {
        if (!IsMenuActive((TMenuType)menuId))
            return false;
        if (menuId == (int)TMenuType.DailyPanel && sonType != 0)
            return Singleton<Daily.DailyManager>.Instance.IsDailyActive(sonType);
        return true;
    }

    /// <summary>
    /// True when the server has switched the panel on.
    /// </summary>
    public static bool GetServerPanelActive(ServerActiveID id)
    {
        bool active;
        return s_serverActive.TryGetValue(id, out active) && active;
    }

    /// <summary>
    /// Keeps the server's switch of a panel.
    /// </summary>
    public static void SetServerPanelActive(ServerActiveID id, bool active)
    {
        s_serverActive[id] = active;
    }

    /// <summary>
    /// Leaves the world for the start screen after showing the reason.
    /// </summary>
    public static void QuitToStartGame(string reason)
    {
        LoginLogic.QuitToStartGame(reason, true, true);
    }

    /// <summary>
    /// The name of the screen MainMenuFunc opens for a function (the name its close reports).
    /// </summary>
    public static string GetPanelNameByType(TMenuType type)
    {
        Type panel = GetPanelType(type);
        return panel == null ? string.Empty : panel.Name;
    }

    private static Type GetPanelType(TMenuType type)
    {
        switch (type)
        {
            case TMenuType.Achievement: return typeof(AchievementPanel);
            case TMenuType.Welfare: return typeof(Welfare.NewWelfarePanel);
            case TMenuType.Daily:
            case TMenuType.DailyPanel:
            case TMenuType.DailyActive: return typeof(NewDailyPanel);
            case TMenuType.Treasurehouse: return typeof(TreasurehousePanel);
            case TMenuType.SevenDayTarget: return typeof(SevenDayTagertPanel);
            case TMenuType.ThirtyDayTarget: return typeof(ThirtyDaysLandingPanel);
            case TMenuType.FirstCharge: return typeof(FristRechargePanel);
            case TMenuType.OperationActivity: return typeof(OperationActivityPanel);
            case TMenuType.Collectword: return typeof(CollectFontPanel);
            case TMenuType.Shop:
            case TMenuType.SHOP:
            case TMenuType.SecretShop:
            case TMenuType.RES_EXCHANGE:
            case TMenuType.Resolve: return typeof(NewShopPanel);
            case TMenuType.RechargeActivity:
            case TMenuType.RechargeReturn: return typeof(RechargeActivityPanel);
            case TMenuType.Rank: return typeof(RankPanel);
            case TMenuType.ImproveForcePanel: return typeof(ImproveFoece.ImproveForcePanel);
            case TMenuType.Team: return Singleton<NewTeamManager>.Instance.myTeamInfo == null ? typeof(NewTeamHallPanel) : typeof(NewTeamPanel);
            case TMenuType.Copy: return typeof(CopyPanel);
            case TMenuType.EquipRefining:
            case TMenuType.EquipInlayGem:
            case TMenuType.EquipUpStar:
            case TMenuType.EquipReplace:
            case TMenuType.Skill: return typeof(PlayerInfoPanel);
            case TMenuType.EquipSmelt: return typeof(ResolvePanel);
            case TMenuType.Mount:
            case TMenuType.PetEquip: return typeof(RidePetPanel);
            case TMenuType.TransformP: return typeof(TransformPanel);
            case TMenuType.Wing: return typeof(WingPanel);
            case TMenuType.PetTerritoryExploit:
            case TMenuType.PetTerritoryRob: return typeof(PetTerritoryPanel);
            case TMenuType.Fishing:
            case TMenuType.Hunting:
            case TMenuType.Mining:
            case TMenuType.Cooking:
            case TMenuType.Making: return typeof(LifeSkillPanel);
            case TMenuType.Mail: return typeof(NewFriendsPanel);
            case TMenuType.Friend: return typeof(NewFriendsPanel);
            case TMenuType.Home: return typeof(HomeInfoPanel);
            case TMenuType.CashGift: return typeof(CashGiftPanel);
            case TMenuType.ResourceMake_Item:
            case TMenuType.ResourceMake_Equip: return typeof(ResourceMakePanel);
            case TMenuType.Rune: return typeof(Rune.RunePanel);
            case TMenuType.Notice: return typeof(NoticePanel);
            case TMenuType.Guild: return PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.GuildID) == 0 ? typeof(Guild.OtherGuildPanel) : typeof(Guild.MyGuildPanel);
            case TMenuType.Closet: return typeof(Closet.UI.ClosetPanel);
            case TMenuType.Bussy: return typeof(Bussiness.BussyPanel);
            case TMenuType.WeaponImprove: return typeof(WeaponImprovePanel);
            case TMenuType.MonsterHandbook: return typeof(MonsterHandbook.UI.MHBPanel);
            case TMenuType.Marriage: return typeof(NewMarriagePanel);
            case TMenuType.RedEnvelope: return typeof(RedEnvelopePanel);
            case TMenuType.LotteryForm: return typeof(ForServantsPanel);
            default: return null;
        }
    }

    /// <summary>
    /// Opens the screen of a main-menu function; sonType picks the page or sub kind where the
    /// screen has several. A function that is not open yet shows the "not open" hint.
    /// </summary>
    public static void MainMenuFunc(TMenuType type, int sonType = 0)
    {
        if (!IsMenuActive(type))
        {
            Debug.Log("MainMenuFunc: function " + type + " is not open yet");
            return;
        }
        switch (type)
        {
            case TMenuType.Achievement: AchievementPanel.Open(); break;
            case TMenuType.Welfare: Welfare.NewWelfarePanel.Open(sonType == 0 ? Welfare.WelfareType.Undefine : (Welfare.WelfareType)sonType); break;
            case TMenuType.Daily:
            case TMenuType.DailyActive: NewDailyPanel.Open(); break;
            case TMenuType.DailyPanel: NewDailyPanel.Open(0, sonType); break;
            case TMenuType.Treasurehouse: TreasurehousePanel.Open(); break;
            case TMenuType.SevenDayTarget: SevenDayTagertPanel.Open(); break;
            case TMenuType.ThirtyDayTarget: ThirtyDaysLandingPanel.Open(); break;
            case TMenuType.FirstCharge: FristRechargePanel.Open(); break;
            case TMenuType.OperationActivity: if (OperationActivityManager.Instance.IsFunctionOpen()) OperationActivityPanel.Open(); break;
            case TMenuType.Collectword: CollectFontPanel.Open(); break;
            case TMenuType.Shop:
            case TMenuType.SHOP: NewShopPanel.Open(NewShopPanel.ShopPanelType.ShopPanel); break;
            case TMenuType.SecretShop: NewShopPanel.Open(NewShopPanel.ShopPanelType.SecretShop); break;
            case TMenuType.RES_EXCHANGE:
            case TMenuType.Resolve: NewShopPanel.Open(NewShopPanel.ShopPanelType.ResExchangePanel); break;
            case TMenuType.RechargeActivity:
            case TMenuType.RechargeReturn: RechargeActivityPanel.Open(); break;
            case TMenuType.Rank: RankPanel.Open(); break;
            case TMenuType.ImproveForcePanel: ImproveFoece.ImproveForcePanel.Open((ImproveFoece.ImproveForcePanel.PageType)sonType); break;
            case TMenuType.Team:
                if (Singleton<NewTeamManager>.Instance.myTeamInfo == null) NewTeamHallPanel.Open(sonType);
                else NewTeamPanel.Open(true, sonType);
                break;
            case TMenuType.Copy: CopyPanel.Open(sonType); break;
            case TMenuType.EquipRefining: PlayerInfoPanel.Open(PlayerInfoPanel.PageType.Intensify, RoleIntensify.IntensifyPage.Refining); break;
            case TMenuType.EquipUpStar: PlayerInfoPanel.Open(PlayerInfoPanel.PageType.Intensify, RoleIntensify.IntensifyPage.UpStar); break;
            case TMenuType.EquipInlayGem: PlayerInfoPanel.Open(PlayerInfoPanel.PageType.Intensify, RoleIntensify.IntensifyPage.InlayGem); break;
            case TMenuType.EquipReplace: PlayerInfoPanel.Open(PlayerInfoPanel.PageType.Intensify, RoleIntensify.IntensifyPage.Recast); break;
            case TMenuType.EquipSmelt: _ = Singleton<SinglePanelMgr>.Instance.ResolvePanel; break;
            case TMenuType.Skill: PlayerInfoPanel.Open(PlayerInfoPanel.PageType.Skill); break;
            case TMenuType.Mount:
            case TMenuType.PetEquip: RidePetPanel.Open(); break;
            case TMenuType.TransformP: TransformPanel.Open(); break;
            case TMenuType.Wing: Singleton<SinglePanelMgr>.Instance.GetWingPanel(); break;
            case TMenuType.PetTerritoryExploit: // the territories come with the server's answer, which opens the screen (Open tells when the switch is off)
                if (Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673616)) Singleton<MAndPManager>.Instance.RequestQueryTerritoryInfo(true);
                else PetTerritoryPanel.Open(0);
                break;
            case TMenuType.PetTerritoryRob: PetTerritoryPanel.Open(1); break;
            case TMenuType.Fishing: LifeSkillPanel.Open(LifeSkillType.Fishing); break;
            case TMenuType.Hunting: LifeSkillPanel.Open(LifeSkillType.Hunting); break;
            case TMenuType.Mining: LifeSkillPanel.Open(LifeSkillType.Mining); break;
            case TMenuType.Cooking: LifeSkillPanel.Open(LifeSkillType.Cooking); break;
            case TMenuType.Making: LifeSkillPanel.Open(LifeSkillType.Making); break;
            case TMenuType.Mail: NewFriendsPanel.Open().OpenPanel(NewFriendsPanel.PanelType.Email); break;
            case TMenuType.Friend: NewFriendsPanel.Open(); break;
            case TMenuType.Home: HomeInfoPanel.Open(); break;
            case TMenuType.CashGift: CashGiftPanel.OpenCashPanel(false); break;
            case TMenuType.ResourceMake_Item: ResourceMakePanel.Open(ResourceMakePanel.ResourcePage.Items); break;
            case TMenuType.ResourceMake_Equip: ResourceMakePanel.Open(ResourceMakePanel.ResourcePage.Equips); break;
            case TMenuType.Rune: Rune.RunePanel.Open(); break;
            case TMenuType.Notice: NoticePanel.OpenPanel(0); break;
            case TMenuType.Guild:
                // As the guild task does, the list or the guild's form is asked for; the answer opens the guild list or the guild screen.
                if (PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.GuildID) == 0)
                    Network.Networker.Instance.SendMessage(new Network.Messages.U2GS_GuildList { m_requestPageNumber = 1 });
                else Network.Networker.Instance.SendMessage(new Network.Messages.U2GS_OpenGuildForm());
                break;
            case TMenuType.Closet: Closet.UI.ClosetPanel.Open(); break;
            case TMenuType.Bussy: Bussiness.BussyPanel.Open(); break;
            case TMenuType.WeaponImprove: Game.GlobalUI.sharedInstance.Get<WeaponImprovePanel>(); break;
            case TMenuType.MonsterHandbook: MonsterHandbook.UI.MHBPanel.OpenByNet(); break;
            case TMenuType.Marriage: NewMarriagePanel.Open(); break;
            case TMenuType.LotteryForm: Game.GlobalUI.sharedInstance.Get<ForServantsPanel>(); break;
            case TMenuType.RedEnvelope: RedEnvelopePanel.Open(RedEnvelopePanel.TotalPageType.RedEnvelope, RedEnvelopePanel.RedEnvelopePageType.World, 0); break;
            default:
                Debug.Log("MainMenuFunc: no screen for function " + type);
                break;
        }
    }

    private static int GetLocalLevel()
    {
        if (PelnoTra.LPersistentData.props == null)
            return 0;
        return PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
    }
}
