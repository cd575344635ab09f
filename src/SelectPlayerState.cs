/*
 * Runs the character-selection screen as a game state. Enter resets the last map id, listens for
 * the select result, opens the select panel and may select a role automatically. OnUpdate reads
 * flags set from outside: it returns to the start screen, or, while connected, moves to
 * SceneLoading once a map id and a successful result are both present, or to CreatePlayer.
 */
using Common.GameManager;
using Common.UI;
using Database;
using Locale;
using Network;
using Network.Messages;
using UI;
using UnityEngine;

public class SelectPlayerState : GameStateBase
{
	private bool m_login_state;
	private bool m_create_state;
	private int m_enterMapID;
	// Set by the select result (0): the loading starts once it has come and the map id is known, in
	// whatever frames the two arrive, so that the loading ends the message pause the result asks for.
	private bool m_selected;
	/// <summary>
	/// Created in Enter and disposed in Leave, so the handler stops when this state is left.
	/// </summary>
	private NetMessageReg m_msgReg;
	public bool login_state
	{
		get{return m_login_state;}
		set{m_login_state = value;}
	}
	public bool create_state
	{
		get{return m_create_state;}
		set{m_create_state = value;}
	}
	public int enterMapID
	{
		get { return m_enterMapID; }
		set { m_enterMapID = value; }
	}

    public SelectPlayerState(Common.GameManager.IGameScene mgr)
        : base(mgr, GameStateId.SelectPlayer)
    {
    }

    public override void Enter(Common.GameManager.StateCue cue)
    {
        // Makes the next SceneLoadingState treat its load as the first after selection.
        SceneLoadingState.lastMapId = -1;
        m_selected = false;
        // The |= keeps the flag true once a result of 0 arrives; later nonzero results do not
        // clear it.
        m_msgReg = new NetMessageReg(NetMessageReg.Bind<GS2U_SelPlayerResult>(msg => m_selected |= msg.m_result == 0));
        SelectPlayerPanel panel = SelectPlayerPanel.Open();
		SetPanelParameter(panel);

		// On reconnection with a cached player list, enter-game is sent again for the last role.
		if (Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS && Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList != null)
		{
			Singleton<LoginLogic>.Instance.SendEnterGameMessage_LastLoginRole(Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList);
		}

        // Applies the music and sound settings on entry, not only on resume.
        OnAppResume(0);
    }

    public override void OnAppResume(float dt)
    {
		if(Singleton<GameSettingData>.Instance.GetMusicSwitchData())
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

	private void SetPanelParameter(SelectPlayerPanel selectPanel)
	{
		if (selectPanel != null)
        {
			//用户选人列表
			System.Collections.Generic.List<UserPlayerData> tmpPlayerInfoList = Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList != null ? Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList.m_info : null;
            // Treats a missing tempUserPlayerList as an empty selection list.
            if (tmpPlayerInfoList != null && tmpPlayerInfoList.Count > 0)
            {
				selectPanel.m_playerInfoList = tmpPlayerInfoList;

				ulong roleID = PanelTool.SeekRoleIDOfTheAccount();
				// Auto-login requires a nonzero role id. With no matching role, the panel waits
				// for a manual choice.
				if (roleID != 0 && Singleton<LoginLogic>.Instance.loginInfo.autoLogin)
				{
					for (int i = 0; i < tmpPlayerInfoList.Count; i++)
					{
						UserPlayerData eachPlayer = tmpPlayerInfoList[i];
						if (eachPlayer != null && eachPlayer.m_roleID == roleID)
						{
							selectPanel.m_selectPlayerIndex = i;
							selectPanel.OnClick_EnterGame(null);
							return;
						}
					}
				}
            }
		}
	}
	private void ManageTeam()
	{
		Singleton<FriendsManager>.Instance.Uninitialize();
	}

    public override void Leave(Common.GameManager.StateCue cue)
    {
        Game.Sig.scene.emit_ExitScene(0);
        m_msgReg.Dispose();
        SelectPlayerPanel.Close();
    }

    public override bool OnUpdate(float deltaTime)
    {
        // The login flag is checked first, so it wins over loading or creation in the same frame.
        // Neither loading nor creation runs while disconnected.
        if (m_login_state == true)
        {
            ChangeStateToLogin();
			m_login_state = false;
        }
        else if (Networker.Instance.isConnected) //判断网路连接 
        {
            if (m_enterMapID != 0 && m_selected)
            {
                ChangeStateToLoading();
            }
            else if (m_create_state == true)
            {
                ChangeStateToCreate();
                m_create_state = false;
            }
        }
        return true;
    }

    private void ChangeStateToLoading()
	{
		Common.Global.OffLineMode = false;

		LoadingArgs arg = new LoadingArgs();

		Cfgmapsetting mapSetting = Cfgmapsetting.Get(m_enterMapID);
		if (mapSetting != null)
		{
			arg.mapSetting = mapSetting;
			gameScene.ChangeToState(GameStateId.SceneLoading, arg, Common.GameManager.ReservedAction.PopAllForbidBack);
			// Reset only when a map setting is found; with an unknown id, OnUpdate calls this
			// again on each frame.
			m_enterMapID = 0;
        }
    }

    private void ChangeStateToCreate()
    {
		gameScene.ChangeToState(GameStateId.CreatePlayer, Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList, ReservedAction.PopAllForbidBack);    
	}

    private void ChangeStateToLogin()
    {
        LoginLogic.QuitToStartGame(null, true,true);
    }

}
