using Common.GameManager;
using Database;
using Network;
using Network.Messages;
using UnityEngine;

/// <summary>
/// Character-creation state. It opens CreatePlayerPanel, plays the login music, and moves to
/// loading (once the server sends the new role's map), back to role selection or to login from
/// flags the panel sets and OnUpdate polls.
/// </summary>
public class CreatePlayerState : GameStateBase
{
    private bool m_login_state;
    private bool m_seletPlayer_state;
    private int m_enterMapID;
    // Set by the select result (0): the loading starts once it has come and the map id is known, in
    // whatever frames the two arrive, so that the loading ends the message pause the result asks for.
    private bool m_selected;
    private NetMessageReg m_msgReg;

    /// <summary>
    /// Set by the panel's Back button when the account has no role: returns to login.
    /// </summary>
    public bool login_state
    {
        get { return m_login_state; }
        set { m_login_state = value; }
    }

    /// <summary>
    /// Set by the panel's Back button when the account has roles: returns to role selection.
    /// </summary>
    public bool seletPlayer_state
    {
        get { return m_seletPlayer_state; }
        set { m_seletPlayer_state = value; }
    }

    /// <summary>
    /// Map of the created role, set when the server moves it there; non-zero starts loading.
    /// </summary>
    public int enterMapID
    {
        get { return m_enterMapID; }
        set { m_enterMapID = value; }
    }

    public CreatePlayerState(IGameScene mgr)
        : base(mgr, GameStateId.CreatePlayer)
    {
    }

    public override void Enter(StateCue cue)
    {
        m_login_state = false;
        m_seletPlayer_state = false;
        m_enterMapID = 0;
        m_selected = false;
        m_msgReg = new NetMessageReg(NetMessageReg.Bind<GS2U_SelPlayerResult>(msg => m_selected |= msg.m_result == 0));
        SceneLoadingState.lastMapId = -1;
        CreatePlayerPanel.Open();
        OnAppResume(0);
    }

    public override void OnAppResume(float dt)
    {
        if (Singleton<GameSettingData>.Instance.GetMusicSwitchData())
        {
            SoundSystem.Instance.PlayBGMusic("logo");
        }
        if (Singleton<GameSettingData>.Instance.GetSoundSwitchData())
        {
            Singleton<GameSettingData>.Instance.SetSoundPlay(1);
        }
        else
        {
            Singleton<GameSettingData>.Instance.SetSoundPlay(0);
        }
    }

    public override void Leave(StateCue cue)
    {
        m_msgReg.Dispose();
        CreatePlayerPanel.Close();
    }

    public override bool OnUpdate(float deltaTime)
    {
        if (m_login_state)
        {
            m_login_state = false;
            LoginLogic.QuitToStartGame(null, true, true);
        }
        else if (m_seletPlayer_state)
        {
            m_seletPlayer_state = false;
            gameScene.ChangeToState(GameStateId.SelectPlayer, Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList, ReservedAction.PopAllForbidBack);
        }
        else if (Networker.Instance.isConnected && m_enterMapID != 0 && m_selected)
        {
            ChangeStateToLoading();
        }
        return true;
    }

    private void ChangeStateToLoading()
    {
        Common.Global.OffLineMode = false;
        Cfgmapsetting mapSetting = Cfgmapsetting.Get(m_enterMapID);
        // An unknown map id leaves m_enterMapID set, so the lookup is retried on every update.
        if (mapSetting != null)
        {
            LoadingArgs arg = new LoadingArgs();
            arg.mapSetting = mapSetting;
            m_enterMapID = 0;
            gameScene.ChangeToState(GameStateId.SceneLoading, arg, ReservedAction.PopAllForbidBack);
        }
    }
}
