/*
 * Runs the Draciel charge. Start marks blade1 as attacking and blade2 as vulnerable, Update sends
 * blade1 charging at blade2 and plays the attack effect, and HandleBladeCollision ends the attack
 * on the first hit. Update keeps returning true until mAttackExecuted is set, so the attack lasts
 * until a collision is reported. Stop then restores sparks, action states, rotation and driving
 * force.
 */
using UnityEngine;

public class DracielAttack : BaseAI
{
	private bool mAttackExecuted;

	private Effect mAttackEffect;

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
		this.mBlade1.EffectComponent.SetContactSparksActive(true);
		this.mBlade2.EffectComponent.SetContactSparksActive(true);
		this.mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		this.mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		this.mBlade1.RenderEffectComponent.ActivateRotation(false, 0f);
		this.mBlade1.MoveComponent.OverrideDrivingForce(false, 0f);
		this.KillSpiritEffects(false);
		this.mBlade1 = null;
		this.mBlade2 = null;
	}

	public override bool Update(float dTime)
	{
		this.mETime += dTime;
		// mETime is not reset in these steps, so step 0 fires 0.05 seconds after Start and step 1
		// at 0.1 seconds in total.
		if (this.mState == 0 && this.mETime > 0.05f)
		{
			// The charge target is blade2's position at this moment, and blade1's driving force is
			// overridden to 30.
			Vector3 targetPos = this.mBlade2.MoveComponent.Position();
			this.mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
			((ChargeMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE)).SetTargetPos(targetPos);
			this.mBlade1.EffectComponent.SetContactSparksActive(true);
			this.mBlade2.EffectComponent.SetContactSparksActive(true);
			this.mState++;
		}
		if (this.mState == 1 && this.mETime > 0.1f)
		{
			CameraManager.Instance.PlayCameraImpact(true);
			Quaternion rotation = default(Quaternion);
			rotation.eulerAngles = new Vector3(0f, 0f, 0f);
			this.mAttackEffect = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Draceil_Attack", new Vector3?(new Vector3(0f, 0f, 0f)), new Quaternion?(rotation), null, null);
			this.mState++;
		}
		return !this.mAttackExecuted;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		// The guard makes only the first collision count: it shakes the camera, holds blade1 at
		// (0,0,0.5), flashes the light and sets mAttackExecuted. Update then returns false.
		if (!this.mAttackExecuted)
		{
			CameraManager.Instance.PlayCameraImpact(true);
			Vector3 targetPos = new Vector3(0f, 0f, 0.5f);
			((MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(targetPos);
			this.mETime = 0f;
			CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0f, 1f), 5f, 0.5f);
			this.mAttackExecuted = true;
		}
	}

	public override bool ProximitySlowMotionActive()
	{
		return true;
	}
}
