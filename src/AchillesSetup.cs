/*
 * Prepares the arena before an attack. It turns both blades' contact sparks off, teleports blade1
 * to z -8.5 with brightened material and holds it there, and teleports blade2 to the origin and
 * holds it there. It then starts the spirit effects and sets a fixed transform camera that eases
 * to a higher, steeper view over 1.5 s. Update returns false on its first call, so the setup ends
 * right after Start. Stop kills the spirit effects only on an early stop.
 */
using UnityEngine;

public class AchillesSetup : BaseAI
{
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        // Send blade1 to the sidelines
        Vector3 blade1Pos = new Vector3(0.0f, 0.0f, -8.5f);
        blade1.MoveComponent.Teleport(blade1Pos, Vector3.zero, true);
        MaintainPositionMovement mvm = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        mvm.SetTargetPos(blade1Pos);
        blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        mvm = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        mvm.SetTargetPos(Vector3.zero);

        PlaySpiritEffects();

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0.0f, new Vector3(0.0f, 0.5f, -2.3f), new Vector3(5.75f, 0.0f, 0.0f));
        // The cast assumes the TRANSFORM camera set just above is now active. Any other camera
        // type would throw InvalidCastException.
        TransformCamera camera = (TransformCamera)CameraManager.Instance.GetActiveCamera();
        camera.MoveCamera(new Vector3(0.0f, 4.0f, -8.0f), new Vector3(25.0f, 0.0f, 0.0f), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);

        FinishSpiritAnim();
    }

    public override bool Update(float dTime)
    {
        return false;
    }

    public override void Stop(bool earlyStop)
    {
        if (earlyStop)
            KillSpiritEffects();
    }
}
