/*
 * Stages the scene before the attack. Contact sparks are turned off, blade1 is teleported to z 7
 * and blade2 to the origin, and each is pinned there with a maintain-position movement. Blade1's
 * material is brightened, spirit effects start, and an orbit camera is aimed at blade2. Update
 * returns false, so the AI ends on its first update, and Stop kills spirit effects only on an
 * early stop.
 */
using UnityEngine;

public class DranzerSetup : BaseAI
{
	// NOTE: not child of CombatAI, since it will not use combat AI's for its 'attack AIs'
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		mBlade1 = blade1;
		mBlade2 = blade2;

		Vector3 playerPosition = new Vector3(0f, 0, 7f);

		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);

		blade1.MoveComponent.Teleport(playerPosition, Vector3.zero, true);
		// The cast expects SetMovmement to return a MaintainPositionMovement for this type, and it
		// throws if it does not.
		MaintainPositionMovement movement = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		movement.SetTargetPos(playerPosition);
		blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		PlaySpiritEffects();

		movement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		movement.SetTargetPos(new Vector3(0.0f, 0, 0.0f));

		CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, mBlade2.transform, null, 0f, new Vector3(90, -7, 3.5f), new Vector3(0.09f, 0, 0));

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
