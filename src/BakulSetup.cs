/*
 * Stages the Bakul attack. It turns contact sparks off, teleports blade1 to z -8.5 and blade2 to
 * the origin, and pins each with maintain-position movement. It then brightens blade1, starts the
 * spirit effects, and eases the camera from a close view out to (0, 4, -9) over 2.85 s. Update
 * returns false on every call.
 */
using UnityEngine;

public class BakulSetup : BaseAI 
{
  public override void Start(SelroTor blade1, SelroTor blade2) 
  {
    mBlade1 = blade1;
    mBlade2 = blade2;
    mBlade1.EffectComponent.SetContactSparksActive(false);
    mBlade2.EffectComponent.SetContactSparksActive(false);

    // Setup positions
    var pos1 = new Vector3(0, 0, -8.5f);
    blade1.MoveComponent.Teleport(pos1, Vector3.zero, true);
    var mpMovement = (mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement);
    mpMovement.SetTargetPos(pos1);
    blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

    blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
    mpMovement = (mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement);
    mpMovement.SetTargetPos(Vector3.zero);

    PlaySpiritEffects();
    CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, new Vector3(0, 0.5f, -2.3f), new Vector3(5.75f, 0, 0));
    (CameraManager.Instance.GetActiveCamera() as TransformCamera).MoveCamera(new Vector3(0, 4, -9), new Vector3(25, 0, 0), 
      CameraManager.Instance.GetCameraFOV(), 2.85f, TransformCamera.LerpType.EASEOUT);
    FinishSpiritAnim();
  }

  public override bool Update(float dTime)
  {
    return false;
  }

  public override void Stop(bool earlyStop) 
  {
    // Spirit effects are killed only on an early stop; otherwise they keep running until
    // BakulAttack's Stop kills them.
    if (earlyStop == true)
    {
      KillSpiritEffects(false);
    }
  }
}
