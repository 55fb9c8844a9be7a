/*
 * Sets a victory pose. Blade2 holds still, and blade1 circles it if blade1's hit points exceed
 * 0.2; otherwise blade1 also holds still.
 */
using UnityEngine;

public class VictoryDanceAI : BaseAI
{
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;
        bool isScanning = (state != null && state.IsScanning());

        // Blade1
        if (mBlade1.Attributes.GetHitPoints() > 0.2f)
        {
            CircleMovement movement = (CircleMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);
            movement.SetTargetPos(mBlade2.MoveComponent.Position());

            // The radius is 2.0 while a launch-state scan runs, 1.25 if blade2 is exploding, and
            // 0.75 otherwise. Any state other than LaunchState counts as not scanning.
            if (isScanning)
                movement.SetRadius(2.0f);
            else if (mBlade2.IsExploding)
                movement.SetRadius(1.25f);
            else
                movement.SetRadius(0.75f);
        }
        else
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);

        // Blade2
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
    }
}
