/*
 * Stages the attack. The attacker is teleported to z -8.5, held there and brightened, and the
 * defender is held at the origin. Spirit effects start, and the camera is placed and then eased
 * over 1.5 seconds to a higher view. Update always returns false. Spirit effects are killed here
 * only on an early stop; otherwise LeopardAttack.Stop kills them.
 */
using UnityEngine;

public class LeopardSetup : BaseAI
{
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);
        Vector3 pos = new Vector3(0f, 0f, -8.5f);
        // Teleporting and then holding the same target keeps the blade in place.
        blade1.MoveComponent.Teleport(pos, Vector3.zero);
        MaintainPositionMovement movement =
            (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType
                .MAINTAINPOSITION);
        movement.SetTargetPos(pos);
        blade1.ModelComponent.SetMaterialBrightness(3f, 2f);
        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero);
        movement = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType
            .MAINTAINPOSITION);
        movement.SetTargetPos(Vector3.zero);
        PlaySpiritEffects();
        // The cast in the next statement assumes that switching to TRANSFORM leaves a
        // TransformCamera active. It then eases to (0, 4, -8) with a 25 degree pitch over 1.5
        // seconds.
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f, new Vector3(0f, .5f, -2.3f),
            new Vector3(5.75f, 0f, 0f));
        ((TransformCamera) CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0f, 4f, -8f),
            new Vector3(25f, 0f, 0f), CameraManager.Instance.GetCameraFOV(), 1.5f,
            TransformCamera.LerpType.EASEOUT);
        FinishSpiritAnim();
    }

    public override bool Update(float dTime) { return false; }

    public override void Stop(bool earlyStop)
    {
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
