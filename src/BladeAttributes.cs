/*
 * Tracks one blade's combat stats and gauges. It holds eight UserControlVariable stats whose base
 * values come from the blade's three parts, plus hit points, spirit damage, and charge gauges for
 * the ability, layer ability, driver ability, spirit and sling shock. Initialize must run with the
 * owning SelroTor before anything else, because SetCoreValues reads its parts and model radius.
 * Reset then prepares the blade for a match. Update advances every stat, fills the gauges over
 * time and regenerates health, while HandleHit and HandleDamage remove health and can put the
 * owner into its exploding state.
 */
using UnityEngine;

//============================================
// Attributes of a given selrotor
//============================================
public class BladeAttributes
{
    /// <summary>
    /// Ability recharge boost granted by GiveAbilityBoost: extra charge per second, and seconds
    /// added per call.
    /// </summary>
    private const float k_AbilityRechargeBoostStr = 0.8f;
    private const float k_AbilityRechargeBoostDur = 0.5f;

    private const float k_SpiritAbilityRechargeBoostStr = 0.5f;
    private const float k_SpiritAbilityRechargeBoostDur = 0.5f;

    /// <summary>
    /// Health set by Reset, and the ceiling that regeneration in Update heals up to.
    /// </summary>
    public const float k_healthCap = 0.865f;
    public UserControlVariable Attack { get; private set; }
    public UserControlVariable Defense { get; private set; }
    public UserControlVariable Stamina { get; private set; }
    public UserControlVariable Weight { get; private set; }
    public UserControlVariable Agility { get; private set; }    // Max speed
    public UserControlVariable Burst { get; private set; }      // Accel
    public UserControlVariable CollisionRadius { get; private set; }
    public UserControlVariable ImpactResist { get; private set; }
    public Ability.AbilityType BladeType { get; private set; }

    /// <summary>
    /// Scales Defense times stability in HandleHit; a Defense of 1 with a stability value of 1
    /// gives 0.8, so only a fifth of the hit gets through.
    /// </summary>
    private float k_defenseFactor = 0.8f;
    private float k_staminaFactor = -0.2f;
    /// <summary>
    /// Weight of speed in HandleHit's damage: 0.5 lands halfway between the raw hit power and hit
    /// power times speed.
    /// </summary>
    private float k_speedDamageFactor = 0.5f;
    private float mAbilityRechargeRate;

    /// <summary>
    /// Starts at 1.0 until Reset lowers it to k_healthCap.
    /// </summary>
    private float mHitPoints = 1.0f;
    private float mCurrentSlingShock = 0;
    /// <summary>
    /// Spirit and sling shock gained per second; at 0.04 an empty gauge reaches 1.0 after 25
    /// seconds.
    /// </summary>
    private float mSpiritRate = 0.04f;   // 25 seconds, NEVER REQ 0!
    private float mCurrentSpirit = 0;

    private float mAbilityCharge;
    private float mLayerAbilityCharge;
    private float mDriverAbilityCharge;

    private float mSpiritDamage;
    /// <summary>
    /// Seconds since the last HandleDamage call; drives how fast health regenerates in Update.
    /// </summary>
    private float mTimeSinceHit;

    /// <summary>
    /// Each grant replaces the strength but adds to the remaining time, so two quick
    /// GiveAbilityBoost calls give 0.8 extra charge per second for 1.0 second.
    /// </summary>
    private float mAbilityRechargeBoost;
    private float mAbilityRechargeBoostTime;
    private float mSpiritAbilityRechargeBoost;
    private float mSpiritAbilityRechargeBoostTime;

    private SelroTor mBlade;

    public void Initialize(SelroTor blade)
    {
        mBlade = blade;

        // Each stat gets its combine type and four numbers defined by UserControlVariable;
        // SetCoreValues below replaces the base value of every stat except ImpactResist.
        Attack = new UserControlVariable(UserControlVariable.VariableType.SUM, 0.5f, 0.0f, 0.0f, 2.0f);
        Defense = new UserControlVariable(UserControlVariable.VariableType.SUM, 1.0f, 0.0f, 0.0f, 1.0f);
        Stamina = new UserControlVariable(UserControlVariable.VariableType.MIN, 0.25f, 0.0f, 0.0f, 2.0f);
        Weight = new UserControlVariable(UserControlVariable.VariableType.SUM, 0.5f, 0.0f, 0.0f, 1.0f);
        Agility = new UserControlVariable(UserControlVariable.VariableType.MIN, 0.25f, 0.0f, 0.0f, 4.0f);
        Burst = new UserControlVariable(UserControlVariable.VariableType.MIN, 0.25f, 0.0f, 0.0f, 2.0f);
        ImpactResist = new UserControlVariable(UserControlVariable.VariableType.SUM, 0.0f, 0.0f, 0.0f, 0.99f);
        CollisionRadius = new UserControlVariable(UserControlVariable.VariableType.MAX, 0.5f, 0.0f, 0.1f, 5.0f);

        // Called with all switches at 0 so the stats and BladeType are set as soon as Initialize
        // returns.
        SetCoreValues(0, 0, 0);
    }

