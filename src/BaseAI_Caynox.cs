/*
 * Both classes drive a scripted move between two blades. CaynoxSetup does all its work in Start:
 * it teleports blade1 to (0,0,-9.5) and blade2 to the origin, pins both there, brightens blade1
 * and fixes the camera, and its Update returns false at once. CaynoxAttack is run by a timer: at
 * 0.05 s it plays an effect at the origin, and after 2.1 s it sends blade1 charging at blade2. The
 * first collision pins blade1 and makes Update return false.
 */
using UnityEngine;

// if collision cancels attacking effect
// shoot toward opponent then attack their position
public class CaynoxAttack : BaseAI
{
    /// <summary>
    /// Set by the first blade collision. After that, further collisions are ignored and Update
    /// returns false.
    /// </summary>
    bool mAttackExecuted;
    float mETime;
    /// <summary>
    /// Stage of the attack: 0 before the effect plays, 1 while waiting to charge, 2 once the charge
    /// has been issued.
    /// </summary>
    int mState;

    public CaynoxAttack() {
    }

    public override bool IsCombatAI () {
        return true;
    }

    /// <summary>
    /// Resets the flag, timer and stage, so a reused instance replays from the start.
    /// </summary>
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
    }

    /// <summary>
    /// Both thresholds are measured from Start. With 0.02 s frames, the effect fires on the third
    /// frame (0.06 s &gt; 0.05) and the charge fires once 2.1 s have passed. Each stage also bumps
    /// mState, so it runs only once.
    /// </summary>
    public override bool Update (float dTime) {
        mETime += dTime;

        if(mState == 0 && mETime > 0.05f) {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);

            Quaternion rot = new Quaternion();
            rot.eulerAngles = new Vector3(0, 0, 0 );
            EffectManager.Instance.PlayEffect("VFX/LaserGeo", new Vector3(0, 0, 0 ), rot, null, null );
            mState = 1;
        }

        if(mState == 1 && mETime > 2.1f) {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);

            // blade2's position is read only once. The charge heads for where blade2 stood at 2.1
            // s and does not follow it after that.
            Vector3 targetPos = mBlade2.MoveComponent.Position();

            mBlade1.MoveComponent.OverrideDrivingForce(true, 30.0f);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(targetPos);

            mState = 2;
        }

        return !mAttackExecuted;
    }

    /// <summary>
    /// Only the first contact counts. It swaps blade1 from charging to holding at (0,0,0.5) and
    /// resets the timer.
    /// </summary>
    public override void HandleBladeCollision (Vector3 pos) {
        if(!mAttackExecuted) {
            Vector3 targetPos = new Vector3(0, 0, 0.5f);
            MaintainPositionMovement movement = mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
            movement.SetTargetPos(targetPos);

            mETime = 0.0f;
            CameraManager.Instance.PlayLightFlash( new Color( 0.063f, 0.42f, 0.0f, 1.0f ), 5.0f, 0.5f );

            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive () {
        return true;
    }
}

// 3 seconds to position
public class CaynoxSetup : BaseAI
{
    public CaynoxSetup() {
    }

    public override void Start (SelroTor blade1, SelroTor blade2) {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        Vector3 targetPos = new Vector3(0, 0, -9.5f);

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        blade1.MoveComponent.Teleport(targetPos, Vector3.zero, true);
        ( mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement).SetTargetPos(targetPos);
        blade1.ModelComponent.SetMaterialBrightness(3, 2);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        ( mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement).SetTargetPos(Vector3.zero);

        PlaySpiritEffects();
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0.0f, new Vector3(3.2f, 2.6f, -6.974806f ), new Vector3(19.9f, 332.24f, 0) );
        FinishSpiritAnim();
    }

    /// <summary>
    /// Update returns false straight away, so the whole setup happens inside Start.
    /// </summary>
    public override bool Update (float dTime) {
        return false;
    }

    /// <summary>
    /// The spirit effects are killed only when stopped early. A normal stop leaves them as they
    /// are.
    /// </summary>
    public override void Stop (bool earlyStop) {
        if (earlyStop) {
            KillSpiritEffects(false);
        }
    }
}
