/*
 * Plays a combat sequence in which blade1 dashes along the z axis through blade2 at the center and
 * back, as a state machine that Update steps. Start marks blade1 as attacking and blade2 as
 * vulnerable and resets the counters. Update then runs state 0 (a pass from +7 to -7), state 1 (a
 * 0.3 s pause), state 2 (the pass back to +7) and state 3 (trail removal and a 0.8 s wait), and
 * returns false once state 4 is reached. Stop clears both action states, removes the trail if
 * Update has not and kills the spirit effects.
 */
using UnityEngine;

public class ValkyrieAttack : BaseAI 
{
    bool mAttackExecuted;
    float mETime;
    /// <summary>
    /// Seconds per jump, so with 20 jumps a full pass takes at least 0.4 s.
    /// </summary>
    float mJumpTime = 0.02f;
    int mNumJumps = 20;
    float mDist = 7f;
    int mState;
    int mJumpCount;
    bool mTrailKilled;

    // Public methods
    public ValkyrieAttack() {}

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

        Vector3 pos = mBlade2.MoveComponent.Position();

        mTrailKilled = false;
        mETime = 0f;
        mState = 0;
        mJumpCount = 0;
    }
	public override void Stop(bool earlyStop) 
	{
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
        // mTrailKilled keeps the two emitters from being destroyed twice when Update's final state
        // has already removed them.
        if (!mTrailKilled)
        {
            TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
            TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
            mTrailKilled = true;
        }
        this.KillSpiritEffects(true);
        mBlade1 = null;
        mBlade2 = null;
    }
    public override bool Update(float dTime) 
	{
        // Jump back and forth and return to center
        mETime += dTime;
        if (mState == 0)
        {
            // Makes at most one jump per call; subtracting mJumpTime below carries the leftover
            // time, so a slow frame delays later jumps instead of skipping positions.
            if (mETime > mJumpTime)
            {
                mBlade1.EffectComponent.SetContactSparksActive(true);
                mBlade2.EffectComponent.SetContactSparksActive(true);
                mJumpCount++;
                // The step is 14 / 20 = 0.7, so zPos runs 6.3, 5.6, ... and reaches about 0 on
                // jump 10 and -7 on jump 20.
                float zPos = mDist - ((mDist * 2) / mNumJumps) * (float)mJumpCount;
                Vector3 pos = new Vector3(0, 0, zPos);
                pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
                mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);
                // Neighbouring positions are 0.7 apart, so this ±0.1 band fires the slash and the
                // flashes once, on the jump that lands at the center.
                if (zPos <= 0.1f && zPos >= -0.1f)
                {
                    mBlade2.EffectComponent.AddEffect("VFX/Materials/slash", false);
                    CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1), 8f, 0.5f);
                    UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f, 1), 0.35f);
                }
                mETime -= mJumpTime;
                if (mNumJumps == mJumpCount)
                {
                    mState = 1;
                    mJumpCount = 0;
                }
            }
        }
        else if (mState == 1)
        {
            if(mETime > 0.3f)
            {
                mETime = 0f;
                mState = 2;
            }
        }
        else if (mState == 2)
        {
            if (mETime > mJumpTime)
            {
                mJumpCount++;
                // Mirrors the first pass with -7 + 0.7 × count, so jump 10 hits the center again
                // and jump 20 ends at +7.
                float zPos = -mDist + ((mDist * 2) / mNumJumps) * (float)mJumpCount;
                Vector3 pos = new Vector3(0, 0, zPos);
                pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
                mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);
                if (zPos <= 0.1f && zPos >= -0.1f)
                {
                    mBlade2.EffectComponent.AddEffect("VFX/Materials/slashFlipped", false);
                    CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1), 8f, 0.5f);
                    UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f, 1), 0.35f);
                }
                mETime -= mJumpTime;
                if (mNumJumps == mJumpCount)
                {
                    mState = 3;
                }
            }
        }
        else
        {
            if (!mTrailKilled)
            {
                TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
                TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
                mTrailKilled = true;
            }
            if (mETime > 0.8f)
                mState = 4;
        }
        return mState < 4;
    }
    public override bool ProximitySlowMotionActive()
    {
        return false;
    }
}
