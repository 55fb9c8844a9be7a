/*
 * Scripts an attack with the laser effect, which spawns at 0.05 s; at 2.1 s the first blade
 * charges where the second blade stands, with contact sparks switched on. Unlike the sibling
 * attacks, it leaves the camera alone. On collision it holds only the first blade at z 0.5, while
 * the second keeps its current movement. Update returns false once that collision has run.
 */
using UnityEngine;

public class AnubionAttack : BaseAI
{
	bool mAttackExecuted = false;

	Effect mAttackEffect = null;

	float mETime = 0;
	int mState = 0;

	public AnubionAttack() : base() { }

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
		mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

		mETime = 0;
		mState = 0;
	}

	public override void Stop(bool earlyStop)
	{
		// Sparks are turned on here as well, so they end up on even if the run stops before the
		// charge at 2.1 s.
		mBlade1.EffectComponent.SetContactSparksActive(true);
		mBlade2.EffectComponent.SetContactSparksActive(true);

		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

		mBlade1.RenderEffectComponent.ActivateRotation(false);
		mBlade1.MoveComponent.OverrideDrivingForce(false);

		KillSpiritEffects(false);

		mBlade1 = null;
		mBlade2 = null;

		if (mAttackEffect != null)
		{
			mAttackEffect.Stop();
            mAttackEffect.Kill();
            mAttackEffect = null;
		}
	}

	public override bool Update (float dTime)
	{
		mETime += dTime;

		// Start attack
		if(mState == 0 && mETime > 0.05f)
		{
			Quaternion q = new Quaternion();
			q.eulerAngles = new Vector3(0, 0, 0);

			mAttackEffect = EffectManager.Instance.PlayEffect("VFX/A_LaserAttack", new Vector3(0, 0, 0), q);
			mState = 1;
		}

		// Move blade
		if(mState == 1 && mETime > 2.1f)
		{
			Vector3 target = mBlade2.MoveComponent.Position();
			mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(target);
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);
            mState = 2;
		}

		return !mAttackExecuted;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		if (!mAttackExecuted)
		{
			Vector3 pos1 = new Vector3(0, 0, 0.5f);
			MaintainPositionMovement m1 = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			m1.SetTargetPos(pos1);

			mETime = 0f;

			CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0f), 5, 0.5f);

			mAttackExecuted = true;
		}
	}

	public override bool ProximitySlowMotionActive ()
	{
		return true;
	}
}
