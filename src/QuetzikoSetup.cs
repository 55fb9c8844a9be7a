/*
 * Stages an opening scene: both blades are teleported to fixed spots and held there with
 * MAINTAINPOSITION movement, the first blade is brightened and given two trail emitters, spirit
 * effects start, and a fixed TRANSFORM camera frames the pair. All the work happens in Start.
 * Update ends the behaviour on its first call, and Stop clears spirit effects only on an early
 * stop.
 */
using UnityEngine;

public class QuetzikoSetup : BaseAI
{
    public QuetzikoSetup() : base() { }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);
        Vector3 teleportPos = new Vector3(0.0f, 0.0f, 7.0f); // Blade being launched is on the right side of the arena
        // The velocity is zero, so the blade arrives at rest 7 units from the origin along z,
        // where the second blade is placed.
        blade1.MoveComponent.Teleport(teleportPos, Vector3.zero, true);
        // The MAINTAINPOSITION target is the same point the blade was dropped at, so it is held
        // where it landed.
        MaintainPositionMovement maintainPositionMovement = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainPositionMovement.SetTargetPos(teleportPos);
        blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);

        // VFX: Spirit Emergence on Spawn:
        PlaySpiritEffects();
        
        // VFX: Custom trails.
        TrailManager.Instance.CreateEmitter(blade1.CenterEmitter, new Vector3(0f, -0.1f, 0), 0.4f, 1f, true, new Color(0.0f, 0.0f, 1.0f, 0.5f), new Color(1.0f, 1.0f, 1.0f, 1.0f));
        TrailManager.Instance.CreateEmitter(blade1.TopEmitter, new Vector3(0f, 0.1f, 0), 0.01f, 1f, true, new Color(1.0f, 1.0f, 1.0f, 0.5f), new Color(0.0f, 0.0f, 1.0f, 1.0f));

        maintainPositionMovement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainPositionMovement.SetTargetPos(Vector3.zero);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f,
            new Vector3(-1.1882439f, 4.751725f, 1.190113f),
            new Vector3(70.50912f, 135.0426f, 0)
        );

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
