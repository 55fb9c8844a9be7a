/*
 * Runs an attack in which blade1 dashes in a straight line along z, through blade2 at the origin.
 * After a 0.275s wind-up that turns on contact sparks, Update teleports blade1 in 20 equal jumps
 * from z=7 toward z=-7 and flashes the screen as it crosses the middle. It then switches blade1 to
 * random movement, removes its trails and finishes 0.8s later. Update returns false once state 4
 * is reached, and Stop restores action states and clears both blades.
 */
using UnityEngine;

public class OdinAttack : BaseAI
{
	private bool mAttackExecuted;

	private float mJumpTime = 0.04f;

	private int mNumJumps = 20;

	private float mDist = 7f;

	private float mETime;

	private int mState;

	private int mJumpCount;

	private bool mTrailKilled;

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
		mState = 0;
		mJumpCount = 0;
		// The impact effect is added to blade2 straight away, before the dash begins.
		mBlade2.EffectComponent.AddEffect("VFX/Materials/odin_swordImpact 1", false);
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
				mBlade1.EffectComponent.SetContactSparksActive(true);
				mBlade2.EffectComponent.SetContactSparksActive(true);
			}
		}
		else if (mState == 1)
		{
			if (mETime > mJumpTime)
			{
				mJumpCount++;
				// Each jump moves blade1 7*2/20 = 0.7 along z: jump 1 gives 6.3, jump 10 gives 0
				// and jump 20 gives -7.
				float num = mDist - mDist * 2f / (float)mNumJumps * (float)mJumpCount;
				Vector3 vector = new Vector3(0f, 0f, num);
				vector.y = ArenaManager.Instance.GetGroundYValueAtLocation(vector);
				mBlade1.MoveComponent.Teleport(vector, Vector3.zero);
				// Only jump 10 lands within 0.1 of the origin; jumps 9 and 11 sit at 0.7 and -0.7,
				// so the flash plays once.
				if (num <= 0.1f && num >= -0.1f)
				{
					CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f, 0.5f);
					UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f, 1f), 0.35f);
				}
				// At most one jump runs per frame, and the leftover time carries into the next
				// frame.
				mETime -= mJumpTime;
				if (mNumJumps == mJumpCount)
				{
					mState = 2;
					mJumpCount = 0;
				}
			}
		}
		else if (mState == 2)
		{
			if (mETime > 0.3f)
			{
				mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.RANDOM);
				mETime = 0f;
				mState = 3;
			}
		}
		else
		{
			// The trails are destroyed on the first frame of state 3, and the flag keeps Stop from
			// destroying them a second time.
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
