/*
 * Manages the head-to-head lobby state: it shows the lobby dialog and ambience and waits for a
 * STARTMULTIPLAYERGAME message. When that message arrives, a multiplayer client takes the arena
 * from the message parameter. Then the screen fades out, multiplayer is switched on and the game
 * moves to the battle intro without sending a network state change. Other transitions go through
 * NextState, which switches state between a fade out and a fade in.
 */
using UnityEngine;

public class HeadToHeadState : BaseState
{
	public HeadToHeadState()
		: base()
	{
	}

	public override void StartState(int parameter)
	{
		UIManager.Instance.FadeIn(true, true, .25f);
		DialogManager.Instance.Show("HeadToHeadDialog");
		AmbientAudioManager.Instance.Play("BladeRoom_Ambience", true);
		NetworkMessageManager.Instance.RegisterMessageHandler((int)StateChangeNetworkMessage.MessageType.STARTMULTIPLAYERGAME, new StateChangeMessage(), HandleStartMultiplayerGameMessage);
	}
	
	public override void EndState()
	{
		DialogManager.Instance.Hide("HeadToHeadDialog");
		AmbientAudioManager.Instance.Stop(true);
		NetworkMessageManager.Instance.UnregisterMessageHandler((int)StateChangeNetworkMessage.MessageType.STARTMULTIPLAYERGAME);
	}

	public void HandleStartMultiplayerGameMessage(NetworkMessageBase msg)
	{
		Debug.Log("STARTMULTIPLAYERGAME Recieved");
		// The dialog is hidden here as well as in EndState, so it is gone before the fade starts.
		DialogManager.Instance.Hide("HeadToHeadDialog");

		// Only a multiplayer client reads the arena from the message parameter.
		if(NetworkConnectionManager.Instance.IsMultiplayer() && NetworkConnectionManager.Instance.IsClient())
		{
			StateChangeMessage stateChange = (StateChangeMessage)msg;
			ArenaManager.Instance.SetCurrentArena(stateChange.mParameter);
		}
		UIManager.Instance.FadeOut(true, true, 0, FadeOutForMultiplayerFinished);
	}

	public void FadeOutForMultiplayerFinished()
	{
		Debug.Log("Multiplayer match starting!");

		MatchManager.Instance.SetIsMultiplayer(true);
		// Uses the non-networked switch, so this transition does not send a state change over the
		// network.
		GameStateManager.Instance.SwitchToStateNonNetworked(StateType.BATTLEINTRO);
	}

	public override void NextState(StateType nextState, int nextStateParameter)
	{
		// The state switch waits until the fade out has finished, and the fade in starts only
		// after the new state is set.
		UIManager.Instance.FadeOut(true, true, .25f, () =>
		{
			GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
			UIManager.Instance.FadeIn(true, true, .25f);
		});
	}
}
