namespace Common.GameManager
{
    /// <summary>
    /// One state of a game scene (update, login, role select, loading, world). The scene calls
    /// Enter when the state becomes current, OnUpdate every frame while it is current, Leave when
    /// another state takes over, OnAppResume when the application comes back to the foreground
    /// and ReleaseState when the scene exits.
    /// </summary>
    public abstract class IGameState
    {
        public abstract uint stateId { get; }

        public abstract void Enter(StateCue cue);

        public abstract void Leave(StateCue cue);

        /// <summary>
        /// Returns false when the state has nothing more to do this frame.
        /// </summary>
        public abstract bool OnUpdate(float deltaTime);

        /// <summary>
        /// deltaTime is the time spent in the background, in seconds.
        /// </summary>
        public virtual void OnAppResume(float deltaTime)
        {
        }

        public virtual void ReleaseState()
        {
        }
    }
}
