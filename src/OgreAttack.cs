/*
 * Runs a timed attack in which blade1 attacks and blade2 is vulnerable. Update plays a strike
 * effect and shakes the camera while it plays, then charges blade1 into blade2 under a
 * first-person camera. The first blade collision after that pushes the blades apart and sets
 * mAttackExecuted, which is the only thing that makes Update return false. Stop resets the roles
 * and overrides, stops the effect and nulls both blades, so Start must run before another Update.
 */
using UnityEngine;

public class OgreAttack : BaseAI 
{
    public OgreAttack() : base() 
    {}

    public override bool IsCombatAI() { return true; }

    // Override these to handle the AI process
    //------------------------------------------
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mAttackExecuted = false;

        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        mETime = 0;

        mState = 0;
    }

    public override void Stop(bool earlyStop = false)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        mBlade1.RenderEffectComponent.ActivateRotation(false);
        mBlade1.MoveComponent.OverrideDrivingForce(false);

        KillSpiritEffects(false);

        mBlade1 = null;
        mBlade2 = null;

        if (mAttack != null) {
            mAttack.Stop(true);
            mAttack = null;
        }
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;

        // Waiting past 0.01 s starts the effect on the first Update rather than in Start. It sits
        // at the origin, turned -45 degrees about the vertical axis.
        if (mState == 0 && mETime > 0.01f)
        {
            Quaternion rot = new Quaternion();
            rot.eulerAngles = new Vector3(0, -45, 0);

            mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Ogre_Strike", Vector3.zero, rot);
            mState = 1;
        }

        // State 1 lasts until 1.2 s. mShakeTime grows each frame and fires one camera impact once
        // it passes 0.25, so at 60 fps that is about one impact every 16 frames.
        if (mState == 1)
        {
            if (mETime > 1.2f)
            {
                mState = 2;
            }

            // Shake the camera
            if (mShakeTime > 0.25f)
            {
                CameraManager.Instance.PlayCameraImpact(true);
                mShakeTime = 0;
            }
            else
            {
                mShakeTime += dTime;
            }
        }

        // Release
        if (mState == 2 && mETime > 1.4f)
        {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);

            // Slam them into each other
            Vector3 enemyPos = mBlade2.MoveComponent.Position();

            // Release comes about 0.2 s after the shaking ends. Blade1 charges the spot blade2
            // holds at that moment, with its driving force overridden to 30; Stop clears that
            // override.
            mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(enemyPos);

            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f,
                new Vector3(1.0f, 0.5f, 0.0f), new Vector3(2.0f, 1.0f, 0.0f));

            mState = 3;
        }

        return !mAttackExecuted;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        // Only the first collision acts. The reused vector leaves blade1 held at z 0.25 and blade2
        // pushed back to z -2.75, both on x 0, y 0.
        if (!mAttackExecuted)
        {
            // Move the blades back
            Vector3 mMovePosition1 = new Vector3(0, 0, 0.25f);
            MaintainPositionMovement moveComponent = mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
            moveComponent.SetTargetPos(mMovePosition1);

            // Set the setup blade to fly backwards
            mMovePosition1.z = -2.75f;
            moveComponent = mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
            moveComponent.SetTargetPos(mMovePosition1) ;

            mETime = 0;
            CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0, 1), 5.0f, 0.5f);

            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive() 
    { 
        return true; 
    }
    // --------------------------------------------


    private float mETime = 0;
    private bool mAttackExecuted = false;

    private int mState = 0;
    float mShakeTime = 0;

    Effect mAttack = null;
}
