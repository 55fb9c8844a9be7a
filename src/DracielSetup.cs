/*
 * Stages the Draciel attack inside Start. Contact sparks are turned off, blade1 is teleported to
 * (0,0,-9.5), held there and brightened, and blade2 is held at the origin. Spirit effects are
 * started, and a transform camera is placed at a fixed position and angle with no target.
 */
using UnityEngine;

public class DracielSetup : BaseAI
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mBlade1 = blade1;
		this.mBlade2 = blade2;

		this.mBlade1.EffectComponent.SetContactSparksActive(false);
		this.mBlade2.EffectComponent.SetContactSparksActive(false);

		Vector3 vector = new Vector3(0f, 0f, -9.5f);
		this.mBlade1.EffectComponent.SetContactSparksActive(false);
		this.mBlade2.EffectComponent.SetContactSparksActive(false);
		blade1.MoveComponent.Teleport(vector, Vector3.zero, true);
		((MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(vector);
		blade1.ModelComponent.SetMaterialBrightness(3f, 2f);
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		((MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(Vector3.zero);
		this.PlaySpiritEffects();
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f, new Vector3(3.2f, 2.6f, -6.974806f), new Vector3(19.9f, 332.24f, 0f));
		this.FinishSpiritAnim();
	}

	public override bool Update(float dTime)
	{
		// Returns false on its first Update, since no timed work remains after Start.
		return false;
	}

	public override void Stop(bool earlyStop)
	{
		// Spirit effects are killed only on an early stop. Otherwise DracielAttack.Stop removes
		// them.
		if (earlyStop)
		{
			this.KillSpiritEffects(false);
		}
	}
}
