/*
 * Both classes stage a ranged attack that plays no collision handler. BlastJinniusSetup works only
 * in Start: it teleports blade1 to (0,0,7) and blade2 to the origin, holds both there, brightens
 * blade1 and orbits the camera around blade2. BlastJinniusAttack moves through four timed stages.
 * First it plays the tornado effect. Then it launches blade2 upward with a forced wobble. Then
 * comes the impact with a camera shake, a spirit impact and flashes. Finally it pauses for 0.5 s,
 * and Update turns false. Stop removes the wobble override and the effect.
 */
using UnityEngine;

// have to finish in 4 seconds
// attack:
// charge vfx
// impact at set time + camera shake + flash
public class BlastJinniusAttack : BaseAI
{
    /// <summary>
    /// Stages run 0 to 4, and Update keeps returning true while mState &lt; 4.
    /// </summary>
    int mState;
    float mETime;
    Effect mAttackEffect;

    /// <summary>
    /// Countdown for camera shakes during stages 1 and 2. It drops by dTime, and a shake fires once
    /// it goes below zero.
    /// </summary>
    float mCameraImpactTime;

    public BlastJinniusAttack() {
    }

    public override void Start (SelroTor blade1, SelroTor blade2) {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        mETime = 0;
        mState = 0;
    }

    public override void Stop (bool earlyStop) {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        mBlade2.StabilityComponent.OverrideWobble(false, 0, 0);

        KillSpiritEffects(true);

        mBlade1 = null;
        mBlade2 = null;

        if(mAttackEffect != null) {
            mAttackEffect.Stop(true);
            mAttackEffect.Kill();
            mAttackEffect = null;
        }
    }

    /// <summary>
    /// mETime is reset when stage 2 and stage 3 begin, so each threshold counts from the last
    /// reset. The launch comes at 1.0 s, the impact 2.75 s after that, and the end 0.5 s after the
    /// impact.
    /// </summary>
    public override bool Update (float dTime) {
        mETime += dTime;

        if(mState == 0 && mETime > 0.01f) {
            Quaternion rot = new Quaternion();
            rot.eulerAngles = new Vector3(0, 0 );

            mAttackEffect = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_BJ_Attack_Tornado", Vector3.zero, rot, null, null);
            // It starts at 0, not below zero. So the first shake comes one frame later: the
            // countdown first falls to -dTime, and after that a shake fires about every 0.25 s.
            mCameraImpactTime = 0;
            mState = 1;
        }

        if(mState == 1 && mETime > 1.0f) {
            mBlade2.MoveComponent.Launch(mBlade2.MoveComponent.Position(), new Vector3(0.0f, 1.0f, 0.0f ), 100);
            //propel up

            mBlade2.StabilityComponent.OverrideWobble(true, 50.0f, 1);

            mETime = 0.0f;
            mState = 2;
        }

        if(mState == 2 && mETime > 2.75f) {
            mBlade2.StabilityComponent.OverrideWobble(true, 25.0f, 1);
            CameraManager.Instance.PlayCameraImpact(true);
            // The spirit impact goes to whichever blade BladeManager pairs with blade2, not to
            // blade2 itself.
            BladeManager.Instance.GetOtherBlade(mBlade2).HandleSpiritImpact(Vector3.zero);
            CameraManager.Instance.PlayLightFlash( new Color( 0.137f, 0.278f, 0.514f, 1.0f ), 8.0f, 0.5f );
            UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0, 0.7f, 1.0f ), 0.35f);
            mETime = 0;
            mState = 3;
        }
        if(mState == 3 && mETime > 0.5f) {
            mState = 4;
        }

        // The shakes run only in stages 1 and 2. Stage 3 replaces them with the single impact
        // shake fired above.
        if(mState > 0 && mState < 3)
        {
            if (mCameraImpactTime < 0)
            {
                CameraManager.Instance.PlayCameraImpact(false);
                mCameraImpactTime = 0.25f;
            }
            else
            {
                mCameraImpactTime -= dTime;
            }
        }

        return mState < 4;
    }

    public override bool ProximitySlowMotionActive () {
        return false;
    }

    public override bool IsCombatAI () {
        return true;
    }
}

// have to finish in 4 seconds
// have one beys material emit powerful light
// dramatic FOV shot toward other selrotor
public class BlastJinniusSetup : BaseAI
{
    public BlastJinniusSetup() {
    }

    public override void Start (SelroTor blade1, SelroTor blade2) {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        Vector3 targetPos = new Vector3(0, 0, 7);
        blade1.MoveComponent.Teleport(targetPos, Vector3.zero, true);
        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);

        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(targetPos);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(Vector3.zero);

        blade1.ModelComponent.SetMaterialBrightness(3, 2);

        PlaySpiritEffects();
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, mBlade2.transform, null, 0.0f, new Vector3(0, 0, 8 ), new Vector3(0.1f, 3.0f, -4.0f ) );
        FinishSpiritAnim();
    }

    public override bool Update (float dTime) {
        return false;
    }

    /// <summary>
    /// Spirit effects are killed only when stopped early.
    /// </summary>
    public override void Stop (bool earlyStop) {
        if (earlyStop) {
            KillSpiritEffects(false);
        }
    }
}
