/*
 * Teleports blade 1 to a point 8 units along +z and blade 2 to the origin, and pins each there
 * with a maintain-position movement. It then resets the camera to the battle default.
 */
using UnityEngine;

public class SetupInstantCenterCharge : BaseAI 
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mBlade1 = blade1;
		this.mBlade2 = blade2;

        Vector3 startPos = new Vector3(0f, 0f, 8.0f);
        blade1.MoveComponent.Teleport(startPos, Vector3.zero, true);

        // The hold target equals the teleport point, so the blade stays exactly where it landed.
        MaintainPositionMovement maintainMove = (MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainMove.SetTargetPos(startPos);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        maintainMove = (MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainMove.SetTargetPos(Vector3.zero);

        // Make sure the camera is blended
        CameraManager.Instance.SetToBattleDefault();
    }
}
