/*
 * Drives a scripted attack. The effect spawns at the origin after 0.01 s, the camera shakes
 * through it until 2.25 s, and at 2.5 s the first blade charges the second with its driving force
 * overridden to 30. The first blade collision parks both blades, flashes the light and makes
 * Update return false. Stop clears action states, spirit effects and the effect, and needs Start
 * to have set the blades.
 */
using UnityEngine;

public class AmateriosAttack : BaseAI
{
	bool mAttackExecuted = false;

	Effect mAttack = null;

	float mETime = 0, mShakeTime = 0;
	int mState = 0;

	public AmateriosAttack() : base() { }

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

		if (mState == 0 && mETime > 0.01f)
		{
			Quaternion q = new Quaternion();
			q.eulerAngles = new Vector3(0, 0, 0);

			mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Amaterios_NinjaStar", Vector3.zero, q);

			mState = 1;
		}

		// Camera shake within effect
		if(mState == 1)
		{
			// The switch to state 2 is checked before the shake, so one last shake can still run
			// on the frame that crosses 2.25 s.
			if (mETime > 2.25f)
			{
				mState = 2;
			}

			// The counter grows only while it is at or below 0.25, so each impact comes one frame
			// after it passes that value.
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
		if(mState == 2 && mETime > 2.5f)
		{
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);

			// The charge target is the second blade's position at this moment only.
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
