/*
 * Makes the blades clash repeatedly. Blade1 attacks, blade2 is vulnerable, and both charge the
 * point between them. Each collision outside a retreat lowers the clash count. While clashes
 * remain, the blades charge 3 units apart along the line joining them, and after 0.2 seconds
 * Update sends them back in. Stop also removes any speed boost from blade1.
 */
using UnityEngine;

public class DuelAttackClashAI : BaseAI
{
	private readonly int k_minNumClashes = 2;
	private readonly int k_maxNumClashes = 4;
	private int mNumClashes;
	private float mRetreatTime;
	private bool mRetreating;

	public override bool IsCombatAI()
	{
		return true;
	}

	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		// Two clashes: the first hit causes one retreat, and the second hit brings the count to 0,
		// so Update returns false.
		mNumClashes = 2;
		mRetreating = false;

		mBlade1 = blade1;
		mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
		mBlade2 = blade2;
		mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

		CameraManager.Instance.SetToBattleDefault();

		Attack();
	}
	public override void Stop(bool earlyStop)
	{
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		if (mBlade1.HasBuff(BaseBuff.BuffType.SPEEDBOOST))
		{
			mBlade1.RemoveBuff(BaseBuff.BuffType.SPEEDBOOST);
		}

		mBlade1 = null;
		mBlade2 = null;
	}

	public override bool Update(float dTime)
	{
		if (mNumClashes > 0)
		{
			if (mRetreating)
			{
				mRetreatTime -= dTime;
				if (mRetreatTime <= 0f)
				{
					mRetreating = false;
					Attack();
				}
			}
			else
			{
				// Outside a retreat, the attack point is recomputed every frame so that both
				// charges keep aiming between the blades.
				Attack();
			}
		}

		// Once the count reaches zero, nothing more is issued and the AI ends.
		return mNumClashes > 0;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		// Contacts during a retreat are ignored, so one touch cannot count twice.
		if (!mRetreating)
		{
			mNumClashes--;
			if (mNumClashes > 0)
			{
				mRetreating = true;
				mRetreatTime = 0.2f;
				// run away from each other
				Vector3 direction = mBlade2.transform.position - mBlade1.transform.position;
				direction.Normalize();
				mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(mBlade1.MoveComponent.Position() + direction * -3f);
				mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(mBlade2.MoveComponent.Position() + direction * 3f);
			}
		}
	}

	private void Attack()
	{
		Vector3 attack = AIBrain.Instance.GetAttackLocationBetweenBlades();
		mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(attack);

		mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(attack);
	}
}
