/*
 * Prepares blade1 and blade2 before an attack in one Start call. It places blade1 at z 5 and
 * brightens it, sets blade2 circling the center under a forced driving force, starts a trail and
 * the spirit effects, and points a first-person camera from blade1 toward blade2. Update returns
 * false, and Stop kills the spirit effects only on an early stop.
 */
using UnityEngine;

public class WyvernSetup : BaseAI 
{
	// Public methods
	public WyvernSetup() {}

    public override void Start(SelroTor blade1, SelroTor blade2)
	{
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        // Move blade1 into position
        Vector3 pos = new Vector3(0f, 0f, 5f);
        mBlade1.MoveComponent.Teleport(pos, Vector3.zero, true);
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.NUMTYPES);
        mBlade1.ModelComponent.SetMaterialBrightness(3f, 2f);
        mBlade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);

        // Spirit animation
        this.PlaySpiritEffects();

        // Also start trail for attacker
        TrailManager.Instance.CreateEmitter(mBlade1.CenterEmitter, new Vector3(0f, -0.1f, 0.0f), 0.4f, 1f, true, new Color(1, 0, 1, 0.25f), new Color(0f, 0, 0.5f, 1f));

        // Move blade2 to center and start circling around
        CircleMovement spinmovement = (CircleMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);
        spinmovement.SetTargetPos(Vector3.zero);
        spinmovement.SetRadius(0.025f);
        // WyvernAttack.Stop turns this override back off.
        mBlade2.MoveComponent.OverrideDrivingForce(true, 2.5f);

        // Camera setup
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0f, new Vector3(2f, 0.75f, 0f), new Vector3(3f, 0.75f, 0f));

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
