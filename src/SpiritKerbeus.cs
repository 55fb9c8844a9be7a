/*
 * Runs the Kerbeus spirit sequence as a setup stage and an attack stage. The setup places both
 * blades, starts the spirit effects and fires three projectiles at blade2, then lasts while any of
 * them still exists. The attack waits, then charges blade1 at blade2 each frame until they
 * collide. After the collision it runs half a second more.
 */
using UnityEngine;

public class KerbeusSetup : BaseAI {
	public KerbeusSetup() : base() {}

	public override void Start(SelroTor blade1, SelroTor blade2) {
		mBlade1 = blade1;
		mBlade2 = blade2;

		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);

		// Blade1 starts 7 units in front of blade2, which sits at the origin; both are held in
		// place.
		Vector3 pos1 = new Vector3(0.0f, 0.0f, 7.0f);
		blade1.MoveComponent.Teleport(pos1, Vector3.zero, true);
		MaintainPositionMovement maintainMovement = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		maintainMovement.SetTargetPos(pos1);
		blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		maintainMovement = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		maintainMovement.SetTargetPos(Vector3.zero);

		PlaySpiritEffects();

		// Projectiles are created only in single player or on the server, so in multiplayer a
		// client never makes its own copies.
		if (!NetworkConnectionManager.Instance.IsMultiplayer() ||
			NetworkConnectionManager.Instance.IsServer()) {
			// Normalizing (1, 0, 0) leaves it unchanged. Flipping x then gives (-1, 0, 0), so the
			// three shots fly left, right and up at speed 5.
			Vector3 dir = new Vector3(1.0f, 0.0f, 0.0f);
			dir.Normalize();
			ProjectileManager.Instance.CreateProjectile(mBlade1.MoveComponent.Position(), dir * 5.0f, 0.05f, 0.1f, 0.25f,
				mBlade2.Id, ProjectileManager.EffectId.GreenFireBall, ProjectileManager.EffectId.GreenExplode, Vector3.zero);
			dir.x *= -1.0f;
			ProjectileManager.Instance.CreateProjectile(mBlade1.MoveComponent.Position(), dir * 5.0f, 0.05f, 0.1f, 0.25f,
				mBlade2.Id, ProjectileManager.EffectId.GreenFireBall, ProjectileManager.EffectId.GreenExplode, Vector3.zero);
			ProjectileManager.Instance.CreateProjectile(mBlade1.MoveComponent.Position(), Vector3.up * 5.0f, 0.05f, 0.1f, 0.25f,
				mBlade2.Id, ProjectileManager.EffectId.GreenFireBall, ProjectileManager.EffectId.GreenExplode, Vector3.zero);
		}

		CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform,
			0.0f, new Vector3(1.0f, 0.75f, 0.0f), new Vector3(1.0f, 0.75f, 0.0f));

		FinishSpiritAnim();
	}

	/// <summary>
	/// The setup ends once no projectile aimed at blade2 is left.
	/// </summary>
	public override bool Update(float dTime) {
		return ProjectileManager.Instance.DoesProjectileWithTargetExist(mBlade2.Id);
	}

	public override void Stop(bool earlyStop) {
		if (earlyStop) {
			KillSpiritEffects(false);
		}
	}
}

public class KerbeusAttack : BaseAI {
	private bool mAttackExecuted;
	private float mETime;
	private int mState;

	public KerbeusAttack() : base() {}

	public override bool IsCombatAI() {
		return true;
	}

	public override void Start(SelroTor blade1, SelroTor blade2) {
		mAttackExecuted = false;
		mBlade1 = blade1;
		mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
		mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

		Vector3 pos = mBlade2.MoveComponent.Position();

		mETime = 0.0f;
		mState = 0;
	}

	public override void Stop(bool earlyStop) {
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        mBlade1.RenderEffectComponent.ActivateRotation(false, 0.0f);
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);

		KillSpiritEffects(false);

		mBlade1 = null;
		mBlade2 = null;
	}

	public override bool Update(float dTime) {
		mETime += dTime;

		// With no collision yet, state 1 is reached after 0.7 seconds and state 2 after 0.8
		// seconds, which switches to an orbit camera around blade2.
		if (mState == 0 && !mAttackExecuted && mETime > 0.7f) {
			mState = 1;
		}
		if (mState == 1 && mETime > 0.8f) {
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, mBlade2.transform, null,
				0.75f, new Vector3(0.0f, 2.5f, 1.0f), new Vector3(0.3f, 0.3f, 0.05f));
			mState = 2;
		}

		// While the charge runs, the target is re-read from blade2 every frame, so blade1 follows
		// blade2 with a driving force of 20.
		if (mState > 0 && !mAttackExecuted) {
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);

			Vector3 pos = mBlade2.MoveComponent.Position();

			mBlade1.MoveComponent.OverrideDrivingForce(true, 20.0f);
			ChargeMovement movement = (ChargeMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE);
			movement.SetTargetPos(pos);
		}

		// The collision resets mETime to 0. For example, a hit at 1.2 seconds keeps the AI running
		// until mETime passes 0.5, about half a second later. If the hit comes between 0.7 and 0.8
		// seconds, state stays 1 and the AI ends before the orbit camera is set.
		return !mAttackExecuted || mETime < 0.5f;
	}

	public override void HandleBladeCollision(Vector3 pos) {
		// Only the first collision counts. It moves blade1 to z 0.25 and blade2 to z -2.75, and it
		// ends the per-frame charge in Update.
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
