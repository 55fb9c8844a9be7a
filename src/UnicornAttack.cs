/*
 * Runs a charge attack as a small state machine. Blade1 supercharges toward blade2, which holds
 * its spot. Sparks are on and blade1's driving force is overridden to 20. State 0 waits and moves
 * the camera, state 1 waits for a hit, state 2 settles, and state 3 ends the script.
 */
using System;
using UnityEngine;

public class UnicornAttack : BaseAI
{
    private int mState = 0;
    private float mStateTime = 0.0f;
    public override bool IsCombatAI()
    {
        return true;
    }
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.ATTACK;

        mBlade1.MoveComponent.OverrideDrivingForce(true, 20);

        Attack();
        mState = 0;
        mStateTime = 0.0f;
    }
    public override void Stop(bool earlyStop)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0);

        mBlade1 = null;
        mBlade2 = null;
    }
    public override bool Update(float dTime)
    {
        if(mState == 0)
        {
            mStateTime += dTime;
            if(mStateTime >= 0.5f)
            {
                // This direct cast throws if the active camera is not a TransformCamera.
                TransformCamera cam = (TransformCamera)CameraManager.Instance.GetActiveCamera();
                cam.MoveCamera(new Vector3(-2.2f, 1.3f, -5.51f), new Vector3(1.21f, 90, 0), 50.0f, 0.8f, TransformCamera.LerpType.EASEIN);
                mState = 1;
            }
        }
        if (mState == 2)
        {
            // mStateTime is not reset when the script enters state 1, so this 2.0 second check
            // counts on from at least 0.5. The settle phase therefore lasts about 1.5 seconds
            // after the hit.
            mStateTime += dTime;
            if(mStateTime >= 2.0f)
            {
                mState = 3;
            }
        }
        // True keeps the script running, and reaching state 3 ends it.
        return (mState <= 2);
    }
    public override void HandleBladeCollision(Vector3 pos)
    {
        // Only the first collision during state 1 counts. Later hits find state 2 or 3 and do
        // nothing.
        if(mState == 1)
        {
            mState = 2;
            Vector3 blade1Velocity = mBlade1.MoveComponent.GetVelocity();
            // Blade2's hold point is pushed 2 units along blade1's heading, knocking it back. If
            // blade1 is at rest, its velocity normalises to zero and blade2 stays where it is.
            blade1Velocity.Normalize();
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(mBlade1.MoveComponent.Position()); 
            mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(mBlade2.MoveComponent.Position() + (blade1Velocity * 2));

            KillSpiritEffects(true);
        }
    }
    private void Attack()
    {
        mBlade1.EffectComponent.SetContactSparksActive(true);
        mBlade2.EffectComponent.SetContactSparksActive(true);

        Vector3 otherBladePos = Vector3.Lerp(mBlade2.MoveComponent.Position(), mBlade2.MoveComponent.Position(), 0.75f);

        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.SUPERCHARGE).SetTargetPos(otherBladePos);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(otherBladePos);
    }
}
