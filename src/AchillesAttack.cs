/*
 * Runs a timed attack in which blade1 strikes blade2. Update advances a small state machine: it
 * plays a sword effect, shakes the camera repeatedly, then sends blade1 charging at blade2 with a
 * first-person camera. HandleBladeCollision ends the attack. It pins both blades in place, flashes
 * a light and sets the flag that makes Update return false. Start must run before Update. Stop
 * clears both action states, releases the blades and stops the effect.
 */
using UnityEngine;

public class AchillesAttack : BaseAI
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

        // State 0 waits until elapsed time passes 0.01 s. It then spawns the effect at the origin,
        // turned -45 degrees about y, and moves to state 1 in the same frame.
        if (mState == 0 && mETime > 0.01f)
        {
            Vector3 sParticlePos = new Vector3();
            Quaternion sParticleRot = new Quaternion();
            sParticleRot.eulerAngles = new Vector3(0.0f, -45.0f, 0.0f);
            mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Achiles_SwordAttack", sParticlePos, sParticleRot);

            mState = 1;
        }

        if (mState == 1)
        {
            // State 1 lasts until 1.5 s have elapsed. The shake check below still runs in the
            // frame that switches to state 2.
            if (mETime > 1.5f)
                mState = 2;

            // mShakeTime adds up frame time. Once it passes 0.25 s, a camera impact plays and the
            // counter restarts, so impacts repeat roughly every quarter second plus one frame.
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

        // After 2.0 s the charge starts. The target is blade2's position read once here, so blade1
        // heads for that point even if blade2 moves. State 3 has no branch, so Update then just
        // waits for the collision.
        if (mState == 2 && mETime > 2.0f)
        {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);
            Vector3 targetPos = mBlade2.MoveComponent.Position();

            mBlade1.MoveComponent.OverrideDrivingForce(true, 30.0f);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(targetPos);
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1, 0.5f, 0), new Vector3(2, 1, 0));
            mState = 3;
        }

        // True keeps the attack running. It turns false once a collision has been handled.
        return !mAttackExecuted;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        // Only the first collision after Start is acted on, because mAttackExecuted stays true
        // until Start clears it.
        if (!mAttackExecuted)
        {
            // Blade1 is held at z 0.25 and blade2 at z -2.75, so they sit 3 units apart along z.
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
    float mShakeTime = 0.0f;
    int mState = 0;
}
