/*
 * Runs single toy battles and bracketed tournaments as a sequence of UI screens. BeginMatch and
 * BeginTournament pick which item group to show, and each then reaches ShowVS, directly or via the
 * bracket. After a VS screen and a camera zoom, the battle runs round by round. Each reported
 * finish scores points for one side, and NextRound pushes the running totals onto a round stack.
 * The first side whose total reaches 3 ends the match. The match then either advances the bracket,
 * replays a tournament draw, or fills the final scoreboard, and _newScores is kept for
 * ResultsShown to pass back to the parent dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleLeagueToyBattler : MonoBehaviour
{
	[SerializeField]
	private GameObject _vs;

	[SerializeField]
	private ProfileDisplay _leftVs;
	
	[SerializeField]
	private ProfileDisplay _rightVs;

	[SerializeField]
	private GameObject _battle;
	
	[SerializeField]
	private GameObject _battleDimmer;

	[SerializeField]
	private GameObject _battleMenu;
	
	[SerializeField]
	private ProfileDisplay _matchResults;

	[SerializeField]
	private GameObject _matchResultsDraw;

	[SerializeField]
	private BattleLeagueTournament _tournament;
	
	[SerializeField]
	private BattleLeagueScoreboard _finalScores;

	[SerializeField]
	private Text _battleRound;

	[SerializeField]
	private GameObject _roundEffects;

	[SerializeField]
	private GameObject _nextRoundButton;

	/// <summary>
	/// One round's outcome: the finish name of each side, with null stored as empty, and each
	/// side's cumulative wins after that round, not the points scored in that round alone.
	/// </summary>
	private class Round
	{
		public Round(string leftFinish, int leftWins, string rightFinish, int rightWins)
		{
			LeftFinish = leftFinish == null ? string.Empty : leftFinish;
			LeftWins = leftWins;
			RightFinish = rightFinish == null ? string.Empty : rightFinish;
			RightWins = rightWins;
		}

		public string LeftFinish { get; private set; }
		public int LeftWins { get; private set; }
		public string RightFinish { get; private set; }
		public int RightWins { get; private set; }
	}

	[SerializeField]
	private GameObject _previousRoundButton;

	[SerializeField]
	private BattleLeagueToyBattlePanel _leftBattle;
	
	[SerializeField]
	private BattleLeagueToyBattlePanel _rightBattle;

	[SerializeField]
	private GameObject _battleControls;

	/// <summary>
	/// Round history, newest on top. Its count gives the round number shown, UpdateWins restores
	/// the win displays from the top entry, and PreviousRound pops it to undo a round.
	/// </summary>
	private Stack<Round> _rounds = new Stack<Round>();
    [SerializeField]
    private GameObject _battleRoundDisplay;

	[SerializeField]
	private Text _battleRoundDisplayText;

	[SerializeField]
	private GameObject[] _tournamentItems = new GameObject[0];

	[SerializeField]
	private GameObject[] _singleMatchItems = new GameObject[0];

	private bool _isTournament;
	private ProfileInfo[] _players;
	private ProfileInfo _leftPlayer;
	private ProfileInfo _rightPlayer;
	
	private bool _matchOver;
	/// <summary>
	/// Points per player user name from the last finished match or tournament, reset to null
	/// whenever a new one begins.
	/// </summary>
	private Dictionary<string, int> _newScores;
	private string _leftFinish;
	private string _rightFinish;

	/// <summary>
	/// Set once the battle theme is playing, so later countdowns in the same session don't restart
	/// the music; OnDisable switches back to the general theme.
	/// </summary>
	private bool _battleMusic;

	public void BeginMatch(ProfileInfo left, ProfileInfo right)
	{
		// Clears the previous results so an abandoned match doesn't hand stale scores to
		// ResultsShown.
		_newScores = null;

		foreach (var item in _tournamentItems)
		{
			item.SetActive(false);
		}

		foreach (var item in _singleMatchItems)
		{
			item.SetActive(true);
		}

		_vs.SetActive(false);
		_battle.SetActive(false);
		
		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);
		_tournament.gameObject.SetActive(false);
		_finalScores.gameObject.SetActive(false);

		_isTournament = false;
		_players = new ProfileInfo[0];

		_leftPlayer = left;
		_rightPlayer = right;
		
		ShowVS();
	}
	
	public void BeginTournament(ProfileInfo[] players)
	{
		_newScores = null;

		foreach (var item in _tournamentItems)
		{
			item.SetActive(true);
		}

		foreach (var item in _singleMatchItems)
		{
			item.SetActive(false);
		}
		
		_isTournament = true;
		_players = players;
		_tournament.SetPlayers(players);

		_vs.SetActive(false);
		_battle.SetActive(false);
		
		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);
		_tournament.gameObject.SetActive(false);
		_finalScores.gameObject.SetActive(false);
		
		StartCoroutine(DelayedTournamentStart());
	}

	/// <summary>
	/// Replays the current pairing from zero with the same players already loaded. It is used after
	/// a tournament draw, because a bracket match needs a winner.
	/// </summary>
	public void RestartMatch()
	{
		_battle.SetActive(true);
		_matchOver = false;
		_leftBattle.SetScore(0, false);
		_rightBattle.SetScore(0, false);
		_leftBattle.SetWins(0, false);
		_rightBattle.SetWins(0, false);
		_rounds.Clear();
		_battleMenu.SetActive(false);
		StartNewRound();
		UpdateNextPrevious();
	}
	
	public void CancelTournament()
	{
		_battleMenu.SetActive(false);

		if (BattleLeagueDialog.CurrentLeagueIsStandard())
        {
            GetComponentInParent<BattleLeagueDialog>().LoadArena(true, null);
        }
        else
        {
            GetComponentInParent<BattleLeagueDialog>().SetState(BattleLeagueDialog.State.SelectLeaguelessToyGame);
        }
	}

	public void CancelMatch()
	{
		_battleMenu.SetActive(false);
		
		if (BattleLeagueDialog.CurrentLeagueIsStandard())
        {
            GetComponentInParent<BattleLeagueDialog>().LoadArena(true, null);
        }
        else
        {
            GetComponentInParent<BattleLeagueDialog>().SetState(BattleLeagueDialog.State.SelectLeaguelessToyGame);
        }
	}

	public void ResultsShown()
	{
		if (BattleLeagueDialog.CurrentLeagueIsStandard())
        {
            GetComponentInParent<BattleLeagueDialog>().LoadArena(true, _newScores);
        }
        else
        {
            GetComponentInParent<BattleLeagueDialog>().SetState(BattleLeagueDialog.State.SelectLeaguelessToyGame);
        }
	}

	private IEnumerator DelayedTournamentStart()
	{
		yield return new WaitForSeconds(0.75f);
		// Passing no winner asks the bracket to show its first pairing; the nested coroutine runs
		// to completion before anything below it.
		yield return AdvanceTournamentRoutine(null);
	}

	private IEnumerator AdvanceTournamentRoutine(ProfileInfo winner)
	{
		_vs.SetActive(false);
		_battle.SetActive(false);
		
		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);
		_tournament.gameObject.SetActive(true);
		_finalScores.gameObject.SetActive(false);

		AudioManager.Instance.PlayCue("Audio/Cues/BL_Bracket_Spawn");	
		
		_tournament.gameObject.SetActive(true);
		yield return _tournament.AdvanceTournament(winner);

		_tournament.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.25f);
		
		if (_tournament.IsDone)
		{
			_finalScores.gameObject.SetActive(true);
			var results = new BattleLeagueScoreboard.CustomResult[_tournament.PlayerPlacement.Count];

			for (int i = 0; i < results.Length; i++)
			{
				// Positions past fourth keep finish -1 and an eighth of the pool.
				int finish = -1;
				// The pool grows by 200 per player. With 8 players it is 1600: first gets 1600,
				// second 800, third and fourth 400 each, and the rest 200 each.
				int totalPointsAvailable = _tournament.PlayerPlacement.Count * 200;
				int points = totalPointsAvailable / 8;

				switch (i)
				{
				case 0:
					points = totalPointsAvailable;
					finish = 1;
					break;
				case 1:
					points = totalPointsAvailable / 2;
					finish = 2;
					break;
				case 2:
				case 3:
					points = totalPointsAvailable / 4;
					finish = 3;
					break;
				}

				results[i] = new BattleLeagueScoreboard.CustomResult(_tournament.PlayerPlacement[i], points, finish);
			}

			BuildNewScores(results);

			bool physicalPlayPressTourney = !BattleLeagueDialog.CurrentLeagueIsStandard();
			_finalScores.LoadResults(results, physicalPlayPressTourney);
			AnalyticsManager.Instance.RecordLeagueToyTournament(BattleLeagueDialog.CurrentLeagueSlotId, _tournament.PlayerPlacement.Count);
		}
		else
		{
			// The bracket isn't finished, so its next pairing becomes the players for the
			// following VS screen.
			_leftPlayer = _tournament.CurrentPlayer1;
			_rightPlayer = _tournament.CurrentPlayer2;
			ShowVS();
		}
	}

	public void ShowVS()
	{
		AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_VS", 0, false);
		_leftVs.SetProfile(_leftPlayer);
		_rightVs.SetProfile(_rightPlayer);
		_vs.SetActive(false);
		_battle.SetActive(false);
		
		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);
		_tournament.gameObject.SetActive(false);
		_finalScores.gameObject.SetActive(false);

		StartCoroutine(BattleCountdownRoutine());
	}

	private IEnumerator BattleCountdownRoutine()
	{
		// The VS screen shows for 2.5 seconds, then the camera zooms in during a 1.5 second pause
		// before the battle starts.
		_vs.SetActive(true);
		yield return new WaitForSeconds(2.5f);
        _vs.SetActive(false);

		ZoomCameraIn();

		// Only the first countdown while enabled stops the current music and starts the battle
		// theme; later matches keep it playing.
		if (!_battleMusic)
		{
			MusicManager.Instance.Stop();
		}

		yield return new WaitForSeconds(1.5f);

		if (!_battleMusic)
		{
			MusicManager.Instance.Play("Theme_RC");
			_battleMusic = true;
		}

		BeginBattle();
	}

	private void OnDisable()
	{
		// Restores the general theme only if this component switched it.
		if (_battleMusic)
		{
			MusicManager.Instance.Play("Theme_General");
			_battleMusic = false;
		}
	}

	private void ZoomCameraIn()
	{
		var cam = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
		// The camera is nudged closer over 0.5 seconds; ZoomCameraOut applies the matching wider
		// parameters when a match ends.
		cam.ModifyParams(new Vector3(0.02f, 9, 2.5f), 0.5f, 0);
	}

	private void ZoomCameraOut()
	{
		var cam = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
		cam.ModifyParams(new Vector3(-0.02f, 30f, 30f), 0.5f, 0);
	}

	public void StartNewRound(bool roundChange = true)
	{
		StartCoroutine(StartNewRoundRoutine(roundChange));
	}

    /// <summary>
    /// Shows the round banner with the number _rounds.Count + 1. For example, after two recorded
    /// rounds it reads round 3. Controls are hidden while the banner is up, and after 2.25 seconds
    /// both scores are reset to 0.
    /// </summary>
    public IEnumerator StartNewRoundRoutine(bool roundChange = true)
    {		
		var roundText = Translator.Instance.Token("battle_round") + " " + (_rounds.Count + 1);
		// For the first round (roundChange false) the label is set at once, because there are no
		// wins to update.
		if (!roundChange) 
		{
			_battleRound.text = roundText;
		}

		AudioManager.Instance.PlayCue("Audio/Cues/RoundPrompt", 250, false);
		_battleControls.SetActive(false);
		_battleRoundDisplayText.text = roundText;
		_battleRoundDisplay.SetActive(true);
		
		yield return new WaitForSeconds(1f);
		
		if (roundChange)
		{
			AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_RoundWin", 0, false);
			// Win displays are taken from the newest recorded round only now, partway through the
			// banner, so the new totals appear with the round-win cue.
			UpdateWins();
			_battleRound.text = roundText;
			// Turning the label off and on again reruns whatever the object does when it is
			// enabled.
			_battleRound.gameObject.SetActive(false);
			_battleRound.gameObject.SetActive(true);
		}

		yield return new WaitForSeconds(1.25f);
		_leftBattle.SetScore(0, false);
		_rightBattle.SetScore(0, false);
		UpdateNextPrevious();

		AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_PlayerSpawn", 0, false);
		_battleRoundDisplay.SetActive(false);

		_battleControls.SetActive(true);
	}

	public void BeginBattle()
	{
		_roundEffects.SetActive(false);
		_matchOver = false;
		// A new pairing starts with empty history; each panel is loaded with its player before the
		// first round is shown.
		_rounds.Clear();
		_leftBattle.Load(_leftPlayer);
		_rightBattle.Load(_rightPlayer);
		_vs.SetActive(false);
		_battle.SetActive(true);
		
		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);
		_tournament.gameObject.SetActive(false);
		_finalScores.gameObject.SetActive(false);

		StartNewRound(false);
		UpdateNextPrevious();
	}

	/// <summary>
	/// Burst scores 2, RingOut and Survivor score 1, and any other finish name, including null,
	/// scores 0.
	/// </summary>
	private int GetScoreForFinish(string finish)
    {
        int score;
        
        switch (finish)
        {
            case "Burst":
                score = 2;
                break;

            case "RingOut":
            case "Survivor":
                score = 1;
                break;

            default:
                score = 0;
                break;
        }

        return score;
    }

	public void LeftWin(string finish)
	{
		if (_matchOver) return;
		
		// Only the scoring side's finish is kept, so the Round pushed in NextRound records one
		// finish for this round.
		_rightFinish = null; // Clear the other player for the summary
		_leftFinish = finish;

		var score = GetScoreForFinish(finish);
		_leftBattle.SetScore(score, true);
		CancelFinish();
		UpdateNextPrevious();
		NextRound();
	}
	
	public void RightWin(string finish)
	{
		if (_matchOver) return;
		
		_rightFinish = finish;
		_leftFinish = null; // Clear the other player for the summary

		var score = GetScoreForFinish(finish);
		_rightBattle.SetScore(score, true);
		UpdateNextPrevious();
		CancelFinish();
		NextRound();
	}

	/// <summary>
	/// A side's total is its wins so far plus this round's score, because the wins shown aren't
	/// updated until the next banner. For example, 2 wins plus a Burst (2) gives 4, which ends the
	/// match. Equal totals at or above 3 count as a draw.
	/// </summary>
	private bool CheckForWinner()
	{
		var left = _leftBattle.Wins + _leftBattle.Score;
		var right = _rightBattle.Wins + _rightBattle.Score;

		if (left >= 3 || right >= 3)
        {            
            if (left == right)
            {
                DeclareWinner(null);
            }
            else if (left > right)
            {
                DeclareWinner(_leftPlayer);
            }
            else
            {
                DeclareWinner(_rightPlayer);
            }

            // Counts the finish types across all recorded rounds, both sides, for the analytics
            // record; empty finishes match no case.
            int survivors = 0, ringOuts = 0, bursts = 0;
			foreach (var round in _rounds)
			{
				switch (round.LeftFinish)
				{
				    case "Survivor":
				        survivors += 1;
				        break;
				    case "RingOut":
				        ringOuts += 1;
				        break;
				    case "Burst":
				        bursts += 1;
				        break;
				}

                switch (round.RightFinish)
				{
				    case "Survivor":
				        survivors += 1;
				        break;
				    case "RingOut":
				        ringOuts += 1;
				        break;
				    case "Burst":
				        bursts += 1;
				        break;
				}
			}

			AnalyticsManager.Instance.RecordLeagueToyHeadToHead(BattleLeagueDialog.CurrentLeagueSlotId, _isTournament, _rounds.Count, survivors, ringOuts, bursts);
			
            return true;
        }
        return false;
	}

	private void DeclareWinner(ProfileInfo profile)
	{
		// Set before the routine starts, so finish reports and finish selection are ignored from
		// this point on.
		_matchOver = true;
		StartCoroutine(DeclareWinnerRoutine(profile));
	}

	private void UpdateWins()
	{
		var round = _rounds.Count == 0 ? null : _rounds.Peek();
		_leftBattle.SetWins(round == null ? 0 : round.LeftWins, false);
		_rightBattle.SetWins(round == null ? 0 : round.RightWins, false);
	}

	private IEnumerator DeclareWinnerRoutine(ProfileInfo profile)
	{
		AudioManager.Instance.PlayCue("Audio/Cues/RoundPrompt", 250, false);

		_battleControls.SetActive(false);
		_battleRoundDisplayText.text = Translator.Instance.Token("battle_league_match_complete");
		_battleRoundDisplay.SetActive(true);

		yield return new WaitForSeconds(1f);
		// Shows the final totals from the round that ended the match before the result screen
		// appears.
		UpdateWins();

		AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_RoundWin", 0, false);

		yield return new WaitForSeconds(1.25f);

		_battleRoundDisplay.SetActive(false);
		_battle.SetActive(false);

		AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_MatchWinner", 0, false);

		if (profile != null)
		{
			_matchResults.gameObject.SetActive(true);
			_matchResults.SetProfile(profile);
		}
		else
		{
			_matchResultsDraw.SetActive(true);
		}

		yield return new WaitForSeconds(2.0f);

		_matchResults.gameObject.SetActive(false);
		_matchResultsDraw.SetActive(false);

		yield return new WaitForSeconds(1.0f);

		if (_isTournament)
		{
			// A bracket match can't end level, so a draw is replayed rather than advanced.
			if (profile == null) // Match Draw
			{
				RestartMatch();
			}
			else
			{
				ZoomCameraOut();
				yield return AdvanceTournamentRoutine(profile);
			}
		}
		else
		{
			ZoomCameraOut();

			_matchResultsDraw.SetActive(false);
			_matchResults.gameObject.SetActive(false);

			_finalScores.gameObject.SetActive(true);

			BattleLeagueScoreboard.CustomResult[] results = null;

			if (profile != null)
			{
				// Players are compared by reference to find the loser. The winner gets 300 and
				// first place and the loser 60 and second; a draw gives each 150 and first place.
				var loser = profile == _leftPlayer ? _rightPlayer : _leftPlayer;
				results = new BattleLeagueScoreboard.CustomResult[] { new BattleLeagueScoreboard.CustomResult(profile, 300, 1), new BattleLeagueScoreboard.CustomResult(loser, 60, 2) };
			}
			else
			{
				results = new BattleLeagueScoreboard.CustomResult[] { new BattleLeagueScoreboard.CustomResult(_leftPlayer, 150, 1), new BattleLeagueScoreboard.CustomResult(_rightPlayer, 150, 1) };
			}

			BuildNewScores(results);

			bool physicalPlayPressTourney = !BattleLeagueDialog.CurrentLeagueIsStandard();
			_finalScores.LoadResults(results, physicalPlayPressTourney);
		}
	}

	/// <summary>
	/// Keys are the players' user names, so a repeated name keeps the later score. Zero scores are
	/// left out.
	/// </summary>
	private void BuildNewScores(BattleLeagueScoreboard.CustomResult[] results)
	{
		_newScores = new Dictionary<string, int>();

		foreach (var result in results)
		{
			if (result.Score != 0)
			{
				_newScores[result.Player.BuildUserName()] = result.Score;
			}
		}
	}

    /// <summary>
    /// Puts the left panel into finish selection. SetAsLastSibling draws it above its sibling, and
    /// the right panel shrinks to 75% over 0.25 seconds; CancelFinish undoes this.
    /// </summary>
    public void LeftSelectFinsh()
	{
		if (_matchOver) return;
		
		_battleDimmer.SetActive(true);
		_leftBattle.SetMode(true);
		_leftBattle.transform.SetAsLastSibling();
		_rightBattle.gameObject.AnimateScaleTo(new Vector3(0.75f, 0.75f, 0.75f), 0.25f);
	}

	public void RightSelectFinish()
	{
		if (_matchOver) return;
		
		_battleDimmer.SetActive(true);		
		_rightBattle.SetMode(true);
		_rightBattle.transform.SetAsLastSibling();
		_leftBattle.gameObject.AnimateScaleTo(new Vector3(0.75f, 0.75f, 0.75f), 0.25f);
	}

	public void CancelFinish()
	{
		_battleDimmer.SetActive(false);

		// Only the left panel is restored if both report selecting, since the check stops at the
		// first match.
		if (_leftBattle.IsSelectingFinish)
		{
			_leftBattle.SetMode(false);
			_leftBattle.transform.SetAsFirstSibling();
			_rightBattle.gameObject.AnimateScaleTo(new Vector3(1f, 1f, 1f), 0.25f);		
		}
		else if (_rightBattle.IsSelectingFinish)
		{
			_rightBattle.SetMode(false);
			_rightBattle.transform.SetAsFirstSibling();
			_leftBattle.gameObject.AnimateScaleTo(new Vector3(1f, 1f, 1f), 0.25f);
		}
	}

	public void ShowBattleMenu()
	{
		_battleMenu.gameObject.SetActive(true);
	}

	public void HideBattleMenu()
	{
		_battleMenu.gameObject.SetActive(false);
	}

	private void UpdateNextPrevious()
	{
		// Previous is offered only when a round has been recorded; next only once either side has
		// scored this round.
		_previousRoundButton.SetActive(_rounds.Count > 0);
		_nextRoundButton.SetActive(_leftBattle.Score > 0 || _rightBattle.Score > 0);
	}

	public void PreviousRound()
	{
		CancelFinish();
		// Dropping the newest round makes the one before it the top, so the following banner shows
		// its totals and round number.
		_rounds.Pop();
		StartNewRound();
	}

	public void NextRound()
	{
		CancelFinish();
		// Stores each side's wins plus this round's score as the new totals; CheckForWinner then
		// reads those same sums from the panels.
		_rounds.Push(new Round(_leftFinish, _leftBattle.Wins + _leftBattle.Score, _rightFinish, _rightBattle.Wins + _rightBattle.Score));
		
		if (!CheckForWinner())
		{
			StartNewRound();
		}
	}
}
