/*
 * Plays a timed flame attack as a state machine in Update. The effect spawns at once and the
 * camera shakes while it runs. Past three seconds the first blade charges the second's position
 * with a driving force of 30. HandleBladeCollision closes the sequence by holding both blades at
 * fixed points, and Stop resets action states, rotation, the force override and the effects, then
 * drops the blade references.
 */
using UnityEngine;

public class SalamanderAttack : BaseAI
{
    private bool        mAttackExecuted;
    private Effect      mAttack;
    private float       mETime, mShakeTime;
    /// <summary>
    /// mState runs 0 to spawn, 1 to play and shake, 2 to wait, and 3 to charge until impact.
    /// </summary>
    private int         mState;

    public SalamanderAttack() : base() { }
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
            mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Salamander_FlameAttacks", Vector3.zero, rot);

			mState = 1;
        }
        if (mState == 1) {

            // The wait state begins at 2.5 seconds, but the charge needs 3.0, which leaves half a
            // second with no action.
            if (mETime > 2.5f) {
                mState = 2;
            }

            // The shake counter resets only when it fires, giving about one camera impact per
            // quarter second.
            if (mShakeTime > 0.25f) {
                CameraManager.Instance.PlayCameraImpact();
                mShakeTime = 0;
            }
            else
                mShakeTime += dTime;
        }
        if (mState == 2 && mETime > 3.0f) {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);

            // The position is read once, when the charge starts.
            Vector3 pos = mBlade2.MoveComponent.Position();

            mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(pos);

            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1f, 0.5f, 0f), new Vector3(2f, 1f, 0f));

            mState = 3;
        }

        // The first Update after a collision returns false, because the flag is set there.
        return !mAttackExecuted;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        if (!mAttackExecuted) {
            pos = new Vector3(0f, 0f, 0.25f);

            MaintainPositionMovement mpMovement = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            mpMovement.SetTargetPos(pos);
            // pos is a struct copy, so this leaves the first blade's target at z 0.25 and gives
            // the second blade z -2.75.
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
