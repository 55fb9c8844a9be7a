/*
 * Stages the Drain Fafnir attack inside Start. Sparks are turned off, blade1 is teleported to
 * (0,0,7), held there and brightened, and blade2 is held at the origin. Spirit effects are
 * started, and an orbit camera is set on blade2.
 */
using UnityEngine;

public class DrainFafnirSetup : BaseAI
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mBlade1 = blade1;
		this.mBlade2 = blade2;
		// Unlike the other setups, blade1 starts on the positive z side of blade2.
		Vector3 vector = new Vector3(0f, 0f, 7f);

		this.mBlade1.EffectComponent.SetContactSparksActive(false);
		this.mBlade2.EffectComponent.SetContactSparksActive(false);

		blade1.MoveComponent.Teleport(vector, Vector3.zero, true);
		((MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(vector);
		blade1.ModelComponent.SetMaterialBrightness(3f, 2f);
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		this.PlaySpiritEffects();
		((MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(Vector3.zero);
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, this.mBlade2.transform, null, 0f, new Vector3(90f, -8f, 3f), new Vector3(0.09f, 0f, 0f));
		this.FinishSpiritAnim();
	}

	public override bool Update(float dTime)
	{
		// Finishes on its first Update, since all the work happens in Start.
		return false;
	}

	public override void Stop(bool earlyStop)
	{
		// Without an early stop, DrainFafnirAttack.Stop kills the spirit effects.
		if (earlyStop)
		{
			this.KillSpiritEffects(false);
		}
	}
}
