/*
 * Plays a timed hammer-strike attack in which blade1 attacks and blade2 is vulnerable. Update
 * steps mState through marks on mETime: it plays a rotated effect and shakes the camera at
 * intervals until 1.5 s. At 2.0 s it sends blade1 charging at blade2 with a first-person camera.
 * HandleBladeCollision pins the blades and flashes a light, and after that Update returns false;
 * Stop resets the states and nulls the blades.
 */
using UnityEngine;

public class NoctemisAttack : BaseAI
{
    bool mAttackExecuted = false;
    Effect mAttack;
    float mETime = 0.0f;
    /// <summary>
    /// Time built up since the last camera impact during stage 1.
    /// </summary>
    float mShakeTime = 0.0f;
    

    int mState;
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
        mBlade1.MoveComponent.OverrideDrivingForce(false);
        KillSpiritEffects(false);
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

        if (mState == 0 && mETime > 0.01f)
        {
            Quaternion rot;
            rot = new Quaternion();
            // A yaw of -45 degrees about the Y axis, applied to the hammer-strike effect.
            rot.eulerAngles = new Vector3(0.0f, -45, 0.0f);
            mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_HammerStrike", Vector3.zero, rot);
            mState = 1;
        }
        if (mState == 1)
        {
            // Stage 1 ends once mETime passes 1.5 s, but the shake below still runs in that same
            // frame.
            if (mETime > 1.5f)
            {
                mState = 2;
            }
            // On the firing frame the timer resets instead of adding dTime, so impacts come a
            // little more than 0.25 s apart. At dTime 0.1 the timer reads 0, 0.1, 0.2, 0.3 and
            // fires on every fourth frame, 0.4 s apart.
            if (mShakeTime > 0.25f)
            {
                CameraManager.Instance.PlayCameraImpact();
                mShakeTime = 0.0f;
            }
            else
            {
                mShakeTime += dTime;
            }
            
        }
        if (mState == 2 && mETime > 2.0f)
        {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);
            // blade2's position is taken only once, so the charge aims at where blade2 stands at
            // the 2.0 s mark.
            Vector3 targetPos = mBlade2.MoveComponent.Position();
            mBlade1.MoveComponent.OverrideDrivingForce(true, 30.0f);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(targetPos);
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1.0f, 0.5f, 0.0f), new Vector3(2.0f, 1.0f, 0.0f));
            mState = 3;
        }
        return !mAttackExecuted;
    }
    public override void HandleBladeCollision(Vector3 pos)
    {
        if (!mAttackExecuted)
        {
            Vector3 targetPos = new Vector3(0.0f, 0.0f, 0.25f);
            var movement1 = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            movement1.SetTargetPos(targetPos);
            // targetPos was passed by value, so blade1 keeps z 0.25 while blade2 is held at z
            // -2.75.
            targetPos.z = -2.75f;
            var movement2 = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            movement2.SetTargetPos(targetPos);
            mETime = 0.0f;
            CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0.000f, 1.000f), 5.0f, 0.5f);
            mAttackExecuted = true;
        }

    }

    public override bool ProximitySlowMotionActive()
    {
        return true;
    }


}
