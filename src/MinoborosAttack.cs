/*
 * Drives a timed attack as a state machine advanced by Update, in which blade1 arcs through the
 * air from its starting point and lands at the origin. Start marks blade1 as attacking and blade2
 * as vulnerable, takes the arc's pivot from blade1's position and plays an effect at the origin.
 * Update returns true while the sequence runs and false once state 4 is reached. Stop then
 * restores action states, trails, gravity and effects and sets both blade references to null, so
 * Update and Stop must not run again until Start is called.
 */
using System;
using UnityEngine;

public class MinoborosAttack : BaseAI
{
	private bool mAttackExecuted;

	private Effect mAttack;

	private float mJumpTime = 0.04f;

	private int mNumJumps = 40;

	private float mDist = 7f;

	private Vector3 mCenter = Vector3.zero;

	private float mRadius = 1f;

	private float mETime;

	private int mState;

	private int mJumpCount;

	private bool mTrailKilled;

	private float mAngle;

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
		// Half of blade1's start position is the arc's pivot. Rotating the pivot by up to 180
		// degrees and adding it back carries blade1 from its start to the origin in the y-z plane,
		// with x held at the pivot's x.
		mCenter = mBlade1.MoveComponent.Position() * 0.5f;
		mRadius = mCenter.magnitude;
		mAngle = 0f;
		mETime = 0f;
		mState = 0;
		mJumpCount = 0;
		mAttack = EffectManager.Instance.PlayEffect("VFX/AxeAttack", Vector3.zero, new Quaternion
		{
			eulerAngles = new Vector3(0f, 90f, 0f)
		});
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
		}
		KillSpiritEffects();
		if (mAttack != null)
		{
			mAttack.Stop();
			mAttack = null;
		}
		// Gravity is switched back on here; MinoborosSetup turns it off when it lifts blade1.
		mBlade1.MoveComponent.EnableGravity(true);
		mBlade1 = null;
		mBlade2 = null;
	}

	public override bool Update(float dTime)
	{
		mETime += dTime;
		if (mState == 0)
		{
			if (mETime >= 0.275f)
			{
				mETime = 0f;
				mState = 1;
			}
		}
		else if (mState == 1)
		{
			if (mETime > mJumpTime)
			{
				mJumpCount++;
				// Each jump adds 180/40 = 4.5 degrees, so about 40 jumps of at least 0.04s each
				// complete the arc.
				float angleStep = 180f / mNumJumps;
				mAngle += angleStep;
				// At or past 180 degrees, blade1 is placed near the origin instead of on the arc,
				// and the attack moves on to state 2.
				if (mAngle >= 180f)
				{
					mAngle = 180f;
					CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f, 0.5f);
					UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f, 1f), 0.35f);
					mBlade1.MoveComponent.Teleport(new Vector3(0f, 0f, 1f), Vector3.zero);
					mState = 2;
					mJumpCount = 0;
					mETime = 0f;
					return true;
				}
				float cos = Mathf.Cos(mAngle * Mathf.Deg2Rad * -1f);
				float sin = Mathf.Sin(mAngle * Mathf.Deg2Rad * -1f);
				// With blade1 starting at (0,0,5), the pivot is (0,0,2.5). At 90 degrees cos=0 and
				// sin=-1, which gives (0,2.5,2.5), the top of the arc. At 0 degrees the result is
				// the start point.
				Vector3 position = new Vector3(mCenter.x, mCenter.y * cos - mCenter.z * sin + mCenter.y, mCenter.y * sin + mCenter.z * cos + mCenter.z);
				mBlade1.MoveComponent.TeleportOffGround(position, Vector3.zero);
				// Subtracting the step time keeps the leftover, but at most one jump runs per
				// frame.
				mETime -= mJumpTime;
			}
		}
		else if (mState == 2)
		{
			if (mETime > 0.3f)
			{
				mBlade1.EffectComponent.SetContactSparksActive(true);
				mBlade2.EffectComponent.SetContactSparksActive(true);
				mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.RANDOM);
				mETime = 0f;
				mState = 3;
			}
		}
		else
		{
			// The trail emitters are destroyed on the first frame of state 3, and the flag stops
			// Stop from destroying them again.
			if (!mTrailKilled)
			{
				TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
				TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
				mTrailKilled = true;
			}
			if (mETime > 0.8f)
			{
				mState = 4;
			}
		}
		return mState < 4;
	}

	public override bool ProximitySlowMotionActive()
	{
		return false;
	}
}
