/*
 * Plays a timed charge attack in which blade1 attacks and blade2 is vulnerable. Update steps
 * mState through time marks on mETime: it plays the effect with two camera moves, then sends
 * blade1 charging at blade2. HandleBladeCollision pins both blades and flashes a light, and after
 * that Update returns false. Stop resets the action states and nulls the blade references, so
 * Start must run again before reuse.
 */
using UnityEngine;

public class MorrignaAttack : BaseAI
{
    bool mAttackExecuted = false;
    Effect mAttack;
    float mETime = 0.0f;
    /// <summary>
    /// Stage of the timed sequence: 0 is waiting, 1 follows the effect and first camera move, 2
    /// follows the second camera move, and 3 starts once the charge has begun.
    /// </summary>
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
        // mETime already includes this frame's dTime, so any positive frame step passes this test.
        // The null check keeps the effect from being played twice.
        if (mState == 0 && mETime > 0.0f)
        {
            if (mAttack == null)
            {   
                mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Morrigna_Attack", Vector3.zero);
                CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0.0f, new Vector3(-0.2f, 1.2f, -6.8f), new Vector3(-2.0f, -6.0f, 1.4f));
                ((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(-0.76f, 1.5f, -6.0f), new Vector3(-6.0f, -21.0f, 1.4f), CameraManager.Instance.GetCameraFOV(), 2.0f, TransformCamera.LerpType.EASEOUT);
                mState = 1;
            }
        }
        // Stages key off the total time since Start, not the time spent in each stage. The switch
        // to state 2 comes once mETime passes 2.4 s, and the charge comes at 3.5 s, about 1.1 s
        // later.
        if (mState == 1 && mETime > 2.4)
        {
            ((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0.0f, 1.3f, -5.5f), new Vector3(6.5f, 0.0f, 0.0f), CameraManager.Instance.GetCameraFOV(), 0.5f, TransformCamera.LerpType.EASEOUT);
            mState = 2;
        }
        if (mState == 2 && mETime > 3.5f)
        {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);
            // blade2's position is read only once, so blade1 charges at where blade2 stands now,
            // not where it may move later.
            Vector3 targetPos = mBlade2.MoveComponent.Position();
            mBlade1.MoveComponent.OverrideDrivingForce(true, 30.0f);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(targetPos);
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1.0f, 0.5f, 0.0f), new Vector3(2.0f, 1.0f, 0.0f));
            mState = 3;
        }
        // True while the attack is still running; false once a collision has been handled.
        return !mAttackExecuted;
    }
    public override void HandleBladeCollision(Vector3 pos)
    {
        if (!mAttackExecuted)
        {
            // Vector3 is a struct passed by value, so changing z afterwards leaves blade1's target
            // at z 0.25. blade2 gets z -2.75, three units away.
            Vector3 targetPos = new Vector3(0.0f, 0.0f, 0.25f);
            var movement1 = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            movement1.SetTargetPos(targetPos);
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
