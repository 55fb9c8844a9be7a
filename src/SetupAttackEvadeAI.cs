/*
 * Swaps the roles of the unshielded defend case: the second blade circles while the first wanders
 * under RANDOM movement toward half its current position, and the camera goes to the battle
 * default.
 */
using UnityEngine;

public class SetupAttackEvadeAI : BaseAI
{
    public SetupAttackEvadeAI() : base() { }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);

        RandomMovement randomMovement = (RandomMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.RANDOM);
        randomMovement.SetTargetPos(mBlade1.MoveComponent.Position() * 0.5f);
        CameraManager.Instance.SetToBattleDefault();
    }
}
