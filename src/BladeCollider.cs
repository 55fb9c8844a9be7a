using UnityEngine;

/// <summary>
/// The blade-against-blade collision step, run once a frame after the blades have moved. When
/// the two blades' collision circles overlap they bounce apart (an impulse weighted by each
/// blade's weight), each takes a hit from the other (attack, closing speed, action states and
/// level difference against its defence and stability), and the hit is handed to both blades'
/// buffs and spirits and to the AI.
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

        // Only the server (or a game on one device) decides damage; the other peer gets the
        // positions through the networked variables.
        if (!NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer())
        {
            ApplyHit(bladeA, bladeB, speed);
            ApplyHit(bladeB, bladeA, speed);
        }

        bladeA.HandleImpact(hitPos);
        bladeB.HandleImpact(hitPos);
        bladeA.HandleSpiritImpact(hitPos);
        bladeB.HandleSpiritImpact(hitPos);

        AIBrain.Instance.HandleBladeCollision(hitPos);

        if (!BattleSimulator.Instance.IsActive())
        {
            EffectManager.Instance.PlayEffect("VFX/Emitters/ClashSystem", hitPos, Quaternion.identity);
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
    /// The defender takes the attacker's hit. An attacking blade hits harder; a defending or
    /// evading blade takes less, a vulnerable one more. The hit also shakes the defender's
    /// stability by the attacker's weight.
    /// </summary>
    private static void ApplyHit(SelroTor attacker, SelroTor defender, float speed)
    {
        // The attract battle behind the title screen is never decided.
        if (defender.GetState() != SelroTor.SelroTorState.ACTIVE || GameStateManager.Instance.GetCurrentState() is IntroState)
        {
            return;
        }

        float hitPower = attacker.Attributes.Attack.GetValue() * GetActionFactor(attacker, defender) * AIBrain.Instance.GetLevelDiffDamageModifier(attacker);
        defender.Attributes.HandleHit(hitPower, speed);

        float strength = Mathf.Clamp01(speed * 0.5f * (0.5f + attacker.Attributes.Weight.GetValue()));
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
