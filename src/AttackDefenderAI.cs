/*
 * Drives a plain attack against a defending blade. If the defender has a shield buff, only the
 * attacker charges it; otherwise both blades charge a meeting point taken from AIBrain. Update
 * repeats that targeting every frame and returns true until HandleBladeCollision sets the flag,
 * after which the targets stop updating.
 */
using UnityEngine;

public class AttackDefenderAI : BaseAI
{
	bool mAttackExecuted = false;

	public AttackDefenderAI() : base() { }

	public override bool IsCombatAI()
	{
		return true;
	}
		
	public override void Start (SelroTor blade1, SelroTor blade2)
	{
		mAttackExecuted = false;

		mBlade1 = blade1;
		mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

		mBlade2 = blade2;
		mBlade2.ActiveActionState = SelroTor.ActionState.DEFEND;

		if(mBlade2.HasBuff(BaseBuff.BuffType.SHIELD))
		{
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(mBlade2.MoveComponent.Position());
		}
		else
		{
			Vector3 pos = AIBrain.Instance.GetAttackLocationBetweenBlades();
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(pos);
			mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(pos);
		}
	}

	public override void Stop(bool earlyStop)
	{
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

		mBlade1 = null;
		mBlade2 = null;
	}

	public override bool Update (float dTime)
	{
		// Keep updating position till attack executed to avoid being off
		if(!mAttackExecuted)
		{
			// This is rechecked each frame, so the plan switches if the shield buff appears or
			// ends mid-run.
			if(mBlade2.HasBuff(BaseBuff.BuffType.SHIELD))
			{
				mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(mBlade2.MoveComponent.Position());
			}
			else
			{
				Vector3 pos = AIBrain.Instance.GetAttackLocationBetweenBlades();
				mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(pos);
				mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(pos);
			}
		}

		return !mAttackExecuted;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		// This is set on any collision without a guard, so repeated hits just keep it true.
		mAttackExecuted = true;
	}
}
