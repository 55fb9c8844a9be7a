/*
 * Plays a timed combat attack. After 0.01 seconds an effect plays at the origin, turned -45
 * degrees in yaw. The camera shakes about every quarter second until 3.2 seconds. At 3.4 seconds
 * blade1 charges blade2 with a driving force of 30, under a first-person camera. The first
 * HandleBladeCollision pins both blades and flashes the light, and the AI ends on the next Update.
 * Stop clears the states, the force override and the spirit effects, and it stops the effect.
 */
using UnityEngine;

public class DullahanAttack : BaseAI
{
	private bool mAttackExecuted;
	private Effect mAttack;
	private float mETime;
	private int mState;
	/// <summary>
	/// Accumulates time between shakes during state 1.
	/// </summary>
	private float mShakeTime;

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
		mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
		mETime = 0.0f;
		mState = 0;
	}
	public override void Stop(bool earlyStop)
	{
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade1.RenderEffectComponent.ActivateRotation(false, 0.0f);
		mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);
		this.KillSpiritEffects(false);
		mBlade1 = null;
		mBlade2 = null;
		if (mAttack != null)
		{
			mAttack.Stop(true);
			mAttack = null;
		}
	}

	public override bool Update(float dTime)
	{
		mETime += dTime;

		if (mState == 0 && mETime > 0.01f)
		{
			Quaternion rotation;
			rotation = new Quaternion();
			rotation.eulerAngles = new Vector3(0.0f, -45.0f, 0.0f);

			mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Dullahan_LazerEyes", Vector3.zero, rotation, null);

			// The effect reference is kept so that Stop can stop it.
			mState = 1;
		}

		if (mState == 1)
		{
			if (mETime > 3.2f)
			{
				mState = 2;
			}

			// Throttles the shake: dTime accumulates until it passes 0.25, one impact fires, and
			// the timer resets, so shakes come roughly every quarter second.
			if (mShakeTime > 0.25f)
			{
				CameraManager.Instance.PlayCameraImpact(true);
				mShakeTime = 0f;
			}
			else
			{
				mShakeTime += dTime;
			}
		}

		if (mState == 2 && mETime > 3.4f)
		{
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);

			Vector3 enemyPosition = mBlade2.MoveComponent.Position();
			mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(enemyPosition);

			// A first-person view from blade1 toward blade2 for the charge.
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1, 0.5f, 0), new Vector3(2, 1, 0));

			mState = 3;
		}

		// Depends only on the collision flag, so the AI ends whatever state it is in.
		return !mAttackExecuted;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		if (!mAttackExecuted)
		{
			Vector3 posBlade1 = new Vector3(0, 0, 0.25f);	// just a test
			var moveMovement1 = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			moveMovement1.SetTargetPos(posBlade1);
			Vector3 posBlade2 = posBlade1;
			// Blade2 is held 3 units behind blade1 on z.
			posBlade2.z = -2.75f;
			var moveMovement2 = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			moveMovement2.SetTargetPos(posBlade2);

			mETime = 0f;
			CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0), 5f, 0.5f);

			mAttackExecuted = true;
		}
    }

	public override bool ProximitySlowMotionActive()
	{
		return true;
	}
}
