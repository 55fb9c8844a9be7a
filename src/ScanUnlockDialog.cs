/*
 * Passes Enter and Exit to the base; Continue goes to INTRO when Parameter is 1 and otherwise to
 * CHOOSEBLADE with -3.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScanUnlockDialog : DialogController {

	public override void Enter()
	{
		base.Enter();
		Entered();
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	public void Continue() {
		if(Parameter == 1) {
			GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO);
		} else {
			GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -3);
		}
	}
}
