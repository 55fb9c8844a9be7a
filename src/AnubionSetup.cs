/*
 * Places the blades for the intro, holding the attacker at z -9.5 and the defender at the origin,
 * brightens the attacker and starts spirit effects. The camera is set once to a fixed transform
 * view, with no follow-up move. Update always returns false, and Stop kills spirit effects only on
 * an early stop.
 */
using UnityEngine;

public class AnubionSetup : BaseAI
{
	public AnubionSetup() : base() { }

	public override void Start (SelroTor blade1, SelroTor blade2)
	{
		mBlade1 = blade1;
		mBlade2 = blade2;

		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);

		Vector3 pos1 = new Vector3(0, 0, -9.5f);
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);
		blade1.MoveComponent.Teleport(pos1);
		// The cast assumes SetMovmement returns a MaintainPositionMovement when asked for that
		// type.
		MaintainPositionMovement m1 = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		m1.SetTargetPos(pos1);
		blade1.ModelComponent.SetMaterialBrightness(3f, 2f);

		blade2.MoveComponent.Teleport(new Vector3(0, 0, 0));
		MaintainPositionMovement m2 = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		m2.SetTargetPos(new Vector3(0, 0, 0));

		PlaySpiritEffects();
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, new Vector3(3.2f, 2.6f, -6.974806f), new Vector3(19.9f, 332.24f, 0));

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
