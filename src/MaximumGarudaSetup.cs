/*
 * Teleports the attacker to z 7 and the defender to the origin and holds both there. It starts
 * spirit effects and sets a look-at camera twice: first at (2, 1, 0) with a 0 value, then at (9,
 * 6, 0) with 2.25, the same number MaximumGarudaAttack waits before its impact. Update always
 * returns false. Spirit effects are killed here only on an early stop; otherwise
 * MaximumGarudaAttack.Stop kills them.
 */
using UnityEngine;

public class MaximumGarudaSetup : BaseAI
{
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);
        Vector3 pos = new Vector3(0f, 0f, 7f);
        mBlade1.MoveComponent.Teleport(pos, Vector3.zero);
        mBlade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero);
        // SetTargetPos is called on the returned movement directly, with no cast.
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(pos);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(Vector3.zero);
        PlaySpiritEffects();
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0f, new Vector3(2f, 1f, 0f),
            new Vector3(0f, 0f, 0f));
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 2.25f,
            new Vector3(9f, 6f, 0f), new Vector3(0f, 0f, 0f));
        FinishSpiritAnim();
    }

    public override bool Update(float dTime) { return false; }

    public override void Stop(bool earlyStop)
    {
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
