using UnityEngine;

/// <summary>
/// Dodges from side to side about the point it held when started, switching sides every
/// k_switchTime seconds.
/// </summary>
public class JukeMovement : BaseMovement
{
    private const float k_switchTime = 0.5f;
    private const float k_jukeDistance = 1.0f;

    private float mTime;
    private float mSide = 1.0f;

    public override void Start()
    {
        SetTargetPos(mOwner.MoveComponent.Position());
        mTime = 0.0f;
        mSide = NetworkedRandom.Instance.Value() < 0.5f ? -1.0f : 1.0f;
    }

    public override Vector3 Update(float dTime)
    {
        mTime += dTime;
        if (mTime >= k_switchTime)
        {
            mTime -= k_switchTime;
            mSide = -mSide;
        }

        // Sideways relative to the other blade, so the juke crosses its line of attack.
        Vector3 across = Vector3.right;
        SelroTor other = BladeManager.Instance.GetOtherBlade(mOwner);
        if (other != null)
        {
            Vector3 toOther = other.MoveComponent.Position() - mTargetPos;
            toOther.y = 0.0f;
            if (toOther.sqrMagnitude > 0.0001f)
            {
                toOther.Normalize();
                across = new Vector3(-toOther.z, 0.0f, toOther.x);
            }
        }

        Vector3 target = mTargetPos + across * (mSide * k_jukeDistance);
        ClampPositionToArena(ref target);
        return FlatDirectionTo(target);
    }

    public override float GetForceModifier()
    {
        return 1.2f;
    }
}
