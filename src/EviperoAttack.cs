/*
 * Runs a short combat attack. After 0.05 seconds it plays a tail effect at a fixed position and
 * tilt. Just after 0.065 seconds blade1 charges blade2's position with a driving force of 30. A
 * collision pins both blades, flashes the light and moves to state 3 with the clock restarted.
 * State 4 follows 0.05 seconds later and ends the AI. Stop clears the states, the rotation, the
 * force override and the spirit effects.
 */
using UnityEngine;

public class EviperoAttack : BaseAI
{
	private bool mAttackExecuted;
	private float mETime;
	/// <summary>
	/// Steps: 0 waits for the effect, 1 waits to charge, 2 charges until a collision, 3 is the
	/// brief wait after the hit, and 4 is done.
	/// </summary>
	private int mState;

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
	}

	public override bool Update(float dTime)
	{
		mETime += dTime;

		if (mState == 0 && mETime > 0.05f)
		{
			Quaternion rotation;
			rotation = new Quaternion();
			rotation.eulerAngles = new Vector3(23.08f, 0f, 0f);
			EffectManager.Instance.PlayEffect("VFX/Tail", new Vector3(0f, 2.99f, -10.91f), rotation, null);
			mState = 1;
		}
		// The effect fires at a little over 0.05 s and the charge at a little over 0.065 s. With
		// ordinary frame times, both often happen on consecutive frames.
		if (mState == 1 && mETime > 0.065f)
		{
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);

			Vector3 enemyPosition = mBlade2.MoveComponent.Position();
			mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(enemyPosition);

			mState = 2;
		}
		if (mState == 3 && mETime > 0.05f)
		{
			mState = 4;
		}

		// Stays true until state 4, which needs a collision first.
		return mState != 4;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		if (!mAttackExecuted)
		{
			Vector3 posBlade1 = new Vector3(0, 0, 0.5f);	// just a test
			var moveMovement1 = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			moveMovement1.SetTargetPos(posBlade1);
			Vector3 posBlade2 = posBlade1;
			// Unlike the other attacks, blade2 is held in front at z 2.75, with blade1 at z 0.5.
			posBlade2.z = 2.75f;
			var moveMovement2 = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			moveMovement2.SetTargetPos(posBlade2);

			mETime = 0f;
			CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0), 5f, 0.5f);

			mAttackExecuted = true;
			// Only this path reaches state 3, and the clock restarts so the final 0.05 s is timed
			// from the hit.
			mState = 3;
			mETime = 0.0f;
		}
	}

	public override bool ProximitySlowMotionActive()
	{
		return true;
	}
}
