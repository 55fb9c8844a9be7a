using UnityEngine;

/// <summary>
/// Same placement as the other left-side setups, using the base Start and Stop as well.
/// </summary>
public class RudrSetup : BaseAI {
    public RudrSetup() : base() { }

    public override void Start(SelroTor blade1, SelroTor blade2) {
        
        // The base start is assumed to set mBlade1 and mBlade2, since they are used right after
        // without being assigned here.
        base.Start(blade1, blade2);

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);
        Vector3 teleportPos = new Vector3(0.0f, 0.0f, -8.5f); // Blade being launched is on the left side of the arena
        blade1.MoveComponent.Teleport(teleportPos, Vector3.zero, true);
        MaintainPositionMovement maintainPositionMovementr = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainPositionMovementr.SetTargetPos(teleportPos);
        blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        maintainPositionMovementr = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintainPositionMovementr.SetTargetPos(Vector3.zero);

        // VFX: Spirit Emergence on Spawn:
        PlaySpiritEffects();

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f,
            new Vector3(0f, 3f, -6.75f),
            new Vector3(15.75f, 0, 0)
        );

        FinishSpiritAnim();
    }

    public override void Stop(bool earlyStop)
    {
        // The spirit effects are killed only on an early stop, before the base stop clears the blades.
        if (earlyStop) {
            KillSpiritEffects();
        }
        base.Stop(earlyStop);
    }
    public override bool Update(float dTime) {
        // Returning false right away ends this setup after one frame.
        return false;
    }
}
