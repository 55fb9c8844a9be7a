using UnityEngine;

/// <summary>
/// Runs round an ellipse centred on the arena. SetRadii takes the direction of the first axis and
/// the radius along it, then the radius across it.
/// </summary>
public class ElipseMovement : BaseMovement
{
    private const float k_minRadius = 0.5f;
    private const float k_leadAngle = 0.5f;

    private Vector3 mAxis = Vector3.forward;
    private float mRadiusA = 3.0f;
    private float mRadiusB = 2.0f;

    public void SetRadii(Vector3 axis, float radiusA, float radiusB)
    {
        axis.y = 0.0f;
        mAxis = axis.sqrMagnitude > 0.0001f ? axis.normalized : Vector3.forward;

        float maxRadius = Mathf.Max(k_minRadius, ArenaManager.Instance.GetBoundsRadius());
        mRadiusA = Mathf.Clamp(Mathf.Abs(radiusA), k_minRadius, maxRadius);
        mRadiusB = Mathf.Clamp(Mathf.Abs(radiusB), k_minRadius, maxRadius);
    }

    public override Vector3 Update(float dTime)
    {
        Vector3 across = new Vector3(-mAxis.z, 0.0f, mAxis.x);
        Vector3 pos = mOwner.MoveComponent.Position();
        pos.y = 0.0f;

        // Where on the ellipse the blade is now, then aim a little further round.
        float angle = Mathf.Atan2(Vector3.Dot(pos, across) / mRadiusB, Vector3.Dot(pos, mAxis) / mRadiusA);
        angle += k_leadAngle;

        Vector3 target = mAxis * (Mathf.Cos(angle) * mRadiusA) + across * (Mathf.Sin(angle) * mRadiusB);
        return FlatDirectionTo(target);
    }
}
