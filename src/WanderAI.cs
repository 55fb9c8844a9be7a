/*
 * Sets both blades to random movement and restores the default battle camera, all during Start.
 */
using UnityEngine;

public class WanderAI : BaseAI
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.RANDOM);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.RANDOM);

        CameraManager.Instance.SetToBattleDefault();
	}
}
