/*
 * Plays an attack that throws the second blade into the air. Update runs a timer-driven state
 * machine and resets the timer at each step. The effect plays almost at once; 1.15 seconds later
 * the second blade is launched upward with wobble while the camera shakes and the light and screen
 * flash. After 2.25 more seconds, Update returns false. Stop turns the contact sparks back on and
 * overrides the second blade's wobble.
 */
using UnityEngine;

public class HyrusAttack : BaseAI
{
	private float   mETime;
	private int     mState;
	
	public HyrusAttack(){
	}

	public override bool IsCombatAI(){
		return true;
	}

	public override void Start(SelroTor blade1,SelroTor blade2){
		mBlade1 = blade1;
		mBlade2 = blade2;

		mETime = 0;
		mState = 0;
	}
	
	public override void Stop(bool earlyStop){	
		mBlade1.EffectComponent.SetContactSparksActive(true);
		mBlade2.EffectComponent.SetContactSparksActive(true);
		
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.StabilityComponent.OverrideWobble(true,0f,1f);
		
		KillSpiritEffects (false);
		
		mBlade1 = null;
		mBlade2 = null;		
	}
	
	public override bool Update(float dTime){
		mETime += dTime;
		

		
		if(mState == 0 && mETime > .01f){
			EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_HYR_Attack");

			mETime = 0f;
			mState = 1;

		}
		if(mState == 1 && mETime > 1.15f){


			mBlade2.MoveComponent.Launch(mBlade2.MoveComponent.Position(),Vector3.up,80);
			mBlade2.StabilityComponent.OverrideWobble(true,25f,1f);
			
			
			CameraManager.Instance.PlayCameraImpact();
			// The impact goes to the blade opposite the launched one.
			SelroTor otherBlade = BladeManager.Instance.GetOtherBlade(mBlade2);
			otherBlade.HandleSpiritImpact(Vector3.zero);
			
			CameraManager.Instance.PlayLightFlash(new Color(35/255.0f,71/255.0f,131/255.0f),8,.5f);
			
			
			UIManager.Instance.PlayScreenFlash(new Color(.15f,0,.7f), .35f);
			mState = 2;
			mETime = 0f;
		}

		if(mState == 2 && mETime > 2.25f){
			mState = 3;
		}
		
		return mState < 3;
	}
	
	public override bool ProximitySlowMotionActive(){
		return true;
	}
}
