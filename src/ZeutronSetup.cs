using UnityEngine;

/// <summary>
/// Setup stage: lines both blades up, brightens blade 1, shows its spirit and sets the camera
/// before the attack stage.
/// </summary>
public class ZeutronSetup : BaseAI
{
    public ZeutronSetup()
    {
    }

    // This is automatically called by the BattleManager before the battle starts. Use this to do any needed setup (i.e. set up movement, put a target on the other blade, change its state, etc.)
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        // Sparks are switched off here and switched back on by the attack stage.
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        // remove blade 1 from circular movement into line
        Vector3 targPos = new Vector3(0f, 0f, -9.5f);
        // The teleport moves blade 1 at once, and holding the same point keeps it there; blade 1
        // sits 9.5 units from blade 2 at the origin.
        blade1.MoveComponent.Teleport(targPos, Vector3.zero, true);
        MaintainPositionMovement m = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        m.SetTargetPos(targPos);

        // brighten it
        blade1.ModelComponent.SetMaterialBrightness(3f, 2f);

        // remove blade2 from circular movmement
        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        m = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        m.SetTargetPos(Vector3.zero);

        // show spirit animation
        PlaySpiritEffects();

        // Setup a special camera angle
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, new Vector3(3.2f, 2.6f, -6.974806f), new Vector3(19.9f, 332.24f, 0f));

        FinishSpiritAnim();
    }

    // This is automatically called by the BattleManager each frame while the battle is happening.
    // Should return a bool, which specifies whether the ai should be allowed to die yet or not.
    // For example, if the AI performs an attack, and needs to update until it then gets hit by the other blade, then it should return false and wait for the Collide event,
    // then return true.
    public override bool Update(float dTime)
    {
        // Never lets the AI finish by itself, so the stage lasts until it is stopped.
        return false;
    }

    // This is called after the battle is over, or if the game is otherwise exited mid battle, so you can undo any needed changes from Start().
    public override void Stop(bool earlyStop)
    {
        // Spirit effects are killed only on an early stop; after a normal finish they stay
        // running.
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
