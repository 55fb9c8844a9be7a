/*
 * Places blade1 at z 7 and blade2 at the origin and holds both with maintain-position movement. It
 * also turns off contact sparks, brightens blade1, starts the spirit effects and points a look-at
 * camera from (0, 3, 5) at the origin. Update returns false on every call, so Start does all the
 * work; Stop kills the spirit effects only on an early stop.
 */
using UnityEngine;

public class PhantazusSetup : BaseAI
{
    public PhantazusSetup()
        : base()
    { }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        Vector3 position1 = new Vector3(0.0f, 0.0f, 7.0f);
        blade1.MoveComponent.Teleport(position1, Vector3.zero);

        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(position1);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(Vector3.zero);

        blade1.ModelComponent.SetMaterialBrightness(3, 2.0f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero);

        // Start up the spirits
        PlaySpiritEffects();

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0.0f, new Vector3(0, 3, 5), Vector3.zero);

        FinishSpiritAnim();
    }

    public override bool Update(float dTime)
    {
        return false;
    }

    public override void Stop(bool earlyStop = false)
    {
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
