/*
 * Stages a setup scene entirely in Start. Contact sparks are turned off on both blades. Blade1 is
 * teleported to z = 7 and held there, and blade2 is teleported to and held at the origin. Trail
 * emitters are attached to blade1 and a fixed transform camera is placed. Update does no work, and
 * Stop acts only on an early stop.
 */
using UnityEngine;

public class XcaliusSetup : BaseAI
{
    public XcaliusSetup() { }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        // The same point is used for the teleport and the maintain-position target, so blade1 is
        // held where it was placed.
        Vector3 farPos = new Vector3(0, 0, 7);
        blade1.MoveComponent.Teleport(farPos, Vector3.zero, true);
        MaintainPositionMovement setupMove = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        setupMove.SetTargetPos(farPos);

        blade1.ModelComponent.SetMaterialBrightness(3, 2);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);

        PlaySpiritEffects();

        // Two emitters: a wide one just below centre and a thin one just above the top, with blue
        // and white swapped between them.
        TrailManager.Instance.CreateEmitter(blade1.CenterEmitter, new Vector3(0f, -.1f, 0f), .4f, 1f, true, new Color(0f, 0f, 1f, .5f),new Color(1f, 1f, 1f));
        TrailManager.Instance.CreateEmitter(blade1.TopEmitter, new Vector3(0f, .1f, 0f), .01f, 1f, true, new Color(1f, 1f, 1f, .5f), new Color(0f, 0f, 1f, 1f));

        setupMove = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        setupMove.SetTargetPos(Vector3.zero);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM,
            null, null, 0f, new Vector3(-1.188244f, 4.751725f, 1.190113f), new Vector3(70.50912f, 135.0426f, 0f));

        FinishSpiritAnim();
    }

    public override bool Update(float dTime)
    {
        // Returns false on every call, the same value YegdrionAttack returns once its collision
        // has been handled.
        return false;
    }

    public override void Stop(bool earlyStop)
    {
        // Spirit effects are killed only on an early stop; a normal stop leaves them running.
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
