/*
 * Plays the Diomedes attack as a five-step state machine in Update. Each step waits for mETime to
 * pass its own threshold, fires effects, camera and screen flashes on blade2 and its opponent,
 * then resets the timer and moves mState on. Start only stores the blades and zeroes the timer and
 * state, so it must run before Update. Stop undoes the spark, action-state and wobble overrides,
 * kills the spirit effects and clears both blade references.
 */
using UnityEngine;

public class DiomedesAttack : BaseAI
{
	/// <summary>
	/// Seconds since the current step began. It is reset to zero at every step change, so each
	/// threshold is measured from the previous step.
	/// </summary>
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
		this.mBlade1.EffectComponent.SetContactSparksActive(true);
		this.mBlade2.EffectComponent.SetContactSparksActive(true);
		this.mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		this.mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		this.mBlade2.StabilityComponent.OverrideWobble(false, 0f, 0f);
		this.KillSpiritEffects(false);
		this.mBlade1 = null;
		this.mBlade2 = null;
	}

	public override bool Update(float dTime)
	{
		// The steps wait 0.1, 1.25, 0.45, 0.6 and 1.25 seconds in turn, so with steady frames the
		// sequence ends about 3.65 seconds after Start.
		this.mETime += dTime;
		if (this.mState == 0 && this.mETime > 0.1f)
		{
			EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Diomedes_Attack", null, null, null, null);
			// blade2 is launched along +Y from its current position with its wobble forced to 20.
			// Step 1 lowers the wobble to 10, and step 2 pins blade2 at the origin with a wobble
			// of 5.
			this.mBlade2.MoveComponent.Launch(this.mBlade2.MoveComponent.Position(), new Vector3(0f, 1f, 0f), 100f);
			this.mBlade2.StabilityComponent.OverrideWobble(true, 20f, 1f);
			BladeManager.Instance.GetOtherBlade(this.mBlade2).HandleSpiritImpact(Vector3.zero);
			CameraManager.Instance.PlayCameraImpact(true);
			CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f, 0.5f);
			UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.70f, 1f), 0.35f);
			this.mETime = 0f;
			this.mState++;
		}
		if (this.mState == 1 && this.mETime > 1.25f)
		{
			EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Diomedes_ArrowAttack", null, null, null, null);
			this.mBlade2.StabilityComponent.OverrideWobble(true, 10f, 1f);
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, this.mBlade2.transform, null, 0.5f, new Vector3(0f, 2f, -8f), new Vector3(0f, 0f, 0f));
			this.mState = 2;
			this.mETime = 0f;
		}
		if (this.mState == 2 && this.mETime > 0.45f)
		{
			this.mBlade2.MoveComponent.Pin(Vector3.zero);
			this.mBlade2.StabilityComponent.OverrideWobble(true, 5f, 1f);
			BladeManager.Instance.GetOtherBlade(this.mBlade2).HandleSpiritImpact(Vector3.zero);
			CameraManager.Instance.PlayCameraImpact(false);
			this.mState = 3;
			this.mETime = 0f;
		}
		if (this.mState == 3 && this.mETime > 0.6f)
		{
			BladeManager.Instance.GetOtherBlade(this.mBlade2).HandleSpiritImpact(Vector3.zero);
			CameraManager.Instance.PlayCameraImpact(true);
			CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f, 0.5f);
			UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.70f, 1f), 0.35f);
			this.mState = 4;
			this.mETime = 0f;
		}
		if (this.mState == 4 && this.mETime > 1.25f)
		{
			this.mState = 5;
		}
		// Returns true while the attack runs. Once step 4's 1.25 second wait passes, mState is 5
		// and the caller gets false.
		return this.mState < 5;
	}

	public override bool ProximitySlowMotionActive()
	{
		return true;
	}
}
