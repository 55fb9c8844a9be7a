/*
 * Stages the Surtr attack. Sparks are turned off, blade 1 is teleported 7 units along +z and
 * brightened, and blade 2 goes to the origin, both held in place. Spirit effects start, and an
 * orbit camera on blade 2 replaces the battle default.
 */
using UnityEngine;

public class SurtrSetup : BaseAI 
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mBlade1 = blade1;
		this.mBlade2 = blade2;

        Vector3 startPos = new Vector3(0f, 0f, 7f);

        this.mBlade1.EffectComponent.SetContactSparksActive(false);
        this.mBlade2.EffectComponent.SetContactSparksActive(false);

        blade1.MoveComponent.Teleport(startPos, Vector3.zero, true);

        MaintainPositionMovement maintainMove = (MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainMove.SetTargetPos(startPos);

        blade1.ModelComponent.SetMaterialBrightness(3f, 2f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        PlaySpiritEffects();
        maintainMove = (MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainMove.SetTargetPos(Vector3.zero);

        //Overwrite the battle default camera, which favors player blade.
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, mBlade2.transform, null, 0f, new Vector3(90f, -8f, 3f), new Vector3(0.09f, 0, 0));

        this.FinishSpiritAnim();
    }

	public override bool Update(float dTime)
	{
		// Finishes at once; all staging is done in Start.
		return false;
	}

    public override void Stop(bool earlyStop)
	{
        // Spirit effects survive a normal stop and are killed only on an early one.
        if (earlyStop)
            this.KillSpiritEffects(false);
	}
}
