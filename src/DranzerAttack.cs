/*
 * Runs a timed attack as a combat AI: Start marks blade1 as attacker and blade2 as vulnerable and
 * zeroes the clock, and Update then moves an integer state forward by elapsed time. Just after
 * 0.01 seconds it plays the attack effect, and after 3 seconds it charges blade1 at blade2's
 * position with an overridden driving force. It then waits for HandleBladeCollision, which pins
 * both blades, flashes the light and screen, restarts the clock and enters the shake phase. That
 * phase ends the AI half a second later.
 */
using UnityEngine;

public class DranzerAttack : BaseAI
{
	// the AI that drives dranzer's attack pattern

	private bool mAttackExecuted;
	private Effect mAttack;
	/// <summary>
	/// Seconds since Start. It is reset to zero at impact, so the state 4 wait is timed from the
	/// hit.
	/// </summary>
	private float mETime;
	/// <summary>
	/// Steps: 0 waits for the effect, 2 waits to charge, 3 charges until a collision, 4 shakes
	/// after impact, 5 is done.
	/// </summary>
	private int mState;

	public override bool IsCombatAI()
	{
		return true;
	}

	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		mAttackExecuted = false;
		mBlade1 = blade1;
		mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
		mBlade2 = blade2;
		mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
		mETime = 0.0f;
		mState = 0;
	}
	public override void Stop(bool earlyStop)
	{
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade1.RenderEffectComponent.ActivateRotation(false, 0.0f);
		mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);
		this.KillSpiritEffects(false);
		mBlade1 = null;
		mBlade2 = null;
	}

	public override bool Update(float dTime)
	{
		mETime += dTime;

		if (mState == 0 && mETime > 0.01f)
		{
			Quaternion rotation;
			rotation = new Quaternion();
			rotation.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);

			mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Dranzer_Attack", new Vector3(0, 0, 0), Quaternion.identity, null);

			mState = 2;
		}
		if (mState == 2 && mETime > 3.0f)
		{
			CameraManager.Instance.PlayCameraImpact(true);
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);
			// Sampled once, so the charge target does not follow blade2 if it moves afterwards.
			Vector3 enemyPosition = mBlade2.MoveComponent.Position();
			// This override stays on until Stop turns it off.
			mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(enemyPosition);

			mState = 3;
		}

		if (mState == 4)
		{
			// The impact shake is requested on every frame of state 4, not only once.
			CameraManager.Instance.PlayCameraImpact(true);
			if (mETime > 0.5f)
			{
				mState = 5;
			}
		}

		// Only the collision can reach state 4, so the AI never finishes unless the blades touch.
		return mState < 5;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		if (!mAttackExecuted)
		{
			mAttackExecuted = true;
			Vector3 posBlade1 = new Vector3(0, 0, 0.25f);	// just a test
			var moveMovement1 = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			moveMovement1.SetTargetPos(posBlade1);
			Vector3 posBlade2 = posBlade1;
			// The two blades are held 3 units apart on z, with blade1 at 0.25 and blade2 at -2.75.
			posBlade2.z = -2.75f;
			var moveMovement2 = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			moveMovement2.SetTargetPos(posBlade2);

			// supposed to be blue lightning yo
			CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f), 2f * 4f, 0.5f);
			UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f), 0.35f);
			// With the clock at zero, state 4 ends on the first Update where mETime passes 0.5
			// seconds.
			mETime = 0.0f;
			mState = 4;
		}
	}

	public override bool ProximitySlowMotionActive()
	{
		return true;
	}
}
