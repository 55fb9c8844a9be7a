/*
 * Shows the level-up panel for the part MatchResultModel is levelling: Open caches the model and
 * sets the headline to the part's level and name, then gives six stat meters each a current amount
 * and a projected gain, and starts every meter's fill. InitStats reads the model that Open sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelUpStats : MonoBehaviour
{
    [SerializeField]
    private LevelUpStatsHeadline headline;
    [SerializeField]
    private LevelUpStatsController attackStats, burstStats, defenseStats, weightStats, agilityStats, staminaStats;

    private MatchResultModel model;

    private List<LevelUpStatsController> stats;

    public void Open()
    {
        model = MatchResultModel.Instance;
        headline.Init(model.CurrentLevelUpPartLevel, model.CurrentLevelUpPart.PartName);
        InitStats();
    }

    private void InitStats()
    {
        // The list is rebuilt on each Open, so reopening the panel doesn't add the meters twice.
        stats = new List<LevelUpStatsController>();

        var bladePart = model.CurrentLevelUpPart;
        // Each gain is 10% of the base stat times the bonus for the next level, e.g. Attack 50
        // with bonus 1.2 gives 50 × 0.1 × 1.2 = 6.
        var bonus = PlayerSaveDataManager.GetLevelBonus(bladePart.Level + 1);
        var attackIncrease = bladePart.Attack * 0.1f * bonus;
        var defenseIncrease = bladePart.Defense * 0.1f * bonus;
        var staminaIncrease = bladePart.Stamina * 0.1f * bonus;
        var weightIncrease = bladePart.Weight * 0.1f * bonus;
        var agilityIncrease = bladePart.Agility * 0.1f * bonus;
        var burstIncrease = bladePart.Burst * 0.1f * bonus;


        attackStats.Init(bladePart.AttackAmount, attackIncrease);
        defenseStats.Init(bladePart.DefenseAmount, defenseIncrease);
        staminaStats.Init(bladePart.StaminaAmount, staminaIncrease);
        weightStats.Init(bladePart.WeightAmount, weightIncrease);
        agilityStats.Init(bladePart.AgilityAmount, agilityIncrease);
        burstStats.Init(bladePart.BurstAmount, burstIncrease);

        // FillMeter is called in this order, not in the order the meters were initialised.
        stats.Add(attackStats);
        stats.Add(burstStats);
        stats.Add(defenseStats);
        stats.Add(weightStats);
        stats.Add(agilityStats);
        stats.Add(staminaStats);

        FillStats(1.25f);
    }

    private void FillStats(float fuse)
    {
        for (int i = 0; i < stats.Count; i++)
        {
            stats[i].FillMeter(fuse);
        }
    }
}
