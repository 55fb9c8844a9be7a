/*
 * Stages the Minoboros attack in a single frame. Blade1 is lifted to (0,0,5), held there with
 * gravity off and given brighter material, and blade2 is held at the origin. Contact sparks on
 * both blades are turned off, blade1 gets two trails, the camera is fixed and the spirit animation
 * is finished. Update returns false at once, so the setup ends on its first update.
 */
using UnityEngine;

public class MinoborosSetup : BaseAI
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		mBlade1 = blade1;
		mBlade2 = blade2;
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);
		// MinoborosAttack takes its arc pivot as half of blade1's position, which is (0,0,2.5)
		// from this point.
		Vector3 position = new Vector3(0f, 0f, 5f);
		blade1.MoveComponent.Teleport(position, Vector3.zero, true);
		MaintainPositionMovement maintainPositionMovement = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		maintainPositionMovement.SetTargetPos(position);
		blade1.MoveComponent.EnableGravity(false);
		blade1.ModelComponent.SetMaterialBrightness(3f, 2f);
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		PlaySpiritEffects();
		TrailManager.Instance.CreateEmitter(blade1.CenterEmitter, new Vector3(0f, -0.1f, 0f), 0.4f, 1f, true, new Color(0f, 0f, 1f, 0.5f), new Color(1f, 1f, 1f, 1f));
		TrailManager.Instance.CreateEmitter(blade1.TopEmitter, new Vector3(0f, 0.1f, 0f), 0.01f, 1f, true, new Color(1f, 1f, 1f, 0.5f), new Color(0f, 0f, 1f, 1f));
		maintainPositionMovement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		maintainPositionMovement.SetTargetPos(Vector3.zero);
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f, new Vector3(-1.72032f, 0.25f, -1.675995f), new Vector3(341.2994f, 32.48292f, 0.09974623f));
		FinishSpiritAnim();
	}

	public override bool Update(float dTime)
	{
		return false;
	}

	public override void Stop(bool earlyStop)
	{
		// Only an early stop undoes gravity and the spirit effects here. MinoborosAttack.Stop also
		// restores gravity and destroys both trails.
		if (earlyStop)
		{
			mBlade1.MoveComponent.EnableGravity(true);
			KillSpiritEffects();
		}
	}
}
