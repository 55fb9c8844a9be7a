/*
 * Fills a tournament entry confirmation from the tournament selected in the battle menu: the
 * headline, BMP and coin rewards for places one to three plus a consolation tier, and the entry
 * fee. The player's points are checked against that fee to decide whether the accept button works
 * and how tall the panel is. Accepting hides the dialog and moves the game state on to blade
 * selection, while cancelling only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class VELDAREXConfirmationDialog : DialogController 
{
	public Text Headline = null;
	public Text BMPRewardFirst = null;
	public Text CoinRewardFirst = null;
	public Text BMPRewardSecond = null;
	public Text CoinRewardSecond = null;
	public Text BMPRewardThird = null;
	public Text CoinRewardThird = null;
	public Text BMPRewardConsolation = null;
	public Text CoinRewardConsolation = null;
	public Text EntryFee = null;
	public GameObject InsufficientFunds = null;
	public SnappyButton2 ConfirmButton = null;
	public RectTransform ContainerRect = null;

	public override void Enter()
	{
		base.Enter ();

		VELDAREXTournamentType type = BattleMenuModel.Instance.VELDAREXSelectedTournament;
		Headline.text = VELDAREXTournamentManager.Instance.GetReadableTournamentType (type);

		// "#,##0" groups thousands and drops decimals, so 12500 shows as 12,500 under a culture
		// that uses commas.
		BMPRewardFirst.text = VELDAREXTournamentManager.Instance.GetBMPReward (type, 1).ToString("#,##0");
		CoinRewardFirst.text = VELDAREXTournamentManager.Instance.GetCoinReward (type, 1).ToString("#,##0");

		BMPRewardSecond.text = VELDAREXTournamentManager.Instance.GetBMPReward (type, 2).ToString("#,##0");
		CoinRewardSecond.text = VELDAREXTournamentManager.Instance.GetCoinReward (type, 2).ToString("#,##0");

		BMPRewardThird.text = VELDAREXTournamentManager.Instance.GetBMPReward (type, 3).ToString("#,##0");
		CoinRewardThird.text = VELDAREXTournamentManager.Instance.GetCoinReward (type, 3).ToString("#,##0");

		BMPRewardConsolation.text = VELDAREXTournamentManager.Instance.GetBMPReward (type, 4).ToString("#,##0");
		CoinRewardConsolation.text = VELDAREXTournamentManager.Instance.GetCoinReward (type, 4).ToString("#,##0");

		EntryFee.text = VELDAREXTournamentManager.Instance.GetEntryFee (type).ToString("#,##0");

		ConfirmButton.Init ();

		// Points exactly equal to the fee pass, and the panel grows from 690 to 750 while the
		// insufficient-funds notice is shown.
		if (PlayerSaveDataManager.Instance.GetNumPoints () < VELDAREXTournamentManager.Instance.GetEntryFee (type)) 
		{
			InsufficientFunds.SetActive (true);
			ConfirmButton.Disable (true);

			ContainerRect.sizeDelta = new Vector2 (772, 750);
		} 
		else 
		{
			InsufficientFunds.SetActive (false);
			ContainerRect.sizeDelta = new Vector2 (772, 690);
		}

		// Entered is reported only once all text and sizing are set.
		Entered ();
	}

	public override void Exit(bool terminate)
	{
		base.Exit (terminate);

		Exited ();
	}

	public void OnCancelClick()
	{
		DialogManager.Instance.Hide ("VELDAREXConfirmationDialog");
	}

	public void OnAcceptClick()
	{		
		DialogManager.Instance.Hide ("VELDAREXConfirmationDialog");
		GameStateManager.Instance.GetCurrentState ().NextState (BaseState.StateType.SELECT_BLADE);
	}
}
