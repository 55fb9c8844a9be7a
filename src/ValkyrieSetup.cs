/*
 * Puts the two blades in place before an attack in one Start call. It holds blade1 at z 7 and
 * brightens it, holds blade2 at the center, starts the spirit effects and two trail emitters on
 * blade1, and aims a look-at camera at blade2. Update does nothing and returns false, and Stop
 * kills the spirit effects only on an early stop.
 */
using UnityEngine;

public class ValkyrieSetup : BaseAI 
{
	// Public methods
	public ValkyrieSetup() 
	{}

    public override void Start(SelroTor blade1, SelroTor blade2)
	{
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        // Move blade1 into position
        Vector3 pos = new Vector3(0f, 0f, 7f);
        mBlade1.MoveComponent.Teleport(pos, Vector3.zero, true);
        MaintainPositionMovement spinmovement = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        spinmovement.SetTargetPos(pos);

        mBlade1.ModelComponent.SetMaterialBrightness(3f, 2f);
        mBlade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);

        // Spirit animation
        this.PlaySpiritEffects();

        // Also start trail for attacker
        TrailManager.Instance.CreateEmitter(mBlade1.CenterEmitter, new Vector3(0f, -0.1f, 0.0f), 0.4f, 1f, true, new Color(0f, 0f, 1f, 0.5f), new Color(1f, 1f, 1f, 1f));
        TrailManager.Instance.CreateEmitter(mBlade1.TopEmitter, new Vector3(0f, 0.1f, 0.0f), 0.01f, 1f, true, new Color(1f, 1f, 1f, 0.5f), new Color(0f, 0f, 1f, 1f));

        // Move blade2 to center and set to maintain position there whilst the spirit animation plays
        spinmovement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        spinmovement.SetTargetPos(Vector3.zero);

        // Camera setup
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, mBlade2.transform, null, 0f, new Vector3(3f, 1f, -2f), Vector3.zero);

        this.FinishSpiritAnim();
    }
    public override bool Update(float dTime)
    {
        return false;
    }
	public override void Stop(bool earlyStop) 
	{
        if (earlyStop)
            KillSpiritEffects(false);
    }
}
