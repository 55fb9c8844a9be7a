/*
 * Stages the scene for that attack. Blade1 is held 7 units along +Z and blade2 at the origin, both
 * with sparks off. Blade1 is brightened and given two trail emitters, and the camera frames both
 * blades. Update returns false straight away, and Stop removes the spirit effects only when the
 * setup is ended early.
 */
using UnityEngine;

public class DeathScytherSetup : BaseAI
{
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        // Radius 7 matches the distance the attack spirals in from.
        Vector3 pos = new Vector3(0, 0, 7.0f);

        blade1.MoveComponent.Teleport(pos, Vector3.zero, true);
        // The cast relies on MAINTAINPOSITION returning a MaintainPositionMovement.
        MaintainPositionMovement blade1Move = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        blade1Move.SetTargetPos(pos);

        blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);

        PlaySpiritEffects(); 

        // These are the two emitters the attack later destroys.
        TrailManager.Instance.CreateEmitter(blade1.CenterEmitter, new Vector3(0, -0.1f, 0), 0.4f, 1, true, new Color(0, 0, 1, 0.5f), new Color(0, 0, 0, 1));
        TrailManager.Instance.CreateEmitter(blade1.TopEmitter, new Vector3(0, 0.1f, 0), 0.01f, 1, true, new Color(1, 1, 1, 0.5f), new Color(1, 0, 1, 1));

        MaintainPositionMovement blade2Move = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        blade2Move.SetTargetPos(Vector3.zero);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FRAME, mBlade1.transform, mBlade2.transform, 0.0f, new Vector3(0.05f, 0, 0), Vector3.zero);

        FinishSpiritAnim();
    }

    public override bool Update(float dTime)
    {
        return false;
    }

    public override void Stop(bool earlyStop)
    {
        if(earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
