/*
 * Runs the Jormuntor spirit sequence in two AI steps, a setup stage and an attack stage. The setup
 * places both blades, starts the spirit effects and moves the camera, then ends on its first
 * update. The attack plays an attack effect, then after a delay charges blade1 at blade2. The
 * first blade collision pushes both blades apart, flashes the light and ends the attack.
 */
using UnityEngine;

public class JormuntorSetup : BaseAI {
	public JormuntorSetup() : base() {}

	public override void Start(SelroTor blade1, SelroTor blade2) {
		mBlade1 = blade1;
		mBlade2 = blade2;

		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);

		// Blade1 is placed 8.5 units back from the origin, where blade2 sits, and both are held
		// there by maintain-position movement.
		Vector3 pos1 = new Vector3(0.0f, 0.0f, -8.5f);
		blade1.MoveComponent.Teleport(pos1, Vector3.zero, true);
		MaintainPositionMovement maintainMovement = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		maintainMovement.SetTargetPos(pos1);
		blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		maintainMovement = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		maintainMovement.SetTargetPos(Vector3.zero);

		PlaySpiritEffects();

		// The camera starts at a fixed pose and then eases out over 1.5 seconds to a higher pose
		// further back, keeping the current field of view.
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0.0f,
			new Vector3(0.0f, 2.5f, -8.3f), new Vector3(25.75f, 0.0f, 0.0f));

		TransformCamera transformCamera = (TransformCamera) CameraManager.Instance.GetActiveCamera();
		transformCamera.MoveCamera(new Vector3(0.0f, 3.75f, -10.36f), new Vector3(20.11f, 0.0f, 0.0f), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);

		FinishSpiritAnim();
	}

	/// <summary>
	/// Returning false ends this AI on its first update; all the work is done in Start.
	/// </summary>
	public override bool Update(float dTime) {
		return false;
	}

	/// <summary>
	/// Spirit effects are killed only on an early stop; on a normal stop they are left running.
	/// </summary>
	public override void Stop(bool earlyStop) {
		if (earlyStop) {
			KillSpiritEffects(false);
		}
	}
}

public class JormuntorAttack : BaseAI {
	private bool mAttackExecuted;
	private float mETime;
	/// <summary>
	/// 0 = waiting to play the attack effect, 1 = waiting to charge, 2 = charging until a
	/// collision.
	/// </summary>
	private int mState;
	private Effect mAttack;

	public JormuntorAttack() : base() {}

	public override bool IsCombatAI() {
		return true;
	}

	public override void Start(SelroTor blade1, SelroTor blade2) {
		mAttackExecuted = false;
		mBlade1 = blade1;
		mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
		mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
		mETime = 0.0f;
		mState = 0;
		mAttack = null;
	}

	public override void Stop(bool earlyStop) {
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        mBlade1.RenderEffectComponent.ActivateRotation(false, 0.0f);
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);

		KillSpiritEffects(false);

		mBlade1 = null;
		mBlade2 = null;

		if (mAttack != null) {
			mAttack.Stop(true);
			mAttack = null;
		}
	}

	/// <summary>
	/// With 16 ms frames, mETime passes 0.01 on the first frame, so the effect appears at once; the
	/// charge begins on the first frame past 1.5 seconds.
	/// </summary>
	public override bool Update(float dTime) {
		mETime += dTime;

		if (mState == 0 && mETime > 0.01f) {
			Quaternion rot = new Quaternion();
			rot.eulerAngles = new Vector3(270.0f, 0.0f, 0.0f);
			mAttack = EffectManager.Instance.PlayEffect("VFX/Y2_Attack",
				Vector3.zero, rot, null);
			mState = 1;
		}

		if (mState == 1 && mETime > 1.5f) {
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);

			// Blade2's position is read only once, so the charge heads for where blade2 was when
			// it began and does not follow later movement.
			Vector3 pos = mBlade2.MoveComponent.Position();

			mBlade1.MoveComponent.OverrideDrivingForce(true, 30.0f);
			ChargeMovement movement = (ChargeMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE);
			movement.SetTargetPos(pos);

			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform,
				0.75f, new Vector3(1.0f, 0.5f, 0.0f), new Vector3(2.0f, 1.0f, 0.0f));

			mState = 2;
		}

		// The AI keeps running until HandleBladeCollision sets mAttackExecuted.
		return !mAttackExecuted;
	}

	public override void HandleBladeCollision(Vector3 pos) {
		// Only the first collision takes effect; later ones are ignored once the flag is set.
		if (!mAttackExecuted) {
			Vector3 backPos = new Vector3(0.0f, 0.0f, 0.0f);
			backPos.z = 0.25f;
			MaintainPositionMovement maintainMovement = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			maintainMovement.SetTargetPos(backPos);

			backPos.z = -2.75f;
			maintainMovement = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			maintainMovement.SetTargetPos(backPos);

			mETime = 0.0f;

			CameraManager.Instance.PlayLightFlash(new Color(16.0f / 255.0f, 107.0f / 255.0f, 0.0f), 5.0f, 0.5f);

			mAttackExecuted = true;
		}
	}

	public override bool ProximitySlowMotionActive() {
		return true;
	}
}
