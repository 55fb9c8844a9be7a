/*
 * Battle menu page offering three VELDAREX tournament formats. Open clears the ability, level and
 * restriction requirements on the shared BattleMenuModel and initializes the three buttons. It
 * then scales the buttons in, fills each with its coin reward, BMP reward and entry fee from
 * VELDAREXTournamentManager, clears any earlier tournament choice and shows the page. Each click
 * handler records the battle mode and the chosen tournament on the model before it shows the
 * confirmation dialog.
 */
using UnityEngine;

public class VELDAREXMenu : BattleMenu 
{
	public SnappyButton2 TenMatch;
	public SnappyButton2 SingleElimination;
	public SnappyButton2 TripleElimination;
	
	public override void Open()
	{
		BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.NONE;
		BattleMenuModel.Instance.LevelRequirement = 0;
		BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.None;
		TenMatch.Init();
		SingleElimination.Init();
		TripleElimination.Init();
		
		// All three buttons animate from scale (0,0,1) to full size over 0.5 with exponential
		// ease-out. The last argument is 0, 0.1 and 0.2 for single, triple and ten-match.
		SingleElimination.gameObject.AnimateScaleTo(new Vector3(1f,1f,1f), .5f, EaseMode.Out, EaseType.Exponential, new Vector3(0,0f,1f), 0f);
		TripleElimination.gameObject.AnimateScaleTo(new Vector3(1f,1f,1f), .5f, EaseMode.Out, EaseType.Exponential, new Vector3(0,0f,1f), .1f);
		TenMatch.gameObject.AnimateScaleTo(new Vector3(1f,1f,1f), .5f, EaseMode.Out, EaseType.Exponential, new Vector3(0,0f,1f), .2f);
		
		// The coin and BMP rewards are looked up with a second argument of 1 for every tournament
		// type.
		TenMatch.GetComponent<VELDAREXButton>().Init(VELDAREXTournamentManager.Instance.GetCoinReward(VELDAREXTournamentType.BestOfTen, 1),VELDAREXTournamentManager.Instance.GetBMPReward(VELDAREXTournamentType.BestOfTen, 1), VELDAREXTournamentManager.Instance.GetEntryFee(VELDAREXTournamentType.BestOfTen)); 
		SingleElimination.GetComponent<VELDAREXButton>().Init(VELDAREXTournamentManager.Instance.GetCoinReward(VELDAREXTournamentType.SingleElimination, 1),VELDAREXTournamentManager.Instance.GetBMPReward(VELDAREXTournamentType.SingleElimination, 1), VELDAREXTournamentManager.Instance.GetEntryFee(VELDAREXTournamentType.SingleElimination)); 
		TripleElimination.GetComponent<VELDAREXButton>().Init(VELDAREXTournamentManager.Instance.GetCoinReward(VELDAREXTournamentType.TripleElimination, 1),VELDAREXTournamentManager.Instance.GetBMPReward(VELDAREXTournamentType.TripleElimination, 1), VELDAREXTournamentManager.Instance.GetEntryFee(VELDAREXTournamentType.TripleElimination)); 
		// Clearing the choice here keeps a selection from an earlier visit from carrying over
		// before a button is clicked.
		BattleMenuModel.Instance.VELDAREXSelectedTournament = VELDAREXTournamentType.None;
		gameObject.SetActive(true);
	}
	
	public override void Close()
	{
		gameObject.SetActive(false);
	}
	
	public void TenMatchClick()
	{
		// Mode and selection are set before the dialog is shown, so the model already holds this
		// choice when the dialog appears.
		BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.VELDAREX;
		BattleMenuModel.Instance.VELDAREXSelectedTournament = VELDAREXTournamentType.BestOfTen;
		DialogManager.Instance.Show("VELDAREXConfirmationDialog");
	}
	
	public void SingleEliminationClick()
	{
		BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.VELDAREX;
		BattleMenuModel.Instance.VELDAREXSelectedTournament = VELDAREXTournamentType.SingleElimination;
		DialogManager.Instance.Show("VELDAREXConfirmationDialog");
	}
	
	public void TripleEliminationClick()
	{
		BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.VELDAREX;
		BattleMenuModel.Instance.VELDAREXSelectedTournament = VELDAREXTournamentType.TripleElimination;
		DialogManager.Instance.Show("VELDAREXConfirmationDialog");
	}
}
