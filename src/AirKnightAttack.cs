/*
 * Runs a scripted attack in which the first blade attacks and the second is left vulnerable.
 * Update adds dTime to mETime and steps mState from spawning the attack effect to, after 3 s,
 * charging the first blade at the second. HandleBladeCollision ends the run by parking both blades
 * and flashing the light. Update returns true until that first collision. Stop reads both blade
 * references before clearing them, so it relies on Start having run.
 */
using UnityEngine;

public class AirKnightAttack : BaseAI
{
	bool mAttackExecuted = false;

	Effect mAttack = null;

	float mETime = 0;
	int mState = 0;

	public AirKnightAttack() : base() { }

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
			mAttack = null;
		}
	}

	public override bool Update (float dTime)
	{
		mETime += dTime;

		// Start attack
		if (mState == 0 && mETime > 0.0f && mAttack == null)
		{
			Quaternion q = new Quaternion();
			q.eulerAngles = new Vector3(0, 0, 0);

			// Reached on the first frame, since mETime starts at 0 and any positive dTime passes
			// the check; the mAttack null test keeps the effect from spawning twice.
			mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_AirKnight_Attack", Vector3.zero, q);
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.COPYCAMERA, mAttack.transform);
			mState = 1;
		}

		// Move blade
		if(mState == 1 && mETime > 3f)
		{
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);

			// The target is read only once, so the charge heads for where the second blade stood
			// at 3 s even if it moves later.
			Vector3 target = mBlade2.MoveComponent.Position();
			mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(target);

			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 3.5f, new Vector3(1f, 0.5f, 0f), new Vector3(2f, 1f, 0f));
			mState = 3;
		}

		return !mAttackExecuted;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		if (!mAttackExecuted)
		{
			// Leaves the blades 3 units apart on z, the attacker at 0.25 and the defender at
			// -2.75.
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
