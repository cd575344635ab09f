using System;
using Common;
using Database;
using Locale;
using Network;
using Network.Messages;
using PelnoTra;

/// <summary>
/// The Dark Land battlefield: the player's own record (whether a camp must still be chosen), the
/// player's camp, whether the battle's timer runs, its ranks, and how names show there (as camp
/// names).
/// </summary>
public class DarkLandLogic : Singleton<DarkLandLogic>
{
    /// <summary>True while the Dark Land battle's countdown runs (the server's state says so).</summary>
    public static bool IsTiming;

    public GS2U_SelfDarkness SelfDarkNess = new GS2U_SelfDarkness();
    /// <summary>The player's camp: kept for the session, as this logic is made anew on each map change.</summary>
    private static GS2U_DarknessCamp s_myDarkCamp;
    public GS2U_DarknessCamp MyDarkCamp
    {
        get { return s_myDarkCamp; }
        set { s_myDarkCamp = value; }
    }

    private NetMessageReg m_msgReg;
    private bool m_isInit;

    public override void Initialize()
    {
        if (m_isInit)
        {
            return;
        }
        m_isInit = true;
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_SelfDarkness>(OnNetMessage),
            NetMessageReg.Bind<GS2U_DarknessCamp>(OnNetMessage),
            NetMessageReg.Bind<GS2U_DarknessState>(OnNetMessage),
            NetMessageReg.Bind<GS2U_DarknessRank>(OnNetMessage));
    }

    public override void Uninitialize()
    {
        if (!m_isInit)
        {
            return;
        }
        m_isInit = false;
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        IsTiming = false;
    }

    /// <summary>A role entering the game starts without a camp (on logout this logic is already gone).</summary>
    public void EnterToLoginInitData()
    {
        MyDarkCamp = null;
    }

    /// <summary>Whether the player is on a Dark Land map.</summary>
    public bool IsInDarkLand
    {
        get { return WorldState.activeScene != null && MapUtil.MapIsDarkLand(Cfgmapsetting.Get(WorldState.activeScene.mapId)); }
    }

    /// <summary>The name of a camp (1 or 2).</summary>
    public static string CampName(int camp)
    {
        switch (camp)
        {
            case 1: return TextManager.GetText_S(TextDef.darkLandCampName1);
            case 2: return TextManager.GetText_S(TextDef.darkLandCampName2);
            default: return string.Empty;
        }
    }

    /// <summary>In Dark Land a character shows as its camp's name.</summary>
    public static string GetCampName(Character character)
    {
        if (character == null || character.props == null)
        {
            return string.Empty;
        }
        return CampName(character.props.GetBaseProp<int>(RolebaseAttribute.DarknessCamp));
    }

    /// <summary>In Dark Land a dead character's killer shows as the other camp's name.</summary>
    public static string GetKillerCampName(Character dead)
    {
        if (dead == null || dead.props == null || !Instance.IsInDarkLand)
        {
            return dead == null || dead.deadDetail == null ? string.Empty : dead.deadDetail.m_killerName;
        }
        int camp = dead.props.GetBaseProp<int>(RolebaseAttribute.DarknessCamp);
        return CampName(camp == 1 ? 2 : camp == 2 ? 1 : 0);
    }

    private void OnNetMessage(GS2U_SelfDarkness msg)
    {
        SelfDarkNess = msg;
    }

    private void OnNetMessage(GS2U_DarknessCamp msg)
    {
        MyDarkCamp = msg;
    }

    /// <summary>The battle's ranks, by camp, show on the rank screen.</summary>
    private void OnNetMessage(GS2U_DarknessRank msg)
    {
        DarkLand.DarkLandRankPanel.Open(msg);
    }

    private void OnNetMessage(GS2U_DarknessState msg)
    {
        IsTiming = msg.m_state != 0;
    }
}
