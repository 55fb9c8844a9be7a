using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Final results of a tournament: the player's rank among the players, the score, and the coin
/// and Beymaster point rewards for that rank, which are awarded once (the tournament is marked
/// Rewarded). A Beymaster level-up raised by the points opens its dialog; Continue shows when it
/// has closed (OnReturnFromBeymasterLevelUp). Continue completes the tournament and returns to the
/// battle menu.
/// </summary>
public class VELDAREXResultsDialog : DialogController
{
    public Text HeadlineText;
    public Text RankText;
    public Text PlayerCountText;
    public Text ScoreText;
    public Text CoinRewardText;
    public Text BMPRewardText;
    public GameObject ContinueButton;

    private bool waitingForLevelUp;

    public override void Enter()
    {
        base.Enter();

        ContinueButton.SetActive(false);
        waitingForLevelUp = false;

        VELDAREXTournamentData data = VELDAREXTournamentManager.Instance.ActiveTournament;
        if (data == null)
        {
            ContinueButton.SetActive(true);
            Entered();
            return;
        }

        data.SyncLeaderboard();
        int rank = data.PlayerData.CurrentRank;
        int coins = VELDAREXTournamentManager.Instance.GetCoinReward(data.TournamentType, rank);
        int bmp = VELDAREXTournamentManager.Instance.GetBMPReward(data.TournamentType, rank);

        HeadlineText.text = data.ReadableTournamentType.ToUpper();
        RankText.text = rank.ToString();
        PlayerCountText.text = "/" + data.Leaderboard.Count.ToString();
        ScoreText.text = data.PlayerData.Points.ToString("#,##0");
        CoinRewardText.text = "x" + coins.ToString("#,##0");
        BMPRewardText.text = "x" + bmp.ToString("#,##0");

        AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary", 0, false);

        if (data.Rewarded)
        {
            ContinueButton.SetActive(true);
        }
        else
        {
            // Marked before paying so leaving mid-way can never pay twice.
            data.Rewarded = true;
            PlayerSaveDataManager.Instance.ModifyPoints(coins);
            PlayerSaveDataManager.Instance.SaveVELDAREXTournament("VELDAREXTournament", data);
            PlayerSaveDataManager.Instance.SavePlayerData(true);
            StartCoroutine(AwardRewards(bmp));
        }

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        StopAllCoroutines();
        BeymasterManager.Instance.OnBeymasterLevelUp -= OnBeymasterLevelUp;
        Exited();
    }

    /// <summary>
    /// The Beymaster level-up (and any reward unlock after it) has closed.
    /// </summary>
    public void OnReturnFromBeymasterLevelUp()
    {
        waitingForLevelUp = false;
        ContinueButton.SetActive(true);
    }

    public void Continue()
    {
        if (VELDAREXTournamentManager.Instance.ActiveTournament != null)
        {
            VELDAREXTournamentManager.Instance.CompleteTournament();
        }
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_MAIN);
    }

    private IEnumerator AwardRewards(int bmp)
    {
        yield return new WaitForSeconds(1.0f);
        if (playerPanel != null)
        {
            playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
        }

        BeymasterManager.Instance.OnBeymasterLevelUp += OnBeymasterLevelUp;
        BeymasterManager.Instance.AddPoints(bmp);
        BeymasterManager.Instance.OnBeymasterLevelUp -= OnBeymasterLevelUp;
        PlayerSaveDataManager.Instance.SavePlayerData(true);

        yield return new WaitForSeconds(0.5f);
        if (!waitingForLevelUp)
        {
            ContinueButton.SetActive(true);
        }
    }

    private void OnBeymasterLevelUp()
    {
        // Only the first level-up of the award opens the dialog.
        if (waitingForLevelUp)
        {
            return;
        }
        if (DialogManager.Instance.Show("BeymasterLevelUpDialog") != null)
        {
            waitingForLevelUp = true;
        }
    }
}
