/*
 * Shows the end-of-match results. On entry it reports training, burst and match outcomes to the
 * achievement manager, hides the rematch button for tournament, multiplayer and training matches,
 * and opens the results screen. The coin counter first shows the balance before this match's
 * reward, then a coroutine switches it to the saved total after 1.5 seconds. While open, it
 * listens to the shared result model's "change" event to switch between the results and level-up
 * screens. Exit removes that listener and saves player data.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class MatchResultsDialog : DialogController 
{
    public MatchResultsScreen resultsScreen;
    public MatchResultsLevelUpScreen levelUpScreen;
    public GameObject rematchButton;
    MatchResultModel model;

	public override void Enter() 
    {
        base.Enter();
        BattleResultsState battleState = GameStateManager.Instance.GetCurrentState() as BattleResultsState;
        // Training completion is recorded only when the results state says the match came from
        // training, using the training type that is current at that moment.
        if (battleState != null && battleState.FromTraining()) 
        {
            Ability.AbilityType type = TrainingState.CurrentType;
            AchievementManager.Instance.CompleteTraining(type);
        }

        // Rematch is offered only for a local match that is neither a tournament nor training.
        if (MatchManager.Instance.GetCurrentTournament() != null) 
        {
            // rematch not allowed
            rematchButton.SetActive(false);
        }
        else if (MatchManager.Instance.IsMultiplayer()) 
        {
            rematchButton.SetActive(false);
        }
        else if (battleState != null && battleState.FromTraining()) 
        {
            // rematch not allowed
            rematchButton.SetActive(false);
        }
        else 
        {
            rematchButton.SetActive(true);
        }
        
        model = MatchResultModel.Instance;
        // This listener is removed again in Exit.
        model.AddEventListener("change", onModelChange);
        // Both screens are set up before the results screen opens; the level-up screen opens later
        // through onModelChange.
        levelUpScreen.Init();
        resultsScreen.Init();
        resultsScreen.Open(false);

        // Burst Wins
        int numBurstWins = MatchManager.Instance.GetPlayer1BurstWins();
        if (numBurstWins > 0) 
        {
            // Each burst win is reported in its own call, so three burst wins give three
            // BurstOpponent calls.
            for (int i = 0; i < numBurstWins; i++) 
            {            
                AchievementManager.Instance.BurstOpponent(BladeManager.Instance.GetLocalBlade(), BladeManager.Instance.GetRemoteBlade());
            }
        }
        // Only a winner value of 1 counts as a win for CompleteMatch.
        bool playerWon = MatchManager.Instance.GetMatchWinner() == 1;
        AchievementManager.Instance.CompleteMatch(BladeManager.Instance.GetLocalBlade(), BladeManager.Instance.GetRemoteBlade(), playerWon);

        this.playerPanel.StoreButtonEnabled = false;

        Tournament tournament = MatchManager.Instance.GetCurrentTournament();
        // The saved total already includes this match's reward, so the panel starts below it. For
        // example, 500 saved points with 40 earned for the tournament place shows 460, and
        // RewardCoins later shows 500.
        if (tournament != null) 
        {
            int numPoints = PlayerSaveDataManager.Instance.GetNumPoints();
            int earnedPoints = tournament.GetPoints(MatchManager.Instance.GetTournamentPlace());
            this.playerPanel.SetCoins(numPoints - earnedPoints);
        }
        else 
        {
            // Outside tournaments the reward is the model's Coins plus BonusCoins. For example,
            // 500 saved, 30 coins and 10 bonus show 460 first.
            this.playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints() - model.Coins - model.BonusCoins);
        }

        StartCoroutine(RewardCoins());

		Entered();
	}

    private IEnumerator RewardCoins() 
    {
        yield return new WaitForSeconds(1.5f);

        // This reads the saved total again rather than adding the reward, so it ends at whatever
        // the save data holds.
        this.playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
    }

    public void Continue() 
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.CHOOSEBLADE, -3);
    }
    public void Rematch() 
    {
        // Part ids and levels of both blades are read before ClearBlades runs, so the same setups
        // can be rebuilt for the new match.
        SelroTor local = BladeManager.Instance.GetLocalBlade();
        BladePartId localTop = local.Top.GetBladePartId();
        BladePartId localMid = local.Middle.GetBladePartId();
        BladePartId localBottom = local.Bottom.GetBladePartId();
        int localTopLvl = local.Top.Level;
        int localMidLvl = local.Middle.Level;
        int localBottomLvl = local.Bottom.Level;

        SelroTor remote = BladeManager.Instance.GetRemoteBlade();
        BladePartId remoteTop = remote.Top.GetBladePartId();
        BladePartId remoteMid = remote.Middle.GetBladePartId();
        BladePartId remoteBottom = remote.Bottom.GetBladePartId();
        int remoteTopLvl = remote.Top.Level;
        int remoteMidLvl = remote.Middle.Level;        
        int remoteBottomLvl = remote.Bottom.Level;

        BladeManager.Instance.ClearBlades();
        AIBrain.Instance.StopMatch();
        MatchManager.Instance.NewMatch();
        // Blade 0 is rebuilt from the local setup and blade 1 from the remote setup, then play
        // restarts at the battle intro.
        NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(0, localTop, localMid, localBottom, localTopLvl, localMidLvl, localBottomLvl), true);
        NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(1, remoteTop, remoteMid, remoteBottom, remoteTopLvl, remoteMidLvl, remoteBottomLvl), true);

        GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLEINTRO, 0);
    }

    public override void Exit(bool terminate) 
    {
        base.Exit(terminate);

        model.RemoveEventListener("change", onModelChange);
        resultsScreen.Close();

        // Player data is saved each time the dialog exits.
        PlayerSaveDataManager.Instance.SavePlayerData(true);

		Exited();
	}

    void onModelChange() 
    {
        // "results" closes the level-up screen if it is open and tells the results screen it has
        // returned; "levelUp" opens it; any other state is ignored.
        switch (model.State) 
        {
        case "results": 
            {
                if (levelUpScreen.IsOpen) 
                {
                    levelUpScreen.Close();
                    resultsScreen.OnReturnFromLevelUp();
                }
            }
            break;
        case "levelUp":
            {
                levelUpScreen.Open();
            }
            break;
        }
    }
}
