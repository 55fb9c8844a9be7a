/*
 * Shows the videos dialog and passes it the state parameter, then saves player data when the state
 * ends. Leaving goes through a fade-out, after which the dialog is hidden and either the next
 * state is entered or the state manager's GoBack is called.
 */
using UnityEngine;

public class VideosState : BaseState
{
	public VideosState()
	{
		
	}
	
	public override void StartState(int parameter)
	{
		UIManager.Instance.FadeIn(true, true, 0.25f);
		
		DialogManager.Instance.Show("VideosDialog", null, parameter);
	}
	
	public override void EndState()
	{
		PlayerSaveDataManager.Instance.SavePlayerData(true);
		
		base.EndState();
	}

	public override void NextState(BaseState.StateType nextState, int nextStateParameter)
	{
		UIManager.Instance.FadeOut(true, true, 0.25f, 
			delegate () 
			{
				DialogManager.Instance.Hide("VideosDialog");
				
				GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
				UIManager.Instance.FadeIn(true, true, 0.25f);
			});
	}
	
	public void GoBack()
	{
		UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForGoBackFinished);
	}
	
	void FadeOutForGoBackFinished()
	{
		DialogManager.Instance.Hide("VideosDialog");
		GameStateManager.Instance.GoBack(-1);
	}
}
