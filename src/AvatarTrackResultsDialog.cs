/*
 * Runs the screens shown after an avatar track: results, optional part level-ups, Beymaster point
 * rewards and an optional gift. Enter registers results-screen listeners and calls Init; the
 * "init" event opens results and schedules a coin refresh. The "levelUp" and "close" events switch
 * between the results and level-up screens. The "complete" event awards Beymaster points, waits
 * for any level-up dialog and then shows the gift dialog. The continue button appears only after
 * the gift dialog closes, and Continue picks the next game state from the previous one.
 */
using System.Collections;
using UnityEngine;

public class AvatarTrackResultsDialog : DialogController
{
	[SerializeField]
	private AvatarTrackResultsScreen resultsScreen;

	[SerializeField]
	private AvatarTrackLevelUpScreen levelUpScreen;

	[SerializeField]
	private GameObject continueButton;

	private const string STATE_RESUTLS = "results";

	private const string STATE_LEVEL_UP = "levelUp";

	private string _state = string.Empty;

	private LevelUpPartObject levelUPPart;

	private bool waitingForBeymasterLevelUp;

	private BeymasterLevelUpDialog beymasterLevelUpDialog;

	private BattleTrackGiftDialog giftDialog;

	/// <summary>
	/// Holds the id of the summary cue started in Enter, which is passed to the level-up screen.
	/// </summary>
	private int summaryCueID = -1;

	public override void Enter()
	{
		base.Enter();
		continueButton.SetActive(value: false);
		resultsScreen.Dispatch.AddEventListener("levelUp", OnPartLevelUp);
		resultsScreen.Dispatch.AddEventListener("complete", OnResultsScreenComplete);
		summaryCueID = AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary");
		resultsScreen.Dispatch.AddEventListener("init", onResultsInit);
		resultsScreen.Init();
		Entered();
	}

