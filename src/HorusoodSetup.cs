/*
 * Places the attacker five units along z and the defender at the origin, and holds both there. In
 * single player or on the server, it fires a tornado projectile at the defender. Update keeps the
 * setup running while any projectile targeting the defender exists, so this step ends once that
 * projectile is gone.
 */
using UnityEngine;

public class HorusoodSetup : BaseAI
{
	public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
		mBlade2 = blade2;

		mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        Vector3 targetPos = new Vector3(0.0f, 0.0f, 5.0f);
        blade1.MoveComponent.Teleport(targetPos, Vector3.zero, true);
        MaintainPositionMovement maintain = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintain.SetTargetPos(targetPos);
        blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        maintain = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        maintain.SetTargetPos(Vector3.zero);

		PlaySpiritEffects();

        // fire projectile only in single player or on the server
        if ((NetworkConnectionManager.Instance.IsMultiplayer() == false) || NetworkConnectionManager.Instance.IsServer())
            ProjectileManager.Instance.CreateProjectile(mBlade1.MoveComponent.Position(), new Vector3(0.0f, 0.0f, -3.25f), 0.05f, 0.0f, 0.2f, mBlade2.Id,
                ProjectileManager.EffectId.Tornado, ProjectileManager.EffectId.NumEffectIds, Vector3.zero);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, mBlade2.transform, null,
            0.75f, new Vector3(180.0f, 3.0f, 0.05f), new Vector3(0.03f, 0.3f, 0.05f));

		FinishSpiritAnim();
    }

    public override bool Update(float dTime)
    {
        return ProjectileManager.Instance.DoesProjectileWithTargetExist(mBlade2.Id);
    }

	public override void Stop(bool earlyStop)
    {
        // Spirit effects are killed only on an early stop; after a normal finish they keep
        // playing.
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
