/*
 * Plays a combat sequence built around a single timed impact, as a state machine that Update
 * steps. Start marks the blades as attacker and vulnerable, sends the active camera on a 2-second
 * eased move and plays the attack effect at the center. Update waits 1.175 s, applies the impact
 * and launches blade2 upward, then waits 2 s more and switches blade1 to random movement. It
 * removes the trail and returns false 0.8 s later. Stop clears the action states, the trail,
 * blade2's wobble override and the spirit effects.
 */
using UnityEngine;

public class XcaliusAttack : BaseAI 
{
    bool mAttackExecuted;
    float mETime;
    float mJumpTime = 0.04f;
    int mNumJumps = 20;
    float mDist = 7f;
    int mState;
    int mJumpCount;
    bool mTrailKilled;

    // Public methods
    public XcaliusAttack() {}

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

        Vector3 pos = mBlade2.MoveComponent.Position();

        mTrailKilled = false;

        // Requires the active camera to be a TransformCamera; otherwise the as-cast gives null and
        // MoveCamera would throw.
        TransformCamera camera = CameraManager.Instance.GetActiveCamera() as TransformCamera;
        camera.MoveCamera(new Vector3(-3.021907f, 0.8772043f, 2.882862f), new Vector3(355.0507f, 136.4131f, 0), 50f, 2f, TransformCamera.LerpType.EASEINOUT);

        mETime = 0f;
        mState = 0;
        mJumpCount = 0;

        // Xcalibur attack animation
        EffectManager.Instance.PlayEffect("VFX/X1_Attack", Vector3.zero, Quaternion.identity, null, null);
    }
    public override void Stop(bool earlyStop) 
	{
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
        if (!mTrailKilled)
        {
            TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
            TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
            mTrailKilled = true;
        }
        // Turns off the wobble override that Update set on impact, passing the same 20 and 0.5.
        mBlade2.StabilityComponent.OverrideWobble(false, 20f, 0.5f);
        this.KillSpiritEffects(false);
        mBlade1 = null;
        mBlade2 = null;
    }
    public override bool Update(float dTime) 
	{
        mETime += dTime;
        if (mState == 0)
        {
            // Resets mETime to 0 instead of subtracting, so each later wait is measured from this
            // moment.
            if(mETime >= 1.175f)
            {
                mBlade1.EffectComponent.SetContactSparksActive(true);
                // The impact goes to whichever blade BladeManager pairs with blade2, while blade2
                // itself is launched straight up with 110 and held in a wobble override.
                SelroTor otherBlade = BladeManager.Instance.GetOtherBlade(mBlade2);
                otherBlade.HandleSpiritImpact(Vector3.zero);
                mBlade2.MoveComponent.Launch(mBlade2.MoveComponent.Position(), new Vector3(0f, 1f, 0f), 110f);
                mBlade2.StabilityComponent.OverrideWobble(true, 20f, 0.5f);

                mETime = 0f;
                mState = 2;
            }
        }
        else if (mState == 1)
        {
            if (mETime > mJumpTime)
            {
                mJumpCount++;
                float zPos = mDist - ((mDist * 2) / mNumJumps) * (float)mJumpCount;
                Vector3 pos = new Vector3(0, 0, zPos);
                pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
                mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);
                if (zPos <= 0.1f && zPos >= -0.1f)
                {
                    CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1), 8f, 0.5f);
                    UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f, 1), 0.35f);
                }
                mETime -= mJumpTime;
                if (mNumJumps == mJumpCount)
                {
                    mState = 2;
                    mJumpCount = 0;
                }
            }
        }
        else if (mState == 2)
        {
            if (mETime > 2f)
            {
                mBlade2.EffectComponent.SetContactSparksActive(true);
                // From here on blade1 moves under the RANDOM movement type instead of being placed
                // by the sequence.
                mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.RANDOM);
                mETime = 0f;
                mState = 3;
            }
        }
        else
        {
            if (!mTrailKilled)
            {
                TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
                TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
                mTrailKilled = true;
            }

            // The trail is removed on the first call in state 3, and the 0.8 s wait counts from
            // the reset made in state 2.
            if (mETime > 0.8f)
                mState = 4;
        }
        return mState < 4;
    }
    public override bool ProximitySlowMotionActive()
    {
        return false;
    }
}
