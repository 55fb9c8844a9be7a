/// <summary>
/// Lets the player pick an arena. On Enter it shows the arena set to the saved choice and hides the
/// logo, and Exit hides the arena again. Confirming applies and saves the chosen arena, then starts
/// a multiplayer or exhibition battle through the current state, depending on the battle mode.
/// </summary>
public class ArenaSelectDialog : DialogController
{
	public ArenaSelectController ArenaSelect;

	public override void Enter()
	{
		base.Enter();
		ArenaSelect.Init();
		ArenaManager.Instance.ShowArena(true);
		ArenaManager.Instance.SetCurrentArena(PlayerSaveDataManager.Instance.CurrentArena);
		ArenaManager.Instance.ShowVELDAREXLogo(false);
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		ArenaManager.Instance.ShowArena(false);
		Exited();
	}

	public void OnConfirmClick()
	{
		ArenaManager.Instance.SetCurrentArena(ArenaSelect.CurrentArenaId);
		PlayerSaveDataManager.Instance.CurrentArena = ArenaSelect.CurrentArenaId;
		// The choice is saved before the state change, so it carries over into the battle.
		PlayerSaveDataManager.Instance.SavePlayerData(false);
		if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.MULTIPLAYER_HOST)
		{
			((ArenaSelectState)GameStateManager.Instance.GetCurrentState()).BattleMultiplayer();
		}
		// All three exhibition modes lead to BattleExhibition. For any other mode, confirming only
		// applies and saves the arena.
		if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.EXHIBITION_CUSTOM)
		{
			((ArenaSelectState)GameStateManager.Instance.GetCurrentState()).BattleExhibition();
		}
		if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.EXHIBITION_RECENT)
		{
			((ArenaSelectState)GameStateManager.Instance.GetCurrentState()).BattleExhibition();
		}
		if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.EXHIBITION_RANDOM)
		{
			((ArenaSelectState)GameStateManager.Instance.GetCurrentState()).BattleExhibition();
		}
	}

	public void OnBackClick()
	{
		((ArenaSelectState)GameStateManager.Instance.GetCurrentState()).GoBack();
	}
}
