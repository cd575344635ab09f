namespace Common.GameManager
{
    /// <summary>
    /// What a state change does to the states below the new one.
    /// DEFAULT replaces the current state; PopAllForbidBack and ClearAll leave every stacked
    /// state, so there is nothing to go back to; NonReplaceScene pushes the new state over the
    /// current one, which PopState returns to.
    /// </summary>
    public enum ReservedAction
    {
        DEFAULT = 0,
        PopAllForbidBack = 1,
        ClearAll = 2,
        NonReplaceScene = 3,
    }

    /// <summary>
    /// Passed to IGameState.Enter and Leave: the state being entered or left (state), the state
    /// that takes over (nextState, on Leave) or that was current before (prevState, on Enter), the
    /// argument of the change and its action.
    /// </summary>
    public class StateCue
    {
        public IGameState state;
        public IGameState nextState;
        public IGameState prevState;
        public object stateEnterArg;
        public ReservedAction action;

        public StateCue()
        {
        }

        public StateCue(IGameState state, IGameState prevState, IGameState nextState, object arg, ReservedAction action)
        {
            this.state = state;
            this.prevState = prevState;
            this.nextState = nextState;
            this.stateEnterArg = arg;
            this.action = action;
        }
    }
}
