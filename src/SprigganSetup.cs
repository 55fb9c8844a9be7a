/*
 * Stages two blades for a clash: sparks go off, blade1 is placed at (0,0,8) and blade2 at the
 * origin, each is held at its spot, spirit effects are started and finished, and a first-person
 * camera is framed on both.
 */
using UnityEngine;

public class SprigganSetup : BaseAI
{
    public SprigganSetup()
        : base()
    {
    }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        Vector3 tpPos = new Vector3(0.0f, 0.0f, 8.0f);
        blade1.MoveComponent.Teleport(tpPos, Vector3.zero, true);
        // The as cast gives null if the movement is not a MaintainPositionMovement, and
        // SetTargetPos would then throw.
        MaintainPositionMovement mp = mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement; ;
        mp.SetTargetPos(tpPos);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
        PlaySpiritEffects();
        mp = mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement; ;
        mp.SetTargetPos(Vector3.zero);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.0f, new Vector3(2.5f, 1.0f, 0.0f), new Vector3(7.0f, 3.5f, 0.0f));
        FinishSpiritAnim();
    }
    public override bool Update(float dTime)
    {
        // Returning false ends this setup on its first update.
        return false;
    }
    public override void Stop(bool earlyStop)
    {
        // Spirit effects are killed only on an early stop.
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
