/*
 * Puts both blades into their opening spots. Blade1 is teleported to z -8.5 and held there, with
 * its material brightened. Blade2 is teleported to the origin and held there. Contact sparks are
 * off, spirit effects start, and an intro transform camera is set and then moved with an ease-out
 * lerp.
 */
using UnityEngine;

public class KhalazarSetup : BaseAI
{
    override public void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        // Deactivate the contact spark effects while we don't want them playing
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        // Teleport Blade 1 into position behind blade 2
        Vector3 bTeleportPos = new Vector3(0.0f, 0.0f, -8.5f);
        blade1.MoveComponent.Teleport(bTeleportPos, Vector3.zero, true);
        MaintainPositionMovement pos1 = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        pos1.SetTargetPos(bTeleportPos);
        blade1.ModelComponent.SetMaterialBrightness(3f, 2f);

        // Teleport blade 2 into position at origin
        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        MaintainPositionMovement pos2 = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        pos2.SetTargetPos(Vector3.zero);

        PlaySpiritEffects();

        // Set an introduction camera for the battle
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0.0f, new Vector3(0.0f, 0.5f, -2.3f), new Vector3(5.75f, 0.0f, 0.0f));
        ((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0.0f, 4.0f, -8.0f), new Vector3(25.0f, 0.0f, 0.0f), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);

        FinishSpiritAnim();
    }

    override public bool Update(float dTime)
    {
        // Always false, which matches what the attack classes return once they are done.
        return false;
    }

    override public void Stop(bool earlyStop)
    {
        if (earlyStop)
        {
            // A normal stop leaves spirit effects running; the attack classes kill them in their
            // own Stop.
            KillSpiritEffects(false);
        }
    }
}
