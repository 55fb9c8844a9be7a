/*
 * Runs an attack that first waits for a cinematic effect to finish, then plays an arrow attack
 * effect under an easing TRANSFORM camera. After 1.75 seconds the first blade charges the second.
 * Update advances the state and the elapsed clock. HandleBladeCollision ends the sequence by
 * pinning both blades at fixed spots, and Stop restores the action states, the force override and
 * the effects.
 */
using UnityEngine;

public class RudrAttack : BaseAI {
    bool            mAttackExecuted;
    Effect          mAttack;
    CutsceneEffect  mCutscene;
    bool            startedCutscene;
    float           mETime;
    int             mState;

    public RudrAttack() : base() { }

    public override bool IsCombatAI() {
        return true;
    }

    public override void Start(SelroTor blade1, SelroTor blade2) {
        mAttackExecuted = false;
        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
        mETime = 0.0f;
        // State -1 waits on the cinematic before the timed states 0, 1 and 3 begin.
        mState = -1;
        startedCutscene = false;
    }

    public override void Stop(bool earlyStop) {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade1.RenderEffectComponent.ActivateRotation(false, 0.0f);
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);

        // VFX: Make sure the spirit is gone.
        KillSpiritEffects();

        mBlade1 = null;
        mBlade2 = null;

        if (mAttack != null) {
            mAttack.Stop(true);
            mAttack = null;
        }
    }

    public override bool Update(float dTime) {

        if (mState == -1) {
            // startedCutscene blocks a second PlayEffect call even when the first returned null or
            // something other than a CutsceneEffect.
            if (!startedCutscene && mCutscene == null) {
                mCutscene = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_RudrArrow_Attack_CIN", Vector3.zero, default(Quaternion)) as CutsceneEffect;
                startedCutscene = true;
            }
            if (startedCutscene) {
                if (mCutscene != null && mCutscene.IsAlive()) {
                    // Returning early skips the mETime update, so the timed states count only from
                    // the frame the cinematic ends.
                    return true;
                }
                else {
                    mState = 0;
                }
            }
        }

        // At 60 fps, for example, mETime passes 0.05 three or four frames after the cinematic
        // ends, and the attack effect starts then.
        mETime += dTime;
        // Checking that mAttack is null keeps the effect from being spawned twice.
        if (mState == 0 && mETime > 0.05f && mAttack == null) {

            
            var rot = new Quaternion();
            rot.eulerAngles = new Vector3(0, -45, 0);
            mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_RudrArrow_Attack", Vector3.zero, rot);

            mState = 1;


            CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f,
                new Vector3(0f, 3f, -6.75f),
                new Vector3(15.75f, 0, 0)
            );

            // The cast relies on the TRANSFORM camera set just above being active. It eases from
            // (0,3,-6.75) at 15.75 degrees pitch to (0,4,-8) at 25 over 1.5.
            TransformCamera cam = (TransformCamera)CameraManager.Instance.GetActiveCamera();
            cam.MoveCamera(new Vector3(0f, 4f, -8f), new Vector3(25f, 0, 0), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);
        }
        // mETime still counts from the cinematic's end, so the charge starts about 1.7 seconds
        // after the attack effect.
        if (mState == 1 && mETime > 1.75f) {
              mBlade1.EffectComponent.SetContactSparksActive(true);
              mBlade2.EffectComponent.SetContactSparksActive(true);

            Vector3 pos = mBlade2.MoveComponent.Position();

            mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(pos);

            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1f, 0.5f, 0f), new Vector3(2f, 1f, 0f));

            mState = 3;
        }

        // This stays true until HandleBladeCollision sets mAttackExecuted.
        return !mAttackExecuted;
    }

    public override void HandleBladeCollision(Vector3 pos) {

        if (!mAttackExecuted) {

            // The collision point is replaced, and the first blade is held at z 0.25. Because
            // Vector3 is a struct, the later z change moves only the second blade's target, to
            // -2.75.
            pos = new Vector3(0f, 0f, 0.25f);

            MaintainPositionMovement mpMovement = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            mpMovement.SetTargetPos(pos);
            pos.z = -2.75f;

            mpMovement = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            mpMovement.SetTargetPos(pos);

            mETime = 0.0f;

            CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0f, 1f), 5f, 0.5f);

            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive() {
        return true;
    }
}
