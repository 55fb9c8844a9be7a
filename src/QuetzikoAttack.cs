/*
 * Runs a feather attack in which blade1 attacks and blade2 is vulnerable, and which ends on time
 * alone. Start eases the active camera to a new pose over 2 s. Update plays the effect after 0.3
 * s, triggers a spirit impact and a screen flash 3.5 s later, and removes blade1's trail emitters.
 * One second after that it sets blade1 to random movement and returns false, about 4.8 s in all.
 * Stop removes the emitters if Update has not, clears the wobble override, kills the spirit
 * effects and turns contact sparks on.
 */
using UnityEngine;

public class QuetzikoAttack : BaseAI
{
    public QuetzikoAttack()
        : base()
    {}

    public override bool IsCombatAI() 
    { 
        return true; 
    }

    // Override these to handle the AI process
    //------------------------------------------
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mAttackExecuted = false;

        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

		Vector3 mPos = mBlade2.MoveComponent.Position();

        // The explicit cast throws if the active camera is not a TransformCamera. The offset times
        // 1.4 gives about (-4.42, 4.9, 4.235).
        mTrailKilled = false;
		((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera( new Vector3(-3.157f, 3.5f, 3.025f) * 1.4f, new Vector3(30, 133.9001f, 0), 50f, 2.0f, TransformCamera.LerpType.EASEINOUT);

        mETime = 0;

        mState = 0;

        mJumpCount = 0;

        mShakeTimer = 0;
        mShakeCount = 0;
    }

    public override void Stop(bool earlyStop = false)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        if (!this.mTrailKilled)
        {
            TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
            TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
            this.mTrailKilled = true;
        }

		mBlade2.StabilityComponent.OverrideWobble( false, 20, 0.5f );

        KillSpiritEffects(false);

        mBlade1.EffectComponent.SetContactSparksActive( true );
        mBlade2.EffectComponent.SetContactSparksActive( true );

        mBlade1 = null;
        mBlade2 = null;
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;

        if (mState == 0)
        {
            if (mETime >= 0.3f)
            {
                // The effect is not kept in a field. mState jumps from 0 straight to 2, and
                // resetting mETime makes the 3.5 s wait count from here.
                EffectManager.Instance.PlayEffect("VFX/Q_FeatherBlade_Attack", Vector3.zero, Quaternion.identity);
                mETime = 0;
                mState = 2;
            }
        }
        else if( mState == 2 )
        {

            if (mETime > 3.5f)
            {
                
                // 201/255 and 165/255 give a flash colour of about (0.79, 1, 0.65).
                BladeManager.Instance.GetOtherBlade(mBlade2).HandleSpiritImpact(Vector3.zero);
                UIManager.Instance.PlayScreenFlash(new Color(201f / 255, 1, 165f / 255, 1), 0.35f);
                
                mETime = 0;
                mState = 3;
            }
        }
        else
        {
            // This branch runs in state 3. The flag makes the emitter removal happen once across
            // Update and Stop.
            if (!this.mTrailKilled)
            {
                TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
                TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
                this.mTrailKilled = true;
            }

            if (mETime > 1.0f)
            {
                mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.RANDOM);
                mState = 4;
            }
        }

        return mState < 4;
    }

    public override bool ProximitySlowMotionActive()
    {
        return false;
    }
    // --------------------------------------------

    private float mJumpTime = 0.04f;
    private int mNumJumps = 20;
    private float mDist = 7;

    private float mETime = 0;
    private bool mAttackExecuted = false;

    private int mState = 0;
    private int mJumpCount = 0;

    /// <summary>
    /// Set true once blade1's two trail emitters are destroyed, so that neither Update nor Stop
    /// destroys them a second time.
    /// </summary>
    private bool mTrailKilled;

    private int mShakeCount = 0;
    private float mShakeTimer = 0;
}
