using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps score of the match in progress: rounds, who won each (1 = the local player's blade, 2 =
/// the remote blade), whether by burst, the round clock, and the tournament or VELDAREX event the
/// match belongs to. A match is best of three: the first to win two rounds wins it.
/// </summary>
public class MatchManager
{
    public const int k_RoundsToWin = 2;
    public const float k_RoundTimeLimit = 90.0f;

    private int mCurrentRound;
    private float mRoundTime;
    private int mRoundWinner;
    private bool mRoundBurst;
    private List<int> mRoundWinners = new List<int>();
    private List<bool> mRoundBursts = new List<bool>();
    private bool mForfeited;
    private int mForfeitWinner;

    private bool mIsMultiplayer;
    private int mLocalPlayerBladeSlot;

    private int mAbilityUsage;
    private int mSpiritUsage;
    private int mSlingShockUsage;

    private Tournament mTournament;
    private int mTournamentRound;
    private int mTournamentRoundsWon;

    private BladeDescription mVELDAREXBlade;
    private VELDAREXTournamentManager.VELDAREXOpponentDifficulty mVELDAREXOpponentDifficulty = VELDAREXTournamentManager.VELDAREXOpponentDifficulty.NA;

    public bool IsVELDAREX { get; set; }

    #region Singleton
    static MatchManager s_Instance;
    public static MatchManager Instance { get { if (s_Instance == null) s_Instance = new MatchManager(); return s_Instance; } }
    #endregion

    public void NewMatch()
    {
        mCurrentRound = 0;
        mRoundTime = 0.0f;
        mRoundWinner = 0;
        mRoundBurst = false;
        mRoundWinners.Clear();
        mRoundBursts.Clear();
        mForfeited = false;
        mForfeitWinner = 0;

        mAbilityUsage = 0;
        mSpiritUsage = 0;
        mSlingShockUsage = 0;
    }

    /// <summary>
    /// Starts the next round (LaunchState's round setup); the first round of a match is 1.
    /// </summary>
    public void NewRound()
    {
        mCurrentRound++;
        mRoundTime = 0.0f;
        mRoundWinner = 0;
        mRoundBurst = false;
    }

    public int GetCurrentRound()
    {
        return mCurrentRound;
    }

    public void UpdateRoundTime(float dTime)
    {
        mRoundTime += dTime;
    }

    public float GetRoundTime()
    {
        return mRoundTime;
    }

    public bool IsRoundTimeUp()
    {
        return mRoundTime >= k_RoundTimeLimit;
    }

    public bool HasRoundResult()
    {
        return mRoundWinner != 0;
    }

    /// <summary>
    /// Records who won the round in progress (1 or 2) and whether by burst. Only the first result
    /// of a round counts.
    /// </summary>
    public void SetRoundResult(int winner, bool burst)
    {
        if (mRoundWinner != 0 || (winner != 1 && winner != 2))
        {
            return;
        }

        mRoundWinner = winner;
        mRoundBurst = burst;
        mRoundWinners.Add(winner);
        mRoundBursts.Add(burst);
    }

    /// <summary>
    /// Winner of the last decided round, 0 while none is decided.
    /// </summary>
    public int GetRoundWinner()
    {
        if (mRoundWinner != 0)
        {
            return mRoundWinner;
        }
        return mRoundWinners.Count > 0 ? mRoundWinners[mRoundWinners.Count - 1] : 0;
    }

    /// <summary>
    /// Whether the last decided round was won by bursting the other blade.
    /// </summary>
    public bool GetBurst()
    {
        return mRoundBursts.Count > 0 && mRoundBursts[mRoundBursts.Count - 1];
    }

    public int GetPlayerWins(int player)
    {
        int wins = 0;
        for (int i = 0; i < mRoundWinners.Count; i++)
        {
            if (mRoundWinners[i] == player)
            {
                wins++;
            }
        }
        return wins;
    }

    public int GetPlayer2Wins()
    {
        return GetPlayerWins(2);
    }

    public int GetPlayer1BurstWins()
    {
        int wins = 0;
        for (int i = 0; i < mRoundWinners.Count; i++)
        {
            if (mRoundWinners[i] == 1 && mRoundBursts[i])
            {
                wins++;
            }
        }
        return wins;
    }

    public bool MatchIsOver()
    {
        return mForfeited || GetPlayerWins(1) >= k_RoundsToWin || GetPlayerWins(2) >= k_RoundsToWin;
    }

    /// <summary>
    /// 1 or 2 once the match is over, 0 before.
    /// </summary>
    public int GetMatchWinner()
    {
        if (mForfeited)
        {
            return mForfeitWinner;
        }
        if (GetPlayerWins(1) >= k_RoundsToWin)
        {
            return 1;
        }
        if (GetPlayerWins(2) >= k_RoundsToWin)
        {
            return 2;
        }
        return 0;
    }

    /// <summary>
    /// The local player gave up: the round in progress and the match go to the other side.
    /// </summary>
    public void PlayerForfeited()
    {
        SetRoundResult(2, false);
        mForfeited = true;
        mForfeitWinner = 2;
    }

    /// <summary>
    /// Adds the match just finished to the history of the local player's blade slot, newest first:
    /// the blade's top level and parts, the remote blade, the result (0 a win, 1 a win by burst, 2 a
    /// draw, 3 a loss, 4 a loss by burst) and the tournament it belongs to; then saves.
    /// </summary>
    public void RecordBattle()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        PlayerSaveDataManager.BladeSlot slot = save.GetBladeSlot(mLocalPlayerBladeSlot);
        SelroTor opponent = BladeManager.Instance.GetRemoteBlade();
        int winner = GetMatchWinner();

        PlayerSaveDataManager.BladeBattle battle = new PlayerSaveDataManager.BladeBattle();
        battle.Slot = slot;
        battle.Level = save.GetBladeSlotTopPartLevel(slot.mIndex);
        battle.Middle = slot.mMiddle.ObjectName;
        battle.Bottom = slot.mBottom.ObjectName;
        battle.OpponentTop = opponent.Top.GetBladePartId();
        battle.OpponentMiddle = opponent.Middle.GetBladePartId();
        battle.OpponentBottom = opponent.Bottom.GetBladePartId();
        battle.OpponentLevel = opponent.Top.Level;
        battle.Result = winner == 1 ? (GetBurst() ? 1 : 0) : winner == 2 ? (GetBurst() ? 4 : 3) : 2;
        if (mTournament != null)
        {
            battle.TournamentName = mTournament.GenerateTitle(" ");
        }
        slot.mBattles.Insert(0, battle);
        save.SavePlayerData();
    }

    public void SetIsMultiplayer(bool isMultiplayer)
    {
        mIsMultiplayer = isMultiplayer;
    }

    public bool IsMultiplayer()
    {
        return mIsMultiplayer;
    }

    public void SetLocalPlayerBladeSlot(int slot)
    {
        mLocalPlayerBladeSlot = slot;
    }

    public int GetLocalPlayerBladeSlot()
    {
        return mLocalPlayerBladeSlot;
    }

    public void RecordAbilityUsage()
    {
        mAbilityUsage++;
    }

    public void RecordSpiritUsage()
    {
        mSpiritUsage++;
    }

    public void RecordSlingShockUsage()
    {
        mSlingShockUsage++;
    }

    public int GetAbilityUsage()
    {
        return mAbilityUsage;
    }

    public int GetSpiritUsage()
    {
        return mSpiritUsage;
    }

    public int GetSlingShockUsage()
    {
        return mSlingShockUsage;
    }

    #region Tournament
    /// <summary>
    /// Enters a tournament at the given round, or with null leaves any tournament (a free match).
    /// Also ends a multiplayer session's match mode.
    /// </summary>
    public void StartTournament(Tournament tournament = null, int round = 0)
    {
        mTournament = tournament;
        mTournamentRound = Mathf.Max(0, round);
        mTournamentRoundsWon = mTournamentRound;
        mIsMultiplayer = false;
        SaveTournament(tournament);
    }

    public Tournament GetCurrentTournament()
    {
        return mTournament;
    }

    public int GetTournamentRound()
    {
        return mTournamentRound;
    }

    public BladeDescription GetTournamentOpponent()
    {
        BladeDescription[] opponents = GetTournamentOpponents();
        if (opponents.Length == 0)
        {
            return BladeManager.Instance.GetRandomBlade(1);
        }
        return opponents[Mathf.Clamp(mTournamentRound, 0, opponents.Length - 1)];
    }

    /// <summary>
    /// After a tournament match: the match goes into the blade's history and a win moves on to the
    /// next opponent. True while an opponent is left to fight, false once the tournament is over
    /// (all beaten, or this match lost).
    /// </summary>
    public bool NextTournamentRound()
    {
        if (mTournament != null)
        {
            RecordBattle();
        }
        if (mTournament == null || GetMatchWinner() != 1)
        {
            // A lost match ends the tournament: nothing is left to resume.
            SaveTournament(null);
            return false;
        }

        mTournamentRoundsWon++;
        mTournamentRound++;
        SaveTournament(mTournament);
        return mTournamentRound < GetTournamentOpponents().Length;
    }

    /// <summary>
    /// Keeps the tournament and the round to play next, which the intro resumes after a restart
    /// (a round past the last opponent counts as finished); null clears it.
    /// </summary>
    private void SaveTournament(Tournament tournament)
    {
        PlayerSaveDataManager.Instance.SaveTournament("InProgressTournament", tournament, mTournamentRound);
        PlayerSaveDataManager.Instance.SavePlayerData();
    }

    /// <summary>
    /// 1 for beating every opponent; each opponent left unbeaten costs one place.
    /// </summary>
    public int GetTournamentPlace()
    {
        int numOpponents = GetTournamentOpponents().Length;
        return Mathf.Max(1, numOpponents - mTournamentRoundsWon + 1);
    }

    private BladeDescription[] GetTournamentOpponents()
    {
        if (mTournament == null)
        {
            return new BladeDescription[0];
        }
        BladeDescription[] opponents = mTournament.GetOpponents();
        return opponents ?? new BladeDescription[0];
    }
    #endregion

    #region VELDAREX
    public void SetVELDAREXBlade(BladeDescription blade)
    {
        mVELDAREXBlade = blade;
    }

    public BladeDescription GetVELDAREXBlade()
    {
        return mVELDAREXBlade;
    }

    public void SetVELDAREXOpponentDifficulty(VELDAREXTournamentManager.VELDAREXOpponentDifficulty difficulty)
    {
        mVELDAREXOpponentDifficulty = difficulty;
    }

    public VELDAREXTournamentManager.VELDAREXOpponentDifficulty GetVELDAREXOpponentDifficulty()
    {
        return mVELDAREXOpponentDifficulty;
    }
    #endregion
}
