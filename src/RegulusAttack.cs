/*
 * Plays a timed attack as a small state machine driven by Update. A fire-slash effect starts
 * almost at once and the camera shakes while it plays. After two seconds the first blade charges
 * the second with an overridden driving force. HandleBladeCollision ends the sequence by pinning
 * both blades at fixed spots, and Stop undoes the action states, the force override and the
 * effects.
 */
using UnityEngine;

public class RegulusAttack : BaseAI
{
    private bool        mAttackExecuted;
    private Effect      mAttack;
    private float       mETime, mShakeTime;
    /// <summary>
    /// The states are 0 to spawn the effect, 1 while it plays with shakes, 2 waiting for the
    /// charge, and 3 charging until impact.
    /// </summary>
    private int         mState;

    public RegulusAttack() : base() { }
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
        mETime = 0.0f;
        mState = 0;
    }

    public override void Stop(bool earlyStop)
    {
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

    public override bool Update(float dTime)
    {
        mETime += dTime;

        if (mState == 0 && mETime > 0.01f) {
            var rot = new Quaternion();
            rot.eulerAngles = new Vector3(0, -45, 0);
            mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_FireSlash_Attack", Vector3.zero, rot);

			mState = 1;
        }
        if (mState == 1) {

            // State 2 is entered here, but the charge needs mETime above 2.0, so nothing happens
            // between 1.5 and 2.0 seconds.
            if (mETime > 1.5f) {
                mState = 2;
            }

            // mShakeTime grows by dTime and fires only once it exceeds 0.25, so a shake plays
            // roughly every quarter second plus a frame.
            if (mShakeTime > 0.25f) {
                CameraManager.Instance.PlayCameraImpact();
                mShakeTime = 0;
            }
            else
                mShakeTime += dTime;
        }
        if (mState == 2 && mETime > 2.0f) {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);

            // The target is sampled once, at the moment the charge begins.
            Vector3 pos = mBlade2.MoveComponent.Position();

            mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(pos);

            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1f, 0.5f, 0f), new Vector3(2f, 1f, 0f));

            mState = 3;
        }

        // This stays true until HandleBladeCollision sets mAttackExecuted, so the first Update
        // after impact returns false.
        return !mAttackExecuted;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        if (!mAttackExecuted) {
            pos = new Vector3(0f, 0f, 0.25f);

            MaintainPositionMovement mpMovement = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            mpMovement.SetTargetPos(pos);
            // Vector3 is a struct, so changing z here leaves the first blade's target at z 0.25
            // while the second blade's becomes z -2.75, 3 units apart.
            pos.z = -2.75f;

            mpMovement = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            mpMovement.SetTargetPos(pos);

            mETime = 0.0f;

            CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0f, 1f), 5f, 0.5f);

            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive()
    {
        return true;
    }
}
