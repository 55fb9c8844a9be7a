/*
 * Puts the first blade at z = 7 and the second at the origin and holds both there with contact
 * sparks off. It then starts the spirit effects and sets an orbit camera on the second blade.
 */
using UnityEngine;

public class HyrusSetup : BaseAI
{
	public HyrusSetup(){
	}
	
	public override void Start(SelroTor blade1,SelroTor blade2){
		mBlade1 = blade1;
		mBlade2 = blade2;
		
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);
		
		Vector3 pos = new Vector3(0,0,.5f * 14);
		mBlade1.MoveComponent.Teleport(pos,Vector3.zero,true);
		mBlade2.MoveComponent.Teleport(Vector3.zero,Vector3.zero, true);
		MaintainPositionMovement movement = mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
		movement.SetTargetPos(pos);
		
		movement = mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
		movement.SetTargetPos(Vector3.zero);
		PlaySpiritEffects();

		CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, mBlade2.transform,null,0f,new Vector3(0,.5f * 3f,.5f * 13f),new Vector3(.15f,.5f * 5,-1 * .5f * 6f));

		FinishSpiritAnim();
		
	}
	
	public override bool Update(float dTime)
	{
		
		// Returns false on every call, whereas the attack classes return true while their timeline
		// is still running.
		return false;
	}
	public override void Stop(bool earlyStop){	
		// Spirit effects are cleared only on an early stop.
		if(earlyStop){
			KillSpiritEffects (false);
		}
	}

}
