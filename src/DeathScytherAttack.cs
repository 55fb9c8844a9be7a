/*
 * Drives a scripted finishing move in which the first blade spirals inward around the second,
 * pauses, then charges straight through it and out the far side. Start resets the per-run fields
 * and marks blade1 as attacking and blade2 as vulnerable. Update then advances a state machine in
 * 0.02-second steps, teleporting blade1 to ground height at each step, and returns false once the
 * sequence is over. HandleBladeCollision reacts only after the charge has begun, and it shares
 * mTrailKilled with Stop so blade1's trail emitters are destroyed once.
 */
using UnityEngine;

public class DeathScytherAttack : BaseAI
{
    /// <summary>
    /// Set when the charge starts; until then blade collisions are ignored.
    /// </summary>
    protected bool mAttackExecuted = false;
    protected float mJumpTime = 0.02f;
    protected float mDist = 7.0f;
    protected float mHitRotation = 700.0f;
    protected float mDuration = 4.0f;
    protected float mETime = 0;
    /// <summary>
    /// Stage of the sequence: 0 spiral in, 1 pause, 3 charge, 4 hold, 5 finished.
    /// </summary>
    protected int mState = 0;
    protected float mRotation = 0;
    /// <summary>
    /// In stage 0 this is added to the per-step turn, where the force of -1.5 slows the orbit. In
    /// stage 3 it is added to the per-step distance, where the force of 6 speeds up the charge.
    /// </summary>
    protected float mJumpAccel = 0;
    protected float mJumpAccelForce = 0;
    protected bool mTrailKilled = false;

    protected Effect mScythes = null;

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

        Vector3 startPos = mBlade2.MoveComponent.Position();

        mTrailKilled = false;

        mETime = 0.0f;
        mRotation = 0;
        mDist = 7.0f;
        mState = 0;
        mJumpAccel = 0.0f;
        // Negative, so each spiral step turns a little less than the one before.
        mJumpAccelForce = -1.5f;
    }

    public override void Stop(bool earlyStop)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        // Skipped if a collision already destroyed the trail.
        if (!mTrailKilled)
        {
            TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
            TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);

            mBlade1.EffectComponent.RemoveEffect(mScythes);
            mScythes = null;
            mTrailKilled = true;
        }

        KillSpiritEffects(false);

        mBlade1 = null;
        mBlade2 = null;
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;
        if(mState == 0)
        {
            // At most one step runs per Update call, and only the spent 0.02 s is subtracted
            // afterwards, so leftover time carries over to later calls.
            if(mETime > mJumpTime)
            {
                mBlade1.EffectComponent.SetContactSparksActive(true);

                mJumpAccel += mJumpAccelForce * dTime;

                // 4 / 0.02 gives 200 steps. Each step turns 700 / 200 = 3.5 degrees and shrinks
                // the radius by 0.035 * 1.5 = 0.0525, so the radius goes from 7 to 4 in 58 steps.
                float remainingTime = mDuration / mJumpTime;
                float prevRotation = mHitRotation/remainingTime;
                float prevDist = 7.0f/remainingTime;

                // Max keeps the orbit from reversing once the negative acceleration passes 3.5
                // degrees.
                mRotation += Mathf.Max(0, prevRotation + mJumpAccel);
                mDist -= prevDist * 1.5f;

                // Rotates a point mDist along +Z about the vertical axis, circling the world
                // origin where the setup placed blade2.
                Vector3 pos = new Quaternion() { eulerAngles = new Vector3(0, mRotation, 0) } * new Vector3(0, 0, mDist);
                pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
                mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);

                mETime -= mJumpTime;

                // At radius 4, the target explodes, the scythe effect is attached, and blade1 is
                // pinned where it stands for the pause.
                if(mDist <= 4)
                {
                    mState = 1;

                    mBlade2.EffectComponent.AddEffect("VFX/Materials/skullplosion", false);

                    mScythes = mBlade1.EffectComponent.AddEffect("VFX/Materials/deathScythes", true);

                    mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(mBlade1.MoveComponent.Position());
                }
            }
        }
        else if(mState == 1)
        {
            // After a 0.35 s pause, the camera switches to look at blade2 and the charge begins.
            if(mETime >= 0.35f)
            {
                mBlade2.EffectComponent.SetContactSparksActive(true);

                CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, mBlade2.transform, null, 1.0f, new Vector3(2.5f, 0.92f, -2.34f), Vector3.zero);

                mETime -= 0.35f;
                mState = 3;
                mJumpAccel = 0.0f;
                mJumpAccelForce = 6.0f;
                mAttackExecuted = true;
            }
        }
        else if (mState == 2)
        {
            if (mETime >= 0.35f)
            {
                mETime -= 0.35f;
                mState = 3;
                mJumpAccel = 0.0f;
                mJumpAccelForce = 6.0f;
            }
        }
        else if (mState == 3)
        {
            if (mETime > mJumpTime)
            {
                mJumpAccel += mJumpAccelForce * dTime;

                float remainingTime = mDuration / mJumpTime;
                float prevRotation = mHitRotation / remainingTime;
                // mRotation no longer changes, so blade1 travels along a fixed line through the
                // origin, and a negative mDist puts it on the far side.
                float prevDist = 7.0f / remainingTime * 1.0f;

                // Each step covers 0.035 plus the acceleration, which grows by 6 * dTime per step.
                mDist -= prevDist + mJumpAccel;

                Vector3 pos = new Quaternion() { eulerAngles = new Vector3(0, mRotation, 0) } * new Vector3(0, 0, mDist);
                pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
                mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);

                mETime -= mJumpTime;

                // Stops 4 units past the centre and holds there.
                if (mDist <= -4)
                {
                    mState = 4;

                    mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(mBlade1.MoveComponent.Position());
                }
            }
        }
        else if(mState == 4)
        {
            // After a one-second hold, state 5 makes Update return false.
            if(mETime > 1.0f)
            {
                mETime = 0.0f;
                mState = 5;
            }
        }

        return mState < 5;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        // Contacts during the spiral and the pause are ignored.
        if (!mAttackExecuted)
        {
            return;
        }

        mBlade2.EffectComponent.AddEffect("VFX/Emitters/PurpleExplode", false);

        // The same flag stops Stop from destroying the emitters a second time.
        if(!mTrailKilled)
        {
            TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
            TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);

            mTrailKilled = true;
        }
    }

    public override bool ProximitySlowMotionActive()
    {
        return false;
    }
}
