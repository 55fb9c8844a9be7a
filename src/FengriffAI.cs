/*
 * Stages an electrocution attack between two blades. The setup parks the first blade at z 8.5 and
 * pins the second at the origin with its wobble held at zero. Over per-frame Update calls, the
 * attack shocks the second blade, blackens every material on its renderers, and then charges the
 * first blade toward z -8.5 through the origin. The hit restores the saved materials and ends the
 * run. Stop undoes the movement, wobble and trail overrides.
 */
using UnityEngine;
using System.Collections.Generic;

// attack
public class FengriffAttack : BaseAI {

	/// <summary>
	/// Maps each renderer of the second blade to the material array it had before being blackened.
	/// It is filled when the shock starts and emptied once the materials are put back.
	/// </summary>
	Dictionary<MeshRenderer, Material[]> enemyBladeOriginalMaterials;

    float   mETime;
    int     mState;
	Effect  shockEffect;
	bool	mTrailKilled;
	bool	mAttackExecuted;
	/// <summary>
	/// Counts frames, not seconds, between camera impacts. With SHOCK_PULSE at 5, an impact plays
	/// on every fifth Update during the shock.
	/// </summary>
	int shockDelay;
	const int SHOCK_PULSE = 5;

    // ai info 
    public override bool IsCombatAI() { return true; }
	
    // monobehavior override
	public override void Start(SelroTor blade1, SelroTor blade2) {
		
		mAttackExecuted = false;
		mTrailKilled = false;
		
		// setup
		mBlade1 = blade1;
		mBlade2 = blade2;
		
		enemyBladeOriginalMaterials = new Dictionary<MeshRenderer, Material[]>();
		
		// state
		mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
		mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

		((TransformCamera)CameraManager.Instance.GetActiveCamera()).MoveCamera(new Vector3(-3,1.0f,3), new Vector3(10,135,0),CameraManager.Instance.GetCameraFOV() ,0.5f, TransformCamera.LerpType.EASEOUT);
		
		
		// time
		mETime = 0f;
		mState = 0;
		shockDelay = 0;
	}
	
	public override void Stop(bool earlyStop) {
				
		// state
		mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		
		if ( !mTrailKilled ) {
			TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
			TrailManager.Instance.DestroyEmitter(mBlade1.TopEmitter);
			mTrailKilled = true;
		}
		
		// Releases the driving force the charge applies and the wobble override the setup placed
		// on the second blade.
		mBlade1.MoveComponent.OverrideDrivingForce(false ,0);
		mBlade2.StabilityComponent.OverrideWobble(false, 0,0);

		// effects
		KillSpiritEffects(false);
		
		// put the opponent back if the run ends after the shock began but before the hit
		if ( !mAttackExecuted && mState >= 1 ) {
			mBlade2.EffectComponent.RemoveEffect(shockEffect);
			foreach(KeyValuePair<MeshRenderer, Material[]> entry in enemyBladeOriginalMaterials) {
				// Null keys are skipped because a child object destroyed mid-run compares equal to
				// null in Unity.
				if (entry.Key != null) entry.Key.materials = entry.Value;
			}
			enemyBladeOriginalMaterials.Clear();
		}
				
		// clear
		mBlade1 = null;
		mBlade2 = null;
	}
	
    public override bool Update( float dTime ) {
		
		// inc time
		mETime += dTime;
		
		if ( mState == 0 ) { 
			if ( mETime >= 0.3f ) {
				// Runs once, 0.3 s after Start. The effect handle is kept so the hit or Stop can
				// remove it.
				shockEffect = mBlade2.EffectComponent.AddEffect("VFX/BladeElectricution",true );
				Material blackMat = Resources.Load<Material>("BladeMaterials/BlackBlade");
				foreach(MeshRenderer meshR in mBlade2.GetComponentsInChildren<MeshRenderer>()) {
					Material[] originalMaterials = meshR.materials;
					enemyBladeOriginalMaterials[meshR] = originalMaterials;
					// The black array has the same length as the original so every material slot
					// is covered; for example, three slots get three references to the one
					// BlackBlade material.
					Material[] blackMats = new Material[originalMaterials.Length];
					for (int i = 0; i<blackMats.Length;i++){
						blackMats[i] = blackMat;
					}
					meshR.materials = blackMats;
					
				}
				// There is no return after switching, so state 1 runs in this same call with
				// mETime at 0 and plays the first camera impact at once.
				mETime = 0;
				mState =1;
			}
		}
		
		if ( mState == 1 ) {
			if ( mETime < 1.5f ) {
				// Trace: a delay of 0 plays an impact and resets to 5, the decrement leaves 4, and
				// the next four frames count down to 0, so the next impact comes five frames
				// later.
				if(shockDelay <=0) {
					CameraManager.Instance.PlayCameraImpact(true);
					shockDelay = SHOCK_PULSE;
				}
				shockDelay--;
			}
			else { 
				mETime = 0;
				mState = 2;
			}
					
		}
		
		// State 1 reset mETime, so the charge waits one more frame past 0.05 s. State 3 has no
		// step of its own and only waits for the hit.
		if ( mState == 2 && mETime > 0.05f ) { 
			// enable sparks/dmg
			mBlade1.EffectComponent.SetContactSparksActive(true);
			mBlade2.EffectComponent.SetContactSparksActive(true);
			
			// activate blade won
			mBlade1.MoveComponent.OverrideDrivingForce(true, 30);
			
			// run forward target player
			Vector3 targetPos = new Vector3(0,0.0f,-8.5f);
			((ChargeMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE)).SetTargetPos(targetPos);
			
			mETime = 0;
			mState = 3;
		}

        // Stays true until HandleBladeCollision has fired.
        return !mAttackExecuted;
    }
	
	public override void HandleBladeCollision(Vector3 pos ) {

        if (!mAttackExecuted)
        {
			// remove effect
			mBlade2.EffectComponent.RemoveEffect(shockEffect);
			
			//shock effect
			CameraManager.Instance.PlayLightFlash( new Color( 0.137f, 0.278f, 0.514f, 1), 8, 0.5f );
			UIManager.Instance.PlayScreenFlash( new Color( 201/255f, 255/255f,165/255f, 1), 0.35f );
			foreach(MeshRenderer meshR in mBlade2.GetComponentsInChildren<MeshRenderer>()){
				// Looks up the same renderers found at shock time and puts each original material
				// array back.
				meshR.materials = enemyBladeOriginalMaterials[meshR];
			}
			
			enemyBladeOriginalMaterials.Clear();
			
            mAttackExecuted = true;
        }
	}

    public override bool ProximitySlowMotionActive() { return false; }
}




// setup
public class FengriffSetup : BaseAI {

    // monobehavior override
	public override void Start(SelroTor blade1, SelroTor blade2) {
	
		// setup
		mBlade1 = blade1;
		mBlade2 = blade2;
		
		// sparks
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);
		
		blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);
		
		// move away from field
		Vector3 pos = new Vector3(0,0.0f,8.5f);
		blade1.MoveComponent.Teleport( pos, Vector3.zero, true);
		MaintainPositionMovement move = (MaintainPositionMovement) mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		move.SetTargetPos(pos);
		
		// lock blade in place
		blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);
		move = (MaintainPositionMovement) mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		move.SetTargetPos(Vector3.zero);
		blade2.StabilityComponent.OverrideWobble(true,0,0 ); 
		
		// set camera to custom so we can position it
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, 
				new Vector3(-2f, 4f, 2f), new Vector3(50f, 135f, 0f));
				
		PlaySpiritEffects();
		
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
