using UnityEngine;

/// <summary>
/// Drives straight at the target point at a boosted force. With chargeThrough set, a blade that
/// reaches the point keeps going the way it was heading instead of stopping on it.
/// </summary>
public class ChargeMovement : BaseMovement
{
    private const float k_arriveDistance = 0.25f;

    private float mBaseForceModifier;
    private float mForceModifier;
    private bool mChargeThrough;
    private Vector3 mLastDir = Vector3.zero;

    public ChargeMovement(float forceModifier, bool chargeThrough)
    {
        mBaseForceModifier = forceModifier;
        mForceModifier = forceModifier;
        mChargeThrough = chargeThrough;
    }

    public override void Start()
    {
        mLastDir = Vector3.zero;
        mForceModifier = mBaseForceModifier;
    }

    public override Vector3 Update(float dTime)
    {
        Vector3 toTarget = mTargetPos - mOwner.MoveComponent.Position();
        toTarget.y = 0.0f;

        if (toTarget.magnitude > k_arriveDistance)
        {
            mLastDir = toTarget.normalized;
            return mLastDir;
        }

        // At the target: carry on through it, or hold there.
        return mChargeThrough ? mLastDir : toTarget;
    }

    /// <summary>
    /// Changes how hard the charge drives (e.g. a relaunch's super charge) until the movement is
    /// selected again.
    /// </summary>
    public void SetForceModifier(float forceModifier)
    {
        mForceModifier = forceModifier;
    }

    public override float GetForceModifier()
    {
        return mForceModifier;
    }
}
