/*
 * Puts two blades face to face, 8.5 units apart along z, and holds them there. It also plays the
 * spirit effects and swings the camera out to a raised view, all inside Start, while Update does
 * no work each frame.
 */
using UnityEngine;

public class AetherSetup : BaseAI
{
    public AetherSetup()
    {
    }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        base.Start(blade1, blade2);
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        Vector3 vPos = new Vector3(0, 0, -8.5f);
        blade1.MoveComponent.Teleport(vPos, Vector3.zero, true);
        
        // The target is the same point as the teleport, so this movement keeps the blade where it
        // was just placed.
        MaintainPositionMovement mMover = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        mMover.SetTargetPos(vPos);
        blade1.ModelComponent.SetMaterialBrightness(3, 2);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        
        mMover = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        mMover.SetTargetPos(Vector3.zero);

        this.PlaySpiritEffects();

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, new Vector3(0, 0.5f, -2.3f), new Vector3(5.75f, 0, 0));
        ((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0, 4, -8), new Vector3(25, 0, 0), CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);

        this.FinishSpiritAnim();
    }

    public override void Stop(bool earlyStop)
    {
        // Spirit effects are only killed on an early stop.
        if (earlyStop)
        {
            this.KillSpiritEffects(false);
        }
        base.Stop(earlyStop);
    }

    public override bool Update(float dTime)
    {
        // Returns false on every call.
        return false;
    }
}
