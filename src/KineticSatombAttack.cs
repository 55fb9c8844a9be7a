/*
 * Runs a timed attack. Start flags blade1 as attacker and blade2 as vulnerable and sets a look-at
 * camera. Update spawns an effect, shakes the camera from 1.5 s, and at 2.1 s sends blade1
 * charging at blade2. HandleBladeCollision ends the charge by dropping the force override,
 * flashing light and screen, pinning both blades and moving to state 3. Update reports completion
 * 0.75 s after that.
 */
using UnityEngine;

public class KineticSatombAttack : BaseAI
{
    private bool mAttackComplete = false;
    private float mETime = 0.0f;
    /// <summary>
    /// 0 waits to spawn the effect, 1 plays it, 2 is charging, and 3 follows the collision.
    /// </summary>
    private int mState = 0;
    private Effect mAttackEffect = null;
    /// <summary>
    /// Countdown to the next camera shake; it is set to 0.25 when the effect spawns and is only
    /// counted down once 1.5 s has passed.
    /// </summary>
    private float mCameraImpactDuration = 0.0f;

    override public bool IsCombatAI() { return true; }

    override public void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        mETime = 0.0f;
        mState = 0;

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 2.25f, new Vector3(0.0f, 3.0f, 8.0f), Vector3.zero);

        mAttackComplete = false;
    }

    override public void Stop(bool earlyStop)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        KillSpiritEffects(true);

        mBlade1 = null;
        mBlade2 = null;

        if (mAttackEffect != null)
        {
            mAttackEffect.Stop(true);
            mAttackEffect = null;
        }
    }

    override public bool Update(float dTime)
    {
        mETime += dTime;

        if (mState == 0 && mETime > 0.1f)
        {
            // Create attack effect
            Quaternion rot = new Quaternion();
            rot.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
            mAttackEffect = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Cs_Attack", Vector3.zero, rot);

            mCameraImpactDuration = 0.25f;
            mState = 1;
        }

        if (mState == 1)
        {
            if (mETime > 1.5f)
            {
                // With dTime 0.1 from 1.5 s, the countdown goes 0.15, 0.05, -0.05, and the next
                // frame fires a shake and resets it, so shakes come every fourth frame until 2.1
                // s.
                if (mCameraImpactDuration < 0.0f)
                {
                    mCameraImpactDuration = 0.25f;
                    CameraManager.Instance.PlayCameraImpact(true);
                }
                else
                {
                    mCameraImpactDuration -= dTime;
                }
            }

            // Update has no branch for state 2, so after this only HandleBladeCollision, by
            // setting state 3, moves the attack on.
            if (mETime > 2.1f)
            {
                mBlade1.EffectComponent.SetContactSparksActive(true);
                mBlade2.EffectComponent.SetContactSparksActive(true);

                // Attack! CHARGE
                Vector3 ePos = mBlade2.MoveComponent.Position();
                mBlade1.MoveComponent.OverrideDrivingForce(true, 30.0f);
                mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(ePos);

                // Look at the player
                CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1.0f, 0.5f, 0.0f), new Vector3(2.0f, 1.0f, 0.0f));

                mState = 2;
            }
        }

        if (mState == 3 && mETime > 0.75f)
        {
            mAttackComplete = true;
        }

        return (!mAttackComplete);
    }

    override public void HandleBladeCollision(Vector3 pos)
    {
        // Each call resets the timer and sets state 3, so the 0.75 s before completion counts from
        // the latest collision.
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);

        CameraManager.Instance.PlayLightFlash(new Color(16.0f / 255.0f, 107.0f / 255.0f, 0.0f), 5.0f, 0.5f);
        UIManager.Instance.PlayScreenFlash(new Color(0.7f, 0.15f, 0.0f, 1.0f), 0.35f);

        // Force blades into final position
        Vector3 blade1Target = new Vector3(0.0f, 0.0f, 0.25f);
        Vector3 blade2Target = new Vector3(0.0f, 0.0f, -2.0f);
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(blade1Target);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(blade2Target);

        mETime = 0.0f;

        mState = 3;
    }

    override public bool ProximitySlowMotionActive() { return false; }
}
