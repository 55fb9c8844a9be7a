/*
 * Stages the Xcalius scene. Contact sparks are turned off, blade1 is teleported and held at z =
 * -9, and blade2 is held at the origin. Spirit effects start and a look-at camera is aimed at
 * blade2. Update ends the script at once, and Stop clears spirit effects only on an early stop.
 */
using UnityEngine;

public class XcaliusS3Setup : BaseAI
{
	public override void Start(SelroTor blade1, SelroTor blade2)
	{
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        Vector3 startPos = new Vector3(0, 0, -9);
        mBlade1.MoveComponent.Teleport(startPos, Vector3.zero, true);
        mBlade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);

        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(startPos);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(Vector3.zero);

        PlaySpiritEffects();

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, mBlade2.transform, null, 0, new Vector3(-2, 5, -2), Vector3.zero);
        // A second look-at setting on blade2 follows at once, with offset (-5,2,-5) and 3 as the
        // fourth argument in place of 0.
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, mBlade2.transform, null, 3, new Vector3(-5, 2, -5), Vector3.zero);

        FinishSpiritAnim();
	}
    public override bool Update(float dTime)
    {
        return false;
    }
	public override void Stop(bool earlyStop)
	{
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
	}
}
