/*
 * Runs a timed attack as a phase counter advanced by Update. After half a second it plays the
 * attack effect, then shakes the camera at intervals until 1.4 seconds. At 1.6 seconds it sends
 * the attacker charging at the defender with a first-person camera. The attack ends when
 * HandleBladeCollision pins both blades, flashes the light and sets the flag that makes Update
 * return false. Start must run first, because Update, HandleBladeCollision and Stop all use the
 * blade references it stores.
 */
using UnityEngine;

public class KrakenAttack : BaseAI
{
    /// <summary>
    /// Set only by HandleBladeCollision. While it is false, Update returns true and the attack
    /// keeps running.
    /// </summary>
    private bool mAttackExecuted = false;
    private Effect mAttack;
    private float mETime = 0f;

    private float mShakeTime = 0f;
    /// <summary>
    /// Phases: 0 waits, 1 plays the effect with camera shakes, 2 waits for the charge, and 3
    /// charges until a collision.
    /// </summary>
    private int mState;

    public override bool IsCombatAI() { return true; }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mAttackExecuted = false;
        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
        mETime = 0f;
        mState = 0;
    }

    public override void Stop(bool earlyStop)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade1.RenderEffectComponent.ActivateRotation(false, 0f);
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0f);
        KillSpiritEffects(false);

        mBlade1 = null;
        mBlade2 = null;

        if (mAttack != null)
        {
            mAttack.Stop();
            mAttack = null;
        }
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;
        // Update never resets mETime, so the 0.5, 1.4 and 1.6 second thresholds are all measured
        // from Start.
        if (mState == 0 && mETime > 0.5f)
        {
            Quaternion q = new Quaternion();
            q.eulerAngles = new Vector3(0f, -45f, 0f);
            mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Kraken_Attack", Vector3.zero, q);
            mState = 1;
        }

        // Phase 1 also runs in the same frame it is entered.
        if (mState == 1)
        {
            if (mETime > 1.4f)
            {
                mState = 2;
            }

            // mShakeTime only grows while it is at or below 0.25. At 60 frames per second, 16
            // frames reach about 0.267, and the 17th frame fires the impact.
            if (mShakeTime > 0.25f)
            {
                CameraManager.Instance.PlayCameraImpact();
                mShakeTime = 0f;
            }
            else
            {
                mShakeTime += dTime;
            }
        }

        if (mState == 2 && mETime > 1.6f)
        {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);
            // The defender's position is sampled once, so the charge aims at where it stood when
            // the charge began.
            Vector3 pos = mBlade2.MoveComponent.Position();
            mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(pos);
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform,
                0.5f, new Vector3(1, .5f, 0), new Vector3(2f, 1f, 0f));
            mState = 3;
        }

        return !mAttackExecuted;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        // The guard ensures repeated collision callbacks apply only once.
        if (!mAttackExecuted)
        {
            // The attacker is held at z 0.25 and the defender at z -2.75. The same vector is
            // reused after its z is changed.
            Vector3 pos1 = new Vector3(0f, 0f, .25f);
            MaintainPositionMovement movement1 =
                (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType
                    .MAINTAINPOSITION);
            movement1.SetTargetPos(pos1);
            pos1.z = -2.75f;
            MaintainPositionMovement movement2 =
                (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType
                    .MAINTAINPOSITION);
            movement2.SetTargetPos(pos1);
            mETime = 0f;
            CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0f), 5f);
            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive() { return true; }
}
