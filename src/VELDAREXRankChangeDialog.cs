/*
 * Shows the player's tournament rank change. Enter compares the live rank with the last saved one,
 * saves the live rank at once, and fills the old and new rank texts. The first Update starts a
 * coroutine that waits 1.5 seconds and fires the animator's MoveUp or MoveDown trigger.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class VELDAREXRankChangeDialog : DialogController
{
	public OverlayPanelController2 Overlay = null;
	public Animator RankAnimator = null;
	public Text OldRankText = null;
	public Text NewRankText = null;
	public Text CompetitorCountText = null;

	bool movedUp = false;
	bool rankChangeBegin = false;

	public override void Enter()
	{
		base.Enter ();

		int currRank = VELDAREXTournamentManager.Instance.ActiveTournament.PlayerData.CurrentRank;
		int prevRank = PlayerSaveDataManager.Instance.VELDAREXRank;

		PlayerSaveDataManager.Instance.VELDAREXRank = currRank;
		PlayerSaveDataManager.Instance.SavePlayerData (false);

		// Only a lower number than before sets movedUp; a higher number, or equal non-negative
		// ranks, play MoveDown.
		if(currRank > prevRank)
		{
		}
		else if(currRank < prevRank)
		{
			movedUp = true;
		}
		else if(prevRank < 0)
		{
			// New tournament
			DialogManager.Instance.Hide ("VELDAREXRankChangeDialog");
			return;
		}

		Overlay.Open ();
		NewRankText.text = currRank.ToString ();
		OldRankText.text = prevRank.ToString ();
		// The count adds one to the opponent list for the player, so 49 opponents show as the
		// translated "of" followed by 50.
		CompetitorCountText.text = Translator.Instance.Token("common_of") + " " + (VELDAREXTournamentManager.Instance.ActiveTournament.OpponentList.Count + 1).ToString();

		AudioManager.Instance.PlayCue ("Audio/Cues/PlayerLevelUp_Minor", 200);

		Entered ();
	}

	public override void Exit(bool terminate)
	{
		base.Exit (terminate);

		Exited ();
	}

	public void Update()
	{
		if (rankChangeBegin == false) 
		{
			StartCoroutine (DoRankChange());
			rankChangeBegin = true;
		}
	}

	public void OnClick()
	{
		DialogManager.Instance.Hide ("VELDAREXRankChangeOverlay");
	}

	private IEnumerator DoRankChange()
	{
		yield return new WaitForSeconds (1.5f);

		if (movedUp == true) 
		{
			RankAnimator.SetTrigger ("MoveUp");
		} 
		else 
		{
			RankAnimator.SetTrigger ("MoveDown");
		}
	}
}
