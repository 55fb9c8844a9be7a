/*
 * Stages the opening: the first blade is teleported to z -8.5 and the second to the origin, and
 * each is held in place with MAINTAINPOSITION movement. Spirit effects then start, and a TRANSFORM
 * camera eases out from close in to a wider view. Update ends on its first call, and Stop clears
 * the spirit effects only on an early stop.
 */
using UnityEngine;

public class RegulusSetup : BaseAI
{
    public RegulusSetup() : base() { }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);
        Vector3 teleportPos = new Vector3(0f, 0f, -8.5f); // Blade being launched is on the left side of the arena
        blade1.MoveComponent.Teleport(teleportPos, Vector3.zero, true);
        MaintainPositionMovement maintainPositionMovement = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainPositionMovement.SetTargetPos(teleportPos);
        blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        maintainPositionMovement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainPositionMovement.SetTargetPos(Vector3.zero);

        // VFX: Spirit Emergence on Spawn:
        PlaySpiritEffects();

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f,
            new Vector3(0f, 0.5f, -2.3f),
            new Vector3(5.75f, 0, 0)
        );

        // The cast relies on SetCamera having just made the TRANSFORM camera active. The camera
        // moves from (0,0.5,-2.3) at 5.75 degrees pitch to (0,4,-8) at 25 degrees over 1.5,
        // keeping the current field of view.
        TransformCamera cam = (TransformCamera)CameraManager.Instance.GetActiveCamera();
        cam.MoveCamera(new Vector3(0f, 4f, -8f), new Vector3(25f, 0, 0), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);
        FinishSpiritAnim();
    }
    public override bool Update(float dTime)
    {
        return false;
    }

    public override void Stop(bool earlyStop)
    {
        if (earlyStop) {
            KillSpiritEffects();
        }
    }
}
