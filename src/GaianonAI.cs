/*
 * Stages a rock-smash attack. The setup parks the first blade at z 7 with two trail emitters and
 * holds the second at the origin. The attack plays a rock smash and launches the second blade
 * upward with its wobble overridden, then after a pause charges the first blade at it. On the hit,
 * the first blade is held near the origin and the second is pushed 3 units along the first blade's
 * travel. Update keeps running one more second after the hit, and Stop destroys any trails still
 * alive.
 */
using UnityEngine;

public class GaianonAttack : BaseAI {

    private bool mAttackExecuted;
    // states
    private float mETime;
    private int mState;
    private int mJumpCount;
    /// <summary>
    /// These fields space the stepped approach in state 1, where every 0.04 s the first blade
    /// teleports one of 20 steps from z 7 toward z -7.
    /// </summary>
    private float mJumpTime = 0.04f;
    private int mNumJumps = 20;
    private float mDist = 7f;
	
	/// <summary>
	/// Set once the first blade's trails are destroyed, so Update and Stop never destroy them
	/// twice.
	/// </summary>
	bool mTrailKilled;
    // ai info 
	
    public override bool IsCombatAI() { return true; }
	
    // monobehavior override
	public override void Start(SelroTor blade1, SelroTor blade2) {
		
		mAttackExecuted = false;
		
		// setup
		mBlade1 = blade1;
		mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
		mBlade2 = blade2;
		mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
		
		Vector3 enemyPosition = mBlade2.MoveComponent.Position();

		// change camera
		mTrailKilled = false;
		((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(
			new Vector3(-3.021907f, 0.8772043f, 2.882862f), new Vector3(355.0507f, 136.4131f, 0f), 50,2.0f, TransformCamera.LerpType.EASEINOUT);
		
		// time
		mETime = 0;
		mState = 0;
		mJumpCount = 0;
		
		// The rock smash plays at the origin, where the setup pinned the second blade.
		EffectManager.Instance.PlayEffect("VFX/RockSmash", Vector3.zero, Quaternion.identity);

	}
	
	public override void Stop(bool earlyStop) {
		
		if ( !mTrailKilled ) {
			TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
			TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
			mTrailKilled = true;
		}
		
		// restore what the unfinished attack left overridden
		if ( !mAttackExecuted ) {
			mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
			mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
			mBlade1.MoveComponent.OverrideDrivingForce(false, 0);
			mBlade2.StabilityComponent.OverrideWobble(false, 20, 0.5f);
			// The setup disabled sparks on both blades; they are turned back on here as well.
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);
		}
		
		// effects
		KillSpiritEffects(false);

		
		// link
		mBlade1 = null;
		mBlade2 = null;
		
	}
	
    public override bool Update( float dTime ) {
		
		// inc time
		mETime += dTime;
		
		if ( mState == 0 ) {
			
			if ( mETime >= 0.05f ) {
								
				// Launches the second blade straight up from where it stands with strength 150.
				// Its wobble stays overridden until the hit or Stop releases it.
				mBlade2.MoveComponent.Launch(mBlade2.MoveComponent.Position(), new Vector3(0,1,0), 150);
				mBlade2.StabilityComponent.OverrideWobble(true, 20, 0.5f);
				
				mETime = 0;
				// Moves to state 2 with mETime reset, so the 1.95 s pause there counts from the
				// launch.
				mState = 2;
				
			}
			
		} else if ( mState == 1) {
			
			if ( mETime > mJumpTime ) {
				
				mJumpCount ++;
				
				// Trace with mDist 7 and 20 jumps: each step is 7*2/20 = 0.7. Jump 1 gives z 6.3,
				// jump 10 gives z 0 and fires the flashes below, and jump 20 ends at z -7.
				float z = mDist -  mDist * 2/mNumJumps * mJumpCount;
				
				Vector3 targetPos = new Vector3(0,0, z);
				// Takes y from the arena ground height at that point so the teleport lands on the
				// floor.
				targetPos.y = ArenaManager.Instance.GetGroundYValueAtLocation(targetPos);
				
				mBlade1.MoveComponent.Teleport( targetPos, Vector3.zero, false);
				
				// shock effect
				if ( z <= 0.1f && z >= -0.1f) {
		
					CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1), 8, 0.5f );
					UIManager.Instance.PlayScreenFlash( new Color( 0.15f, 0, 0.70f, 1), 0.35f );
				}
				
				// Subtracting instead of zeroing carries a long frame's extra time into the next
				// step, though one call makes at most one jump.
				mETime -= mJumpTime;
			
				if (mNumJumps == mJumpCount ) {
					mState = 2;
					mJumpCount = 0;
								
				}
				
			}
	
		} else if ( mState == 2 ) {
		
			// alittle pause before we charge
			if ( mETime > 1.95f ) {
				
				// enable sparks/dmg
				mBlade1.EffectComponent.SetContactSparksActive(true);

				// Charges at where the second blade is at this moment, after its launch.
				Vector3 targetPos = mBlade2.MoveComponent.Position() ;
				
				// charge (rest and then drive forward
				mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
				((ChargeMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE)).SetTargetPos(targetPos);
			
				mETime = 0;
				mState = 3;
				
			}
			
		} else if (mAttackExecuted ) {
			
			// Reached in state 3 after the hit. The collision reset mETime, so state 4 follows one
			// second after the hit.
			if ( !mTrailKilled ) {
				// removes center lines
				TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
				TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
				mTrailKilled = true;
			}
			
			// wait a second
			if ( mETime > 1 ) {
				mState = 4;
			}
				
		}

