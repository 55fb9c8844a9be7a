/*
 * These AIs make blade1 (the attacker) hit blade2 (the target). CenterChargeTripleImage and
 * ChargeAttackAI behave the same way. Blade1 spins and charges at blade2, re-aiming every Update
 * at blade2's current position, while blade2 holds its place. The first collision ends the run and
 * changes the camera: it follows blade1 in one class and goes back to the battle default in the
 * other. CircleAttackClashAI repeats the charge for 8 clashes. After each hit it sends blade1 to a
 * point beside blade2. Once blade1 is more than 1 unit away, it charges again.
 */
using UnityEngine;

// have to finish in 4 seconds
public class CenterChargeTripleImage : BaseAI
{
    /// <summary>
    /// Turns true on the first collision. Both the re-aiming in Update and the camera change are
    /// gated on it.
    /// </summary>
    bool mAttackExecuted;

    public CenterChargeTripleImage() {
    }

    public override bool IsCombatAI () {
        return true;
    }

    public override void Start (SelroTor blade1, SelroTor blade2 ) {
        mAttackExecuted = false;

        mBlade1 = blade1;
        mBlade1.RenderEffectComponent.ActivateRotation(true, 120.0f);
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        Vector3 targetPos = mBlade2.MoveComponent.Position();
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(targetPos);

        // The `as` cast gives null unless SetMovmement returns a MaintainPositionMovement. This
        // line relies on it doing so for MAINTAINPOSITION.
        MaintainPositionMovement movement = mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
        movement.SetTargetPos(mBlade2.MoveComponent.Position());
    }

    public override void Stop (bool earlyStop) {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        mBlade1.RenderEffectComponent.ActivateRotation(false, 0.0f);

        mBlade1 = null;
        mBlade2 = null;
    }

    /// <summary>
    /// The charge target is refreshed every frame until the hit, so blade1 keeps chasing blade2 as
    /// it moves.
    /// </summary>
    public override bool Update (float dTime) {
        
        if (!mAttackExecuted) {
            Vector3 targetPos = mBlade2.MoveComponent.Position();

            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(targetPos);
            
        }

        return !mAttackExecuted;
    }

    /// <summary>
    /// The guard means only the first contact changes the camera. Later contacts do nothing.
    /// </summary>
    public override void HandleBladeCollision (Vector3 pos) {
        if (!mAttackExecuted)
        {
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FOLLOW, mBlade1.transform, null, 1.0f, new Vector3(1.5f, 0.75f, 0), Vector3.zero);
            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive () {
        return true;
    }
}


// charge straight at the opponent until the first hit
public class ChargeAttackAI : BaseAI
{
    bool mAttackExecuted;

    public ChargeAttackAI() {
    }

    public override bool IsCombatAI () {
        return true;
    }

    public override void Start (SelroTor blade1, SelroTor blade2 ) {
        mAttackExecuted = false;

        mBlade1 = blade1;
        mBlade1.RenderEffectComponent.ActivateRotation(true, 120.0f);
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        Vector3 chargeTarget = mBlade2.MoveComponent.Position();
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(chargeTarget);

        MaintainPositionMovement holdMovement = mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
        holdMovement.SetTargetPos(mBlade2.MoveComponent.Position());
    }

    public override void Stop (bool earlyStop) {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        mBlade1.RenderEffectComponent.ActivateRotation(false, 0.0f);

        mBlade1 = null;
        mBlade2 = null;
    }

    /// <summary>
    /// Re-aims the charge every frame at where blade2 is now. Update returns true until
    /// HandleBladeCollision sets the flag.
    /// </summary>
    public override bool Update (float dTime) {
        if (!mAttackExecuted) {
            Vector3 chargeTarget = mBlade2.MoveComponent.Position();
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(chargeTarget);
        }

        return !mAttackExecuted;
    }

