/*
 * Prepares the attack scene using the base Start and Stop. Sparks are switched off, blade1 is held
 * at z -8.5 and blade2 at the origin, and blade1's material is brightened. Spirit effects play,
 * and an orbit camera follows blade2. Update returns false, so the AI ends immediately.
 */
using UnityEngine;

public class EngaardSetup : BaseAI
{

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
		// The lines below read mBlade1 and mBlade2 without assigning them, so they depend on
		// base.Start.
		base.Start(blade1, blade2);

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

		CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, blade2.transform, null, 0f, new Vector3(0, 3.5f, 2f), new Vector3(0.12f, 2f, 0.25f));

		FinishSpiritAnim();
	}

	public override void Stop(bool earlyStop)
	{
		if (earlyStop)
		{
			KillSpiritEffects(false);
		}
		// Spirit effects are killed on an early stop before the base cleanup runs.
		base.Stop(earlyStop);
	}

	public override bool Update(float dTime)
    {
		return false;
    }
}
