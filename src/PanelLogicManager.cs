using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs the data side of the screens together with the world. The panel logics proper (the
/// *PanelLogic / *Logic classes) are created, with every listed manager, as a role goes in
/// (EnterToLoginInitData) and when the world is entered (Initialize), and disposed by Uninitialize
/// when it is left; Tick forwards the frame time to those that tick.
/// For every listed manager (chat, tasks, welfare, ... as well), BackToLoginClearData and
/// EnterToLoginInitData let it drop or prepare its data on the way back to login and into a new
/// role, and RegisterUINetMsg and DisposeUINetMsg switch the screens' network handlers on and
/// off around map changes. Each is called only for the steps it implements.
/// </summary>
public class PanelLogicManager : Singleton<PanelLogicManager>
{
    /// <summary>
    /// Type names of the panel logics, in the order they are set up.
    /// </summary>
    public static readonly string[] LogicTypeNames =
    {
        "ChatManager", "MailPanelLogic", "TaskManager", "GuideSys.GuideSysManager", "HUDSys.HUDManager",
        "CollectFontManager", "LifeSkillManager", "MountAndPet.MAndPManager", "BussyManager",
        "CountDownPanelLogic", "KingWarWorldPanelLogic", "RedEnvelopeManager", "Welfare.WelfareManager",
        "ThirtyDaysLandingManager", "InlayGemManager", "CinemaManager", "PetRoundBattleResultLogic",
        "FloatingStoneManager",
        "Goods.BackpackInfoManager", "Daily.DailyManager", "Guild.GuildManager", "DailyActiveManager",
        "ArenaPanelManager", "CrossServerArenaManager", "DarkLandLogic", "BattleRoyaleManager",
        "EquipResolveManager", "LuckyWheelManager", "CharacterAttributePLogic",
        "NewTeamManager", "MaterialCopyManager", "TimelimitedSquareDancing", "DiscountManager",
        "CheckOtherManager", "DateUndergroundManager", "PetActivityManager", "PetRoundBattlePanelManager", "TransferManager",
        "VoiceManager", "WingPanelLogic", "UICommon.BaseTips", "Shop.ShopManager",
        "Guild.GuildBossManganer", "Furniture.FurnitureDataManager", "Closet.Model.ClosetManager",
        "AchievementManager", "CopyManager", "EquipRefiningManager", "EquipUpStarManager", "EquipRecastManager",
        "ResourceMakeManager", "HomeManager", "FriendsManager", "WeaponImproveManager", "NewMarriageManager",
        "MonsterHandbook.Model.MonsterHandbookMgr", "Rune.RuneManager", "OperationActivity.OperationActivityManager",
        "TransformManager", "MessageBoxManager", "PeopleAnswerManager",
    };

    private List<Type> m_types;
    private bool m_running;
    /// <summary>
    /// Singleton calls Initialize once when the manager is created; that call only creates the
    /// manager, the world's Initialize comes later.
    /// </summary>
    private bool m_created;

    public bool isRunning
    {
        get { return m_running; }
    }

    private List<Type> Types()
    {
        if (m_types == null)
        {
            m_types = new List<Type>();
            Assembly asm = typeof(PanelLogicManager).Assembly;
            for (int i = 0; i < LogicTypeNames.Length; i++)
            {
                Type t = asm.GetType(LogicTypeNames[i]);
                if (t != null)
                {
                    m_types.Add(t);
                }
            }
        }
        return m_types;
    }

    private static object GetInstance(Type t, bool create)
    {
        Type singleton = typeof(Singleton<>).MakeGenericType(t);
        if (singleton.IsAssignableFrom(t))
        {
            if (!create && !(bool)singleton.GetProperty("HasInstance").GetValue(null, null))
            {
                return null;
            }
            return singleton.GetProperty("Instance").GetValue(null, null);
        }
        PropertyInfo p = t.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
        return p != null ? p.GetValue(null, null) : null;
    }

    private void CallAll(string method, object[] args, bool create)
    {
        List<Type> types = Types();
        for (int i = 0; i < types.Count; i++)
        {
            Type[] argTypes = new Type[args.Length];
            for (int a = 0; a < args.Length; a++)
            {
                argTypes[a] = args[a].GetType();
            }
            MethodInfo m = types[i].GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, argTypes, null);
            if (m == null)
            {
                continue;
            }
            object inst = GetInstance(types[i], create);
            if (inst == null)
            {
                continue;
            }
            try
            {
                m.Invoke(inst, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    /// <summary>
    /// The world is entered: every panel logic and listed manager is created (and so set up), and
    /// those that bind signals for the world's time bind them (EnterGameCreateMsg).
    /// </summary>
    public override void Initialize()
    {
        if (!m_created)
        {
            m_created = true;
            return;
        }
        if (m_running)
        {
            return;
        }
        m_running = true;
        CreateAll();
        CallAll("EnterGameCreateMsg", new object[0], false);
    }

    /// <summary>
    /// Every listed manager exists from the world's start, so that the server messages it
    /// binds are kept even before its screen opens.
    /// </summary>
    private void CreateAll()
    {
        List<Type> types = Types();
        for (int i = 0; i < types.Count; i++)
        {
            try
            {
                GetInstance(types[i], true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    /// <summary>
    /// The classes whose life follows the world's.
    /// </summary>
    private static bool IsPanelLogic(Type t)
    {
        return t.Name.EndsWith("Logic");
    }

    /// <summary>
    /// The world is left: the signals bound on entering are dropped (QuitGameDestoryMsg) and the
    /// panel logics are disposed, to be made anew next time.
    /// </summary>
    public override void Uninitialize()
    {
        if (!m_running)
        {
            return;
        }
        m_running = false;
        CallAll("QuitGameDestoryMsg", new object[0], false);
        List<Type> types = Types();
        for (int i = 0; i < types.Count; i++)
        {
            if (!IsPanelLogic(types[i]))
            {
                continue;
            }
            Type singleton = typeof(Singleton<>).MakeGenericType(types[i]);
            if (singleton.IsAssignableFrom(types[i]))
            {
                singleton.GetMethod("Destroy", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
            }
        }
    }

    public void Tick(float deltaTime)
    {
        if (m_running)
        {
            CallAll("Tick", new object[] { deltaTime }, false);
            // The task manager runs its action sequences and tasks once a frame (its Refrash),
            // and the cinema manager loads and starts the cutscenes asked for.
            if (Singleton<TaskManager>.HasInstance)
            {
                Singleton<TaskManager>.Instance.Refrash();
            }
            if (Singleton<CinemaManager>.HasInstance)
            {
                Singleton<CinemaManager>.Instance.Refrash();
            }
            // The beginner guide starts its queued steps and follows the one shown.
            if (Singleton<GuideSys.GuideSysManager>.HasInstance)
            {
                Singleton<GuideSys.GuideSysManager>.Instance.Refrash();
            }
            // The square dance follows the player in and out of its area once a frame.
            TimelimitedSquareDancing.Update();
            // The show effects (task done, level up, a power change) play their queue in turn by the game time.
            ShowEffectUIController.Instance.Update(Time.time);
            // The pet manager marks an exploit of the pet territory over (the main screen's button).
            if (Singleton<MountAndPet.MAndPManager>.HasInstance)
            {
                Singleton<MountAndPet.MAndPManager>.Instance.Update(deltaTime);
            }
            // The home's furniture manager runs the home screen's refresh (name, level, style points).
            if (Singleton<Furniture.FurnitureDataManager>.HasInstance)
            {
                Singleton<Furniture.FurnitureDataManager>.Instance.Update(deltaTime);
            }
            // The friends manager counts the applied players' cooldowns down and asks for pushed
            // friends and reports the position on its timers; the effects play, finish and unload.
            if (Singleton<FriendsManager>.HasInstance)
            {
                Singleton<FriendsManager>.Instance.Update(deltaTime);
            }
            if (Singleton<UniScene.VFXManager>.HasInstance)
            {
                Singleton<UniScene.VFXManager>.Instance.Update(deltaTime);
            }
            // The closet counts its timed pieces' time down and takes an expired piece off.
            if (Singleton<Closet.Model.ClosetManager>.HasInstance)
            {
                Singleton<Closet.Model.ClosetManager>.Instance.Update();
            }
        }
    }

    public void BackToLoginClearData()
    {
        // The screens still open over the world close first, while the role and its data are
        // there for their close code (the home screen saves its record time under the role's id):
        // a reconnect leaves the world with them open, and the player is dropped right after this.
        Common.UIManager.Instance.CloseAllSceneButTypeOf(LoginLogic.SelectMaskPanel());
        CallAll("BackToLoginClearData", new object[0], false);
        // The managers that keep the role's data under another name drop it too (team, friends,
        // copies, welfare, god weapons, ...), and so do the refining levels and the server's
        // variables and bits.
        CallAll("ClearData", new object[0], false);
        CallAll("UninitializeData", new object[0], false);
        Singleton<EquipRefiningManager>.Instance.Reset();
        Singleton<GameSettingData>.Instance.Reset();
        // The role's walks and flights still queued or waiting for their map are dropped, and so
        // are its achievements and badges (Uninitialize only empties them).
        ActionSequenceMaster.Instance.Clear("");
        if (Singleton<AchievementManager>.HasInstance)
        {
            Singleton<AchievementManager>.Instance.Uninitialize();
        }
    }

    public void EnterToLoginInitData()
    {
        // The role's first map holds the server messages while it loads and hands them on
        // before the world starts: the managers are there to take them.
        CreateAll();
        CallAll("EnterToLoginInitData", new object[0], true);
    }

    public void RegisterUINetMsg()
    {
        CallAll("RegisterUINetMsg", new object[0], false);
    }

    public void DisposeUINetMsg()
    {
        CallAll("DisposeUINetMsg", new object[0], false);
    }
}