    public override void HandleBladeCollision (Vector3 pos) {
        if (!mAttackExecuted)
        {
            CameraManager.Instance.SetToBattleDefault();
            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive () {
        return true;
    }
}


// have to finish in 4 seconds
// both guys charge a circle ability
// they move quickly forward and then clash
public class CircleAttackClashAI : BaseAI
{
    /// <summary>
    /// Counts the clashes still to come. It starts at k_NumClashes (8) and drops by one on each
    /// collision made while charging.
    /// </summary>
    int mNumClashes;
    /// <summary>
    /// True while blade1 is moving away after a clash. Collisions in this phase are not counted.
    /// </summary>
    bool mRetreating;
    int k_NumClashes = 8;

    int mDefenderImpactResistModifierId = -1;
    int mDefenderAttackPowerModifierId = -1;

    int mAttackerSpeedModifierId = -1;
    int mAttackerAttackPowerModifierId = -1;
    int mAttackerImpactResistModifierId = -1;

    public CircleAttackClashAI() {
    }

    public override bool IsCombatAI () {
        return true;
    }

    /// <summary>
    /// The agility push and the impact-resist push return ids, which are saved here. Stop uses
    /// these ids to pop the values, so it relies on Start having run first.
    /// </summary>
    public override void Start (SelroTor blade1, SelroTor blade2 ) {
        mNumClashes = k_NumClashes;
        mRetreating = false;

        mBlade1 = blade1;

        mBlade2 = blade2;

        mAttackerSpeedModifierId = mBlade1.Attributes.Agility.PushControlValue(3.0f, -1 );
        mBlade2.MoveComponent.SetMovmement( BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos( mBlade2.MoveComponent.Position() );
        mDefenderImpactResistModifierId = mBlade2.Attributes.ImpactResist.PushControlValue(1.0f, -1);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FOLLOW, BladeManager.Instance.GetLocalBlade().transform, null, 1.0f, new Vector3(3.0f, 1, 0), Vector3.zero);

        Attack();
    }

    public override void Stop (bool earlyStop) {
        mBlade1.Attributes.Agility.PopControlValue(mAttackerSpeedModifierId);
        mBlade2.Attributes.ImpactResist.PopControlValue(mDefenderImpactResistModifierId);
    }

    /// <summary>
    /// Two phases. While retreating, it waits for blade1 to be more than 1 unit from blade2 in the
    /// horizontal plane (y is zeroed) and then charges again. Otherwise it re-aims the charge at
    /// blade2 each frame. It returns false once all 8 clashes have been counted.
    /// </summary>
    public override bool Update (float dTime) {
        if (mNumClashes > 0)
        {
            if (mRetreating )
            {
                Vector3 diff = mBlade1.MoveComponent.Position() - mBlade2.MoveComponent.Position();
                diff.y = 0;

                if ( diff.magnitude > 1.0f )
                {
                    mRetreating = false;

                    Attack();
                }
            }
            else
            {
                mBlade1.MoveComponent.SetMovmement( BaseMovement.MovementType.CHARGE ).SetTargetPos( mBlade2.MoveComponent.Position() );
            }
        }

        return mNumClashes > 0;
    }

    /// <summary>
    /// The eighth counted hit takes mNumClashes to 0, so no retreat starts and the next Update ends
    /// the run.
    /// </summary>
    public override void HandleBladeCollision (Vector3 pos) {
        if (!mRetreating) {
            mNumClashes--;

            if ( mNumClashes > 0 ) {
                mRetreating = true;

                mBlade1.MoveComponent.GetVelocity().Normalize();

                mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(mBlade2.MoveComponent.Position() + GetNextLocation(1.5f, 1.0f, 1.0f));
            }
        }
    }

    private void Attack() {
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(mBlade2.MoveComponent.Position());
    }

    private Vector3 GetPointOnCircle(float degrees, float radius ) {
        Quaternion rotQuat = Quaternion.identity;
        rotQuat.eulerAngles = new Vector3(0, degrees);
        return rotQuat * new Vector3(0, 0, radius);
    }

    /// <summary>
    /// Returns a point of length radius that lies back toward blade1 and off to one side. Example:
    /// blade1 at the origin and blade2 at (0,0,2) gives dir (0,0,1), then (1.5,0,-1), which
    /// normalizes to about (0.83,0,-0.55). Added to blade2's position, that makes the retreat
    /// target (0.83,0,1.45).
    /// </summary>
    private Vector3 GetNextLocation(float right, float forward, float radius ) {
        Vector3 dirVector = mBlade2.MoveComponent.Position() - mBlade1.MoveComponent.Position();
        dirVector.y = 0;
        dirVector.Normalize();

        // (dir.z, 0, -dir.x) is dir turned 90 degrees about the y axis. Weighting it by right and
        // the backward vector by forward sets the angle of the retreat.
        Vector3 nextLocation = -dirVector * forward + new Vector3(dirVector.z, 0, -dirVector.x) * right;
        nextLocation.Normalize();

        return nextLocation * radius;
    }
}
