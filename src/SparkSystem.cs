/*
 * Scales the spark visuals of the parent blade by its speed, as a factor of the values set up in
 * the editor.
 */
using UnityEngine;

public class SparkSystem : Effect
{
    private float baseLength;
    private float baseRate;
    [SerializeField]
    public ParticleSystem LongSparks;
    [SerializeField]
    public ParticleSystem ShortSparks;
    public SparkSystem()
    {
        UseTimingManager = true;
        Location = Effect.EffectLocation.SPARK;
    }

    // Use this for initialization
    void Start()
    {
        // Captures the authored values once, so each update scales from them instead of
        // compounding earlier scaling.
        baseLength = LongSparks.GetComponent<ParticleSystemRenderer>().lengthScale;
        baseRate = ShortSparks.emissionRate;
    }

    protected override void OnUpdate()
    {
        SelroTor blade = GetComponentInParent<SelroTor>();
        if (blade != null)
        {
            // Speeds at or below 1.5 give 0, and speed 10.5 gives 1; e.g. speed 6 gives (6 - 1.5)
            // / 9 = 0.5, which halves length and rate.
            float factor = Mathf.Max(0.0f, (blade.MoveComponent.GetVelocity().magnitude - 1.5f) / 9.0f);
            LongSparks.GetComponent<ParticleSystemRenderer>().lengthScale = baseLength * factor;
            ShortSparks.emissionRate = baseRate * factor;
        }
    }

    public override bool IsAlive()
    {
        // The effect counts as alive for as long as it cannot be recycled.
        return !CanRecycle();
    }
}
