/*
 * Stages the Typhon attack. Sparks are turned off, blade 1 is teleported 8.5 units toward -z and
 * brightened, and blade 2 goes to the origin, both held by maintain-position movements. Spirit
 * effects start, and a fixed camera eases back over 1.5 s.
 */
using UnityEngine;

public class TyphonSetup : BaseAI 
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mBlade1 = blade1;
		this.mBlade2 = blade2;
        this.mBlade1.EffectComponent.SetContactSparksActive(false);
        this.mBlade2.EffectComponent.SetContactSparksActive(false);

        Vector3 startPos = new Vector3(0f, 0f, -8.5f);
        blade1.MoveComponent.Teleport(startPos, Vector3.zero, true);

        MaintainPositionMovement maintainMove = (MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainMove.SetTargetPos(startPos);

        blade1.ModelComponent.SetMaterialBrightness(3f, 2f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        maintainMove = (MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainMove.SetTargetPos(Vector3.zero);

        PlaySpiritEffects();

        //Overwrite the battle default camera, which favors player blade.
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f, new Vector3(0f, 0.5f, -2.3f), new Vector3(5.75f, 0, 0));
        ((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0f, 4f, -8f), new Vector3(25f, 0, 0), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);

        this.FinishSpiritAnim();
    }

	public override bool Update(float dTime)
	{
		// Returning false at once means this setup has no running phase; all of its work happens
		// in Start.
		return false;
	}

    public override void Stop(bool earlyStop)
	{
        // Spirit effects are killed only on an early stop; a normal stop leaves them running.
        if (earlyStop)
            this.KillSpiritEffects(false);
	}
}
