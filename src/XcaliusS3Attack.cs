/*
 * Plays a timed spirit strike in which blade1 attacks and blade2 is vulnerable. Update steps
 * through states 0 to 5 on elapsed time and resets the timer at each step. The first step spawns
 * the attack effect. Each later step adds camera shake, a light flash, a screen flash, wobble on
 * blade2 and a spirit impact, and the last two also launch blade2 upward. Stop restores sparks,
 * clears action states and the wobble override, and removes spirit effects.
 */
using UnityEngine;

public class XcaliusS3Attack : BaseAI
{
    private float mETime = 0;
    private int mState = 0;
     public override bool IsCombatAI()
    {
        return true;
    }
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        mETime = 0;
        mState = 0;
    }
    public override void Stop(bool earlyStop)
    {
        mBlade1.EffectComponent.SetContactSparksActive(true);
        mBlade2.EffectComponent.SetContactSparksActive(true);

        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.StabilityComponent.OverrideWobble(false, 0, 0);
        KillSpiritEffects(false);
        mBlade1 = null;
        mBlade2 = null;
    }
    public override bool Update(float dTime)
    {
        // Each branch resets mETime to 0, so at most one step fires per frame even though the
        // checks run in sequence. A full run lasts at least 0.1+0.1+0.75+1.0+1.1+1.5 = 4.55
        // seconds.
        mETime += dTime;
        if(mState == 0 && (mETime > 0.1f))
        {
            Quaternion spiritRot = Quaternion.Euler(new Vector3(0, 55, 0));
            EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Xcalius_BladeAttack", Vector3.zero, spiritRot, null, null);
            mState = 1;
            mETime = 0;
        }
        if (mState == 1 && (mETime > 0.1f))
        {
            CameraManager.Instance.PlayCameraImpact(true);
            CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1.0f), 8.0f, 0.5f); 
            UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0, 0.7f, 1), 0.35f);
            mBlade2.StabilityComponent.OverrideWobble(true, 5, 1);
            // GetOtherBlade resolves the blade opposite mBlade2 through BladeManager, and that
            // blade receives the spirit impact.
            BladeManager.Instance.GetOtherBlade(mBlade2).HandleSpiritImpact(Vector3.zero);
            mETime = 0;
            mState = 2;
        }
        if (mState == 2 && (mETime > 0.75f))
        {
            CameraManager.Instance.PlayCameraImpact(true);
            CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1.0f), 8.0f, 0.5f); 
            UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0, 0.7f, 1), 0.35f);
            mBlade2.StabilityComponent.OverrideWobble(true, 10, 1);
            BladeManager.Instance.GetOtherBlade(mBlade2).HandleSpiritImpact(Vector3.zero);
            mETime = 0;
            mState = 3;
        }
        if (mState == 3 && (mETime > 1.0f))
        {
            // The first launch starts from the origin with strength 80. The second launches from
            // blade2's current position with strength 50.
            mBlade2.MoveComponent.Launch(new Vector3(0, 0, 0), new Vector3(0, 1, 0), 80);
            mBlade2.StabilityComponent.OverrideWobble(true, 30, 1);
            CameraManager.Instance.PlayCameraImpact(true);
            CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1.0f), 8.0f, 0.5f); 
            UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0, 0.7f, 1), 0.35f);
            BladeManager.Instance.GetOtherBlade(mBlade2).HandleSpiritImpact(Vector3.zero);
            mETime = 0;
            mState = 4;
        }
        if(mState == 4 && (mETime > 1.1f))
        {
            mBlade2.MoveComponent.Launch(mBlade2.transform.position, new Vector3(0, 1, 0), 50);
            mBlade2.StabilityComponent.OverrideWobble(true, 5, 1);
            CameraManager.Instance.PlayCameraImpact(true);
            CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1.0f), 8.0f, 0.5f); 
            UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0, 0.7f, 1), 0.35f);
            BladeManager.Instance.GetOtherBlade(mBlade2).HandleSpiritImpact(Vector3.zero);
            mETime = 0;
            mState = 5;
        }
        // A final 1.5 second pause before the script reports that it is finished.
        if(mState == 5 && (mETime > 1.5f))
        {
            mETime = 0;
            mState = 6;
        }
        // Returns true while the sequence runs, and reaching state 6 ends it.
        return (mState < 6);
    }
    /// <summary>
    /// Returning false keeps proximity slow motion off for this attack.
    /// </summary>
    public override bool ProximitySlowMotionActive()
    {
        return false;
    }
}
