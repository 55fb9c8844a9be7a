/*
 * Runs an attack on a vulnerable blade. Blade1 charges at blade2, which is put into VULNERABLE
 * movement. The first reported blade collision sets mAttackExecuted, which stops the per-frame
 * re-aiming and makes Update return false.
 */
using UnityEngine;

public class AttackVulnerableAI : BaseAI 
{
  bool mAttackExecuted;
  float mETime;

  public override void Start(SelroTor blade1, SelroTor blade2)
  {
    mAttackExecuted = false;
    mBlade1 = blade1;
    mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
    mBlade2 = blade2;
    mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
    mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(mBlade2.MoveComponent.Position());
    // Blade2 keeps this vulnerable movement while the charge, retargeted each update, runs.
    mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.VULNERABLE);
    mETime = 0;
  }

  public override void Stop(bool earlyStop)
  {
    mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
    mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
    mBlade1 = null;
    mBlade2 = null;
  }

  public override bool Update(float dTime)
  {
    mETime += dTime;

    if (mAttackExecuted == false)
    {
      // Blade2's position is read again on each call, so the charge tracks blade2 while it drifts.
      mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(mBlade2.MoveComponent.Position());
    }

    return mAttackExecuted == false;
  }

  public override void HandleBladeCollision(Vector3 pos)
  {
    mAttackExecuted = true;
  }
}