    // calculate the values based on blade cores
    public void SetCoreValues(int topSwitch, int middleSwitch, int bottomSwitch)
    {
        // A fresh BladeStats is built on each call, so values from earlier switch settings do not
        // carry over.
        BladeManager.BladeStats stats = new BladeManager.BladeStats();
        stats.SetStats(mBlade.Top, mBlade.Middle, mBlade.Bottom, topSwitch, middleSwitch, bottomSwitch);

        Attack.SetBaseValue(stats.Attack);
        Defense.SetBaseValue(stats.Defense);
        Stamina.SetBaseValue(stats.Stamina);
        Weight.SetBaseValue(stats.Weight);
        Agility.SetBaseValue(stats.Agility);
        Burst.SetBaseValue(stats.Burst);
        // Collision radius comes from the model's measured size rather than from the part stats.
        CollisionRadius.SetBaseValue(mBlade.ModelComponent.Radius);

        // BladeType is derived from the same stats, so changing switches can change the type.
        BladeType = stats.GetBladeType();

        // Start its ability recharging
        SetAbilityActive(false, 1.0f / mBlade.Bottom.AbilityRechargeTime);
    }

    /// <summary>
    /// Restores health to the cap and clears spirit damage and the ability gauge, but fills the
    /// layer and driver gauges to 1.0; spirit and sling shock gauges are left untouched.
    /// </summary>
    public void Reset()
    {
        mHitPoints = k_healthCap;
        mSpiritDamage = 0.0f;

        mAbilityCharge = 0.0f;
        mLayerAbilityCharge = 1.0f;
        mDriverAbilityCharge = 1.0f;
    }

    public float GetSlingShock()
    {
        return mCurrentSlingShock;
    }

    public float GetSpirit()
    {
        return mCurrentSpirit;
    }

    public float GetAbilityCharge()
    {
        return mAbilityCharge;
    }

    public float GetLayerAbilityCharge()
    {
        return mLayerAbilityCharge;
    }

    public float GetDriverAbilityCharge()
    {
        return mDriverAbilityCharge;
    }

    public float GetHitPoints()
    {
        return mHitPoints;
    }

    public void SetHitPoints(float value)
    {
        mHitPoints = value;
    }

    public float GetSpiritDamage()
    {
        return mSpiritDamage;
    }

    public void SpiritUsed()
    {
        mCurrentSpirit = 0.0f;
    }

    public void AddSpirit(float value)
    {
        mCurrentSpirit += value;
    }

    public void SlingShockUsed()
    {
        mCurrentSlingShock = 0.0f;
    }

    public void AddSlingShock(float value)
    {
        mCurrentSlingShock += value;
    }

    public void AddAbilityCharge(float value)
    {
        mAbilityCharge += value;
    }

    public void AbilityUsed()
    {
        mAbilityCharge = 0.0f;
    }

    public void LayerAbilityUsed()
    {
        mLayerAbilityCharge = 0.0f;
    }

    public void DriverAbilityUsed()
    {
        mDriverAbilityCharge = 0.0f;
    }

    /// <summary>
    /// Active fills the gauge to 1.0 at once and inactive empties it; in both cases the rate is
    /// stored for Update. A rate of 1/5 adds 0.2 per second, reaching 1.0 after five seconds
    /// without boosts.
    /// </summary>
    public void SetAbilityActive(bool active, float rechargeRate)
    {
        if (active)
        {
            mAbilityCharge = 1.0f;
        }
        else
        {
            mAbilityCharge = 0.0f;
        }

        mAbilityRechargeRate = rechargeRate;
    }

