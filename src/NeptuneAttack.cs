/*
 * Runs an attack in which blade1 spirals inward along the ground toward the origin while firing
 * water balls at blade2, then knocks blade2 into the air. Start sets the action states, adds a
 * water fountain effect to blade1 and turns on blade1's contact sparks. In state 0, Update fires
 * projectiles on a timer and moves blade1 one spiral step per 0.02s. When the spiral radius drops
 * to 0.35, blade2 is launched, held at height 2 and made to wobble, and the camera follows it.
 * After a 2s wait and one more frame, Update returns false, and Stop undoes the effects, wobble
 * and action states and clears both blades.
 */
using System;
using UnityEngine;

public class NeptuneAttack : BaseAI
{
	private bool mAttackExecuted;

	private float mJumpTime = 0.02f;

	private float mDuration = 2.5f;

	private float mHitRotation = 1720f;

	private float mDist = 2f;

	private float mETime;

	private int mState;

	private float mRotation;

	private bool mTrailKilled;

	private Effect mWaterEffect;

	private float mFireBallTime;

	private const float kFireBallInterval = 0.15f;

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
		Vector3 position = mBlade2.MoveComponent.Position();
		mTrailKilled = false;
		mETime = 0f;
		mRotation = 0f;
		// The radius is reset here because each step subtracts from it; the spiral starts at a
		// radius of 2.
		mDist = 2f;
		mState = 0;
		mWaterEffect = mBlade1.EffectComponent.AddEffect("VFX/Materials/waterFountain", true);
		mBlade1.EffectComponent.SetContactSparksActive(true);
	}

	public override void Stop(bool earlyStop)
	{
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		if (!mTrailKilled)
		{
			TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
			TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
			mTrailKilled = true;
			// mTrailKilled is set only here, so the water effect is removed on the first Stop.
			mBlade1.EffectComponent.RemoveEffect(mWaterEffect);
		}
		KillSpiritEffects();
		// Ends the wobble override that was set when blade2 was launched.
		mBlade2.StabilityComponent.OverrideWobble(false, 0f, 0f);
		mBlade2.EffectComponent.SetContactSparksActive(true);
		mBlade1 = null;
		mBlade2 = null;
	}

	public override bool Update(float dTime)
	{
		mETime += dTime;
		if (mState == 0)
		{
			mFireBallTime += dTime;
			// The remainder carries over, so on average one ball fires every 0.15s. The ball flies
			// toward blade2 at speed 4.
			if (mFireBallTime >= kFireBallInterval)
			{
				Vector3 direction = mBlade2.MoveComponent.Position() - mBlade1.MoveComponent.Position();
				direction.Normalize();
				ProjectileManager.Instance.CreateProjectile(mBlade1.transform.localPosition, direction * 4f, 5f, 0f, 0.1f, mBlade2.Id, ProjectileManager.EffectId.WaterBall, ProjectileManager.EffectId.NumEffectIds, Vector3.zero);
				mFireBallTime -= kFireBallInterval;
			}
			if (mETime > mJumpTime)
			{
				// 2.5 / 0.02 = 125 steps would span the whole duration, so each step turns blade1
				// by 1720/125 = 13.76 degrees and shrinks the radius by 2/125 = 0.016.
				float steps = mDuration / mJumpTime;
				float rotationStep = mHitRotation / steps;
				float distStep = 2f / steps;
				mRotation -= rotationStep;
				mDist -= distStep;
				Vector3 vector = new Quaternion
				{
					eulerAngles = new Vector3(0f, mRotation, 0f)
				} * new Vector3(0f, 0f, mDist);
				// Snaps the height to the ground at that x-z point.
				vector.y = ArenaManager.Instance.GetGroundYValueAtLocation(vector);
				mBlade1.MoveComponent.Teleport(vector, Vector3.zero);
				mETime -= mJumpTime;
				// The radius falls to 0.35 or below after 104 steps (2 - 104*0.016 = 0.336), about
				// 1431 degrees or four turns, so the spiral ends well before the full 2.5s.
				if (mDist <= 0.35f)
				{
					mState = 1;
					((MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(new Vector3(0f, 2f, 0f));
					mBlade2.MoveComponent.Launch(mBlade2.MoveComponent.Position(), new Vector3(0f, 1f, 0f), 90f);
					mBlade2.StabilityComponent.OverrideWobble(true, 20f, 0.5f);
					CameraManager.Instance.SetCamera(BaseCamera.CameraType.FOLLOW, mBlade2.transform, null, 1f, new Vector3(1.5f, 0.5f, 0f));
				}
			}
		}
		else if (mState == 1)
		{
			// mETime is not reset on entering state 1, so the 2s wait counts from the leftover
			// step time.
			if (mETime > 2f)
			{
				mETime = 0f;
				mState = 2;
			}
		}
		else if (mState == 2)
		{
			// State 2 lasts a single frame before Update reports that the attack is finished.
			mState = 3;
		}
		return mState < 3;
	}

	/// <summary>
	/// Left empty, so this class does nothing on a blade collision.
	/// </summary>
	public override void HandleBladeCollision(Vector3 pos)
	{
	}

	public override bool ProximitySlowMotionActive()
	{
		return false;
	}
}
