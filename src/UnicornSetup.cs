/*
 * Stages a pre-attack scene for two SelroTor blades in a single Start call. It turns sparks off,
 * parks blade1 at z 9 and holds it there, places blade2 at z -8 and tells it to hold the center,
 * starts the spirit effects and fixes a camera to the local blade. Update does no work and always
 * returns false, and Stop kills the spirit effects only when the stop is early.
 */
using UnityEngine;

public class UnicornSetup : BaseAI 
{
	// Public methods
	public UnicornSetup() {}
	
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
        mBlade1 = blade1;
		mBlade2 = blade2;
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        // Move blade1 into position
        Vector3 pos = new Vector3(0f, 0f, 9f);
        mBlade1.MoveComponent.Teleport(pos, Vector3.zero, true);
        MaintainPositionMovement spinmovement = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        spinmovement.SetTargetPos(pos);

        // Reuses pos, so blade2 starts at (0, 0, -8), on the far side of the center from blade1.
        pos.z = -8f;
        mBlade2.MoveComponent.Teleport(pos, Vector3.zero, true);

        // Spirit animation
        this.PlaySpiritEffects();

        // Move blade2 to center and set to maintain position there whilst the spirit animation plays
        spinmovement = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
        spinmovement.SetTargetPos(Vector3.zero);

        // Camera setup
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, BladeManager.Instance.GetLocalBlade().transform, null, 0f, new Vector3(-9.22f, 3.35f, -1.17f), new Vector3(16.68f, 90f, 0f));

        FinishSpiritAnim();
    }
    public override bool Update(float dTime) {
        return false;
    }
	public override void Stop(bool earlyStop) 
	{
        if (earlyStop)
            KillSpiritEffects(false);
    }
}
