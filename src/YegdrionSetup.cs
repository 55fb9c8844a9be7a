/*
 * Stages a setup scene in Start. Sparks are turned off, blade1 is teleported to and held at z =
 * -8.5, and blade2 is held at the origin. Spirit effects are started, then a transform camera is
 * placed and eased over 1.5 s to a higher, farther pose. Update returns false on every call.
 */
using UnityEngine;

public class YegdrionSetup : BaseAI
{
    public YegdrionSetup() { }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        Vector3 farPos = new Vector3(0, 0, -8.5f);
        blade1.MoveComponent.Teleport(farPos, Vector3.zero, true);
        MaintainPositionMovement setupMove = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        setupMove.SetTargetPos(farPos);

        blade1.ModelComponent.SetMaterialBrightness(3, 2);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        setupMove = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        setupMove.SetTargetPos(Vector3.zero);

        PlaySpiritEffects();

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f, new Vector3(0f, 0.5f, -2.3f), new Vector3(5.75f, 0f, 0f));
        ((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0f, 1.75f, -5.36f),
            new Vector3(20.11f, 0f, 0f), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);

        FinishSpiritAnim();
    }

    public override bool Update(float dTime)
    {
        return false;
    }

    public override void Stop(bool earlyStop)
    {
        // Only an early stop kills the spirit effects.
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
