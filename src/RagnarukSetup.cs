using UnityEngine;

/// <summary>
/// This AI handles the intro cinematic and then sets up a RagnarukAttack to run
/// </summary>

public class RagnarukSetup : BaseAI
{
	////////////////////////
	// 
	// Overloaded Funcs
	//
	///////////////////////

	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		mBlade1 = blade1;
		mBlade2 = blade2;
		// Sparks stay off during the intro; RagnarukAttack turns them back on when the charge
		// begins.
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);

		// Position us accordingly
		Vector3 pos = new Vector3(0, 0.0f, 5.0f);
		// Attacker starts 5 units along z from the defender, who is placed at the origin below.
		blade1.MoveComponent.Teleport(pos, Vector3.zero, true);
		((MaintainPositionMovement)(mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION))).SetTargetPos(pos);

		// Brighten the attacker
		blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

		// Player is locked in position
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		((MaintainPositionMovement)(mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION))).SetTargetPos(Vector3.zero);

		PlaySpiritEffects();

		// Fire incoming projectile
		if (!NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer())
		{
			// Targets the defender's Id, and that is the projectile Update waits on.
			ProjectileManager.Instance.CreateProjectile(mBlade1.MoveComponent.Position() + new Vector3(0.0f, 3.0f, 0.0f),
				new Vector3(0.0f, -1.0f, -5.0f), 0.035f, 0.0f, 0.1f, mBlade2.Id, ProjectileManager.EffectId.YellowFireBall,
				ProjectileManager.EffectId.YellowExplode, new Vector3(0.0f, -0.2f, 0.0f));
		}

		// Adjust camera
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, blade2.transform, null, 0.75f,
			new Vector3(180.0f, 3.0f, 0.05f), new Vector3(0.03f, 0.3f, 0.05f));

		FinishSpiritAnim();
	}

	public override bool Update(float dTime)
	{
		// When the projectile is gone, we're done!
		return ProjectileManager.Instance.DoesProjectileWithTargetExist(mBlade2.Id);
	}

	public override void Stop(bool earlyStop)
	{
		// If we're stopping early, get rid of any effects we've enabled from the starting phase
		if (earlyStop)
		{
			KillSpiritEffects(false);
		}
	}
}