    public void Update(float dTime, BaseBuff buffs)
    {
        // Stats advance first, so the Stamina value used for healing below is this frame's value.
        Attack.Update(dTime);
        Defense.Update(dTime);
        Stamina.Update(dTime);
        Weight.Update(dTime);
        Agility.Update(dTime);
        Burst.Update(dTime);
        ImpactResist.Update(dTime);
        CollisionRadius.Update(dTime);

        // The boost counts down and is cleared once its time runs out. The charge itself is not
        // clamped here and can pass 1.0.
        if (mAbilityRechargeBoostTime > 0.0f)
        {
            mAbilityRechargeBoostTime -= dTime;
            if (mAbilityRechargeBoostTime <= 0.0f)
            {
                mAbilityRechargeBoost = 0.0f;
                mAbilityRechargeBoostTime = 0.0f;
            }
        }

        mAbilityCharge += dTime * (mAbilityRechargeRate + mAbilityRechargeBoost);

        if (mSpiritAbilityRechargeBoostTime > 0.0f)
        {
            mSpiritAbilityRechargeBoostTime -= dTime;
            if (mSpiritAbilityRechargeBoostTime <= 0.0f)
            {
                mSpiritAbilityRechargeBoost = 0.0f;
                mSpiritAbilityRechargeBoostTime = 0.0f;
            }
        }

        // The spirit boost speeds only the spirit gauge; sling shock always fills at the plain
        // rate.
        mCurrentSpirit += dTime * (mSpiritRate + mSpiritAbilityRechargeBoost);
        mCurrentSlingShock += dTime * mSpiritRate;

        // Regeneration ramps with the square of time since the last hit: at half of StaminaMaxTime
        // it is a quarter of Stamina, and from StaminaMaxTime on it is full Stamina.
        float healRate = (float)Stamina * Mathf.Pow(Mathf.Min(1.0f, mTimeSinceHit / GameTuningValues.Instance.StaminaMaxTime), 2);
        // Healing stops at k_healthCap, but a value already above it, such as the 1.0 before
        // Reset, is kept rather than cut down.
        float cap = Mathf.Max(k_healthCap, mHitPoints);
        mHitPoints += dTime * healRate * GameTuningValues.Instance.StaminaFactor;
        mHitPoints = Mathf.Min(cap, mHitPoints);

        mTimeSinceHit += dTime;
    }

    public void HandleDamage(float damage, float spiritDamage)
    {
        // Damage is ignored while the game is in the intro state.
        if (GameStateManager.Instance.GetCurrentState() is IntroState)
        {
            return;
        }

        mTimeSinceHit = 0;

        float pointsPerHit = GameTuningValues.Instance.HitDamageMultiplier * damage;

        mHitPoints -= pointsPerHit;

        // Spirit damage builds up as a fraction here; once it passes 1 the owner is set to
        // explode.
        mSpiritDamage += spiritDamage ;

        if (mSpiritDamage > 1)
        {
            mBlade.SetToExploding();
        }
    }

    public float HandleHit(float hitPower, float speed)
    {
        // Raw hit power becomes 0.2 plus a fifth of itself, so 1.0 becomes 0.4.
        hitPower = 0.2f + hitPower * 0.2f;
        // Capped at 1, so a full block brings the damage to zero rather than below it.
        float defenseValue = Mathf.Min(Defense.GetValue() * mBlade.StabilityComponent.GetStabilityValue() * k_defenseFactor, 1.0f);

        // Power 0.4 at speed 2 gives Lerp(0.4, 0.8, 0.5) = 0.6; a defense value of 0.4 then leaves
        // 0.6 × 0.6 = 0.36.
        float actualDamage = Mathf.Lerp(hitPower, hitPower * speed, k_speedDamageFactor);
        actualDamage = (1.0f - defenseValue) * actualDamage;

        float pointsPerHit = GameTuningValues.Instance.HitDamageMultiplier * actualDamage;
        mHitPoints -= pointsPerHit;

        // A hit whose scaled points reach SpiritHitThreshold adds one whole point of spirit
        // damage; reaching 4 clamps it there and sets the owner exploding.
        if (pointsPerHit >= GameTuningValues.Instance.SpiritHitThreshold)
        {
            mSpiritDamage += 1;

            if (mSpiritDamage >= 4)
            {
                mSpiritDamage = 4;
                mBlade.SetToExploding();
            }
        }

        // Returns the damage before HitDamageMultiplier is applied, not the points taken from
        // health.
        return actualDamage;
    }

    public void GiveAbilityBoost()
    {
        mAbilityRechargeBoost = k_AbilityRechargeBoostStr;
        mAbilityRechargeBoostTime += k_AbilityRechargeBoostDur;
    }

    /// <summary>
    /// Same stacking rules as GiveAbilityBoost, applied only to the spirit gauge.
    /// </summary>
    public void GiveSpiritAbilityBoost()
    {
        mSpiritAbilityRechargeBoost = k_SpiritAbilityRechargeBoostStr;
        mSpiritAbilityRechargeBoostTime += k_SpiritAbilityRechargeBoostDur;
    }
}
