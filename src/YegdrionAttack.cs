/*
 * Runs a timed attack as a state machine driven by the time accumulated in Update. State 0 plays
 * the vine effect just after start. State 1, after 1.5 s, sends blade1 charging at blade2's
 * position under a first-person camera. State 2 waits for HandleBladeCollision. The first
 * collision repositions both blades, flashes the light and makes Update return false. Stop then
 * restores action states, rotation and driving force and drops both blade references.
 */
using UnityEngine;

/// <summary>
/// This is the attack for Yegdrion, spawns a vine effect, then
/// Yegdrion charges the opponent and on impact both blades are repositioned
/// </summary>
public class YegdrionAttack : BaseAI
{
    private bool mAttackExecuted;

    /// <summary>
    /// Seconds since Start, reset to zero by the first collision.
    /// </summary>
    private float mETime;

    /// <summary>
    /// 0 waits to play the vine effect, 1 waits to charge, 2 charges until a collision.
    /// </summary>
    private int mState;

    public YegdrionAttack() { }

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
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;

        // The effect plays on the first Update whose accumulated time passes 0.01 s, not in Start.
        // A first step longer than 1.5 s runs states 0 and 1 in the same call.
        if (mState == 0 && mETime > .01f)
        {
            Quaternion rotDir = new Quaternion();
            rotDir.eulerAngles = new Vector3(270, 0f, 0f);
            EffectManager.Instance.PlayEffect("VFX/Y2_VineAttack", Vector3.zero, rotDir, null, null);

            mState = 1;
        }

        if (mState == 1 && mETime > 1.5f)
        {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);

            // Blade2's position is sampled once here, so the charge heads for where blade2 was at
            // that moment.
            Vector3 targetPos = mBlade2.MoveComponent.Position();
            mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(targetPos);

            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON,
                mBlade1.transform, mBlade2.transform, 0.75f, new Vector3(1f, 0.5f, 0f), new Vector3(2f, 1f, 0f));

            mState = 2;
        }

        // True through states 0 to 2, and false only once HandleBladeCollision has run.
        return !mAttackExecuted;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        // Later collisions are ignored once the follow-up has been applied.
        if (!mAttackExecuted)
        {
            Vector3 followUpPos = new Vector3(0f, 0f, .25f);
            MaintainPositionMovement b1Movement = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            b1Movement.SetTargetPos(followUpPos);

            // Reuses the vector, so blade1 holds (0, 0, 0.25) while blade2 holds (0, 0, -2.75).
            followUpPos.z = -2.75f;
            MaintainPositionMovement b2Movement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            b2Movement.SetTargetPos(followUpPos);

            mETime = 0f;

            CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0f, 1f), 5f, .5f);

            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive()
    {
        return true;
    }
}
