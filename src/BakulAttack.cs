/*
 * Plays a timed laser attack followed by a charge, as a state machine in mState driven by mETime.
 * State 0 starts the laser effect, and state 1 shakes the camera until 2.65 s. State 2 waits until
 * 3.15 s, then launches blade1's boosted charge under a first-person camera, and state 3 waits for
 * the hit. HandleBladeCollision counts only the first hit: it parks both blades and flashes the
 * light. Stop undoes the rotation, the driving-force override, the spirit effects and the laser.
 */
using UnityEngine;

public class BakulAttack : BaseAI 
{
  bool mAttackExecuted;
  float mETime;
  int mState;
  float mShakeTime;
  Effect mAttack;

  public override bool IsCombatAI() 
  {
    return true;
  }

  public override void Start(SelroTor blade1, SelroTor blade2) 
  {
    mAttackExecuted = false;
    mBlade1 = blade1;
    mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
    mBlade2 = blade2;
    mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
    mETime = 0;
    mState = 0;
  }

  public override void Stop(bool earlyStop) 
  {
    mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
    mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
    mBlade1.RenderEffectComponent.ActivateRotation(false, 0);
    mBlade1.MoveComponent.OverrideDrivingForce(false, 0);
    KillSpiritEffects(false);
    mBlade1 = null;
    mBlade2 = null;

    if (mAttack != null)
    {
      mAttack.Stop(true);
      mAttack = null;
    }
  }

  public override bool Update(float dTime)
  {
    mETime += dTime;

    if (mState == 0 && mETime > 0.01f)
    {
      // Play attack effect
      var rot = new Quaternion();
      rot.eulerAngles = new Vector3(0, -45, 0);
      mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Bakul_LaserAttack", Vector3.zero, rot);
      mState = 1;
    }

    if (mState == 1)
    {
      if (mETime > 2.65f) mState = 2;

      // mShakeTime builds up over frames. Once it passes 0.25 s, a camera impact plays and the
      // timer restarts at zero, giving roughly four impacts a second.
      if (mShakeTime > 0.25f)
      {
        CameraManager.Instance.PlayCameraImpact(true);
        mShakeTime = 0;
      }
      else
      {
        mShakeTime += dTime;
      }
    }
    
    if (mState == 2 && mETime > 3.15f)
    {
      mBlade1.EffectComponent.SetContactSparksActive(true);
      mBlade2.EffectComponent.SetContactSparksActive(true);
      // Blade2's position is sampled once here, and the charge is not re-aimed in later frames.
      var bladePos = mBlade2.MoveComponent.Position();
      mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
      mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(bladePos);
      CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 
        0.5f, new Vector3(1, 0.5f, 0), new Vector3(2, 1, 0));
      mState = 3;
    }

    return mAttackExecuted == false;
  }

  public override void HandleBladeCollision(Vector3 pos)
  {
    if (mAttackExecuted == false)
    {
      // Maintain positions on both blades
      var bladePos = new Vector3(0, 0, 0.25f);
      var mpMovement = (mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement);
      mpMovement.SetTargetPos(bladePos);
  
      bladePos.z = -2.75f;
      mpMovement = (mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement);
      mpMovement.SetTargetPos(bladePos);

      // Reset state
      mETime = 0;
      CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0.0f, 1.0f), 5.0f, 0.5f);
      mAttackExecuted = true;
    }
  }

  public override bool ProximitySlowMotionActive()
  {
    return true;
  }
}
