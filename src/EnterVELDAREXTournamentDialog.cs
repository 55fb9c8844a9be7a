/*
 * Signs the player up for a tournament when the dialog opens, then hands off to the tournament
 * manager and blade select state, or shows a retry error. Enter shows the loader and hides the
 * message and buttons before starting the coroutine, which reads arenas, level, region and the
 * selected tournament from shared singletons. The failure path re-shows the button whose OnClick
 * returns to the battle menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnterVELDAREXTournamentDialog : DialogController
{
	public GameObject	PanelContainer;
	public UnityEngine.UI.Text			Headline;
	public UnityEngine.UI.Text			Message;
	public GameObject 	Loader;
	public GameObject	MessageContainer;
	public GameObject   ButtonContainer;

	/// <summary>
	/// Set once the signup call finishes; true when the call reported no error.
	/// </summary>
	private bool		success;

	public override void Enter()
	{
		base.Enter();
		Headline.text = "ENTERING TOURNAMENT";
		Loader.SetActive(true);
		ButtonContainer.SetActive(false);
		MessageContainer.SetActive(false);
		StartCoroutine(EnterTourament());
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	private IEnumerator EnterTourament()
	{
		// Get arena description (temporary until we have better rules)
		ArenaDesc[] arenaDescList = ArenaManager.Instance.GetArenaDescs();
		List<ArenaDesc> availableArenas = new List<ArenaDesc>();
		// Only arenas with a non-negative Id are candidates; one is picked at random, and
		// Random.Range's integer upper bound is exclusive.
		for (int i = 0; i < arenaDescList.Length; i++) {
			if (arenaDescList [i].Id >= 0)
				availableArenas.Add (arenaDescList [i]);
		}
		int arenaID = availableArenas[UnityEngine.Random.Range(0, availableArenas.Count)].Id;

		// Get level
		int level = BeymasterManager.Instance.Level;

		// Get region
		ProfileRegion region = PlayerProfileModel.Instance.SelectedRegion;

		// Sign up for a game
		string tournamentName = arenaID.ToString() + "|" + level.ToString() + "|" + ((int)region).ToString();
		// The requested name packs the values as "arena|level|region", so arena 3, level 5 and
		// region 2 give "3|5|2".
		DataManager.TournamentSignup enterCall = DataManager.Instance.SignupForTournament(0, tournamentName,  (int)BattleMenuModel.Instance.VELDAREXSelectedTournament);

		// Register the signup call
		yield return enterCall.Run();

		// Check for errors
		success = !enterCall.Error;

		if (success)
		{
			string[] nameParts = enterCall.TournamentInfo.name.Split('|');
			// The server's tournament name may differ from the request, so its values replace the
			// local ones, but only when it has exactly three parts and only for each part that
			// parses.
			if (nameParts.Length == 3) {
				int outInt;
				if (Int32.TryParse (nameParts [0], out outInt))
					arenaID = outInt;
				if (Int32.TryParse (nameParts [1], out outInt))
					level = outInt;
				if (Int32.TryParse (nameParts [2], out outInt))
					region = (ProfileRegion)outInt;			
			}

			// Enter tournament dialog
			yield return VELDAREXTournamentManager.Instance.EnterTournament(arenaID, level, region, BattleMenuModel.Instance.VELDAREXSelectedTournament, BattleMenuModel.Instance.PlayerBladeDescription, enterCall.TournamentInfo);
			// Trigger the blade select state
			BladeSelectState bss = (BladeSelectState)GameStateManager.Instance.GetCurrentState();
			// The current state must be a BladeSelectState here, or the cast above throws
			// InvalidCastException.
			bss.BattleVELDAREX();
		}
		else
		{
			// Show the error message
			Loader.SetActive(false);
			Headline.text = Translator.Instance.Token("multiplayer_error_connect_headline");
			Message.text = Translator.Instance.Token("age_gate_try_again");
			Headline.color = Color.red;
			Message.color = Color.white;
			MessageContainer.SetActive(true);
			ButtonContainer.SetActive(true);
			// Grows the panel to 800 by 360 over half a second with an exponential ease-out to fit
			// the error text and button.
			PanelContainer.AnimateSizeTo(new Vector2(800.0f, 360.0f), 0.5f, EaseMode.Out, EaseType.Exponential, null, 0.0f, null);
		}
	}

	public void OnClick()
	{
		// Close the dialog
		DialogManager.Instance.Hide("EnterVELDAREXTournamentDialog", null);

		// Go back to the battle screen
		GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, 1);
	}
}
