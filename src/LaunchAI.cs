/*
 * Puts both blades on elliptical movement unless both already use it. If either one differs, both
 * are rebuilt. Each ellipse is built from the point one unit along the blade's velocity, whose
 * normalized direction becomes the center argument. The radii depend on how closely the velocity
 * lines up with that direction.
 */
using UnityEngine;

public class LaunchAI : BaseAI
{
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        if (mBlade1.MoveComponent.GetMovementType() != BaseMovement.MovementType.ELIPSE || mBlade2.MoveComponent.GetMovementType() != BaseMovement.MovementType.ELIPSE)
        {
            ElipseMovement m = (ElipseMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.ELIPSE);
            Vector3 offset = mBlade1.MoveComponent.GetVelocity().normalized;
            Vector3 pos = mBlade1.MoveComponent.Position() + offset;
            Vector3 center = pos.normalized;
            // dot is 0 when the velocity lies along the center direction and 1 when it is
            // perpendicular. For example, aligned gives radii 7.5 and 2.5, and perpendicular gives
            // 2.5 and 7.5.
            float dot = 1f - Mathf.Abs(Vector3.Dot(center, offset));

            float xRadius = 5f;
            m.SetRadii(center, xRadius * .5f + xRadius * (1f - dot), Mathf.Max(0f, xRadius * .5f + xRadius * dot));
            m = (ElipseMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.ELIPSE);
            offset = mBlade2.MoveComponent.GetVelocity().normalized;
            pos = mBlade2.MoveComponent.Position() + offset;
            center = pos.normalized;
            // For the second blade the value is doubled, giving a range of 0 to 2, and it is
            // subtracted in the second radius, which Mathf.Max clamps at 0. For example, |cos|
            // 0.75 gives 0.5, so the radii are 5 and 0.
            dot = (1f - Mathf.Abs(Vector3.Dot(center, offset))) * 2f;
            
            m.SetRadii(center, xRadius * .5f + xRadius * (1f - dot), Mathf.Max(0f, xRadius * .5f - xRadius * dot));
        }
    }
}
