/*
 * Stages the attack. The attacker is teleported to z 5, held there with gravity off and
 * brightened, and given two trail emitters. The defender is held at the origin, spirit effects
 * start, and a fixed transform camera is placed. Update always returns false. On an early stop
 * this class restores gravity and kills spirit effects itself; otherwise LegendarySpryzenAttack
 * takes over both and also destroys the trails.
 */
using UnityEngine;

public class LegendarySpryzenSetup : BaseAI
{
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);
        // This z 5 start is what LegendarySpryzenAttack halves to get its arc center.
        Vector3 pos = new Vector3(0f, 0f, 5f);
        blade1.MoveComponent.Teleport(pos, Vector3.zero);
        MaintainPositionMovement movement =
            (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType
                .MAINTAINPOSITION);
        movement.SetTargetPos(pos);
        // Gravity stays off until an early Stop here or LegendarySpryzenAttack.Stop turns it back
        // on.
        blade1.MoveComponent.EnableGravity(false);
        blade1.ModelComponent.SetMaterialBrightness(3f, 2f);
        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero);
        PlaySpiritEffects();
        // Two emitters are attached at the center and top points with different widths and
        // colours. LegendarySpryzenAttack destroys these same two emitters.
        TrailManager.Instance.CreateEmitter(blade1.CenterEmitter, new Vector3(0f, -.1f, 0f), 0.4f, 1f,
            true,
            new Color(0f, 0f, 1f, .5f), new Color(1f, 1f, 1f, 1f));
        TrailManager.Instance.CreateEmitter(blade1.TopEmitter, new Vector3(0f, .1f, 0f), 0.01f, 1f,
            true,
            new Color(1f, 1f, 1f, .5f), new Color(0f, 0f, 1f, 1f));
        movement = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType
            .MAINTAINPOSITION);
        movement.SetTargetPos(Vector3.zero);
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f,
            new Vector3(-1.72032f, .25f, -1.675995f), new Vector3(341.2994f, 32.48292f, 0.09974623f));
        FinishSpiritAnim();
    }

    public override bool Update(float dTime) { return false; }

    public override void Stop(bool earlyStop)
    {
        if (earlyStop)
        {
            mBlade1.MoveComponent.EnableGravity(true);
            KillSpiritEffects(false);
        }
    }
}
