/*
 * Makes the blade wander. It picks random points in a square around the inherited mTargetPos,
 * picks a new one whenever the blade gets close, and returns a flat unit direction toward the
 * current point.
 */
using UnityEngine;

public class VulnerableMovement : BaseMovement
{
    private SelroTor mBlade;
    /// <summary>
    /// Half the side of the square in which new targets are picked; SetRadius changes it.
    /// </summary>
    private float mNewTargetBoxHalfSize = 2.0f;
    private Vector3 mCurrentTarget = Vector3.zero;

    public VulnerableMovement()
    {

    }
    public override void Initialize(SelroTor blade)
    {
        mBlade = blade;
    }

    public void SetRadius(float radius)
    {
        mNewTargetBoxHalfSize = radius;
    }

    public override Vector3 Update(float dTime)
    {
        if (mBlade != null)
        {
            Vector3 dist = (mCurrentTarget - mBlade.MoveComponent.Position());

            // Horizontal distance under 0.5 (0.25 squared) counts as reached; height is ignored.
            if ((dist.x * dist.x + dist.z * dist.z) < 0.25f)
            {
                // With half size 2 and a random value of 0.25, this gives -2 + 0.25 * 4 = -1.
                mCurrentTarget.x = -mNewTargetBoxHalfSize + NetworkedRandom.Instance.Value() * mNewTargetBoxHalfSize * 2;
                mCurrentTarget.y = 0.0f;
                mCurrentTarget.z = -mNewTargetBoxHalfSize + NetworkedRandom.Instance.Value() * mNewTargetBoxHalfSize * 2;

                mCurrentTarget += mTargetPos;
            }
            // Clamping runs on every update, so the target stays inside the arena.
            BaseMovement.ClampPositionToArena(ref mCurrentTarget);
            Vector3 target = mCurrentTarget - mBlade.MoveComponent.Position();

            target.y = 0.0f;
            // If the clamped target lies on the blade's position, Normalize leaves a zero vector,
            // so no direction is returned.
            target.Normalize();
            return target;
        }
        return Vector3.zero;

    }
    public override float GetForceModifier()
    {
        return 0.7f;
    }
}
