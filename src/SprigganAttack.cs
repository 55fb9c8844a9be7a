/*
 * Runs a fixed number of clashes between two blades. Start arms both blades and launches the first
 * charge. Update either re-aims the charge or counts down a short pause, and HandleBladeCollision
 * spends one clash per contact and pushes both blades on. Stop clears both blade references, so
 * nothing else may run after it.
 */
using System;
using UnityEngine;

public class SprigganAttack : BaseAI
{
    public SprigganAttack()
        : base()
    {
    }

    public override bool IsCombatAI()
    {
        return true;
    }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        // Five collisions end the sequence: the fifth leaves zero, so Update returns false.
        mNumClashes = 5;
        mRetreating = false;
        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.ATTACK;

        // Only blade1 gets the overridden driving force of 30, and Stop releases it.
        mBlade1.MoveComponent.OverrideDrivingForce(true, 30.0f);

        Attack();
    }
    public override void Stop(bool earlyStop)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);

        KillSpiritEffects(true);
        mBlade1 = null;
        mBlade2 = null;
    }
    public override bool Update(float dTime)
    {
        if (mNumClashes > 0)
        {
            if (mRetreating)
            {
                mRetreatTime -= dTime;
                if (mRetreatTime <= 0.0f)
                {
                    mRetreating = false;
                    Attack();
                }
            }
            else
            {
                // With no pause pending, Attack runs every frame, so the shared target follows the
                // moving blades.
                Attack();
            }
        }

        return (mNumClashes > 0);
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        --mNumClashes;
        if (mNumClashes > 0)
        {
            // For 0.15 seconds Update stops re-aiming while each blade heads 3 units along its
            // current velocity direction; a zero velocity normalizes to zero, so that blade
            // targets its own position.
            mRetreating = true;
            mRetreatTime = 0.15f;

            Vector3 forward = mBlade1.MoveComponent.GetVelocity();
            forward.Normalize();
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.SUPERCHARGE).SetTargetPos(mBlade1.MoveComponent.Position() + (forward * 3.0f));
            forward = mBlade2.MoveComponent.GetVelocity();
            forward.Normalize();
            mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(mBlade2.MoveComponent.Position() + (forward * 3.0f));
        }
    }

    void Attack()
    {
        mBlade1.EffectComponent.SetContactSparksActive(true);
        mBlade2.EffectComponent.SetContactSparksActive(true);

        // The target sits 75% of the way from blade1 to blade2; with blade1 at (0,0,8) and blade2
        // at the origin it is (0,0,2).
        Vector3 attackPos = Vector3.Lerp(mBlade1.MoveComponent.Position(), mBlade2.MoveComponent.Position(), 0.75f);
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.SUPERCHARGE).SetTargetPos(attackPos);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(attackPos);
    }

    int k_minNumClashes = 2;
    int k_maxNumClashes = 4;

    int mNumClashes;
    float mRetreatTime;
    bool mRetreating;
}
