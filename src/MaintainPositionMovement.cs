using UnityEngine;

/// <summary>
/// Holds the blade on a point: the push shrinks as it nears the point, so it settles there. Start
/// takes the blade's present position; SetTargetPos moves the point.
/// </summary>
public class MaintainPositionMovement : BaseMovement
{
    private const float k_fullForceDistance = 1.0f;

    public override void Start()
    {
        SetTargetPos(mOwner.MoveComponent.Position());
    }

    public override Vector3 Update(float dTime)
    {
        Vector3 toTarget = mTargetPos - mOwner.MoveComponent.Position();
        toTarget.y = 0.0f;
        float dist = toTarget.magnitude;
        if (dist < 0.001f)
        {
            return Vector3.zero;
        }
        return toTarget * (Mathf.Min(dist, k_fullForceDistance) / (dist * k_fullForceDistance));
    }
}
