/*
 * Plays a juggling attack on blade2 as a state machine stepped by mETime. Blade2 is kicked up
 * twice, slammed down, and pinned at the origin. From 1.75 s, blade1 charges it with boosted
 * driving force, re-aimed every frame. Alongside this, a wobble on blade2 builds and fades over
 * the first two seconds. The first collision parks both blades and plays an explosion, and Update
 * then returns false. Stop lifts the driving-force overrides and restores blade2's elasticity to
 * 0.5.
 */
using UnityEngine;

public class BetromothAttack : BaseAI 
{
  bool mAttackExecuted;
  float mETime;
  int mState;
  float mTumble;

  public override bool IsCombatAI() 
  {
    return true;
  }

  public override void Start(SelroTor blade1, SelroTor blade2) 
  {
    // Offense blade
    mAttackExecuted = false;
    mBlade1 = blade1;
    mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

    // Defense blade
    mBlade2 = blade2;
    mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

    // Follow camera
    CameraManager.Instance.SetCamera(BaseCamera.CameraType.FOLLOW, mBlade2.transform, null, 0.1f, new Vector3(5, 0.75f, 0), Vector3.zero);
    // Zero elasticity is kept for the whole attack; Stop puts it back to 0.5.
    mBlade2.MoveComponent.OverrideElasticity(0.0f);

    mETime = 0;
    mState = 0;
    mTumble = 0;
  }

  public override void Stop(bool earlyStop) 
  {
    mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
    mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
    mBlade1.RenderEffectComponent.ActivateRotation(false, 0);
    mBlade1.MoveComponent.OverrideDrivingForce(false, 0);
    mBlade2.MoveComponent.OverrideDrivingForce(false, 0);
    mBlade2.MoveComponent.OverrideElasticity(0.5f);

    KillSpiritEffects(false);
    mBlade1 = null;
    mBlade2 = null;
  }

  public override bool Update(float dTime)
  {
    mETime += dTime;
    // mTumble gains half the frame time, so it reaches 1 after 2 s, and the wobble override is
    // then switched off.
    mTumble += dTime * 0.5f;
    
    if (mTumble >= 1.0f)
    {
      // Dissiptate wobble effect
      mBlade2.StabilityComponent.OverrideWobble(false, 0, 0);
    }
    else
    {
      // Speed follows a raised cosine and radius a half sine. At mTumble 0 both are 0. At mTumble
      // 0.5 (1 s in) speed is 35 and radius 0.5, and both return to 0 at mTumble 1.
      var speedModifier = 0.5f + 0.5f * Mathf.Sin(-Mathf.PI * 0.5f + mTumble * Mathf.PI * 2.0f);
      var radiusModifier = Mathf.Sin(Mathf.PI * mTumble);
      mBlade2.StabilityComponent.OverrideWobble(true, speedModifier * 35.0f, radiusModifier * 0.5f);
    }

    if (mState == 0)
    {
      // Each branch fires once and advances mState. The first knock-up comes at 0.05 s, the second
      // at 0.25 s, and the slam at 1.5 s.
      if (mETime > 0.01f)
      {
        // Play thrust effect
        EffectManager.Instance.PlayEffect("VFX/SlashAttack", new Vector3(0, -0.5f, 1), Quaternion.identity);
        mState = 1;
      }
    }
    else if (mState == 1)
    {
      if (mETime > 0.05f)
      {
        // Knock the opposing blade up once
        var bladePos = mBlade2.MoveComponent.Position();
        // Each launch starts from blade2's current position. The strengths are 80 and then 120
        // upward, and 300 downward for the slam.
        mBlade2.MoveComponent.Launch(bladePos, new Vector3(0, 1, 0), 80);

        // Impact effects
        UIManager.Instance.PlayScreenFlash(new Color(0.7f, 0.15f, 0.0f, 1.0f), 0.35f);
        CameraManager.Instance.PlayCameraImpact(false);

        // Update state
        mState = 2;
      }
    }
    else if (mState == 2)
    {
      if (mETime > 0.25f)
      {
        // Knock it again
        var bladePos = mBlade2.MoveComponent.Position();
        mBlade2.MoveComponent.Launch(bladePos, new Vector3(0, 1, 0), 120);

        // Impact effects
        UIManager.Instance.PlayScreenFlash(new Color(0.7f, 0.15f, 0.0f, 1.0f), 0.35f);
        CameraManager.Instance.PlayCameraImpact(false);

        // Update state
        mState = 3;
      }
    }
    else if (mState == 3)
    {
      if (mETime > 1.5f)
      {
        // Knock it back down
        var bladePos = mBlade2.MoveComponent.Position();
        mBlade2.MoveComponent.Launch(bladePos, new Vector3(0, -1, 0), 300);

        // Impact effects
        UIManager.Instance.PlayScreenFlash(new Color(0.7f, 0.15f, 0.0f, 1.0f), 0.35f);
        CameraManager.Instance.PlayCameraImpact(false);

        // Update state
        mState = 4;
      }
    }
    else if (mState == 4)
    {
      // Maintain position of the defense blade
      var mpMovement = (mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement);
      mpMovement.SetTargetPos(new Vector3(0, 0, 0));

      if (mETime > 1.75f)
      {
        // Attack blade moves to opposing blade's center
        mBlade1.EffectComponent.SetContactSparksActive(true);
        mBlade2.EffectComponent.SetContactSparksActive(true);
        mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
        // The charge initially targets the origin; the block below re-aims it at blade2's actual
        // position from the same frame onward.
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(Vector3.zero);
        EffectManager.Instance.PlayEffect("VFX/Shockwave", new Vector3(0, 0.1f, 0));
        CameraManager.Instance.PlayCameraImpact(true);

        // Update state
        mState = 5;
      }
    }

    if (mState >= 5)
    {
      // Hold the defense blade at the center and keep the attack blade charging at it
      var mpMovement = (mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement);
      mpMovement.SetTargetPos(new Vector3(0, 0, 0));

      // Re-aiming every frame keeps blade1 on blade2 even if the pin leaves it slightly off the
      // origin.
      var bladePos = mBlade2.MoveComponent.Position();
      mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(bladePos);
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
      EffectManager.Instance.PlayEffect("VFX/Projectiles/YellowExplode", mBlade2.MoveComponent.Position(), Quaternion.identity);
      UIManager.Instance.PlayScreenFlash(new Color(0.7f, 0.15f, 0.0f, 1.0f), 0.35f);
      mAttackExecuted = true;
    }
  }
  
  public override bool ProximitySlowMotionActive()
  {
    return true;
  }
}
