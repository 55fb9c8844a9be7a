/*
 * Lets the player pick one of three tournament opponents (easy, medium, hard) and then starts the
 * match. Enter fills each panel from the active tournament's stored opponent blades and subscribes
 * to its click event. A click stores the opponent, the player's blade and the difficulty in
 * BattleMenuModel and MatchManager, animates the unchosen panels away, and after a delay hands
 * control to the battle menu state. Exit removes the click handlers again.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VELDAREXSelectOpponentDialog : DialogController 
{
	public OverlayPanelController2	Overlay;
	public VELDAREXOpponentPanel		EasyOpponent;
	public VELDAREXOpponentPanel		MediumOpponent;
	public VELDAREXOpponentPanel		HardOpponent;

	private VELDAREXOpponentPanel		firstUnselectedPanel;
	private VELDAREXOpponentPanel		secondUnselectedPanel; 
	private VELDAREXOpponentPanel		selectedPanel; 
	
	/// <summary>
	/// Each panel receives the blade the tournament data already rolled for its difficulty, so
	/// reopening the dialog shows the same three opponents until those blades are rolled again.
	/// </summary>
	public override void Enter ()
	{
		base.Enter ();
		Overlay.Open ();

		VELDAREXTournamentData data = VELDAREXTournamentManager.Instance.ActiveTournament;
		int blevel = data.PlayerBlade.TopLevel;
		int easyLevel = Mathf.Clamp(blevel-1, 1, 5);
		int mediumLevel = Mathf.Clamp(blevel, 2, 5);
		int hardLevel = Mathf.Clamp(blevel+1, 3, 6);

		EasyOpponent.Init(VELDAREXTournamentManager.Instance.ActiveTournament.GetEasyDifficultyBlade(), VELDAREXTournamentManager.VELDAREXOpponentDifficulty.EASY);
		MediumOpponent.Init(VELDAREXTournamentManager.Instance.ActiveTournament.GetMeduimDifficultyBlade(), VELDAREXTournamentManager.VELDAREXOpponentDifficulty.MEDIUM);
		HardOpponent.Init(VELDAREXTournamentManager.Instance.ActiveTournament.GetHardDifficultyBlade(), VELDAREXTournamentManager.VELDAREXOpponentDifficulty.HARD);

		// Handlers are added on every Enter, so they must be removed in Exit; otherwise a second
		// opening would run OnOpponentPanelSelect twice per click.
		EasyOpponent.OnPanelClick += new VELDAREXOpponentPanel.OnOpponentPanelClick(OnOpponentPanelSelect);
		MediumOpponent.OnPanelClick += new VELDAREXOpponentPanel.OnOpponentPanelClick(OnOpponentPanelSelect);
		HardOpponent.OnPanelClick += new VELDAREXOpponentPanel.OnOpponentPanelClick(OnOpponentPanelSelect);

		Entered ();
	}

	public override void Exit (bool terminate)
	{
		base.Exit (terminate);

		// Removing by method group matches the delegates added in Enter, because delegates compare
		// equal by target and method.
		EasyOpponent.OnPanelClick -= OnOpponentPanelSelect;
		MediumOpponent.OnPanelClick -= OnOpponentPanelSelect;
		HardOpponent.OnPanelClick -= OnOpponentPanelSelect;
		Exited ();
	}

	public void OnBackButtonClick()
	{
		BattleMenuModel.Instance.IsVeldarexMatch = true;
		DialogManager.Instance.Hide("VELDAREXSelectOpponentDialog");
	}

	/// <summary>
	/// Receives the difficulty, blade and profile of the clicked panel; every match setting is
	/// written before the animation starts, so the battle launched by DoExitTransition already sees
	/// them.
	/// </summary>
	private void OnOpponentPanelSelect(VELDAREXTournamentManager.VELDAREXOpponentDifficulty difficulty, BladeDescription bladeDescription, ProfileInfo profile)
	{
		MatchManager.Instance.IsVELDAREX = true;
		BattleMenuModel.Instance.VELDAREXOpponentProfile = profile;
		BattleMenuModel.Instance.IsVeldarexMatch = true;
		BattleMenuModel.Instance.OpponentBladeDescription = bladeDescription;
		BattleMenuModel.Instance.PlayerBladeDescription = VELDAREXTournamentManager.Instance.ActiveTournament.PlayerBlade;

		MatchManager.Instance.SetVELDAREXBlade(BattleMenuModel.Instance.PlayerBladeDescription);
		MatchManager.Instance.SetVELDAREXOpponentDifficulty(difficulty);

		// Only the chosen panel gets Disable(false) and the other two get Disable(true); the three
		// fields record which panels slide away and which one is centered.
		switch (difficulty)
		{
			case VELDAREXTournamentManager.VELDAREXOpponentDifficulty.EASY:
				EasyOpponent.Disable(false);
				MediumOpponent.Disable(true);
				HardOpponent.Disable(true);
				firstUnselectedPanel = HardOpponent;
				secondUnselectedPanel = MediumOpponent;
				selectedPanel = EasyOpponent;
				break;
			case VELDAREXTournamentManager.VELDAREXOpponentDifficulty.MEDIUM:
				EasyOpponent.Disable(true);
				MediumOpponent.Disable(false);
				HardOpponent.Disable(true);
				firstUnselectedPanel = HardOpponent;
				secondUnselectedPanel = EasyOpponent;
				selectedPanel = MediumOpponent;
				break;
			case VELDAREXTournamentManager.VELDAREXOpponentDifficulty.HARD:
				EasyOpponent.Disable(true);
				MediumOpponent.Disable(true);
				HardOpponent.Disable(false);
				firstUnselectedPanel = MediumOpponent;
				secondUnselectedPanel = EasyOpponent;
				selectedPanel = HardOpponent;
				break;
		}

		// The two unchosen panels slide to x = 500 while keeping their own heights, the second
		// starting 0.1 s later; the chosen panel moves to the centre (0, 0) after a 0.5 s delay.
		firstUnselectedPanel.gameObject.AnimateUIPositionTo(new Vector2(500, firstUnselectedPanel.transform.localPosition.y), 0.5f, EaseMode.In, EaseType.Quintic);
		secondUnselectedPanel.gameObject.AnimateUIPositionTo(new Vector2(500, secondUnselectedPanel.transform.localPosition.y), 0.5f, EaseMode.In, EaseType.Quintic, null, 0.1f);
		selectedPanel.gameObject.AnimateUIPositionTo(new Vector2(0, 0), 0.5f, EaseMode.InOut, EaseType.Quintic, null, 0.5f);

		StartCoroutine(DoExitTransition());
	}

	/// <summary>
	/// Waits 1.5 s so the panel animations can play out before the battle starts; the cast requires
	/// the current game state to be a BattleMenuState, otherwise it throws.
	/// </summary>
	private IEnumerator DoExitTransition()
	{
		yield return new WaitForSeconds(1.5f);
		((BattleMenuState)GameStateManager.Instance.GetCurrentState()).BattleVELDAREX();
	}
}
