/*
 * Runs a timed attack in which the first blade attacks and the second is left vulnerable. Update
 * steps through states: a lightning effect spawns, the camera shakes repeatedly, and then the
 * first blade charges at the second blade's position under a first-person camera. The sequence
 * ends only when HandleBladeCollision records the hit, which pins both blades in place and flashes
 * the light; Update keeps returning true until then. Stop clears the action states, the rotation
 * and driving-force overrides, and the effect.
 */
using UnityEngine;

public class HerculesAttack : BaseAI
{
	private bool mAttackExecuted;
	private Effect mAttack;
	private float   mETime;
	private float	mShakeTime;
	/// <summary>
	/// 0 spawns the effect, 1 shakes the camera, 2 waits to charge, and 3 waits for the collision.
	/// </summary>
	private int     mState;
	
	public HerculesAttack(){
	}

	public override bool IsCombatAI()
	{
		return true;
	}
	
	public override void Start(SelroTor blade1,SelroTor blade2){
		mAttackExecuted = false;
		mBlade1 = blade1;
		mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
		mBlade2 = blade2;
		mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

		mETime = 0;
		mState = 0;
	}
	
	public override void Stop(bool earlyStop){
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade1.RenderEffectComponent.ActivateRotation(false, 0);
		mBlade1.MoveComponent.OverrideDrivingForce(false,0);
		
		KillSpiritEffects (false);
		mBlade1 = null;
		mBlade2 = null;
		if(mAttack != null){
			mAttack.Stop(true);
			mAttack = null;
		}
		
	}
	
	public override bool Update(float dTime){
		mETime += dTime;
		if(mState == 0){
			// After a hundredth of a second the lightning spawns at a fixed point with no
			// rotation. The state then advances at once, so the effect plays a single time.
			if(mETime > .01f){
				Quaternion rotH2 = new Quaternion();
				rotH2.eulerAngles = new Vector3(0,0,0);
				mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Hercules_ArrowLightning",new Vector3(-0.225624f, 1.749419f, -0.7095447f),rotH2);
				mState = 1;
			}
		}
		if(mState == 1){

			if(mETime > 2.5f){
				mState = 2;
			}
			
			// With short frames, the camera shakes about every quarter second until 2.5 seconds.
			if(mShakeTime > 0.25f){
				CameraManager.Instance.PlayCameraImpact();
				
				mShakeTime = 0;
			}
			else{
				mShakeTime += dTime;
			}
			
		}
		if(mState == 2 && mETime > 3.5f){
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);
			
			// The target is read once here, so the charge aims at where the second blade stood at
			// 3.5 seconds.
			Vector3 pos = mBlade2.MoveComponent.Position();
			
			
			mBlade1.MoveComponent.OverrideDrivingForce(true,30f);
			(mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE) as ChargeMovement).SetTargetPos(pos);
			
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON,mBlade1.transform,mBlade2.transform,.5f,new Vector3(1,.5f,0),new Vector3(2,1,0));
			mState = 3;	
		}

		return !mAttackExecuted;
	}
	
	
	
	public override void HandleBladeCollision(Vector3 pos){
		if(!mAttackExecuted){
			Vector3 pos1 = new Vector3(0, 0,.5f * 0.5f);
			// ATTACK here
			MaintainPositionMovement moveMent = mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
			moveMent.SetTargetPos(pos1);
			
			
			pos1.z = -.5f * 5.5f;
			moveMent = mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
			moveMent.SetTargetPos(pos1);
			mETime = 0;
			
			CameraManager.Instance.PlayLightFlash(new Color(16/255.0f,107/255.0f,0),5,.5f);
			mAttackExecuted = true;
		}
	}
	
	public override bool ProximitySlowMotionActive(){
		return true;
	}
}
