/*
 * Runs an attack in which blade1 attacks and blade2 is vulnerable, under a look-at camera. Update
 * plays the effect at once and charges blade1 at blade2 after 2.4 s. HandleBladeCollision then
 * separates the blades and moves to state 3, and Update returns false 0.5 s later. Stop resets the
 * roles, kills the spirit effects and the attack effect, and nulls the blades.
 */
using UnityEngine;

public class PhantazusAttack : BaseAI
{
    public PhantazusAttack()
        : base()
    { }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        Vector3 target = new Vector3(0, 5, 0);
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 2.4f, new Vector3(0, 3, 8), target);

        mETime = 0;
        mState = 0;
    }

    public override void Stop(bool earlyStop = false)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        KillSpiritEffects(true);

        if (mAttackEffect != null)
        {
            mAttackEffect.Stop(true);
            mAttackEffect = null;
        }

        mBlade1 = null;
        mBlade2 = null;
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;
        Debug.Log(mETime.ToString());

        if (mState == 0 && mETime > 0.01f)
        {
            // The effect sits 0.21 above the origin with no rotation.
            Vector3 pos = new Vector3(0, 0.21f, 0);
            mAttackEffect = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_P_Attack", pos, Quaternion.identity);
            mState = 1;
        }

        if (mState == 1 && mETime > 2.4f)
        {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);

            // Charge at the enemy
            Vector3 enemyPos = mBlade2.MoveComponent.Position();

            // Blade1 charges where blade2 is at this moment, with its driving force overridden to
            // 30; HandleBladeCollision clears that override.
            mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(enemyPos);

            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f,
                new Vector3(1.0f, 0.5f, 0.0f), new Vector3(2.0f, 1.0f, 0.0f));

            mState = 2;
        }

        // Wait for the movement to finish
        if (mState == 3 && mETime > 0.5f)
        {
            // State 3 is entered only from HandleBladeCollision, which resets mETime, so this
            // waits 0.5 s from the last collision.
            mState = 4;
        }

        return mState < 4;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        // No flag guards this: each collision replays both flashes, resets mETime and re-enters
        // state 3, which restarts the 0.5 s wait. Blade1 is held at z 0.25 and blade2 at z -2.0.
        mBlade1.MoveComponent.OverrideDrivingForce(false);

        CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0, 1), 5.0f, 0.5f);
        UIManager.Instance.PlayScreenFlash(new Color(0.7f, 0.15f, 0, 1), 0.35f);

        // Move the blades back
        Vector3 mMovePosition1 = new Vector3(0, 0, 0.25f);
        Vector3 mMovePosition2 = new Vector3(0, 0, -2.0f);
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(mMovePosition1);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(mMovePosition2);

        mETime = 0;
        mState = 3;
    }

    public override bool ProximitySlowMotionActive()
    {
        return false;
    }

    public override bool IsCombatAI()
    {
        return true;
    }

    private int mState = 0;
    private float mETime = 0;
    private Effect mAttackEffect = null;
}
