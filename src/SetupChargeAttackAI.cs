/*
 * Moves the two blades to opposite sides of the arena along the line that joins them. Each blade
 * is held there by a maintain-position movement, and the camera then blends back to the battle
 * default.
 */
using UnityEngine;

public class SetupChargeAttackAI : BaseAI 
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mBlade1 = blade1;
		this.mBlade2 = blade2;
        
        //Position blades for attack
        Vector3 p1 = this.mBlade1.MoveComponent.Position();
        Vector3 p2 = this.mBlade2.MoveComponent.Position();

        // Zeroing both heights keeps the direction horizontal, so the targets stay on the arena
        // floor plane.
        p1.y = p2.y = 0f;
        Vector3 toPosB2 = (p2 - p1).normalized;

        float arenaBoundsRad = ArenaManager.Instance.GetBoundsRadius();

        MaintainPositionMovement maintainMove = (MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        // Blade 1 goes a full bounds radius from the origin, away from blade 2; blade 2 stops at
        // 80% on its own side. With a radius of 10 the targets are -10 and +8 along the axis.
        maintainMove.SetTargetPos(toPosB2 * -arenaBoundsRad);

        maintainMove = (MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainMove.SetTargetPos(toPosB2 * arenaBoundsRad * 0.80f);

        // Make sure the camera is blended
        CameraManager.Instance.SetToBattleDefault();
    }
}
