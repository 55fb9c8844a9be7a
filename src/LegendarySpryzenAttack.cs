/*
 * Plays an attack effect at Start, then advances phases in Update. First it waits 0.275 seconds.
 * Then it teleports the attacker in jumps along a half-circle arc, at most one jump per 0.04
 * seconds. When the arc ends it flashes and moves the attacker next to the defender. After 0.3
 * seconds it turns on sparks and random movement, and 0.8 seconds later Update returns false.
 * mTrailKilled makes sure the two trail emitters are destroyed once, by either Update or Stop.
 */
using UnityEngine;

public class LegendarySpryzenAttack : BaseAI
{
    private bool mAttackExecuted = false;
    private float mETime = 0f;
    /// <summary>
    /// Each jump adds 180 / 40 = 4.5 degrees, so the 40th jump reaches 180 and ends the arc. That
    /// means 39 arc positions, taking at least about 1.6 seconds.
    /// </summary>
    private float mJumpTime = .04f;
    private int mNumJumps = 40;
    private int mState;
    private int mJumpCount;
    private bool mTrailKilled;
    private float mDist = 7f;
    private float mAngle;
    private Vector3 mCenter = Vector3.zero;
    private float mRadius = 1f;
    private Effect mAttack;

    public override bool IsCombatAI() { return true; }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mAttackExecuted = false;
        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
        Vector3 center = mBlade2.MoveComponent.Position();
        mTrailKilled = false;
        // LegendarySpryzenSetup puts the attacker at (0, 0, 5), giving mCenter = (0, 0, 2.5), the
        // midpoint toward the defender at the origin.
        mCenter = mBlade1.MoveComponent.Position() * .5f;
        mRadius = mCenter.magnitude;
        mAngle = 0f;
        mETime = 0f;
        mState = 0;
        mJumpCount = 0;
        Quaternion q = new Quaternion();
        q.eulerAngles = new Vector3(0f, 90f, 0f);
        mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_S3_AxeAttack", Vector3.zero, q);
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

        if (mAttack != null)
        {
            mAttack.Stop();
            mAttack = null;
        }
        KillSpiritEffects(false);
        // Gravity was disabled by LegendarySpryzenSetup, so it is restored here.
        mBlade1.MoveComponent.EnableGravity(true);

        mBlade1 = null;
        mBlade2 = null;
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;
        if (mState == 0)
        {
            if (mETime >= .275f)
            {
                mETime = 0f;
                mState = 1;
            }
        }
        else if (mState == 1)
        {
            // Subtracting mJumpTime instead of zeroing keeps leftover time, so jumps average the
            // 0.04 second rate. A long frame still makes only one jump.
            if (mETime > mJumpTime)
            {
                mJumpCount++;
                float inc = 180f / mNumJumps;
                mAngle += inc;
                if (mAngle >= 180f)
                {
                    mAngle = 180f;
                    CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f);
                    UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f, 1f), .35f);
                    mBlade1.MoveComponent.Teleport(new Vector3(0f, 0f, 1f), Vector3.zero, false);
                    mState = 2;
                    mJumpCount = 0;
                    mETime = 0f;
                    return true;
                }
                
                // The arc rotates mCenter by -angle about the x axis and adds mCenter. With (0, 0,
                // 2.5) this gives y = 2.5 sin a and z = 2.5 cos a + 2.5. So the attacker starts at
                // (0, 0, 5), peaks at (0, 2.5, 2.5) at 90 degrees, and heads toward the origin.
                float c = (Mathf.Cos(mAngle * Mathf.Deg2Rad * -1f));
                float s = (Mathf.Sin(mAngle * Mathf.Deg2Rad * -1f));
                Vector3 pos = new Vector3(mCenter.x, mCenter.y * c - mCenter.z * s + mCenter.y,  (mCenter.y * s + mCenter.z * c + mCenter.z));

                mBlade1.MoveComponent.TeleportOffGround(pos, Vector3.zero, false);
                mETime -= mJumpTime;
            }
        }
        else if (mState == 2)
        {
            if (mETime > (.3f))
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
            // This branch covers phase 3. The trails are destroyed in its first frame, and the
            // phase lasts 0.8 seconds.
            if (!mTrailKilled)
            {
                TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
                TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
                mTrailKilled = true;
            }
            if (mETime > .8f)
            {
                mState = 4;
            }
        }

        // Phase 4 ends the attack.
        return mState < 4;
    }

    public override bool ProximitySlowMotionActive() { return false; }
}
