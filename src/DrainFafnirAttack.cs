/*
 * Plays the Drain Fafnir claw attack as a state machine in Update, and HandleBladeCollision can
 * jump it to the final step. Steps 0 to 2 fire at 0.01, 1.7 and 2.2 seconds after Start, because
 * mETime is not reset between them. Step 2 sends blade1 charging at blade2 under a first-person
 * camera. Step 3 has no branch, so the sequence waits there until a collision sets mState to 4 and
 * restarts the timer. The return value follows mState rather than mAttackExecuted.
 */
using UnityEngine;

public class DrainFafnirAttack : BaseAI
{
	private bool mAttackExecuted;

	private Effect mAttack;

	private float mETime;

	private int mState;

	public override bool IsCombatAI()
	{
		return true;
	}

	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mAttackExecuted = false;
		this.mBlade1 = blade1;
		this.mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
		this.mBlade2 = blade2;
		this.mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
		this.mETime = 0f;
		this.mState = 0;
	}

	public override void Stop(bool earlyStop)
	{
		this.mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		this.mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		this.mBlade1.RenderEffectComponent.ActivateRotation(false, 0f);
		this.mBlade1.MoveComponent.OverrideDrivingForce(false, 0f);
		this.KillSpiritEffects(false);
		this.mBlade1 = null;
		this.mBlade2 = null;
		// Stops the claw effect if it is still held, then drops the reference.
		if (this.mAttack != null)
		{
			this.mAttack.Stop(true);
			this.mAttack = null;
		}
	}

	public override bool Update(float dTime)
	{
		this.mETime += dTime;
		if (this.mState == 0 && this.mETime > 0.01f)
		{
			Quaternion rotation = default(Quaternion);
			rotation.eulerAngles = new Vector3(0f, 180f, 0f);
			this.mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_DF_ClawAttack", new Vector3?(new Vector3(-0.25f, 1.9f, 0.48f)), new Quaternion?(Quaternion.identity), null, null);
			this.mState++;
		}
		if (this.mState == 1 && this.mETime > 1.7f)
		{
			CameraManager.Instance.PlayCameraImpact(true);
			// Step 1 at 1.7 seconds and step 2 at 2.2 seconds each play the same camera impact,
			// blue light flash and screen flash.
			CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f, 0.5f);
			UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.70f, 1f), 0.35f);
			this.mState++;
		}
		if (this.mState == 2 && this.mETime > 2.2f)
		{
			CameraManager.Instance.PlayCameraImpact(true);
			CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f, 0.5f);
			UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.70f, 1f), 0.35f);
			this.mBlade1.EffectComponent.SetContactSparksActive(true);
			this.mBlade2.EffectComponent.SetContactSparksActive(true);
			Vector3 targetPos = this.mBlade2.MoveComponent.Position();
			this.mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
			((ChargeMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE)).SetTargetPos(targetPos);
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, this.mBlade1.transform, this.mBlade2.transform, 0.25f, new Vector3(5f, 2f, 0f), new Vector3(8f, 3f, 0f));
			this.mState++;
		}
		// Step 4 plays a camera impact on every frame until 0.5 seconds after the collision. It
		// then moves to 5, which makes Update return false.
		if (this.mState == 4)
		{
			CameraManager.Instance.PlayCameraImpact(true);
			if (this.mETime > 0.5f)
			{
				this.mState++;
			}
		}
		return this.mState < 5;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		if (!this.mAttackExecuted)
		{
			// Set first so later collisions are ignored. This handler moves to step 4 from
			// whatever step is current, including before the step 2 charge.
			this.mAttackExecuted = true;
			Vector3 targetPos = new Vector3(0f, 0f, 0.25f);
			((MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(targetPos);
			// Only z changes, so blade1 holds (0,0,0.25) and blade2 holds (0,0,-2.75).
			targetPos.z = -2.75f;
			((MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(targetPos);
			CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f, 0.5f);
			UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.70f, 1f), 0.35f);
			this.mETime = 0f;
			this.mState = 4;
		}
	}

	public override bool ProximitySlowMotionActive()
	{
		return true;
	}
}
