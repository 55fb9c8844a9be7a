/*
 * Stages the Treptune attack. Sparks are turned off, blade 1 is teleported 11.5 units toward -z
 * and brightened, and blade 2 goes to the origin, both held by maintain-position movements. Spirit
 * effects start, and a fixed transform camera is placed to the side.
 */
using UnityEngine;

public class TreptuneSetup : BaseAI 
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mBlade1 = blade1;
		this.mBlade2 = blade2;
        this.mBlade1.EffectComponent.SetContactSparksActive(false);
        this.mBlade2.EffectComponent.SetContactSparksActive(false);

        // The teleport point and the hold target are the same vector, so blade 1 stays where it
        // lands.
        Vector3 startPos = new Vector3(0f, 0f, -11.5f);
        blade1.MoveComponent.Teleport(startPos, Vector3.zero, true);

        MaintainPositionMovement maintainMove = (MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainMove.SetTargetPos(startPos);

        blade1.ModelComponent.SetMaterialBrightness(3f, 2f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        maintainMove = (MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainMove.SetTargetPos(Vector3.zero);

        PlaySpiritEffects();

        //Overwrite the battle default camera, which favors player blade.
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f, new Vector3(8f, 2.8f, -6.04f), new Vector3(359.65f, 296.51f, 0.05090601f));
        this.FinishSpiritAnim();
    }

	public override bool Update(float dTime)
	{
		// There is no timed phase; the setup is finished in Start.
		return false;
	}

    public override void Stop(bool earlyStop)
	{
        // Spirit effects are killed only on an early stop; a normal stop leaves them running.
        if (earlyStop)
            this.KillSpiritEffects(false);
	}
}
