/*
 * Puts the first blade at z = 7 and brightens it, and puts the second at the origin. Both are held
 * in place with contact sparks off, and the spirit effects start. The transform camera starts at
 * (-1, 1.5, 1), pitched 40 degrees with 135 degrees of yaw. Over one second it rises to (-3.75,
 * 4.75, 3.75) at the same angle, and IfritorAttack later moves this same camera.
 */
using UnityEngine;

public class IfritorSetup : BaseAI
{
	public IfritorSetup(){
	}
	
	public override void Start(SelroTor blade1,SelroTor blade2){
		mBlade1 = blade1;
		mBlade2 = blade2;

		Vector3 pos = new Vector3(0,0,.5f * 14);
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);
		
		blade1.MoveComponent.Teleport(pos,Vector3.zero,true);
		MaintainPositionMovement movement = mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
		movement.SetTargetPos(pos);
		blade1.ModelComponent.SetMaterialBrightness(3,2);
		
		blade2.MoveComponent.Teleport(Vector3.zero,Vector3.zero, true);
		PlaySpiritEffects();
		movement = mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
		movement.SetTargetPos(Vector3.zero);
		
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM,null,null,0f,new Vector3(-1f*.5f * 2f,.5f * 3f ,.5f * 2f),new Vector3(1f * .5f* 80f,.5f * 270f,0));
		(CameraManager.Instance.GetActiveCamera() as TransformCamera).MoveCamera(new Vector3(-1f * .5f * 7.5f,.5f * 9.5f,.5f * 7.5f),new Vector3(1f * .5f*80,.5f *  270f,0),CameraManager.Instance.GetCameraFOV(),1f,TransformCamera.LerpType.EASEINOUT);

		FinishSpiritAnim();
	}
	
	public override bool Update(float dTime){		
		return false;
	}
	
	public override void Stop(bool earlyStop){	
		if(earlyStop){
			KillSpiritEffects(false);
		}
	}
	
}
