/*
 * Plays a timed lightning attack in which blade1 charges blade2 after an effect and camera
 * shaking. Start sets the action states and zeroes the timer and state. Update advances through
 * the states and keeps returning true until HandleBladeCollision has pinned the blades in place
 * and raised the executed flag. Stop resets both blades' states, ends blade1's force override and
 * rotation, kills spirit effects and stops the effect, then drops the blade references.
 */
using UnityEngine;

public class KhalazarAttack : BaseAI
{
    private bool mAttackExecuted = false;
    private Effect mAttack = null;
    private float mETime = 0.0f;
    private float mShakeTime = 0.0f;
    /// <summary>
    /// 0 waits to spawn the effect, 1 shakes the camera, 2 waits to charge, and 3 waits for the
    /// collision.
    /// </summary>
    private int mState = 0;

    override public bool IsCombatAI() { return true; }

    override public void Start(SelroTor blade1, SelroTor blade2)
    {
        mAttackExecuted = false;
        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        mETime = 0.0f;
        mState = 0;
    }

    override public void Stop(bool earlyStop)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        mBlade1.RenderEffectComponent.ActivateRotation(false, 0.0f);
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);
        KillSpiritEffects(false);

        mBlade1 = null;
        mBlade2 = null;

        if (mAttack != null)
        {
            mAttack.Stop(true);
            mAttack = null;
        }
    }

    override public bool Update(float dTime)
    {
        mETime += dTime;

        if (mState == 0 && mETime > 0.01f)
        {
            // Create attack effect
            Quaternion rot = new Quaternion();
            rot.eulerAngles = new Vector3(0, -45.0f, 0);
            mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_BoomKhalazar_LightningAttack", Vector3.zero, rot);

            mState = 1;
        }

        if (mState == 1)
        {

            // Shaking ends at 1.5 s, but the charge below waits for 2.0 s, which leaves about half
            // a second in state 2 with no shakes.
            if (mETime > 1.5f)
            {
                mState = 2;
            }

            // With dTime 0.1 the counter reaches 0.3 after three frames, and the fourth frame
            // fires a shake and resets it.
            if (mShakeTime > 0.25f)
            {
                CameraManager.Instance.PlayCameraImpact(true);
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

            // Attack! CHARGE
            Vector3 ePos = mBlade2.MoveComponent.Position();
            mBlade1.MoveComponent.OverrideDrivingForce(true, 30.0f);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(ePos);

            // Look at the player
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1.0f, 0.5f, 0.0f), new Vector3(2.0f, 1.0f, 0.0f));
            
            mState = 3;
        }

        return (!mAttackExecuted);
    }

    override public void HandleBladeCollision(Vector3 pos)
    {
        // Guards against repeat collisions, so the blades are pinned and the flag is set only
        // once.
        if (!mAttackExecuted)
        {
            // Force blades into final position
            Vector3 blade1Target = new Vector3(0.0f, 0.0f, 0.25f);
            // The cast throws InvalidCastException if SetMovmement returns another movement type
            // for MAINTAINPOSITION.
            MaintainPositionMovement blade1FormationMove = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            blade1FormationMove.SetTargetPos(blade1Target);

            Vector3 Blade2Target = new Vector3(0.0f, 0.0f, -2.75f);
            MaintainPositionMovement blade2FormationMove = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            blade2FormationMove.SetTargetPos(Blade2Target);

            mETime = 0.0f;

            CameraManager.Instance.PlayLightFlash(new Color(16.0f / 255.0f, 107.0f / 255.0f, 0.0f), 5.0f, 0.5f);

            mAttackExecuted = true;
        }
    }

    override public bool ProximitySlowMotionActive() { return true; }
}
