/*
 * Runs a timed attack in which blade1 strikes blade2, much like the sword attack but with no
 * camera shake. On the first Update the attack effect plays and the camera copies the effect's
 * transform. At 3.5 s blade1 charges at blade2. HandleBladeCollision pins both blades, flashes a
 * light and sets the flag that makes Update return false. Stop clears both action states, releases
 * the blades and stops the effect.
 */
using UnityEngine;

public class AetherAttack : BaseAI
{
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
        mBlade1.RenderEffectComponent.ActivateRotation(false);
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);
        KillSpiritEffects();
        mBlade1 = null;
        mBlade2 = null;

        if (mAttack != null)
        {
            mAttack.Stop(true);
            mAttack = null;
        }
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;

        // Elapsed time is above zero from the first Update with a positive dTime. The null check
        // also stops a second effect from spawning while one is held.
        if (mState == 0 && mETime > 0.0f && mAttack == null)
        {
            Vector3 sParticlePos = new Vector3();
            Quaternion sParticleRot = new Quaternion();
            sParticleRot.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
            mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Aether_Attack", sParticlePos, sParticleRot);
            // The copy camera is given the effect's transform, so the view follows the effect
            // until the charge replaces the camera.
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.COPYCAMERA, mAttack.transform, null, 0.0f, Vector3.zero, Vector3.zero);

            mState = 1;
        }

        // State 1 jumps straight to state 3, because this attack has no shake phase.
        if (mState == 1 && mETime > 3.5f)
        {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);
            Vector3 targetPos = mBlade2.MoveComponent.Position();

            mBlade1.MoveComponent.OverrideDrivingForce(true, 30.0f);
            // The charge target is blade2's position read once, under a fixed driving force of 30.
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(targetPos);
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 1.0f, new Vector3(1, 0.5f, 0), new Vector3(2, 1, 0));
            mState = 3;
        }

        return !mAttackExecuted;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        // Later collisions are ignored until Start clears mAttackExecuted.
        if (!mAttackExecuted)
        {
            // The final hold points are z 0.25 for blade1 and z -2.75 for blade2.
            Vector3 hitPos = new Vector3(0, 0, 0.25f);
            MaintainPositionMovement mvm = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            mvm.SetTargetPos(hitPos);

            hitPos.z = -2.75f;
            mvm = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            mvm.SetTargetPos(hitPos);

            mETime = 0.0f;
            CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0.0f, 1.0f), 5.0f, 0.5f);
            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive()
    {
        return true;
    }


    bool mAttackExecuted = false;
    Effect mAttack;

    float mETime = 0.0f;
    int mState = 0;
}
