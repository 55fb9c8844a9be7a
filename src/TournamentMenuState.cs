/*
 * Shows the tournament menu dialog with a fade-in on start and hides it on exit. Leaving goes
 * through a fade-out before the switch.
 */
using UnityEngine;

public class TournamentMenuState : BaseState
{
	public TournamentMenuState()
	{
		
	}
	
	public override void Update( float dTime )
	{
		
	}
	
	public override void StartState(int parameter)
	{
		DialogManager.Instance.Show("TournamentMenuDialog", null);
		UIManager.Instance.FadeIn(true, true, 0.5f);
	}
	
	public override void EndState()
	{
		DialogManager.Instance.Hide("TournamentMenuDialog");
	}

	public override void NextState (BaseState.StateType nextState, int nextStateParameter)
	{
		// The dialog is hidden and the state switched only once the fade-out has finished, so the
		// change happens behind a dark screen.
		UIManager.Instance.FadeOut(true, true, 0.25f, 
			delegate () 
			{
				DialogManager.Instance.Hide("TournamentMenuDialog");
				GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
				UIManager.Instance.FadeIn(true, true, 0.25f);
			});
	}
}
