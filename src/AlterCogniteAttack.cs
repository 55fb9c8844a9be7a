/*
 * Runs a scripted attack whose states go in order: spawn the effect at 0.01 s, shake the camera
 * while it plays, then at 3 s charge the first blade at the second. HandleBladeCollision acts
 * once, parking both blades 3 units apart on z and flashing the light, after which Update returns
 * false. Stop stops any live effect and clears the blade references, so it must follow Start.
 */
using UnityEngine;

public class AlterCogniteAttack : BaseAI
{
	bool mAttackExecuted = false;

	Effect mAttack = null;

	float mETime = 0, mShakeTime = 0;
	int mState = 0;

	public AlterCogniteAttack() : base() { }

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
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

		mBlade1.RenderEffectComponent.ActivateRotation(false);
		mBlade1.MoveComponent.OverrideDrivingForce(false);

		KillSpiritEffects(false);

		mBlade1 = null;
		mBlade2 = null;

		if (mAttack != null)
		{
			mAttack.Stop();
			mAttack = null;
		}
	}

	public override bool Update (float dTime)
	{
		mETime += dTime;

		// Start attack
		if (mState == 0 && mETime > 0.01f)
		{
			Quaternion q = new Quaternion();
			// The effect sits at the origin, turned -45 degrees about the vertical axis.
			q.eulerAngles = new Vector3(0, -45, 0);

			mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_AC_Attack", Vector3.zero, q);

			mState = 1;
		}

		// Camera shake within effect
		if(mState == 1)
		{
			// State 2 is set before the shake check, so the shake still runs on the frame that
			// crosses 2.5 s; from 2.5 s to 3 s nothing else happens.
			if (mETime > 2.5f)
			{
				mState = 2;
			}

			// An impact fires on the frame after the counter passes 0.25, and then the counter
			// restarts; at 60 fps that is about every 17 frames, roughly 0.28 s.
			if (mShakeTime > 0.25f)
			{
				CameraManager.Instance.PlayCameraImpact();
				mShakeTime = 0;
			}
			else
			{
				mShakeTime += dTime;
			}
		}

		// Move blade
		if(mState == 2 && mETime > 3f)
		{
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);

            Vector3 target = mBlade2.MoveComponent.Position();
			mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(target);

			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1f, 0.5f, 0f), new Vector3(2f, 1f, 0f));
			mState = 3;
		}

		return !mAttackExecuted;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		if (!mAttackExecuted)
		{
			Vector3 pos1 = new Vector3(0, 0, 0.25f);
			MaintainPositionMovement m1 = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			m1.SetTargetPos(pos1);

			Vector3 pos2 = new Vector3(0, 0, -2.75f);
			MaintainPositionMovement m2 = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			m2.SetTargetPos(pos2);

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