	public void Continue()
	{
		// Coming from no previous state leads to blade choice with parameter -3. Coming from
		// battle tracks returns there with the current blade. Any other previous state goes back.
		if (GameStateManager.Instance.PreviousState == BaseState.StateType.NONE)
		{
			GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.CHOOSEBLADE, -3);
			return;
		}
		if (GameStateManager.Instance.PreviousState == BaseState.StateType.BATTLE_TRACKS)
		{
			int currentBlade = PlayerSaveDataManager.Instance.CurrentBlade;
			GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_TRACKS, currentBlade);
		}
		else
		{
			GameStateManager.Instance.GoBack();
		}
	}

	private string State
	{
		get
		{
			return _state;
		}
		set
		{
			switch (value)
			{
			case "results":
				// The previous _state is still readable here because it is only overwritten after
				// the switch, so returning from a level-up resumes the results screen instead of
				// reopening it.
				if (_state == "levelUp")
				{
					resultsScreen.OnReturnFromLevelUp();
				}
				else
				{
					resultsScreen.Open();
				}
				break;
			case "levelUp":
				levelUpScreen.Open(levelUPPart, summaryCueID);
				levelUpScreen.Dispatch.AddEventListener("close", OnLevelUpScreenClose);
				break;
			}
			_state = value;
		}
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		resultsScreen.Dispatch.RemoveEventListener("levelUp", OnPartLevelUp);
		levelUpScreen.Dispatch.RemoveEventListener("close", OnLevelUpScreenClose);
		resultsScreen.Dispatch.RemoveEventListener("complete", OnResultsScreenComplete);
		resultsScreen.Close();
		resultsScreen.Kill();
		levelUpScreen.Close();
		BeymasterManager.Instance.OnBeymasterLevelUp -= OnBeymasterLevelUp;
		Exited();
	}

	private void onResultsInit()
	{
		resultsScreen.Dispatch.RemoveEventListener("init", onResultsInit);
		// Clearing _state makes the following assignment call Open rather than
		// OnReturnFromLevelUp.
		_state = string.Empty;
		State = "results";
		StartCoroutine(RewardCoins(1.5f));
	}

	private void OnPartLevelUp()
	{
		levelUPPart = new LevelUpPartObject(resultsScreen.CurrentBladePart);
		State = "levelUp";
	}

	private void OnLevelUpScreenClose()
	{
		levelUpScreen.Dispatch.RemoveEventListener("close", OnLevelUpScreenClose);
		State = "results";
	}

	private void OnResultsScreenComplete()
	{
		StartCoroutine(RewardBeymasterPoints());
	}

	private IEnumerator RewardCoins(float wait)
	{
		yield return new WaitForSeconds(wait);
		playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
	}

	private IEnumerator RewardBeymasterPoints()
	{
		// Subscribing before AddPoints lets a level-up raised during AddPoints show its dialog and
		// set the wait flag before FinishBeymasterPoints runs.
		BeymasterManager.Instance.OnBeymasterLevelUp += OnBeymasterLevelUp;
		DataManager.BattleResults results = DataManager.Instance.LastSimulation;
		int winReward = BeymasterManager.Instance.GetBattlePointReward(win: true);
		int lossReward = BeymasterManager.Instance.GetBattlePointReward(win: false);
		int winCount = results.wins;
		// Ten battles are assumed. For example, with 7 wins, a win reward of 30 and a loss reward
		// of 10, the total is 7*30 + 3*10 = 240.
		int lossCount = 10 - winCount;
		int num = winReward * results.wins + lossReward * lossCount;
		BeymasterManager.Instance.AddPoints(num);
		yield return new WaitForSeconds(0.5f);
		FinishBeymasterPoints();
	}

	private void OnBeymasterLevelUp()
	{
		beymasterLevelUpDialog = DialogManager.Instance.Show("BeymasterLevelUpDialog") as BeymasterLevelUpDialog;
		if (beymasterLevelUpDialog != null)
		{
			waitingForBeymasterLevelUp = true;
			beymasterLevelUpDialog.OnDialogClosed += OnBeymasterLevelUpClosed;
		}
	}

	private void OnBeymasterLevelUpClosed()
	{
		waitingForBeymasterLevelUp = false;
		if (beymasterLevelUpDialog != null)
		{
			beymasterLevelUpDialog.OnDialogClosed -= OnBeymasterLevelUpClosed;
			beymasterLevelUpDialog = null;
		}
		FinishBeymasterPoints();
	}

	private void FinishBeymasterPoints()
	{
		// While a level-up dialog is open this does nothing, and OnBeymasterLevelUpClosed calls it
		// again once that dialog closes.
		if (!waitingForBeymasterLevelUp)
		{
			ResolveGifting();
		}
	}

	private void ResolveGifting()
	{
		giftDialog = (DialogManager.Instance.Show("BattleTrackGiftDialog") as BattleTrackGiftDialog);
		if (giftDialog != null)
		{
			DataManager.BattleResults init = DataManager.Instance.LastSimulation;
			giftDialog.Init(init);
			giftDialog.OnDialogClosed += OnResolvedGift;
		}
	}

	private void OnResolvedGift()
	{
		if (giftDialog != null)
		{
			giftDialog.OnDialogClosed -= OnResolvedGift;
			// A chosen recipient means the battle's points are given away, and FinishGift reveals
			// the continue button. Without a recipient, the button is shown at once.
			if (giftDialog.Recipient != null)
			{
				StartCoroutine(FinishGift());
			}
			else
			{
				continueButton.SetActive(value: true);
			}
			giftDialog = null;
		}
	}

	private IEnumerator FinishGift()
	{
		DataManager.BattleResults results = DataManager.Instance.LastSimulation;
		// Deducts the simulated battle's points from the player's total and saves. After a delay,
		// the coin display and the gift mark on the results screen are updated.
		PlayerSaveDataManager.Instance.ModifyPoints(-results.points);
		PlayerSaveDataManager.Instance.SavePlayerData();
		yield return new WaitForSeconds(0.75f);
		playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
		resultsScreen.MarkAsGift();
		yield return new WaitForSeconds(0.75f);
		FriendPointsManager.Instance.CheckPendingFriendPoints();
		continueButton.SetActive(value: true);
	}
}
