/*
 * Plays the Dragoon attack. Update starts the main effect after 0.01 seconds, shakes the camera,
 * and then sends blade1 charging at blade2 with a first-person camera, while HandleBladeCollision
 * holds both blades after the first hit. mETime is not reset between steps 0 to 3, so their
 * thresholds count from Start. Update returns true until the collision sets mAttackExecuted. Stop
 * clears the action states, rotation and driving-force overrides, kills the spirit effects and
 * stops the main effect if it is still held.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class DragoonAttack : BaseAI
{
	private bool mAttackExecuted;

	/// <summary>
	/// Holds the main attack effect so that Stop can end it and drop the reference.
	/// </summary>
	private Effect mAttack;

	private float mETime;

	private int mState;

	private float mShakeTime;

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
			// The effect is placed at the origin, turned -45 degrees about the Y axis.
			rotation.eulerAngles = new Vector3(0f, -45f, 0f);
			this.mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/Dragoon_Attack_Main", new Vector3?(Vector3.zero), new Quaternion?(rotation), null, null);
			this.mState++;
		}
		if (this.mState == 1 && this.mETime > 1f)
		{
			CameraManager.Instance.PlayCameraImpact(true);
			this.mState++;
		}
		if (this.mState == 2 && this.mETime > 1f)
		{
			CameraManager.Instance.PlayCameraImpact(true);
			this.mState++;
		}
		if (this.mState == 3 && this.mETime > 1f)
		{
			this.mBlade1.EffectComponent.SetContactSparksActive(true);
			this.mBlade2.EffectComponent.SetContactSparksActive(true);
			// Sparks come back on at the charge. The target is blade2's position at this moment,
			// and blade1's driving force is overridden to 30.
			Vector3 targetPos = this.mBlade2.MoveComponent.Position();
			this.mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
			((ChargeMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE)).SetTargetPos(targetPos);
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, this.mBlade1.transform, this.mBlade2.transform, 0.5f, new Vector3(1f, 0.5f, 0f), new Vector3(2f, 1f, 0f));
			this.mState++;
		}
		return !this.mAttackExecuted;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		if (!this.mAttackExecuted)
		{
			Vector3 targetPos = new Vector3(0f, 0f, 0.25f);
			((MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(targetPos);
			// targetPos is reused with only z changed, so blade2 is held at (0,0,-2.75), three
			// units from blade1's (0,0,0.25).
			targetPos.z = -2.75f;
			((MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(targetPos);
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
