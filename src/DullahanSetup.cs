/*
 * Sets up the attack scene. Sparks are turned off, blade1 is placed and held at z -8.5 and blade2
 * at the origin, blade1's material is brightened, and spirit effects start. A transform camera is
 * placed at a start pose and then eased out to a higher, pitched pose over 1.5 seconds. Update
 * returns false, so the AI ends at once. Stop kills spirit effects only on an early stop.
 */
using UnityEngine;

public class DullahanSetup : BaseAI
{
	// NOTE: not child of CombatAI, since it will not use combat AI's for its 'attack AIs'
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		mBlade1 = blade1;
		mBlade2 = blade2;

		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);

		Vector3 playerPosition = new Vector3(0f, 0, -8.5f);

		blade1.MoveComponent.Teleport(playerPosition, Vector3.zero, true);
		MaintainPositionMovement movement = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		movement.SetTargetPos(playerPosition);
		blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		movement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		movement.SetTargetPos(new Vector3(0.0f, 0, 0.0f));
		PlaySpiritEffects();

		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f, new Vector3(0, 0.5f, -2.3f), new Vector3(5.75f, 0, 0));
		// The cast relies on the SetCamera call just above having made a TRANSFORM camera active.
		var cam = (TransformCamera)CameraManager.Instance.GetActiveCamera();
		// Moves to (0, 4, -8) pitched 25 degrees, keeping the current FOV, over 1.5 with ease-out.
		cam.MoveCamera(new Vector3(0f, 4f, -8f), new Vector3(25, 0, 0), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);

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
