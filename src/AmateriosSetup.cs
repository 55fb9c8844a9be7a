/*
 * Places the blades for the attack intro, holding the attacker at z -8.5 and the defender at the
 * origin, and starts spirit effects. A transform camera pushes in from (0, 3, -8) to (0, 1, -4)
 * over 2 with an ease-out. Update always returns false, and Stop kills spirit effects only when
 * stopped early.
 */
using UnityEngine;

public class AmateriosSetup : BaseAI
{
	public AmateriosSetup() : base() { }

	public override void Start (SelroTor blade1, SelroTor blade2)
	{
		mBlade1 = blade1;
		mBlade2 = blade2;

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
		// MoveCamera is called on the active camera right after this, so the cast relies on this
		// call making a TransformCamera active.
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, new Vector3(0, 3f, -8f), new Vector3(5.75f, 0, 0));
		((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0, 1f, -4f), new Vector3(10, 0, 0), CameraManager.Instance.GetCameraFOV(), 2f, TransformCamera.LerpType.EASEOUT);

		FinishSpiritAnim();
	}

	public override bool Update (float dTime)
	{
		return false;
	}

	public override void Stop (bool earlyStop)
	{
		if (earlyStop)
		{
			KillSpiritEffects(false);
		}
	}
}
