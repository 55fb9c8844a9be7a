/*
 * After 0.01 seconds it plays the attack effect and shakes the camera at intervals for 2.25
 * seconds. It then fires an impact, calls HandleSpiritImpact on the blade BladeManager returns for
 * mBlade2, and flashes. After another 0.75 seconds Update returns false. Start sets no action
 * states. Stop turns contact sparks back on, clears the action states and kills spirit effects.
 */
using UnityEngine;

public class MaximumGarudaAttack : BaseAI
{
    /// <summary>
    /// This is a countdown. It starts at 0, so it first drops below zero and then fires on the next
    /// frame of phase 1.
    /// </summary>
    private float mCameraImpactTime = 0f;
    private float mETime = 0f;
    private int mState;

    public override bool IsCombatAI() { return true; }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mETime = 0f;
        mState = 0;
    }

    public override void Stop(bool earlyStop)
    {
        mBlade1.EffectComponent.SetContactSparksActive(true);
        mBlade2.EffectComponent.SetContactSparksActive(true);
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
        KillSpiritEffects(false);
        mBlade1 = null;
        mBlade2 = null;
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;
        if (mState == 0 && mETime > 0.01f)
        {
            EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Bird_Attack", null, null);
            // Resetting here makes the 2.25 seconds count from the effect's start.
            mETime = 0f;
            mState = 1;
        }

        if (mState == 1 && mETime > 2.25f)
        {
            CameraManager.Instance.PlayCameraImpact();
            BladeManager.Instance.GetOtherBlade(mBlade2).HandleSpiritImpact(Vector3.zero);

			CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f);
            UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f, 1f), .35f);
            mState = 2;
            mETime = 0f;
        }

        if (mState == 2 && mETime > 0.75f)
        {
            mState = 3;
        }

        // Shakes run only in phase 1, including the frame that enters it.
        if (mState > 0 && mState < 2)
        {
            if (mCameraImpactTime < 0f)
            {
                CameraManager.Instance.PlayCameraImpact(false);
                mCameraImpactTime = 0.25f;
            }
            else
            {
                mCameraImpactTime -= dTime;
            }
        }

        return mState < 3;
    }

    public override bool ProximitySlowMotionActive() { return true; }
}
