using UnityEngine;

/// <summary>
/// The blade-against-blade collision step, run once a frame after the blades have moved. When
/// the two blades' collision circles overlap they bounce apart (an impulse weighted by each
/// blade's weight, eased by impact resistance), each takes a hit from the other
/// (EncounterComponent's damage from attack, defence, action states and level difference, scaled
/// by the closing speed; a strong enough run of spirit damage bursts a blade) and has its
/// stability shaken, and the hit is handed to both blades' buffs and spirits and to the AI.
/// </summary>
public class BladeCollider
{
    /// <summary>
    /// Closing speed that counts as a full-speed hit.
    /// </summary>
    private const float k_referenceSpeed = 4.0f;
    /// <summary>
    /// Least time between two hits while the blades stay in contact.
    /// </summary>
    private const float k_hitCooldown = 0.3f;
    /// <summary>
    /// Least closing speed for a hit while the blades stay in contact.
    /// </summary>
    private const float k_minRehitSpeed = 0.5f;
    private const float k_restitution = 0.8f;
    /// <summary>
    /// Speed at which overlapping blades are pushed apart at the least.
    /// </summary>
    private const float k_separationSpeed = 1.5f;
    /// <summary>
    /// Sideways kick the spinning blades give each other on contact.
    /// </summary>
    private const float k_spinKick = 0.75f;
    /// <summary>
    /// Damage scale of the slowest and the fastest hits.
    /// </summary>
    private const float k_minSpeedFactor = 0.5f;
    /// <summary>
    /// Lifetime of the clash sparks at a hit.
    /// </summary>
    private const float k_sparksDuration = 1.0f;
    private const float k_maxSpeedFactor = 1.5f;

    private bool mInContact;
    private float mHitCooldown;
    private int mNumHits;

    #region Singleton
    static BladeCollider s_Instance;
    public static BladeCollider Instance { get { if (s_Instance == null) s_Instance = new BladeCollider(); return s_Instance; } }
    #endregion

    public int GetNumHits()
    {
        return mNumHits;
    }

    public void Reset()
    {
        mInContact = false;
        mHitCooldown = 0.0f;
        mNumHits = 0;
    }

    public void Update(float dTime)
    {
        if (mHitCooldown > 0.0f)
        {
            mHitCooldown -= dTime;
        }

        SelroTor bladeA = BladeManager.Instance.GetLocalBlade();
        SelroTor bladeB = BladeManager.Instance.GetRemoteBlade();
        if (bladeA == null || bladeB == null || bladeA == bladeB || !CanCollide(bladeA) || !CanCollide(bladeB))
        {
            mInContact = false;
            return;
        }

        Vector3 posA = bladeA.MoveComponent.Position();
        Vector3 posB = bladeB.MoveComponent.Position();
        Vector3 delta = posB - posA;
        delta.y = 0.0f;
        float dist = delta.magnitude;
        float radiusA = bladeA.Attributes.CollisionRadius.GetValue();
        float radiusB = bladeB.Attributes.CollisionRadius.GetValue();

        if (dist >= radiusA + radiusB)
        {
            mInContact = false;
            return;
        }

        // Normal from A to B; blades exactly on top of each other part along x.
        Vector3 normal = dist > 0.0001f ? delta / dist : Vector3.right;
        Vector3 velA = bladeA.MoveComponent.GetVelocity();
        Vector3 velB = bladeB.MoveComponent.GetVelocity();
        float closingSpeed = Vector3.Dot(velA - velB, normal);

        bool isHit = !mInContact || (mHitCooldown <= 0.0f && closingSpeed > k_minRehitSpeed);
        mInContact = true;

        Bounce(bladeA, bladeB, normal, velA, velB, closingSpeed);

        if (!isHit)
        {
            return;
        }

        mHitCooldown = k_hitCooldown;
        mNumHits++;

        Vector3 hitPos = posA + normal * radiusA;
        hitPos.y = (bladeA.transform.position.y + bladeB.transform.position.y) * 0.5f;

        float speed = Mathf.Max(Mathf.Abs(closingSpeed), (velA - velB).magnitude * 0.5f) / k_referenceSpeed;

        // Only the server (or a game on one device) decides damage; in a networked match it goes
        // to both peers as a damage message.
        if (!NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer())
        {
            float damageA, spiritDamageA, damageB, spiritDamageB;
            GetHitDamage(bladeB, bladeA, speed, out damageA, out spiritDamageA);
            GetHitDamage(bladeA, bladeB, speed, out damageB, out spiritDamageB);

            if (NetworkConnectionManager.Instance.IsMultiplayer())
            {
                NetworkMessageManager.Instance.SendMessage(NetworkMessageType.BladeDamage,
                    new BladeDamageMessage(bladeA.Id, damageA, spiritDamageA, bladeB.Id, damageB, spiritDamageB, hitPos), true);
            }
            else
            {
                ApplyDamage(bladeA, damageA, spiritDamageA);
                ApplyDamage(bladeB, damageB, spiritDamageB);
            }
        }

        ShakeStability(bladeB, bladeA, speed);
        ShakeStability(bladeA, bladeB, speed);

        bladeA.HandleImpact(hitPos);
        bladeB.HandleImpact(hitPos);
        bladeA.HandleSpiritImpact(hitPos);
        bladeB.HandleSpiritImpact(hitPos);

        AIBrain.Instance.HandleBladeCollision(hitPos);

        if (!BattleSimulator.Instance.IsActive())
        {
            Effect sparks = EffectManager.Instance.PlayEffect("VFX/Emitters/ClashSystem", hitPos, Quaternion.identity);
            if (sparks.Duration <= 0.0f)
            {
                sparks.Duration = k_sparksDuration;
            }
            CameraManager.Instance.PlayCameraImpact(speed >= 1.0f);
        }
    }

