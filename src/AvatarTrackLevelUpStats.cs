/*
 * Previews a blade part's next level: the headline gets the level after the current one and the
 * part name, and six stat meters each get the part's current amount and a bonus. All meters then
 * fill with the same 1.25 fuse value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AvatarTrackLevelUpStats : MonoBehaviour
{
    [SerializeField]
    private LevelUpStatsHeadline headline;
    [SerializeField]
    private LevelUpStatsController attackStats;
    [SerializeField]
    private LevelUpStatsController burstStats;
    [SerializeField]
    private LevelUpStatsController defenseStats;
    [SerializeField]
    private LevelUpStatsController weightStats;
    [SerializeField]
    private LevelUpStatsController agilityStats;
    [SerializeField]
    private LevelUpStatsController staminaStats;

    private List<LevelUpStatsController> stats;

    public void Open(BladePart bladePart)
    {
        int level = bladePart.Level + 1;
        string bladeName = bladePart.PartName;

        this.headline.Init(level, bladeName);

        this.InitStats(bladePart);
    }

    private void InitStats(BladePart bladePart)
    {
        // Rebuilt on every Open, so repeated opens do not add the meters twice.
        this.stats = new List<LevelUpStatsController>();

        // The bonus is for the next level, matching the headline.
        var levelBonus = PlayerSaveDataManager.GetLevelBonus(bladePart.Level + 1);

        // Each bonus is a tenth of the base stat times the level bonus, e.g. Attack 50 with a
        // level bonus of 2 gives 10.
        float attackBonus = bladePart.Attack * 0.1f * levelBonus;
        float defenseBonus = bladePart.Defense * 0.1f * levelBonus;
        float staminaBonus = bladePart.Stamina * 0.1f * levelBonus;
        float weightBonus = bladePart.Weight * 0.1f * levelBonus;
        float agilityBonus = bladePart.Agility * 0.1f * levelBonus;
        float burstBonus = bladePart.Burst * 0.1f * levelBonus;

        attackStats.Init(bladePart.AttackAmount, attackBonus);
        defenseStats.Init(bladePart.DefenseAmount, defenseBonus);
        staminaStats.Init(bladePart.StaminaAmount, staminaBonus);
        weightStats.Init(bladePart.WeightAmount, weightBonus);
        agilityStats.Init(bladePart.AgilityAmount, agilityBonus);
        burstStats.Init(bladePart.BurstAmount, burstBonus);

        this.stats.Add(attackStats);
        this.stats.Add(defenseStats);
        this.stats.Add(staminaStats);
        this.stats.Add(weightStats);
        this.stats.Add(agilityStats);
        this.stats.Add(burstStats);

        this.FillStats(1.25f);
    }

    private void FillStats(float fuse)
    {
        for (int i = 0; i < this.stats.Count; i++)
        {
            this.stats[i].FillMeter(fuse);
        }
    }

}
