/*
 * Stages a shark attack. The setup parks the first blade at z -8.5, pins the second at the origin
 * and eases the camera back over 5 s. The attack plays a shark effect at the origin, then after
 * 4.5 s charges the first blade at the second with a first-person camera. On the hit it holds both
 * blades apart. Update returns false once the hit has landed, and Stop clears the overrides and
 * stops the effect.
 */
using UnityEngine;

public class ForneusAttack : BaseAI {

	private bool mAttackExecuted;
	/// <summary>
	/// Handle of the shark effect, stopped in Stop if still set.
	/// </summary>
	private Effect mAttack;
	
	// states
    float   mETime;
	float   mShakeTime;
    int     mState;
	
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
					
		// time
		mETime = 0;
		mState = 0;

	}
	
	public override void Stop(bool earlyStop) {
		
		// blade state
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		
		mBlade1.RenderEffectComponent.ActivateRotation(false, 0);
		mBlade1.MoveComponent.OverrideDrivingForce(false, 0);

		// effects
		KillSpiritEffects(false);

		
		// link
		mBlade1 = null;
		mBlade2 = null;
		
		if ( mAttack != null ) {
			mAttack.Stop(true);
			mAttack = null;
		}
		
	}
	
    public override bool Update( float dTime ) {
		
		// inc time
		mETime += dTime;
		
		// Jumps straight to state 2 without resetting mETime, so the 4.5 s wait below counts from
		// Start.
		if ( mState == 0 && mETime > 0.01f ) {
						
			// draw anim
			Quaternion rot = new Quaternion();
			rot.eulerAngles = new Vector3(0,180,0);
			mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_SharkAttack", Vector3.zero, rot);
		
			mState = 2;
		}
	
		
		// check if we did hit
		if ( mState == 2  && mETime > 4.5f ) {
			
			// enable sparks/dmg
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);
		
			// send to center
			Vector3 targetPos = mBlade2.MoveComponent.Position();
			
			// charge (rest and then drive forward
			mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
			((ChargeMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE)).SetTargetPos(targetPos);
		
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1,0.5f,0), new Vector3(2,1,0));	
				
			// State 3 has no step of its own; Update only waits for HandleBladeCollision.
			mState = 3;
		}

        return !mAttackExecuted;
    }
	
	public override void HandleBladeCollision(Vector3 pos) {
		
		// check if first time
        if (!mAttackExecuted)
        {
			// One vector serves both targets: the first blade is held at z 0.25, then z becomes
			// -2.75 for the second blade, leaving 3 units between them.
			Vector3 stopPos = new Vector3(0,0,0.25f);
			
			// stop moving, not sure how do this but just enable the following
			MaintainPositionMovement move = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			move.SetTargetPos(stopPos);
			
			stopPos.z = -2.75f;			
			move = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			move.SetTargetPos(stopPos);
			
			// anim adjustment
			mETime = 0;
					

			// shock effect
			CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.42f, 0f, 1), 5, 0.5f );
			
            mAttackExecuted = true;
        }
	}
	
    public override bool ProximitySlowMotionActive() { return true; }
}


// setup
public class ForneusSetup : BaseAI {

    // monobehavior override
	public override void Start(SelroTor blade1, SelroTor blade2) {
	
		// setup
		mBlade1 = blade1;
		mBlade2 = blade2;
		
		// sparks
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);
		
		// move away from field
		Vector3 pos = new Vector3(0,0.0f,-8.5f);
		blade1.MoveComponent.Teleport( pos, Vector3.zero, true);
		MaintainPositionMovement move = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		move.SetTargetPos(pos);
		
		blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);
		
		// lock blade in place
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		move = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		move.SetTargetPos(Vector3.zero);
		
		// effects
		PlaySpiritEffects();
		
		// camera
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, 
				new Vector3(0f, 0.5f, -2.3f), new Vector3(5.75f, 0, 0));		
		((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0, 4.0f, -9), new Vector3(25,0,0),CameraManager.Instance.GetCameraFOV(),5.0f, TransformCamera.LerpType.EASEOUT);

		FinishSpiritAnim();
	}
	
    public override bool Update( float dTime ) {
        // Returns false at once, the value the attack's Update gives after its hit.
        return false;
	}
	
	public override void Stop(bool earlyStop) {
		// On a normal stop the spirit effects keep running; the attack's Stop kills them.
		if (earlyStop)
		{
			KillSpiritEffects(false);
		}
	}
}
