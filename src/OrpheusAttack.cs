/*
 * Runs a timed sound-wave attack in which blade1 attacks and blade2 is vulnerable, and which ends
 * on a timer rather than on a blade collision. Update plays the wave effect, pulses camera
 * impacts, and at 2.2 s knocks blade2 back and makes it wobble; 0.5 s later Update returns false.
 * Stop clears the roles and the wobble override, kills the spirit effects and the wave effect, and
 * nulls the blades.
 */
using UnityEngine;

public class OrpheusAttack : BaseAI 
{ 
    public OrpheusAttack() : base()
    {}

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        mETime = 0;
        mState = 0;
    }

    public override void Stop(bool earlyStop = false)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        mBlade2.StabilityComponent.OverrideWobble(false, 0, 0);

        KillSpiritEffects(true);

        mBlade1 = null;
        mBlade2 = null;

        if (mAttackEffect != null)
        {
            mAttackEffect.Stop(true);
            mAttackEffect.Kill(); // Make sure that the effect is cleaned up
            mAttackEffect = null;
        }
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;

        if (mState == 0 && mETime > 0.01f)
        {
            Quaternion rot = new Quaternion();
            rot.eulerAngles = new Vector3(0, 270);
            mAttackEffect = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_O_SoundWave_Attack", Vector3.zero, rot);

            // Starting the countdown at 0 means the first state-1 pass only subtracts dTime. The
            // first impact therefore fires on the next frame, and then one follows every 0.25 s.
            mCameraImpactTime = 0;
            mState = 1;
        }

        // Update the boom boom
        if (mState == 1)
        {
            if (mCameraImpactTime < 0.0f)
            {
                CameraManager.Instance.PlayCameraImpact(true);
                mCameraImpactTime = 0.25f;
            }
            else
            {
                mCameraImpactTime -= dTime;
            }

            // Wait for the charge to get up to the sound wave
            if (mETime > 2.2f)
            {
                // The hit pushes blade2 along -z and adds a wobble override, which Stop removes.
                // It also gives the blade that BladeManager reports as blade2's opponent a spirit
                // impact at the origin. Resetting mETime times the 0.5 s wait in state 2.
                mBlade2.MoveComponent.AddImpactForce(new Vector3(0, 0, -6), new Vector3(0, 0, -6));
                mBlade2.StabilityComponent.OverrideWobble(true, 50, 1);
                CameraManager.Instance.PlayCameraImpact(true);
                BladeManager.Instance.GetOtherBlade(mBlade2).HandleSpiritImpact(Vector3.zero);
                mETime = 0;
                mState = 2;
            }
        }

        // Wait for the sound wave to finish
        if (mState == 2 && mETime > 0.5f)
        {
            mState = 3;
        }

        return mState < 3;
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
    private float mCameraImpactTime = 0;
}
