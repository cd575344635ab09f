/*
 * Runs a GameUpdateModule for the Default state id, which WorldState treats as a way out of the
 * game. Enter applies the saved music and sound settings, then initialises the module with the
 * enter argument; OnUpdate and Leave forward to it.
 */
using UnityEngine;
using Network.Messages;
using Common;
using Common.GameManager;

public class UpdateState : GameStateBase
{
    public UpdateState(IGameScene mgr)
        : base(mgr, GameStateId.Default)
    {
        m_module = new GameUpdateModule();
    }

    public override void Enter(StateCue cue)
    {
        object arg = cue.stateEnterArg;

        // Reuses the resume handler so that audio settings are applied both on entry and after
        // returning from the background.
        OnAppResume(0);

        if (m_module != null)
        {
            m_module.InitModule(gameScene, arg);
        }
    }

    public override void OnAppResume(float dt)
    {
        if (Singleton<GameSettingData>.Instance.GetMusicSwitchData())
        {
            SoundSystem.Instance.PlayBGMusic("start");
        }
        if (!Singleton<GameSettingData>.Instance.GetSoundSwitchData())
        {
            Singleton<GameSettingData>.Instance.SetSoundPlay(0);
        }
        else
        {
            Singleton<GameSettingData>.Instance.SetSoundPlay(1);
        }
    }

    public override void Leave(StateCue cue)
    {
        if (m_module != null)
        {
            m_module.UnLoadModule();
        }
    }

    public override bool OnUpdate(float deltaTime)
    {
        if (m_module != null)
        {
            m_module.OnUpdateModule(deltaTime);
        }
        // Always reports that the state was ticked, even without a module.
        return true;
    }
}
