/*
 * Places the blades for the orichalcum attack. Blade1 is teleported to z -8.5 and held there,
 * blade2 is teleported to the origin and held there, contact sparks are turned off, spirit effects
 * start, and the camera is set and then eased over 3.0 s to a raised pose. Update returns false on
 * every call, so Start does all the work.
 */
using UnityEngine;

public class OrichalcumSetup : BaseAI
{
    public OrichalcumSetup()
            : base()
    { }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        // Set the movement positions to be correct
        Vector3 mMovePosition1 = new Vector3(0.0f, 0.0f, -8.5f);
        mBlade1.MoveComponent.Teleport(mMovePosition1, Vector3.zero);
        MaintainPositionMovement moveComponent = mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
        moveComponent.SetTargetPos(mMovePosition1);
        blade1.ModelComponent.SetMaterialBrightness(3, 2.0f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero);
        moveComponent = mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
        moveComponent.SetTargetPos(Vector3.zero);

        // Start up the spirits
        PlaySpiritEffects();

        // The cast to TransformCamera relies on the TRANSFORM camera that was just activated here.
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, new Vector3(0, 0.5f, -2.3f), new Vector3(5.75f, 0, 0));
        (CameraManager.Instance.GetActiveCamera() as TransformCamera).MoveCamera(new Vector3(0, 4, -8), new Vector3(25, 0, 0), CameraManager.Instance.GetCameraFOV(),
            3.0f, TransformCamera.LerpType.EASEOUT);

        FinishSpiritAnim();
    }

    public override bool Update(float dTime)
    {
        return false;
    }

    public override void Stop(bool earlyStop = false)
    {
        // On a normal stop the spirit effects stay running; OrichalcumAttack.Stop calls
        // KillSpiritEffects itself.
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
