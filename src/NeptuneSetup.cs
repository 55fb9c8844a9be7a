/*
 * Stages the Neptune attack in a single frame. Blade1 starts at (0,0,1.5), circling at radius 1,
 * and blade2 is held at the origin. Contact sparks on both blades are turned off, blade1 gets one
 * cyan trail, and a flyby camera is set relative to the arena root. Update returns false, so the
 * setup ends on its first update.
 */
using UnityEngine;

public class NeptuneSetup : BaseAI
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		mBlade1 = blade1;
		mBlade2 = blade2;
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);
		Vector3 position = new Vector3(0f, 0f, 1.5f);
		blade1.MoveComponent.Teleport(position, Vector3.zero, true);
		CircleMovement circleMovement = (CircleMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);
		circleMovement.SetRadius(1f);
		blade1.ModelComponent.SetMaterialBrightness(3f, 2f);
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		PlaySpiritEffects();
		TrailManager.Instance.CreateEmitter(blade1.CenterEmitter, new Vector3(0f, -0.1f, 0f), 0.4f, 1f, false, new Color(0.36f, 0.92f, 1f, 0.5f), new Color(0.36f, 0.92f, 1f, 1f));
		MaintainPositionMovement maintainPositionMovement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		maintainPositionMovement.SetTargetPos(Vector3.zero);
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0f, new Vector3(0.5f, 0.75f, 5f), new Vector3(0.5f, 0.5f, 6f));
		FinishSpiritAnim();
	}

	public override bool Update(float dTime)
	{
		return false;
	}

	public override void Stop(bool earlyStop)
	{
		// An early stop only removes the spirit effects here; sparks, the trail and movement stay
		// as they were set.
		if (earlyStop)
		{
			KillSpiritEffects();
		}
	}
}
