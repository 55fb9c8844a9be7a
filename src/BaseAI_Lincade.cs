/*
 * CyclopsSetup teleports blade1 to (0,0,-8.5) and blade2 to the origin, holds them there and
 * brightens blade1. It places a transform camera and then eases it back and up. CyclopsAttack is
 * run by a timer. At 0.01 s it plays the club-strike effect. Until 1.5 s it shakes the camera at a
 * steady rate. At 2.0 s it starts blade1 charging at blade2 with a driving-force override of 30
 * and a first-person camera. The first collision holds blade1 at z 0.25 and blade2 at z -2.75,
 * flashes the light, and makes Update return false.
 */
using UnityEngine;

// dart forward toward opponent
public class CyclopsAttack : BaseAI
{
    bool mAttackExecuted;
    /// <summary>
    /// Handle to the club-strike effect, kept so Stop can stop it.
    /// </summary>
    Effect mAttack;
    float mETime;
    /// <summary>
    /// Time since the last camera shake during stage 1. It is zeroed after each shake.
    /// </summary>
    float mShakeTime;
    int mState;

    public CyclopsAttack() {
    }

    public override bool IsCombatAI() {
        return true;
    }

    public override void Start (SelroTor blade1, SelroTor blade2) {
        mAttackExecuted = false;

        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        mETime = 0.0f;
        mState = 0;
    }

    public override void Stop (bool earlyStop) {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        mBlade1.RenderEffectComponent.ActivateRotation(false, 0.0f);
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);
        KillSpiritEffects(false);

        mBlade1 = null;
        mBlade2 = null;

        if (mAttack != null)
        {
            mAttack.Stop(true);
            mAttack = null;
        }
    }

    /// <summary>
    /// Stage 1 can move to stage 2 in the same frame that it shakes. Stage 2 then waits until 2.0
    /// s, so there is a quiet gap of about 0.5 s before the charge.
    /// </summary>
    public override bool Update (float dTime) {
        mETime += dTime;

        if(mState == 0 && mETime > 0.01f) {
            Quaternion rot = new Quaternion();
            rot.eulerAngles = new Vector3(0, 0 );

            mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Cyclops_ClubStrike", Vector3.zero, rot, null, null);
            mState = 1;
        }

        if(mState == 1) {
            if (mETime > 1.5f)
            {
                mState = 2;
            }

            // The shake needs the time to pass 0.25 s, and the frame that shakes does not add
            // dTime. With 0.02 s frames, shakes come every 14 frames (0.28 s).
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

        if(mState == 2 && mETime > 2.0f) {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);

            // The target is read once, so the charge aims at where blade2 was at 2.0 s.
            Vector3 targetPos = mBlade2.MoveComponent.Position();

            mBlade1.MoveComponent.OverrideDrivingForce(true, 30.0f);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(targetPos);

            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1, 0.5f, 0), new Vector3(2, 1, 0));

            mState = 3;
        }

        return !mAttackExecuted;
    }

    /// <summary>
    /// Only the first contact counts. Both blades are switched to holding at fixed points on the z
    /// axis, 3 units apart, and the timer is reset.
    /// </summary>
    public override void HandleBladeCollision (Vector3 pos) {
        if (!mAttackExecuted) {
            Vector3 targetPos = new Vector3(0, 0, 0.25f) ;
            MaintainPositionMovement movement = mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
            movement.SetTargetPos(targetPos);

            targetPos.z = -2.75f;
            movement = mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
            movement.SetTargetPos(targetPos);

            mETime = 0.0f;
            CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0.0f, 1.0f), 5.0f, 0.5f);

            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive () {
        return true;
    }
}

// 3 seconds to position
// one selrotor brightens
public class CyclopsSetup : BaseAI
{
    public CyclopsSetup() {
    }

    public override void Start (SelroTor blade1, SelroTor blade2) {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        Vector3 targetPos = new Vector3(0, 0, -8.5f) ;

        blade1.MoveComponent.Teleport(targetPos, Vector3.zero, true);
        ( mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement).SetTargetPos(targetPos);
        blade1.ModelComponent.SetMaterialBrightness(3, 2);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true );
        ( mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement).SetTargetPos(Vector3.zero);

        PlaySpiritEffects();
        // The cast on the next line expects the active camera to be a TransformCamera. That is why
        // it has to follow this SetCamera call.
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0.0f, new Vector3(0, 0.5f, -2.3f ), new Vector3(5.75f, 0, 0) );
        (CameraManager.Instance.GetActiveCamera() as TransformCamera).MoveCamera(new Vector3(0, 4.0f, -8.0f), new Vector3(25, 0, 0), CameraManager.Instance.GetCameraFOV(), 1.50f, TransformCamera.LerpType.EASEOUT);
        FinishSpiritAnim();
    }

    /// <summary>
    /// Update returns false at once, so all the setup runs in Start.
    /// </summary>
    public override bool Update (float dTime) {
        return false;
    }

    public override void Stop (bool earlyStop) {
        if (earlyStop) {
            KillSpiritEffects(false);
        }
    }
}
