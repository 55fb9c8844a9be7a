/*
 * Runs a Tyros attack that never moves the blades. It plays an effect, swings the active camera,
 * then lands a spirit impact with shake, light flash and screen flash. Every step resets mETime,
 * so each delay counts from the step before it. Stop turns sparks back on, clears action states
 * and restores the arena lights and intro animation.
 */
using UnityEngine;

public class TyrosAttack : BaseAI 
{
	private float mCameraImpactTime;
	private float mETime;
	private int mState;

	public override bool IsCombatAI()
    {
		return true;
    }

	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mBlade1 = blade1;
		this.mBlade2 = blade2;
		this.mETime = 0f;
		this.mState = 0;
	}

    public override void Stop(bool earlyStop)
	{
        //Reset state
        this.mBlade1.EffectComponent.SetContactSparksActive(true);
        this.mBlade2.EffectComponent.SetContactSparksActive(true);
        this.mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		this.mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
        ArenaManager.Instance.TurnOnLights();
        ArenaManager.Instance.PlayIntroAnim(0.5f);

        this.KillSpiritEffects(false);
        this.mBlade1 = null;
        this.mBlade2 = null;
    }

	public override bool Update(float dTime)
	{
        this.mETime += dTime;
        if (this.mState == 0 && this.mETime > 0.1f)
        {
            EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Tyros_Attack");
            this.mETime = 0;
            this.mState = 1;
        }

        // Runs 2.75 s after the effect starts. The active camera must be a TransformCamera here,
        // or the "as" cast gives null.
        if (this.mState == 1 && this.mETime > 2.75)
        {
            TransformCamera sCam = CameraManager.Instance.GetActiveCamera() as TransformCamera;
            sCam.MoveCamera(new Vector3(-4f, 2f, 0), new Vector3(22f, 90f, 0), sCam.GetFOV(), 0.3f, TransformCamera.LerpType.EASEINOUT);
            this.mState = 2;
            this.mETime = 0;
        }

        if(this.mState == 2 && this.mETime > 0.15f)
        {
            CameraManager.Instance.PlayCameraImpact();
            // The spirit impact goes, at the origin, to whichever blade BladeManager pairs with
            // blade 2.
            BladeManager.Instance.GetOtherBlade(mBlade2).HandleSpiritImpact(Vector3.zero);
            
            CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f, 0.5f);
            UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f, 1f), 0.35f);
            this.mState = 3;
            this.mETime = 0;
        }

        if (this.mState == 3 && this.mETime > 0.5f)
            this.mState = 4;

        // The delays add up to 0.1 + 2.75 + 0.15 + 0.5 s, so Update returns false about 3.5 s
        // after Start.
        return this.mState < 4;
    }

    public override bool ProximitySlowMotionActive()
    {
        return true;
    }
}
