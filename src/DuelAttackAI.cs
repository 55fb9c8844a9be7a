/*
 * Runs a mutual charge: both blades are set to ATTACK, and each charges the attack point that
 * AIBrain computes between them. Until the first collision, every Update recomputes that point and
 * reissues both charges, so the target follows the blades as they move. The first collision resets
 * the camera and sets the flag, and the next Update returns false. Stop clears both action states.
 */
using UnityEngine;

public class DuelAttackAI : BaseAI
{
	private bool mAttackExecuted;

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
		mBlade2.ActiveActionState = SelroTor.ActionState.ATTACK;

		Vector3 attack = AIBrain.Instance.GetAttackLocationBetweenBlades();
		mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(attack);

		CameraManager.Instance.SetToBattleDefault();

		mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(attack);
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
		if (!mAttackExecuted)
		{
			Vector3 attack = AIBrain.Instance.GetAttackLocationBetweenBlades();
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(attack);
			mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(attack);
		}

		// Returns false on the first Update after a collision.
		return !mAttackExecuted;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		if (!mAttackExecuted)
		{
			CameraManager.Instance.SetToBattleDefault();
			mAttackExecuted = true;
		}
	}

	public override bool ProximitySlowMotionActive()
	{
		// Proximity slow motion stays off for this duel.
		return false;
	}
}
