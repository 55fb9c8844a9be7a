using System;
using UnityEngine;

/// <summary>
/// This AI controls the second Pyro attack in the original show, where you had to press A to destroy 3
///   projectiles that were fired at you. In this, 5 projectiles are instead fired at the player which they
///   must avoid.
/// </summary>

public class RagnarukAttack : BaseAI
{
	/// <summary>
	/// Id from PushControlValue, kept so Stop can pop exactly this modifier; -1 until Start pushes
	/// one.
	/// </summary>
	int mDefenderImpactResistModifierId = -1;
	bool mAttackExecuted = false;		// Has our attack resolved?
	float mETime = 0.0f;				// time elapsed in seconds since we started this AI
	int mState = 0;						// Which state in our attack are we in?

	////////////////////////
	// 
	// Overloaded Funcs
	//
	///////////////////////
	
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

		// Reduce the impact each selrotor has on each other, to simulate the defender being
		// pushed back at a -0.25 force.
		mDefenderImpactResistModifierId = mBlade2.Attributes.ImpactResist.PushControlValue(0.25f, -1.0f);

		// Forced driving force for the attacker; Stop releases it with OverrideDrivingForce(false,
		// 0).
		mBlade1.MoveComponent.OverrideDrivingForce(true, 20.0f);
		Vector3 defenseSelroTorPosition = mBlade2.MoveComponent.Position();
		// Timer and state are reset here so the same instance can run again from state 0.
		mETime = 0.0f;
		mState = 0;
	}

	public override void Stop(bool earlyStop)
	{
		// Reset our action states
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

		// Remove impact resist modifier; note that this should generally be safe to call regardless of whether
		// the buff was added/failed to add due to an invalid Id
		mBlade2.Attributes.ImpactResist.PopControlValue(mDefenderImpactResistModifierId);

		// Reset driving force
		mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);

		// Turn off effects that might have been set
		KillSpiritEffects(false);

		// Cleared last because every step above still uses both blades; nothing may touch them
		// after Stop.
		mBlade1 = null;
		mBlade2 = null;
	}

	public override bool Update(float dTime)
	{
		// States compare against total elapsed time, and at most one state advances per frame,
		// even after a long frame.
		mETime += dTime;
		if (mState == 0)
		{
			// Focus the camera on the defender
			if (mETime > 0.0f)
			{
				CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, mBlade2.transform, null, 0.75f,
					new Vector3(180.0f, 3.0f, 0.5f), new Vector3(0.1f, 0.3f, 0.05f));
				mState = 1;
			}
		}
		else if (mState == 1)
		{
			// Charge!
			if (mETime > 0.5f)
			{
				mBlade1.EffectComponent.SetContactSparksActive(true);
				mBlade2.EffectComponent.SetContactSparksActive(true);
				// The defender's position is read once when the charge starts and is not followed
				// afterwards.
				Vector3 defenseSelroTorPosition = mBlade2.MoveComponent.Position();
				mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(defenseSelroTorPosition);
				mState = 2;
			}
		}
		else if (mState == 2)
		{
			// We've made contact! Fire yellow mini-fireball projectiles!
			if (mETime > 1.15f)
			{
				CameraManager.Instance.PlayCameraImpact(true);
				UIManager.Instance.PlayScreenFlash(new Color(1.0f, 0.82f, 0.71f), 0.5f);
				FireSubProjectiles(5);
				mState = 3;
			}
		}
		else if (mState == 3)
		{
			// Give a moment for the animation to wrap up
			if (mETime > 1.4f)
			{
				mState = 4;
			}
		}
		else if (mState == 4)
		{
			// Wait a little before finishing
			if (mETime > 1.75f)
			{
				mState = 5;
			}
		}

		// AI ends when state machine has been completed
		return mState != 5;
	}

	// Lock both blades in place on contact
	public override void HandleBladeCollision(Vector3 pos)
	{
		if (!mAttackExecuted)
		{
			// Lock in our positions so dizzy state doesn't cause whacking into one another!
			Vector3 targetPos = new Vector3(0.0f, 0.0f, 0.5f);
			((MaintainPositionMovement)(mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION))).SetTargetPos(targetPos);
			targetPos.z = -1.5f;
			((MaintainPositionMovement)(mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION))).SetTargetPos(targetPos);
		}
	}

	public override bool ProximitySlowMotionActive()
	{
		return true;
	}

	////////////////////////
	// 
	// Private Funcs
	//
	///////////////////////

	void FireSubProjectiles(int num)
	{
		// Only single player or the multiplayer server creates the projectiles; clients create
		// none here.
		if (!NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer())
		{
			Vector3 directionAndMagnitude = new Vector3(0.0f, 0.807f, 0.607f);
			// For 5 projectiles the step is 2π/5 ≈ 1.257 rad (72°), giving shots at 0°, 72°, 144°,
			// 216° and 288°.
			float angleBetweenEachSubProjectile = (2.0f * Mathf.PI / num);
			float curAngle = angleBetweenEachSubProjectile;

			// Shoot a projectile directly at the player
			FireSubProjectile(directionAndMagnitude);

			// Now shoot off all of the other projectiles
			for (int i = 1; i < num; i++)
			{
				FireSubProjectile(RotateVectorAroundY(directionAndMagnitude, curAngle));
				curAngle += angleBetweenEachSubProjectile;
			}
		}
	}

	void FireSubProjectile(Vector3 vel)
	{
		// Each shot's speed is scaled by a random 3.5 to 4.5, so the five spread at different
		// speeds.
		ProjectileManager.Instance.CreateProjectile(mBlade2.transform.position + new Vector3(0.0f, 0.125f, 0.0f),
			vel * UnityEngine.Random.Range(3.5f, 4.5f), 0.0f, 1.0f, 0.1f, -1, ProjectileManager.EffectId.MiniYellowFireBall,
			ProjectileManager.EffectId.NumEffectIds, new Vector3(0.0f, 0.0f, 0.0f));
	}

	// This function rotates a position vector about Y
	Vector3 RotateVectorAroundY(Vector3 vec, float radians)
	{
		// Standard rotation about Y that keeps y and the vector's length; for example (0, 0.807,
		// 0.607) at 90° becomes (0.607, 0.807, 0).
		float cos = Mathf.Cos(radians);
		float sin = Mathf.Sin(radians);
		return new Vector3(cos * vec.x + sin * vec.z, vec.y, -sin * vec.x + cos * vec.z);
	}
}
