/*
 * Sets the first blade circling and picks the second blade's movement by its buff: with a SHIELD
 * buff it holds the origin, otherwise it wanders under RANDOM movement. The camera goes to the
 * battle default.
 */
using UnityEngine;

public class SetupAttackDefendAI : BaseAI
{
    public SetupAttackDefendAI() : base() { }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);

        if (mBlade2.HasBuff(BaseBuff.BuffType.SHIELD))
        {
            MaintainPositionMovement mpMovement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            mpMovement.SetTargetPos(Vector3.zero);
        }
        else
        {
            RandomMovement randomMovement = (RandomMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.RANDOM);
            // The target is half the current position, so (6,0,-4) gives (3,0,-2), halfway toward
            // the origin.
            randomMovement.SetTargetPos(mBlade2.MoveComponent.Position() * 0.5f);
        }
        CameraManager.Instance.SetToBattleDefault();
    }
}
