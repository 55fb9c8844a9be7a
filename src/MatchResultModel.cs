using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The results of the match just played: the headline, the coins and bonus coins earned and the
/// experience each part of the local blade earned, with the level-ups it brought. Init awards them
/// to the player. State is "results" while the results are shown and "levelUp" while a part's
/// level-up is shown; every change of State raises "change".
/// </summary>
public class MatchResultModel : EventDispatcher
{
    public const string STATE_RESULTS = "results";
    public const string STATE_LEVEL_UP = "levelUp";

    // Coins for the result of a match, and for each round the player won by burst.
    public const int k_VictoryCoins = 100;
    public const int k_DrawCoins = 50;
    public const int k_DefeatCoins = 25;
    public const int k_BurstBonusCoins = 25;

    // Experience each part earns for the result, and for each round won by burst.
    public const int k_VictoryExp = 100;
    public const int k_DrawExp = 60;
    public const int k_DefeatExp = 40;
    public const int k_BurstBonusExp = 20;

    /// <summary>
    /// What one part of the local blade earned: the experience, its experience total after the
    /// match and the levels gained.
    /// </summary>
    public class PartResult
    {
        public BladePart part;
        public int expEarned;
        public int expTotal;
        public int levelsGained;
    }

    private static MatchResultModel s_Instance;
    public static MatchResultModel Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new MatchResultModel();
            }
            return s_Instance;
        }
    }

    // The results scene showing the local blade; set by BattleResultsState.
    public MatchResults results;
    // The summary sound playing, so the level-up screen can duck it.
    public int summaryCueID = -1;

    private string mState = string.Empty;
    private List<PartResult> mParts = new List<PartResult>();

    public ResultInfo Result { get; private set; }
    public int Coins { get; private set; }
    public int BonusCoins { get; private set; }
    public bool FromTraining { get; private set; }
    public SelroTor CurrentSelroTor { get; private set; }
    public BladePart CurrentLevelUpPart { get; private set; }
    public int CurrentLevelUpPartLevel { get; private set; }

    public List<PartResult> Parts
    {
        get
        {
            return mParts;
        }
    }

    public string State
    {
        get
        {
            return mState;
        }
        set
        {
            if (mState == value)
            {
                return;
            }
            mState = value;
            DispatchEvent(CHANGE);
        }
    }

    /// <summary>
    /// Works out the results of the match just played from MatchManager and the local blade, and
    /// awards the coins and the parts' experience. A training match counts its single round.
    /// </summary>
    public void Init(bool fromTraining)
    {
        FromTraining = fromTraining;
        mState = STATE_RESULTS;
        CurrentLevelUpPart = null;
        CurrentLevelUpPartLevel = 0;
        CurrentSelroTor = BladeManager.Instance.GetLocalBlade();

        int winner = fromTraining ? MatchManager.Instance.GetRoundWinner() : MatchManager.Instance.GetMatchWinner();
        int burstWins = MatchManager.Instance.GetPlayer1BurstWins();

        int exp;
        if (winner == 1)
        {
            Result = new ResultInfo(ResultInfo.VICTORY, true);
            Coins = k_VictoryCoins;
            exp = k_VictoryExp;
        }
        else if (winner == 2)
        {
            Result = new ResultInfo(ResultInfo.DEFEAT, false);
            Coins = k_DefeatCoins;
            exp = k_DefeatExp;
        }
        else
        {
            Result = new ResultInfo(ResultInfo.DRAW, false);
            Coins = k_DrawCoins;
            exp = k_DrawExp;
        }
        BonusCoins = burstWins * k_BurstBonusCoins;
        exp += burstWins * k_BurstBonusExp;

        PlayerSaveDataManager.Instance.ModifyPoints(Coins + BonusCoins);
        if (!fromTraining)
        {
            MatchManager.Instance.RecordBattle();
        }

        // A VELDAREX match counts in its tournament: the points for beating the chosen opponent,
        // or the loss or draw.
        if (MatchManager.Instance.IsVELDAREX && VELDAREXTournamentManager.Instance.ActiveTournament != null)
        {
            RecordVELDAREXResult(winner);
        }

        mParts = new List<PartResult>();
        if (CurrentSelroTor != null)
        {
            AddPartExp(CurrentSelroTor.Top, exp);
            // A fused top has no disk of its own.
            if (CurrentSelroTor.Middle != null && CurrentSelroTor.Middle.GetBladePartId().ObjectName != ChooseBlade.PlaceholderMiddle.ObjectName)
            {
                AddPartExp(CurrentSelroTor.Middle, exp);
            }
            AddPartExp(CurrentSelroTor.Bottom, exp);
        }
    }

    private static void RecordVELDAREXResult(int winner)
    {
        VELDAREXTournamentManager manager = VELDAREXTournamentManager.Instance;
        if (winner == 1)
        {
            manager.AddPlayerWin(manager.GetBattlePoints(MatchManager.Instance.GetVELDAREXOpponentDifficulty(), true, MatchManager.Instance.GetBurst()));
        }
        else if (winner == 2)
        {
            manager.AddPLayerLoss();
        }
        else
        {
            manager.AddPlayerDraw();
        }
    }

    /// <summary>
    /// Shows a part's level-up: the part and the level it reached.
    /// </summary>
    public void LevelUp(BladePart part, int level)
    {
        CurrentLevelUpPart = part;
        CurrentLevelUpPartLevel = level;
        State = STATE_LEVEL_UP;
    }

    /// <summary>
    /// Back from a level-up to the results.
    /// </summary>
    public void ReturnFromLevelUp()
    {
        State = STATE_RESULTS;
    }

    private void AddPartExp(BladePart part, int exp)
    {
        PartResult result = AwardPartExp(part, exp);
        if (result != null)
        {
            mParts.Add(result);
        }
    }

    /// <summary>
    /// Adds experience to a part in the player's save and tells what it earned: the experience
    /// added, the total after it and the levels gained. Null for no part.
    /// </summary>
    public static PartResult AwardPartExp(BladePart part, int exp)
    {
        if (part == null)
        {
            return null;
        }
        BladePartId id = part.GetBladePartId();
        int levelBefore = PlayerSaveDataManager.Instance.GetBladePartLevel(id);
        int expBefore = GetPartExp(id, levelBefore);

        PartResult result = new PartResult();
        result.part = part;
        result.levelsGained = PlayerSaveDataManager.Instance.AddBladePartExp(id, exp);
        int levelAfter = PlayerSaveDataManager.Instance.GetBladePartLevel(id);
        if (id.PartType == BladeManager.BladePartType.TOP)
        {
            result.expTotal = PlayerSaveDataManager.Instance.GetBladeTopExp(id.ObjectName);
        }
        else
        {
            // Experience past the top level is not kept; an estimate that lands on another level
            // than the save's is put at the start of the save's level.
            result.expTotal = Mathf.Min(expBefore + exp, PlayerSaveDataManager.GetExpAtLevel(PlayerSaveDataManager.kMaxPartLevel));
            if (PlayerSaveDataManager.GetLevelFromExpPoints(result.expTotal) != levelAfter)
            {
                result.expTotal = PlayerSaveDataManager.GetExpAtLevel(levelAfter);
            }
        }
        result.expEarned = result.expTotal - expBefore;
        return result;
    }

    /// <summary>
    /// A part's experience total. Tops are read from the save; for other parts the save only tells
    /// the level, so the total is taken as the start of that level.
    /// </summary>
    private static int GetPartExp(BladePartId id, int level)
    {
        if (id.PartType == BladeManager.BladePartType.TOP)
        {
            return PlayerSaveDataManager.Instance.GetBladeTopExp(id.ObjectName);
        }
        return PlayerSaveDataManager.GetExpAtLevel(level);
    }
}
