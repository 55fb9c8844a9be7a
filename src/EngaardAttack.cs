/*
 * Runs a timed combat attack. Once 0.5 seconds have passed and no effect is held, it plays the
 * attack effect at the origin, turned 30 degrees in yaw. At 2.8 seconds blade1 charges blade2's
 * position with a driving force of 50, and an orbit camera is set on blade2. The first collision
 * pins both blades, flashes the light and sets the flag, and the next Update returns false. Stop
 * resets the states, the rotation, the force override and the spirit effects.
 */
using UnityEngine;

public class EngaardAttack : BaseAI
{
	private bool mAttackExecuted;
	/// <summary>
	/// The mAttack == null check in Update keeps the effect from being spawned twice.
	/// </summary>
	private Effect mAttack;
	private float mETime;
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
		if (mAttack != null)
		{
			// Only the reference is cleared; the effect itself is not stopped here.
			mAttack = null;
		}
	}

	public override bool Update(float dTime)
	{
		mETime += dTime;

		if (mState == 0 && mETime > 0.5f && mAttack == null)
		{
			Quaternion rotation;
			rotation = new Quaternion();
			rotation.eulerAngles = new Vector3(0.0f, 30.0f, 0.0f);

			mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Engaard_Attack", Vector3.zero, rotation, null);

			// The sequence skips from 1 to 3, and nothing advances state 3. From there the AI
			// waits for the collision.
			mState = 1;
		}
		if (mState == 1 && mETime > 2.8f)
		{
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);

			Vector3 enemyPosition = mBlade2.MoveComponent.Position();
			mBlade1.MoveComponent.OverrideDrivingForce(true, 50);
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(enemyPosition);
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, mBlade2.transform, null, 0.75f, new Vector3(-1, 1, 0.75f), new Vector3(0.04f, 0, 0));

			mState = 3;
		}

		// Ends on the first Update after a collision, whatever the state.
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
			// Blade1 is held at z 0.25 and blade2 at z -2.75.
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
