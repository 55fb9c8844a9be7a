/*
 * Plays an attack in which the ground cracks and the second blade is thrown into the air. Start
 * plays the crack effect. Update then shakes the camera up to three times in the first second. At
 * one second it swings the camera and launches the second blade with strong wobble. A second after
 * that, the first blade returns to random movement with sparks on, and Update returns false 0.25
 * seconds later.
 */
using UnityEngine;

public class IfritorAttack : BaseAI
{
	private bool mAttackExecuted;
	private float   mETime;
	private int     mState;
	private int 	mJumpCount;
	private float	mJumpTime = .04f;
	private int		mNumJumps = 20;
	private float	mDist = 7f;
	/// <summary>
	/// Counts the shakes so that state 0 stops at three. They are spaced by mShakeTimer passing 0.3
	/// seconds, so with short frames they land near 0.3, 0.6 and 0.9 seconds.
	/// </summary>
	private int 	mShakeCount;
	private float 	mShakeTimer;
	
	public IfritorAttack(){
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
		
		Vector3 pos = mBlade2.MoveComponent.Position();

		mETime = 0;
		mState = 0;
		mJumpCount = 0;
		mShakeTimer = 0f;
		mShakeCount = 0;

		EffectManager.Instance.PlayEffect("VFX/LavaCrack_Bowl", Vector3.zero, Quaternion.identity);
	}
	
	public override void Stop(bool earlyStop){
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.StabilityComponent.OverrideWobble(false,20f,.5f);

		KillSpiritEffects (false);
		
		mBlade1 = null;
		mBlade2 = null;
	
	}
	
	public override bool Update(float dTime){

		mETime += dTime;
		
		if(mState == 0){
			mShakeTimer += dTime;
			if(mShakeCount < 3 && mShakeTimer > 0.3f){
				CameraManager.Instance.PlayCameraImpact();
				mShakeTimer = 0;
				mShakeCount++;
			}

			// The cast expects the active camera to be a TransformCamera, as IfritorSetup leaves
			// it. The move keeps the current field of view and eases over 1.25 seconds.
			if(mETime >= 1.0f){
				(CameraManager.Instance.GetActiveCamera() as TransformCamera).MoveCamera(new Vector3(-1f * .5f * 7.5f,.5f * 3.5f,.5f * 7.5f),new Vector3(5,.5f * 270f,0),CameraManager.Instance.GetCameraFOV(),1.25f,TransformCamera.LerpType.EASEINOUT);
				CameraManager.Instance.PlayCameraImpact();

				SelroTor otherBlade = BladeManager.Instance.GetOtherBlade(mBlade2);
				otherBlade.HandleSpiritImpact(Vector3.zero);
				
				mBlade2.MoveComponent.Launch(mBlade2.MoveComponent.Position(),Vector3.up,14f * 5);
				mBlade2.StabilityComponent.OverrideWobble(true,20f,.5f);
				mETime = 0.0f;
				mState = 1;
			}
		}
		
		if(mState == 1 && mETime > 1.0f){
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.RANDOM);
			mETime = 0;
			mState = 2;
		}
		
		if(mState == 2 && mETime > 0.25f){
			mState = 3;
		}
		return	mState < 3;
	}
	
	public override bool ProximitySlowMotionActive(){
		return false;
	}
}
