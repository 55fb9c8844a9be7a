/*
 * Shows a tournament progress screen and moves to the next match when Continue is called or after
 * 3.5 seconds. Continue clears the camera, blades and AI match and starts a new match. It then
 * sends blade-creation messages for the player's current blade and the tournament opponent, and
 * switches to the battle intro state.
 */
using UnityEngine;

public class TournamentProgressState : BaseState
{
	float timeInState;
	/// <summary>
	/// Makes sure the match setup in Continue runs at most once each time the state is entered.
	/// StartState resets it.
	/// </summary>
	bool continued = false;
	
	public TournamentProgressState ()
	{
	}

	public override void StartState(int parameter)
	{
		this.timeInState = 0;
		this.continued = false;
		
		UIManager.Instance.FadeIn(true, true, 0.25f);
		DialogManager.Instance.Show("TournamentProgressDialog", null);
		
		MusicManager.Instance.Play("Theme_BattleIntro", true);
	}
	
	public override void Update (float dTime)
	{
		// Once 3.5 seconds have built up, Continue runs on its own unless it has already run.
		this.timeInState += dTime;
		if (this.timeInState > 3.5f && this.continued == false)
		{
			this.Continue ();
		}
	}

	public void Continue ()
	{
		if (this.continued)
		{
			return;
		}
		
		this.continued = true;
		
		CameraManager.Instance.KillCamera();
		BladeManager.Instance.ClearBlades();
		AIBrain.Instance.StopMatch();
		
		// Setup the match
		MatchManager.Instance.NewMatch();
		
		BladeDescription describe = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
		BladeDescription oppo = MatchManager.Instance.GetTournamentOpponent();
		
		// The player's blade is sent with 0 and the opponent's with 1.
		NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(0, describe), true);
		NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(1, oppo), true);

		GameStateManager.Instance.SwitchToState(StateType.BATTLEINTRO, 0);
	}
	
	public override void EndState()
	{
		DialogManager.Instance.Hide("TournamentProgressDialog");
	}
	
	public override void NextState (BaseState.StateType nextState, int nextStateParameter)
	{
		UIManager.Instance.FadeOut(true, true, 0.25f, 
			delegate () 
			{
				DialogManager.Instance.Hide("TournamentProgressDialog");
				GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
				UIManager.Instance.FadeIn(true, true, 0.25f);
			});
	}
}
