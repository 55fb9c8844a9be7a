/*
 * Stages the Balor attack, with both blades teleported and pinned, blade1 brightened and spirit
 * effects started. The camera eases from a close view out to (0, 4, -8) over 1.5 s. Update returns
 * false on every call, and Stop kills spirit effects only on an early stop before handing off to
 * the base class.
 */
using UnityEngine;

public class BalorSetup : BaseAI 
{
  public override void Start(SelroTor blade1, SelroTor blade2) 
  {
    // base.Start runs before mBlade1 and mBlade2 are used below.
    base.Start(blade1, blade2);
    mBlade1.EffectComponent.SetContactSparksActive(false);
    mBlade2.EffectComponent.SetContactSparksActive(false);

    // Setup positions
    var pos1 = new Vector3(0, 0, -8.5f);
    blade1.MoveComponent.Teleport(pos1, Vector3.zero, true);
    // Maintain-position movement targets the same point blade1 was just teleported to, holding it
    // at z -8.5.
    var mpMovement = (mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement);
    mpMovement.SetTargetPos(pos1);
    blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

    blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
    mpMovement = (mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement);
    mpMovement.SetTargetPos(Vector3.zero);

    // Setup camera
    PlaySpiritEffects();
    CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, new Vector3(0, 0.5f, -2.3f), new Vector3(5.75f, 0, 0));
    (CameraManager.Instance.GetActiveCamera() as TransformCamera).MoveCamera(new Vector3(0, 4, -8), new Vector3(25, 0, 0), 
      CameraManager.Instance.GetCameraFOV(), 1.5f, TransformCamera.LerpType.EASEOUT);
    FinishSpiritAnim();
  }

  public override void Stop(bool earlyStop) 
  {
    if (earlyStop == true)
    {
      KillSpiritEffects(false);
    }
    // The base Stop is called after the spirit effects are handled, in both the early and normal
    // cases.
    base.Stop(earlyStop);
  }

  public override bool Update(float dTime)
  {
    return false;
  }
}
