/*
 * Sets up the attack scene. Sparks are turned off, blade1 is held at z -9.5 and blade2 at the
 * origin, blade1's material is brightened, and spirit effects start. A transform camera is placed
 * at one fixed position and rotation. Update returns false, so the AI ends on its first update.
 * Stop kills spirit effects only when stopping early.
 */
using UnityEngine;

public class EviperoSetup : BaseAI
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		mBlade1 = blade1;
		mBlade2 = blade2;
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);

		Vector3 playerPosition = new Vector3(0f, 0, -9.5f);
		blade1.MoveComponent.Teleport(playerPosition, Vector3.zero, true);

		MaintainPositionMovement movement = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		movement.SetTargetPos(playerPosition);
		blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);

		movement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		movement.SetTargetPos(Vector3.zero);
		PlaySpiritEffects();

		// A static camera: position (3.2, 2.6, about -6.97) with Euler rotation (19.9, 332.24, 0)
		// and no targets.
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f, new Vector3(3.2f, 2.6f, -6.974806f), new Vector3(19.9f, 332.24f, 0));

		FinishSpiritAnim();
	}

	public override bool Update(float dTime)
	{
		return false;
	}

	public override void Stop(bool earlyStop)
	{
		if (earlyStop)
		{
			KillSpiritEffects(false);
		}
	}
}
