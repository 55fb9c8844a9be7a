/*
 * Stages the Odin attack in a single frame. Blade1 is placed and held at (0,0,7), blade2 is held
 * at the origin, and contact sparks on both blades are turned off. Blade1 gets brighter material
 * and two trails, and a look-at camera targets blade2. Update returns false, so the setup ends on
 * its first update.
 */
using UnityEngine;

public class OdinSetup : BaseAI
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		mBlade1 = blade1;
		mBlade2 = blade2;
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);
		// This matches the distance of 7 that OdinAttack's dash starts from, so its first jump
		// moves blade1 to z=6.3.
		Vector3 position = new Vector3(0f, 0f, 7f);
		blade1.MoveComponent.Teleport(position, Vector3.zero, true);
		MaintainPositionMovement maintainPositionMovement = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		maintainPositionMovement.SetTargetPos(position);
		blade1.ModelComponent.SetMaterialBrightness(3f, 2f);
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		PlaySpiritEffects();
		TrailManager.Instance.CreateEmitter(blade1.CenterEmitter, new Vector3(0f, -0.1f, 0f), 0.4f, 1f, true, new Color(0f, 0f, 1f, 0.5f), new Color(1f, 1f, 1f, 1f));
		TrailManager.Instance.CreateEmitter(blade1.TopEmitter, new Vector3(0f, 0.1f, 0f), 0.01f, 1f, true, new Color(1f, 1f, 1f, 0.5f), new Color(0f, 0f, 1f, 1f));
		maintainPositionMovement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		maintainPositionMovement.SetTargetPos(Vector3.zero);
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, mBlade2.transform, null, 0f, new Vector3(2f, 1.5f, 5f));
		FinishSpiritAnim();
	}

	public override bool Update(float dTime)
	{
		return false;
	}

	public override void Stop(bool earlyStop)
	{
		// Only an early stop removes the spirit effects here; trails and movement are left in
		// place.
		if (earlyStop)
		{
			KillSpiritEffects();
		}
	}
}
