namespace Common.GameManager
{
    /// <summary>
    /// Base of the client's game states: keeps the owning scene, the state's id and the login or
    /// update module the state drives.
    /// </summary>
    public class GameStateBase : IGameState
    {
        private readonly IGameScene m_gameScene;
        private readonly GameStateId m_stateId;

        /// <summary>
        /// The module (update or login flow) this state runs, or null.
        /// </summary>
        public LoginModule m_module;

        public GameStateBase(IGameScene mgr, GameStateId id)
        {
            m_gameScene = mgr;
            m_stateId = id;
        }

        public IGameScene gameScene
        {
            get { return m_gameScene; }
        }

        public override uint stateId
        {
            get { return (uint)m_stateId; }
        }

        public GameStateId GetStateId()
        {
            return m_stateId;
        }

        public override void Enter(StateCue cue)
        {
        }

        public override void Leave(StateCue cue)
        {
        }

        public override bool OnUpdate(float deltaTime)
        {
            return true;
        }
    }
}
