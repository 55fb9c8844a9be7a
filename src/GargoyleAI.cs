/*
 * Stages a gargoyle attack. The setup parks the first blade at z -8.5, pins the second at the
 * origin and eases the camera back over 1.5 s. The attack plays a gargoyle effect at the origin
 * with the camera copying that effect's transform. After 2.75 s it charges the first blade at the
 * second, and on the hit holds the two 3 units apart. Update returns false once the hit has
 * landed, and Stop clears the overrides and stops the effect.
 */
using UnityEngine;

public class GargoyleAttack : BaseAI {

	private bool mAttackExecuted;
	/// <summary>
	/// Handle of the gargoyle effect; its transform drives the camera until the charge switches to
	/// first person.
	/// </summary>
	private Effect mAttack;
	
	// states
    float   mETime;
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
		
		// This runs after the blade links are cleared and uses only the effect handle.
		if ( mAttack != null ) {
			mAttack.Stop(true);
			mAttack = null;
		}
		
	}
	
    public override bool Update( float dTime ) {
		
		// inc time
		mETime += dTime;
		
		// Because it needs mETime above 0 and mAttack still null, this fires on the first Update
		// with a positive frame time and never again.
		if ( mState == 0 && mETime > 0.0f && mAttack == null ) {
						
			// draw anim
			Quaternion rot = new Quaternion();
			rot.eulerAngles = new Vector3(0,0,0);
			mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Gargoyle_Attack", Vector3.zero, rot);
			// The copy camera follows the effect's transform, so the effect must already exist
			// here.
			CameraManager.Instance.SetCamera (BaseCamera.CameraType.COPYCAMERA, mAttack.transform, null, 0, Vector3.zero, Vector3.zero); 

			mState = 1;
		}
		
		// charge
		if ( mState == 1 && mETime > 2.75f ) {
			
			// enable sparks/dmg
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);
		
			// send to center
			Vector3 targetPos = mBlade2.MoveComponent.Position();
			
			// charge (rest and then drive forward
			mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
			((ChargeMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE)).SetTargetPos(targetPos);
		
			// Replaces the copy camera with a first-person view from the first blade toward the
			// second.
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0.5f, new Vector3(1,0.5f,0), new Vector3(2,1,0));	
				
			// State 3 only waits for HandleBladeCollision.
			mState = 3;
		}

        return !mAttackExecuted;
    }
	
	public override void HandleBladeCollision(Vector3 pos) {
		
		// check if first time
        if (!mAttackExecuted)
        {
			Vector3 stopPos = new Vector3(0,0,0.25f);
			
			// stop moving, not sure how do this but just enable the following
			MaintainPositionMovement move = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
			move.SetTargetPos(stopPos);
			
			// The same vector is reused with z -2.75, 3 units behind the first blade's z 0.25.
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
public class GargoyleSetup : BaseAI {

    // monobehavior override
	public override void Start(SelroTor blade1, SelroTor blade2) {
	
		// Unlike the other setups, this one does not assign mBlade1 and mBlade2 itself before
		// using them.
		base.Start(blade1, blade2);
		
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
		((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(0, 4.0f, -8), new Vector3(25,0,0),CameraManager.Instance.GetCameraFOV(),1.5f, TransformCamera.LerpType.EASEOUT);

		FinishSpiritAnim();
	}
	
	public override void Stop(bool earlyStop)
	{
		// The spirit effects are killed only on an early stop, before the base stop clears the blades.
		if (earlyStop)
		{
			KillSpiritEffects(false);
		}
		base.Stop(earlyStop);
	}
	
    public override bool Update( float dTime ) {
        // Returns false at once, the value the attack's Update gives after its hit.
        return false;
	}
}
