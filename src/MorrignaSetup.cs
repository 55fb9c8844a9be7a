/*
 * Places the blades for the Morrigna intro: blade1 is held at z -8.5 and blade2 at the origin,
 * spirit effects play, and the camera eases out from a close view to a higher one. Start does all
 * the work, and Update returns false at once.
 */
using UnityEngine;

public class MorrignaSetup : BaseAI
{
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        // mBlade1 and mBlade2 are used below without being set anywhere in this class.
        base.Start(blade1, blade2);
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        Vector3 pos = new Vector3(0.0f, 0.0f, -8.5f);
        blade1.MoveComponent.Teleport(pos, Vector3.zero);
        // The movement target matches the teleport point, so blade1 is held where it was just
        // placed.
        var movement = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        movement.SetTargetPos(pos);
        blade1.ModelComponent.SetMaterialBrightness(3, 2);
        
        blade2.MoveComponent.Teleport(Vector3.zero);
        movement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        movement.SetTargetPos(Vector3.zero);
        PlaySpiritEffects();
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0.0f, new Vector3(0.0f, 0.5f, -2.3f), new Vector3(5.75f, 0.0f, 0.0f));
        ((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0.0f, 4.0f, -8.0f), new Vector3(25.0f, 0.0f, 0.0f), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);

        FinishSpiritAnim();
    }

    public override void Stop(bool earlyStop)
    {
        // Spirit effects are killed only on an early stop. The attack classes' Stop calls
        // KillSpiritEffects itself.
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
        base.Stop(earlyStop);

    }

    public override bool Update(float dTime)
    {
        return false;
    }
}
