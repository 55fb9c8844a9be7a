/*
 * Stages the Dragoon attack inside Start. Sparks are turned off, blade1 is teleported to
 * (0,0,-8.5), held there and brightened, blade2 is held at the origin, and spirit effects are
 * started. The camera is first placed close at (0,0.5,-2.3). The active TransformCamera then eases
 * it out to (0,4,-8) over 1.5, keeping the current field of view.
 */
using UnityEngine;

public class DragoonSetup : BaseAI
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mBlade1 = blade1;
		this.mBlade2 = blade2;

		this.mBlade1.EffectComponent.SetContactSparksActive(false);
		this.mBlade2.EffectComponent.SetContactSparksActive(false);

		Vector3 vector = new Vector3(0f, 0f, -8.5f);
		blade1.MoveComponent.Teleport(vector, Vector3.zero, true);
		((MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(vector);
		blade1.ModelComponent.SetMaterialBrightness(3f, 2f);
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		((MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(Vector3.zero);
		this.PlaySpiritEffects();
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f, new Vector3(0f, 0.5f, -2.3f), new Vector3(5.75f, 0f, 0f));
		((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0f, 4f, -8f), new Vector3(25f, 0f, 0f), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);
		this.FinishSpiritAnim();
	}

	public override bool Update(float dTime)
	{
		// Done on the first Update, since all the work happens in Start.
		return false;
	}

	public override void Stop(bool earlyStop)
	{
		// Without an early stop, the spirit effects keep playing into the attack, and
		// DragoonAttack.Stop kills them.
		if (earlyStop)
		{
			this.KillSpiritEffects(false);
		}
	}
}
