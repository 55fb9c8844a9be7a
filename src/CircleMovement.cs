using UnityEngine;

/// <summary>
/// Orbits a centre point at a set radius, steering back onto the circle when off it. Start
/// centres the orbit on the arena and takes the blade's present distance as the radius.
/// </summary>
public class CircleMovement : BaseMovement
{
    private const float k_minRadius = 0.5f;
    private const float k_radialGain = 1.5f;

    private float mRadius = 2.0f;
    private float mDirection = 1.0f;

    public override void Initialize(SelroTor blade)
    {
        base.Initialize(blade);

        // Blades circle the way they spin.
        mDirection = (blade.Top != null && blade.Top.CounterSpin) ? -1.0f : 1.0f;
    }

    public override void Start()
    {
        mTargetPos = Vector3.zero;
        Vector3 pos = mOwner.MoveComponent.Position();
        pos.y = 0.0f;
        float maxRadius = Mathf.Max(k_minRadius, ArenaManager.Instance.GetBoundsRadius() * 0.75f);
        mRadius = Mathf.Clamp(pos.magnitude, 1.5f, maxRadius);
    }

    public void SetRadius(float radius)
    {
        mRadius = Mathf.Max(k_minRadius, radius);
    }

    public override Vector3 Update(float dTime)
    {
        Vector3 offset = mOwner.MoveComponent.Position() - mTargetPos;
        offset.y = 0.0f;
        float dist = offset.magnitude;

        Vector3 radial = dist > 0.001f ? offset / dist : Vector3.right;
        Vector3 tangent = new Vector3(-radial.z, 0.0f, radial.x) * mDirection;

        // Pushes outwards when inside the circle and inwards when outside it.
        Vector3 dir = tangent + radial * ((mRadius - dist) * k_radialGain);
        return dir.normalized;
    }
}
