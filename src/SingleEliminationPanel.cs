/*
 * Fills the single-elimination tournament panel from the active tournament's player data. Init
 * hides both the win-count and eliminated text/icon pairs, refreshes the leaderboard, and copies
 * wins and rank into the inherited fields. It then shows the pair that matches the player's
 * eliminated state and hands over to the base panel. TickerBodyText builds the line that the
 * shared ticker can show.
 */
using UnityEngine;
using UnityEngine.UI;
using System;



public class SingleEliminationPanel : VELDAREXTournamentPanel
{
    public Text WinCountText;
    public Text EliminatedText;
    public GameObject ActiveIcon;
    public GameObject EliminatedIcon;
    public TimerDisplay Timer;

    
    public override void Init()
    {
        //<GALNOZO_STATIC_TEXT s_id="veldarex_single_elimination"> Single Elim
        SubheadlineText.text = Translator.Instance.Token("veldarex_single_elimination").ToUpper();

        mTournamentType = VELDAREXTournamentType.SingleElimination;
        mActive = true;

        // Both pairs start hidden so that exactly one is turned on below, whatever state a reused
        // panel was left in.
        WinCountText.gameObject.SetActive(false);
        EliminatedText.gameObject.SetActive(false);

        ActiveIcon.SetActive(false);
        EliminatedIcon.SetActive(false);
        

            VELDAREXTournamentData activeData = VELDAREXTournamentManager.Instance.ActiveTournament;

        Timer.Init(activeData.EndTime);

        // Refreshed before Wins and CurrentRank are read, so the copied values come from the
        // synced data.
        activeData.SyncLeaderboard();
        mWinCount = activeData.PlayerData.Wins;
        mRank = activeData.PlayerData.CurrentRank;
        mActive = true;

        if (!activeData.PlayerData.Eliminated)
        {
            WinCountText.text = "-" + WinCountString + "-";
            
            WinCountText.gameObject.SetActive(true);
            ActiveIcon.SetActive(true);
            
        }
        else
        {
            EliminatedText.gameObject.SetActive(true);
            EliminatedIcon.SetActive(true);
        }
        


        // Called last, after the counters and mActive are set.
        base.Init();
    }

    public override string TickerBodyText
    {
        get
        {
            if (mEliminated)
            {
                return Translator.Instance.Token("veldarex_current_rank") + ": " + RankString + " | " + WinCountString;
            }

            else
            {
                return Translator.Instance.Token("veldarex_current_rank") + ": " + RankString;
            }

        }
    }
}
