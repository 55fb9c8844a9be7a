/*
 * Times a blade's encounter actions and computes hit damage. Each instance keeps a countdown for
 * one blade: Update subtracts the frame time, and when the countdown goes below zero it re-arms
 * through Reset and returns true once. GetResponse and CalculateDamage are static and read
 * GameTuningValues and the attributes of the two blades. Initialize must run before Update or
 * Reset, because Reset reads the blade's agility.
 */
using System;
using UnityEngine;

public class EncounterComponent
{
    public enum EncounterResponse
    {
        None = 0,
        Attack,
        Defend
    }

    public enum DamageType
    {
        Incidental = 0,
        Partial,
        Full,
    }

    /// <summary>
    /// Seconds until the next action. It starts at 0, so the first Update with a positive dTime
    /// already returns true.
    /// </summary>
    float attackTime;
    SelroTor blade;

    public void Initialize(SelroTor blade)
    {
        this.blade = blade;
    }

    public bool Update(float dTime)
    {
		attackTime -= dTime;
        if (attackTime < 0)
        {
            Reset();
            return true;
        }

        return false;
    }

    public void Reset()
    {
        float baseEncounterTime = GameTuningValues.Instance.MinEncounterTime;
        float encounterVarianceTime = GameTuningValues.Instance.EncounterVarianceTime;

        // Higher base agility shortens the random extra time. With a minimum of 1, variance 2,
        // agility 0.75 and a random value of 0.5: 1 + 0.25 × 2 × 0.5 = 1.25 seconds.
        attackTime = baseEncounterTime + (1.0f - blade.Attributes.Agility.GetBaseValue()) * encounterVarianceTime * UnityEngine.Random.value;
    }

    public static EncounterResponse GetResponse(SelroTor blade, SelroTor other)
    {
        // An attack is forced only when the other blade's hit points fall below the tuning
        // threshold; otherwise there is no response.
        if (other.Attributes.GetHitPoints() < GameTuningValues.Instance.ForcedAttackThreshold)
        {
            return EncounterResponse.Attack;
        }
        else
        {
            return EncounterResponse.None;
        }
    }

    private static bool RollActionChance(float baseStat, float statValue)
    {
        // The stat is scaled by (baseStat + statValue) / (1 + baseStat) and MaxChance, then
        // compared with a uniform random value. With base 0, stat 0.5 and MaxChance 0.8, the
        // chance is 0.4.
        float actionChance = ((((baseStat + statValue) / (1.0f + baseStat)) * GameTuningValues.Instance.MaxChance));
        return (actionChance > UnityEngine.Random.value);
    }

    public static void CalculateDamage(SelroTor attacker, SelroTor defender, DamageType damageType, out float damage, out float spiritDamage)
    {
        float damageBase = GameTuningValues.Instance.BaseDamage;
        float attackBase = GameTuningValues.Instance.BaseAttack;
        float defenseBase = GameTuningValues.Instance.BaseDefense;
        float damageVariance = GameTuningValues.Instance.DamageVariance;

        // Example: BaseDamage 10, BaseAttack 1, Attack 0.5 and DamageVariance 4 give 10 + (1.5 /
        // 2) × 4 = 13. Defense 0.5 with BaseDefense 1 gives 0.75, and with DefenseFactor 0.4 the
        // reduction is 3.9, leaving 9.1.
        float potentialBaseDamage = damageBase + ((attackBase + attacker.Attributes.Attack) / (1.0f + attackBase)) * damageVariance;
        float defenseFactor = GameTuningValues.Instance.DefenseFactor;
        float defenseDamageReductionForBlade = ((defender.Attributes.Defense + defenseBase) / (1.0f + defenseBase));
        float damageReduction = potentialBaseDamage * defenseDamageReductionForBlade * defenseFactor;
        damage = potentialBaseDamage - damageReduction;

        float damageTypeMultiplier = 1.0f;
        // Full keeps the multiplier at 1. Partial adds half of the attacker's weight to the
        // partial factor.
        switch (damageType)
        {
            case DamageType.Incidental:
                damageTypeMultiplier = GameTuningValues.Instance.IncidentalDamage;
                break;
            case DamageType.Partial:
                damageTypeMultiplier = GameTuningValues.Instance.PartialDamage + attacker.Attributes.Weight *0.5f;
                break;
        }

        //level-based damage control
        float aiLevelVariance = AIBrain.Instance.GetLevelDiffDamageModifier(attacker);

        damage *= damageTypeMultiplier * aiLevelVariance;

        // The spirit roll uses burst times SpiritAttackMultiplier with a zero base. Spirit damage
        // is then scaled by the same type and level modifiers as the normal damage.
        if (RollActionChance(0, attacker.Attributes.Burst * GameTuningValues.Instance.SpiritAttackMultiplier))
        {
            spiritDamage = (GameTuningValues.Instance.BaseSpiritDamage + GameTuningValues.Instance.SpiritDamageVariance * UnityEngine.Random.value);
        }
        else
        {
            spiritDamage = 0.0f;
        }

        spiritDamage *= (damageTypeMultiplier * aiLevelVariance);
    }
}
