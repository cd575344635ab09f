/*
 * Parallel-FSM state with no behaviour of its own: entering always succeeds, exit and destroy do
 * nothing, and update defers to the base class.
 */
using PelnoTra.PFSM;

public class StateUnAttack : StateBase
{
    public StateUnAttack(uint id) : base(id)
    {
    }

    protected override bool OnEnter()
    {
        return true;
    }

	protected override void OnExit() 
	{
		
	}

	protected override void OnDestroy() 
	{
		
	}

	protected override bool OnUpdate(float _dt) 
	{
		return base.OnUpdate(_dt);
	}
}