    private static bool CanCollide(SelroTor blade)
    {
        if (!blade.gameObject.activeInHierarchy)
        {
            return false;
        }

        SelroTor.SelroTorState state = blade.GetState();
        return state == SelroTor.SelroTorState.ACTIVE || state == SelroTor.SelroTorState.DYING || state == SelroTor.SelroTorState.ABOUTTOEXPLODE;
    }

    /// <summary>
    /// Elastic bounce along the normal, weighted by weight (heavier blades are moved less) and
    /// eased by impact resistance, plus a push apart while still overlapping and a sideways kick
    /// from the spin.
    /// </summary>
    private static void Bounce(SelroTor bladeA, SelroTor bladeB, Vector3 normal, Vector3 velA, Vector3 velB, float closingSpeed)
    {
        float invMassA = 1.0f / (1.0f + bladeA.Attributes.Weight.GetValue());
        float invMassB = 1.0f / (1.0f + bladeB.Attributes.Weight.GetValue());
        float invMassSum = invMassA + invMassB;

        float impulse = 0.0f;
        if (closingSpeed > 0.0f)
        {
            impulse = (1.0f + k_restitution) * closingSpeed / invMassSum;
        }

        // Still overlapping but not parting fast enough: push them apart at the least speed.
        float partingSpeed = closingSpeed - impulse * invMassSum;
        if (-partingSpeed < k_separationSpeed)
        {
            impulse += (k_separationSpeed + partingSpeed) / invMassSum;
        }

        float resistA = 1.0f - bladeA.Attributes.ImpactResist.GetValue();
        float resistB = 1.0f - bladeB.Attributes.ImpactResist.GetValue();

        Vector3 tangent = new Vector3(-normal.z, 0.0f, normal.x);
        float spinA = (bladeA.Top != null && bladeA.Top.CounterSpin) ? -1.0f : 1.0f;
        float spinB = (bladeB.Top != null && bladeB.Top.CounterSpin) ? -1.0f : 1.0f;

        Vector3 newVelA = velA - normal * (impulse * invMassA * resistA) + tangent * (k_spinKick * spinB * resistA);
        Vector3 newVelB = velB + normal * (impulse * invMassB * resistB) - tangent * (k_spinKick * spinA * resistB);

        bladeA.MoveComponent.AddImpactForce(newVelA, Vector3.zero);
        bladeB.MoveComponent.AddImpactForce(newVelB, Vector3.zero);
    }

    /// <summary>
    /// The damage the defender takes from the attacker's hit (EncounterComponent's formula: the
    /// attacker's attack against the defender's defence, scaled by the level difference). A blade
    /// attacking lands a full hit, or a partial one on a defending blade; an evading blade, or a
    /// bump with no attack, takes an incidental hit. Faster hits do more, slower ones less.
    /// </summary>
    private static void GetHitDamage(SelroTor attacker, SelroTor defender, float speed, out float damage, out float spiritDamage)
    {
        damage = 0.0f;
        spiritDamage = 0.0f;
        if (defender.GetState() != SelroTor.SelroTorState.ACTIVE)
        {
            return;
        }

        EncounterComponent.CalculateDamage(attacker, defender, GetDamageType(attacker, defender), out damage, out spiritDamage);

        float speedFactor = Mathf.Clamp(speed, k_minSpeedFactor, k_maxSpeedFactor);
        damage *= speedFactor;
        spiritDamage *= speedFactor;
    }

    private static EncounterComponent.DamageType GetDamageType(SelroTor attacker, SelroTor defender)
    {
        if (attacker.ActiveActionState != SelroTor.ActionState.ATTACK)
        {
            return EncounterComponent.DamageType.Incidental;
        }
        switch (defender.ActiveActionState)
        {
            case SelroTor.ActionState.DEFEND:
                return EncounterComponent.DamageType.Partial;
            case SelroTor.ActionState.EVADE:
                return EncounterComponent.DamageType.Incidental;
            default:
                return EncounterComponent.DamageType.Full;
        }
    }

    private static void ApplyDamage(SelroTor blade, float damage, float spiritDamage)
    {
        if (damage > 0.0f || spiritDamage > 0.0f)
        {
            blade.Attributes.HandleDamage(damage, spiritDamage);
        }
    }

    /// <summary>
    /// A hit shakes the defender's stability by the closing speed and the attacker's weight; an
    /// attacking blade shakes harder, a defending one is shaken less.
    /// </summary>
    private static void ShakeStability(SelroTor attacker, SelroTor defender, float speed)
    {
        if (defender.GetState() != SelroTor.SelroTorState.ACTIVE)
        {
            return;
        }

        float strength = Mathf.Clamp01(speed * 0.25f * (0.5f + attacker.Attributes.Weight.GetValue()) * GetActionFactor(attacker, defender));
        defender.StabilityComponent.HandleImpact(strength);
    }

    private static float GetActionFactor(SelroTor attacker, SelroTor defender)
    {
        float factor = attacker.ActiveActionState == SelroTor.ActionState.ATTACK ? 1.5f : 1.0f;
        switch (defender.ActiveActionState)
        {
            case SelroTor.ActionState.DEFEND:
                factor *= 0.6f;
                break;
            case SelroTor.ActionState.EVADE:
                factor *= 0.5f;
                break;
            case SelroTor.ActionState.VULNERABLE:
                factor *= 2.0f;
                break;
        }
        return factor;
    }
}