        // Ends the run at state 4, one second after the hit rather than at the hit itself.
        return mState != 4;
    }

	public override void HandleBladeCollision(Vector3 pos) {
		
		// check if first time
        if (!mAttackExecuted)
        {
			// get prev angle to enemy
			Vector3 toDir = mBlade1.MoveComponent.GetVelocity();
			toDir.Normalize();

			mBlade2.EffectComponent.SetContactSparksActive(true);

			// disable wobble
			mBlade2.StabilityComponent.OverrideWobble(false, 20, 0.5f);
			
			// disable rush - block so it comes abck
			mBlade1.MoveComponent.OverrideDrivingForce(false, 0);
			Vector3 stopPos = new Vector3(0,0,0.5f);
			
			// stop moving, not sure how do this but just enable the following
			MaintainPositionMovement move = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			move.SetTargetPos(stopPos);
			
			move = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			// Holds the second blade 3 units further along that direction, knocking it back from
			// the hit.
			move.SetTargetPos(mBlade2.MoveComponent.Position() + toDir *3);
			
			
			// anim adjustment
			mETime = 0;
			
			// Action states are cleared here, so Stop skips its own reset once the hit has landed.
			mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
			mBlade2.ActiveActionState = SelroTor.ActionState.NONE;


			// shock effect
			CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0f, 1), 5, 0.5f );
			
            mAttackExecuted = true;
        }
	}
	
    public override bool ProximitySlowMotionActive() { return false; }
}



// setup
public class GaianonSetup : BaseAI {

    // monobehavior override
	public override void Start(SelroTor blade1, SelroTor blade2) {
	
		// setup
		mBlade1 = blade1;
		mBlade2 = blade2;
		
		// sparks
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);
		
		// move away from field
		Vector3 pos = new Vector3(0,0,7);
		blade1.MoveComponent.Teleport( pos, Vector3.zero, true);
		MaintainPositionMovement move = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		move.SetTargetPos(pos);
	
		
		blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);
		
		// lock blade in place
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		
		// fx
		PlaySpiritEffects();
		// Two trail emitters on the first blade; the attack destroys them after the hit or in its
		// Stop.
		TrailManager.Instance.CreateEmitter( blade1.CenterEmitter, new Vector3(0,-0.1f,0), 0.4f, 1f, true, new Color(0f,0f,1f,0.5f), new Color(1f,1f,1f,1f) ); 
		TrailManager.Instance.CreateEmitter( blade1.TopEmitter, new Vector3(0,0.1f,0), 0.01f, 1f, true, new Color(1f,1f,1f,0.5f), new Color(0f,0f,1f,1f) ); 
		
		move = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		move.SetTargetPos(Vector3.zero);
		
		// camera
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, 
				new Vector3(-1.188244f, 4.751725f, 1.190113f), new Vector3(70.50912f, 135.0426f, 0f));

		FinishSpiritAnim();
	}
	
    public override bool Update( float dTime ) {
        // Returns false at once, the value the attack's Update gives after its run ends.
        return false;
	}
	
	public override void Stop(bool earlyStop) {
		if (earlyStop)
		{
			KillSpiritEffects(false);
		}
	}
}
