/*
 * Stages the Betromoth attack. It turns contact sparks off, teleports blade1 to z -6 and blade2 to
 * the origin, and pins each with maintain-position movement. It then brightens blade1, starts the
 * spirit effects and sets a fixed camera.
 */
using UnityEngine;

public class BetromothSetup : BaseAI 
{
  public override void Start(SelroTor blade1, SelroTor blade2) 
  {
    mBlade1 = blade1;
    mBlade2 = blade2;

    var pos1 = new Vector3(0, 0, -6.0f);
    mBlade1.EffectComponent.SetContactSparksActive(false);
    mBlade2.EffectComponent.SetContactSparksActive(false);

    blade1.MoveComponent.Teleport(pos1, Vector3.zero, true);
    var mpMovement = (mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement);
    mpMovement.SetTargetPos(pos1);
    blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

    blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
    mpMovement = (mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement);
    mpMovement.SetTargetPos(Vector3.zero);

    PlaySpiritEffects();
    // The camera is placed directly, with no MoveCamera ease.
    CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, new Vector3(0, 3.15f, -5.44f), new Vector3(7.207f, 0, 0));
    FinishSpiritAnim();
  }

  public override bool Update(float dTime)
  {
    return false;
  }

  public override void Stop(bool earlyStop) 
  {
    // Spirit effects are killed only on an early stop; otherwise they stay active until
    // BetromothAttack's Stop kills them.
    if (earlyStop == true)
    {
      KillSpiritEffects(false);
    }
  }
}
