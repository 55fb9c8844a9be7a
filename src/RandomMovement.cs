using UnityEngine;

/// <summary>
/// Wanders between random points of the arena, picking a new one once within k_arriveDistance
/// of the current one. SetTargetPos sets the next point to head for.
/// </summary>
public class RandomMovement : BaseMovement
{
    private const float k_arriveDistance = 0.5f;
    private const float k_arenaFraction = 0.7f;

    public override void Start()
    {
        SetTargetPos(RandomArenaPoint(k_arenaFraction));
    }

    public override Vector3 Update(float dTime)
    {
        Vector3 toTarget = mTargetPos - mOwner.MoveComponent.Position();
        toTarget.y = 0.0f;
        if (toTarget.magnitude < k_arriveDistance)
        {
            SetTargetPos(RandomArenaPoint(k_arenaFraction));
        }
        return FlatDirectionTo(mTargetPos);
    }

    public override float GetForceModifier()
    {
        return 0.8f;
    }
}
