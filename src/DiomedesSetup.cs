/*
 * Places both blades for the Diomedes attack and starts its spirit effects, all within one Start
 * call. Sparks are turned off, blade1 is teleported to (0,0,-9) and blade2 to the origin, and each
 * is told to hold that spot. Two camera calls on blade2 then set a framing at (0,2,-6), followed
 * by one at (0,3,-8).
 */
using UnityEngine;

public class DiomedesSetup : BaseAI
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mBlade1 = blade1;
		this.mBlade2 = blade2;

		this.mBlade1.EffectComponent.SetContactSparksActive(false);
		this.mBlade2.EffectComponent.SetContactSparksActive(false);

		Vector3 vector = new Vector3(0f, 0f, -9f);
		this.mBlade1.MoveComponent.Teleport(vector, Vector3.zero, true);
		this.mBlade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		((MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(vector);
		((MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION)).SetTargetPos(Vector3.zero);
		this.PlaySpiritEffects();
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, this.mBlade2.transform, null, 0f, new Vector3(0f, 2f, -6f), new Vector3(0f, 0f, 0f));
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, this.mBlade2.transform, null, 1f, new Vector3(0f, 3f, -8f), new Vector3(0f, 0f, 0f));
		this.FinishSpiritAnim();
	}

	public override bool Update(float dTime)
	{
		// Finishes on its first Update because all the work happens in Start.
		return false;
	}

	public override void Stop(bool earlyStop)
	{
		// Only an early stop removes the spirit effects. Otherwise they keep playing, and
		// DiomedesAttack.Stop kills them.
		if (earlyStop)
		{
			this.KillSpiritEffects(false);
		}
	}
}
