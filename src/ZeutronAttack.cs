using UnityEngine;

/// <summary>
/// Attack stage of the special move: sparks and an electric trail, then a charge at blade 2, ending
/// in a hold and a green flash on the first hit.
/// </summary>
public class ZeutronAttack : BaseAI
{
    private bool mAttackExecuted;
    private float mETime;
    private int mState;

    public ZeutronAttack()
    {
    }

    public override bool IsCombatAI()
    {
        return true;
    }

    // This is automatically called by the BattleManager before the battle starts. Use this to do any needed setup (i.e. set up movement, put a target on the other blade, change its state, etc.)
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mAttackExecuted = false;

        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        // Timer and stage counter restart so a reused instance replays the whole sequence.
        mETime = 0;
        mState = 0;
    }

    // This is called after the battle is over, or if the game is otherwise exited mid battle, so you can undo any needed changes from Start().
    public override void Stop(bool earlyStop)
    {
        // Stop always clears both action states and the driving-force override set in Update,
        // whether or not the charge was reached.
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        mBlade1.RenderEffectComponent.ActivateRotation(false, 0);

        mBlade1.MoveComponent.OverrideDrivingForce(false, 0);
        KillSpiritEffects(false);

        mBlade1 = null;
        mBlade2 = null;
    }

    // This is automatically called by the BattleManager each frame while the battle is happening.
    // Should return a bool, which specifies whether the ai should be allowed to die yet or not.
    // For example, if the AI performs an attack, and needs to update until it then gets hit by the other blade, then it should return false and wait for the Collide event,
    // then return true.
    public override bool Update(float dTime)
    {
        // Stages run in order 0 to 1 to 2, each gated on elapsed time, so at most one stage
        // advances per threshold.
        mETime += dTime;

        // first frame, play turn on effects
        if (mState == 0 && mETime > 0.05f)
        {
            Quaternion targQuat = new Quaternion();
            targQuat.eulerAngles = new Vector3(0, 0, 0);

            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);

            // make electrical attack trail
            EffectManager.Instance.PlayEffect("VFX/ElectricalAttack", new Vector3(0, 0, 0), targQuat, null, null);

            mState = 1;
        }
        // The target is read once here, so the charge heads where blade 2 was at about 0.1 seconds
        // and does not follow it afterwards.
        if (mState == 1 && mETime > 0.1f)
        {
            // charge at other blade
            Vector3 targPos = mBlade2.MoveComponent.Position();
            mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
            mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(targPos);

            mState = 2;
        }

        // Returning true before the hit keeps the AI alive; only a collision ends it.
        return !mAttackExecuted;
    }

    // called when Blade collides with another blade
    public override void HandleBladeCollision(Vector3 pos)
    {
        // Only the first collision counts; later contacts leave the hold and flash alone.
        if (!mAttackExecuted)
        {
            // hold mBlade1 at a fixed point after the hit
            Vector3 targPos = new Vector3(0f, 0f, 0.5f);
            MaintainPositionMovement m = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            m.SetTargetPos(targPos);
            // reset timer
            mETime = 0;

            // Color channels are given as 0 to 255 and scaled into the 0 to 1 range Unity expects,
            // e.g. 107 / 255 is about 0.42.
            CameraManager.Instance.PlayLightFlash(new Color(16 / 255f, 107 / 255f, 0), 5.0f, 0.5f);

            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive()
    {
        return true;
    }
}
