/*
 * Stages the dash attack. A side-on transform camera is placed and then eased over 1.5 seconds to
 * a farther, lower view. The attacker is brightened, teleported to z 9.5 and held there with the
 * driving-force override off. The defender is held at the origin, then spirit effects start.
 * Update always returns false. Spirit effects are killed here only on an early stop; otherwise
 * LuinorAttack.Stop kills them.
 */
using UnityEngine;

public class LuinorSetup : BaseAI
{
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0f, new Vector3(-4f, 3f, 0f),
            new Vector3(30f, 90f, 0f));
        ((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(-9f, 2.25f, 0f),
            new Vector3(12f, 90f, 0f), CameraManager.Instance.GetCameraFOV(), 1.5f,
            TransformCamera.LerpType.EASEOUT);

		// z 9.5 matches chargeZStart in LuinorAttack, so the first dash step starts where the
		// attacker already stands.
		Vector3 pos = new Vector3(0f, 0f, 9.5f);
        blade1.ModelComponent.SetMaterialBrightness(3f, 2f);
        blade1.MoveComponent.Teleport(pos, Vector3.zero);

        MaintainPositionMovement movement =
            (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType
                .MAINTAINPOSITION);
        movement.SetTargetPos(pos);
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero);

        movement = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType
            .MAINTAINPOSITION);
        movement.SetTargetPos(Vector3.zero);
        FinishSpiritAnim();
        PlaySpiritEffects();
    }

    public override bool Update(float dTime) {return false; }

    public override void Stop(bool earlyStop)
    {
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
