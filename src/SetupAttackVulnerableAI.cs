/*
 * Sets the first blade circling and the second into VULNERABLE movement, then resets the camera to
 * the battle default.
 */
using UnityEngine;

public class SetupAttackVulnerableAI : BaseAI
{
    public SetupAttackVulnerableAI() : base() { }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.VULNERABLE);
        CameraManager.Instance.SetToBattleDefault();
    }
}
