/*
 * Puts both blades into CIRCLE movement and resets the camera to the battle default; only Start is
 * overridden.
 */
using UnityEngine;

public class SetupAttackAttackAI : BaseAI
{
    public SetupAttackAttackAI() : base() { }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);
        CameraManager.Instance.SetToBattleDefault();
    }
}
