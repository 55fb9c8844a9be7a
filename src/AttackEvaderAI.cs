/*
 * Runs one attack exchange in which blade1 attacks and blade2 evades. Start sets both action
 * states and aims the blades, and Update repeats that aiming each frame. HandleBladeCollision sets
 * mAttackExecuted, after which Update stops re-aiming and returns false. Stop resets both states
 * to NONE and nulls the blade references, so Update and Stop both rely on Start having run first.
 */
using UnityEngine;

public class AttackEvaderAI : BaseAI 
{
  bool mAttackExecuted;

  public override bool IsCombatAI()
  {
    return true;
  }

  public override void Start(SelroTor blade1, SelroTor blade2)
  {
    mAttackExecuted = false;
    mBlade1 = blade1;
    mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
    mBlade2 = blade2;
    mBlade2.ActiveActionState = SelroTor.ActionState.EVADE;
    // With a stamina buff on blade2, only blade1 gets a charge, aimed at blade2's current
    // position, and blade2's movement is left as it is. Without the buff, both blades charge at
    // the shared point that AIBrain supplies.
    if (mBlade2.HasBuff(BaseBuff.BuffType.STAMINA) == true)
    {
      mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(mBlade2.MoveComponent.Position());
    }
    else
    {
      var attackLocation = AIBrain.Instance.GetAttackLocationBetweenBlades();
      mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(attackLocation);
      mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(attackLocation);
    }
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
    if (mAttackExecuted == false)
    {
      // Start's targeting is repeated every frame, so the charge target follows blade2 and reacts
      // if its stamina buff appears or lapses.
      if (mBlade2.HasBuff(BaseBuff.BuffType.STAMINA) == true)
      {
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(mBlade2.MoveComponent.Position());
      }
      else
      {
        var attackLocation = AIBrain.Instance.GetAttackLocationBetweenBlades();
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(attackLocation);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(attackLocation);
      }
    }

    return mAttackExecuted == false;
  }

  public override void HandleBladeCollision(Vector3 pos)
  {
    mAttackExecuted = true;
  }
}
