/*
 * Picks a random point in a 3-unit square centred on the other blade, or on the origin when there
 * is none, and clamps it to the arena. Update picks again whenever the blade comes within 0.5
 * units of that point, ignoring height, and always steers toward it.
 */
using UnityEngine;

/// <summary>
/// Wanders between random points close to the other blade, so it keeps closing in on it while
/// not charging straight.
/// </summary>
public class RandomSeekerMovement : BaseMovement
{
    private const float k_arriveDistance = 0.5f;
    private const float k_seekRadius = 1.5f;

    public override void Start()
    {
        PickTarget();
    }

    public override Vector3 Update(float dTime)
    {
        Vector3 toTarget = mTargetPos - mOwner.MoveComponent.Position();
        toTarget.y = 0.0f;
        if (toTarget.magnitude < k_arriveDistance)
        {
            PickTarget();
        }
        return FlatDirectionTo(mTargetPos);
    }

    private void PickTarget()
    {
        Vector3 centre = Vector3.zero;
        SelroTor other = BladeManager.Instance.GetOtherBlade(mOwner);
        if (other != null)
        {
            centre = other.MoveComponent.Position();
        }

        // Two draws, x then z, each giving -1.5 + r*3. For example, r=0.25 gives an offset of
        // -0.75.
        Vector3 target = centre + new Vector3(-k_seekRadius + NetworkedRandom.Instance.Value() * k_seekRadius * 2.0f, 0.0f,
                                              -k_seekRadius + NetworkedRandom.Instance.Value() * k_seekRadius * 2.0f);
        ClampPositionToArena(ref target);
        SetTargetPos(target);
    }
}
