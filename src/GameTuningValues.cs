using UnityEngine;

/// <summary>
/// The numbers that balance a battle: encounter timing and chances, damage, healing, blade speed
/// and spin, and how many rounds a balancing simulation runs. An asset at Resources
/// "Tuning/GameTuningValues"; the field values here are the defaults it was made from.
/// </summary>
public class GameTuningValues : ScriptableObject
{
    private const string k_AssetPath = "Tuning/GameTuningValues";

    private static GameTuningValues s_Instance;

    public static GameTuningValues Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = Resources.Load<GameTuningValues>(k_AssetPath);

            return s_Instance;
        }
    }

    // Encounters (EncounterComponent): the wait between attacks is MinEncounterTime plus up to
    // EncounterVarianceTime for a slow blade; an action happens with up to MaxChance; a blade below
    // ForcedAttackThreshold hit points is always attacked.
    public float MinEncounterTime = 1.0f;
    public float EncounterVarianceTime = 2.0f;
    public float MaxChance = 0.8f;
    public float ForcedAttackThreshold = 0.2f;

    // Damage of one encounter: BaseDamage plus up to DamageVariance by attack, less up to
    // DefenseFactor of it by defense; glancing hits do IncidentalDamage or PartialDamage of it.
    public float BaseDamage = 10.0f;
    public float BaseAttack = 1.0f;
    public float BaseDefense = 1.0f;
    public float DamageVariance = 5.0f;
    public float DefenseFactor = 0.4f;
    public float IncidentalDamage = 0.25f;
    public float PartialDamage = 0.5f;

    // Spirit (burst) damage: rolled with Burst * SpiritAttackMultiplier; a hit taking at least
    // SpiritHitThreshold hit points counts as a strong hit.
    public float SpiritAttackMultiplier = 0.5f;
    public float BaseSpiritDamage = 0.5f;
    public float SpiritDamageVariance = 0.5f;
    public float SpiritHitThreshold = 0.08f;

    // Hit points (BladeAttributes, 0..1): damage to hit points, and healing that builds up to full
    // StaminaMaxTime seconds after the last hit.
    public float HitDamageMultiplier = 0.005f;
    public float StaminaFactor = 0.02f;
    public float StaminaMaxTime = 5.0f;

    // Movement (MoveComponent) and spin (SpinComponent).
    public float BladeSpeedMultiplier = 10.0f;
    public float BladeSpeedMinimum = 2.0f;
    public float BladeSpinSpeedMultiplier = 0.5f;

    // Matches per balancing simulation (BladeSelectorDialog).
    public int SimulateRounds = 100;
}
