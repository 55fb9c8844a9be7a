/*
 * Fills the ten-match tournament panel. It refreshes the active tournament's leaderboard, copies
 * wins, losses and rank into the inherited fields, writes the counts as plain numbers, and then
 * calls the base Init. The ticker line joins the rank, win and loss strings.
 */
using UnityEngine;
using UnityEngine.UI;

public class TenMatchPanel : VELDAREXTournamentPanel
{
    public Text WinCountText;
    public Text LossCountText;
    public TimerDisplay Timer;
    
    public override void Init()
    {
        //<GALNOZO_STATIC_TEXT s_id="veldarex_ten_match"> Ten Match
        SubheadlineText.text = Translator.Instance.Token("veldarex_ten_match");

        mTournamentType = VELDAREXTournamentType.BestOfTen;


        VELDAREXTournamentData activeData = VELDAREXTournamentManager.Instance.ActiveTournament;

        Timer.Init(activeData.EndTime);

        // Synced before the counts are read, so the labels and inherited fields show the refreshed
        // values.
        activeData.SyncLeaderboard();
        mWinCount = activeData.PlayerData.Wins;
        mLossCount = activeData.PlayerData.Losses;
        WinCountText.text = mWinCount.ToString();
        LossCountText.text = mLossCount.ToString();
        mRank = activeData.PlayerData.CurrentRank;

        mActive = true;

        base.Init();
    }

    public override string TickerBodyText
    {
        get
        {
            return Translator.Instance.Token("veldarex_current_rank") + ": " + RankString + ", " + WinCountString + " | " + LossCountString;
        }
    }
}
