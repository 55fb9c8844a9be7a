/*
 * Places both blades for the attack intro, holding the attacker 8.5 units behind the defender on z
 * and starting spirit effects. A transform camera then eases from a close view to (0, 4, -8) over
 * 1.5. Update always returns false, the value the attack scripts return once they are done.
 */
using UnityEngine;

public class AirKnightSetup : BaseAI
{
	public AirKnightSetup() : base() { }

	public override void Start (SelroTor blade1, SelroTor blade2)
	{
		// mBlade1 and mBlade2 are read right below, so this call must leave them set.
		base.Start(blade1, blade2);

		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);

		Vector3 pos1 = new Vector3(0, 0, -8.5f);
		blade1.MoveComponent.Teleport(pos1);
		MaintainPositionMovement m1 = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		m1.SetTargetPos(pos1);
		blade1.ModelComponent.SetMaterialBrightness(3f, 2f);

		blade2.MoveComponent.Teleport(new Vector3(0, 0, 0));
		MaintainPositionMovement m2 = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		m2.SetTargetPos(new Vector3(0, 0, 0));

		PlaySpiritEffects();
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, new Vector3(0, 0.5f, -2.3f), new Vector3(5.75f, 0, 0));
		((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0, 4, -8), new Vector3(25, 0, 0), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);

		FinishSpiritAnim();
	}

	public override void Stop (bool earlyStop)
	{
		if (earlyStop)
		{
			KillSpiritEffects(false);
		}
		base.Stop (earlyStop);
	}

	public override bool Update (float dTime)
	{
		return false;
	}
}
