/*
 * Shows the result of a tournament match and then the updated score. Enter sets the victory or
 * defeat headline and hides every panel. It then either shows a time-ran-out notice or computes
 * the match's points and opens the win or loss details. The continue button appears only once one
 * of these calls OnBuildoutComplete. The first continue press swaps in a score tally and the
 * second returns to the battle menu; when tournament time is over, a single press returns.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class VELDAREXMatchResultDialog : DialogController
{
	public GameObject VictoryHeadlineBackground = null;
	public GameObject DefeatHeadlineBackground = null;
	public GameObject ContinueButton = null;
	public Text HeadlineText = null;
	public GameObject HeadlineContainer = null;
	public VELDAREXMatchVictoryDetails VictoryDetails = null;
	public VELDAREXMatchLossDetails LossDetails = null;
	public GameObject TimeRanOut = null;
	public GameObject ScoreTally = null;
	public Text ScoreText = null;
	public Text PointsText = null;


	/// <summary>
	/// Total points for this match, kept from Enter for the tally screen.
	/// </summary>
	private int pointsScored = 0;
	private bool scoreTallied = false;

	public override void Enter()
	{
		base.Enter ();

		ResultInfo result = MatchResultModel.Instance.Result;

		HeadlineText.text = Translator.Instance.Token (result.headlineID);

		// Only this exact headline id counts as a defeat; any other id shows the victory
		// background.
		if (result.headlineID == "battle_results_defeat_headline") 
		{
			DefeatHeadlineBackground.SetActive (true);
			VictoryHeadlineBackground.SetActive (false);
		} 
		else 
		{
			DefeatHeadlineBackground.SetActive (false);
			VictoryHeadlineBackground.SetActive (true);
		}

		TimeRanOut.SetActive (false);
		ContinueButton.SetActive (false);
		VictoryDetails.Close ();
		LossDetails.Close ();
		ScoreTally.SetActive (false);

		// With time over, no points are computed and nothing is recorded for achievements; the
		// notice itself releases the continue button after one second.
		if (VELDAREXTournamentManager.Instance.TimeComplete) 
		{
			StartCoroutine (DoTimeRanOut ());
			Entered ();
			return;
		}
			
		bool won = (bool)(MatchManager.Instance.GetMatchWinner () == 1);
		int basePoints = VELDAREXTournamentManager.Instance.GetBattlePointsBase (MatchManager.Instance.GetVELDAREXOpponentDifficulty (), won);
		pointsScored = VELDAREXTournamentManager.Instance.GetBattlePoints (MatchManager.Instance.GetVELDAREXOpponentDifficulty (), won, MatchManager.Instance.GetBurst ());
		// The bonus is whatever GetBattlePoints adds above the base; for example, 350 total over a
		// 250 base gives 100.
		int bonusPoints = pointsScored - basePoints;
		AchievementManager.Instance.CompleteMatch (BladeManager.Instance.GetLocalBlade (), BladeManager.Instance.GetRemoteBlade (), (bool)(MatchManager.Instance.GetMatchWinner() == 1));

		VELDAREXTournamentData data = VELDAREXTournamentManager.Instance.ActiveTournament;

		if (won) 
		{
			VictoryDetails.Init (basePoints, bonusPoints, data);
			VictoryDetails.OnComplete += OnBuildoutComplete;
			VictoryDetails.Open ();
		} 
		else 
		{
			LossDetails.Init ();
			LossDetails.OnComplete += OnBuildoutComplete;
			LossDetails.Open ();
		}

		Entered ();
	}

	public override void Exit(bool terminate)
	{
		base.Exit (terminate);

		// Both handlers are removed because Enter subscribes to only one of them; removing a
		// handler that was never added has no effect.
		VictoryDetails.OnComplete -= OnBuildoutComplete;
		LossDetails.OnComplete -= OnBuildoutComplete;

		Exited ();
	}

	public void OnContineClick()
	{
		if (VELDAREXTournamentManager.Instance.TimeComplete) 
		{
			GameStateManager.Instance.GetCurrentState ().NextState (BaseState.StateType.BATTLE_MENU, 1);
		}
		else
		{
			if (scoreTallied == false) 
			{
				ShowScoreTally ();
			} 
			else 
			{
				GameStateManager.Instance.GetCurrentState ().NextState (BaseState.StateType.BATTLE_MENU, 7);
			}
		}
	}

	private void ShowScoreTally()
	{
		scoreTallied = true;

		HeadlineContainer.SetActive (false);

		VictoryDetails.Close ();
		LossDetails.Close ();

		MatchResults scene = BattleResultsState.GetScene ();
		scene.SwitchToVELDAREXScoreTallyMode ();

		HeadlineText.text = Translator.Instance.Token ("veldarex_new_score");

		HeadlineContainer.SetActive (true);

		PointsText.text = "+" + pointsScored.ToString ("#,##0");

		// The tally starts at the stored points minus this match's score and ends at the stored
		// points: with 5,300 stored and 300 scored it shows 4,900, then 5,300.
		int currPoints = VELDAREXTournamentManager.Instance.ActiveTournament.PlayerData.Points - pointsScored;
		int newPoints = currPoints + pointsScored;

		ScoreText.text = currPoints.ToString ("#,##0");

		ScoreTally.SetActive (true);

		StartCoroutine (TallyScore (newPoints));
	}

	private IEnumerator TallyScore(int newScore)
	{
		// After a one-second pause the displayed score jumps to the new total, with a sound and a
		// scale pop from 0.3 to full size over half a second.
		yield return new WaitForSeconds (1.0f);

		AudioManager.Instance.PlayCue ("Audio/Cues/GameSummary_XP", 0);

		ScoreText.text = newScore.ToString ("#,##0");
		ScoreText.gameObject.AnimateScaleTo (new Vector3 (1.0f, 1.0f, 1.0f), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector3 (0.3f, 0.3f, 1.0f), 0.0f);
	}

	private void OnBuildoutComplete()
	{
		ContinueButton.SetActive (true);
	}

	private IEnumerator DoTimeRanOut()
	{
		TimeRanOut.SetActive (true);
		yield return new WaitForSeconds (1.0f);

		OnBuildoutComplete ();
	}

	private List<int> GetDummyBattleHistory()
	{
		int numResults = Random.Range (1, 11);	

		List<int> results = new List<int> ();

		for (int i = 0; i < numResults; ++i) 
		{
			int score = -1;
			float rand = Random.Range (0.0f, 1.0f);
			if (rand < 0.6f) 
			{
				score = 1;
			} 
			else if (rand >= 0.6f && rand < 0.9f) 
			{
				score = -1;
			} 
			else 
			{
				score = 0;
			}

			results.Add (score);
		}

		return results;
	}
}
