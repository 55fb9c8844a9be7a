/*
 * Lays out the blades before an attack. Contact sparks are turned off, the first blade is put at z
 * = -8.5 and brightened, and the second goes to the origin. Both are held in place while the
 * spirit effects play, and the camera eases back from near the origin to (0, 4, -8) over 1.5
 * seconds.
 */
using UnityEngine;

public class HerculesSetup : BaseAI
{
	public HerculesSetup(){
	}
	
	public override void Start(SelroTor blade1,SelroTor blade2){
		mBlade1 = blade1;
		mBlade2 = blade2;
		
		mBlade1.EffectComponent.SetContactSparksActive(false);
		mBlade2.EffectComponent.SetContactSparksActive(false);
		
		Vector3 pos = new Vector3(0,0,-.5f * 17);
		blade1.MoveComponent.Teleport(pos,Vector3.zero, true);
		
		MaintainPositionMovement movement = mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
		movement.SetTargetPos(pos);
		blade1.ModelComponent.SetMaterialBrightness(3,2);
		
		blade2.MoveComponent.Teleport(Vector3.zero,Vector3.zero, true);
		movement = mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION) as MaintainPositionMovement;
		movement.SetTargetPos(Vector3.zero);
		PlaySpiritEffects ();
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null,0f,new Vector3(0f,.5f,-1 * .5f * 4.6f),new Vector3(5.75f,0,0));
		(CameraManager.Instance.GetActiveCamera() as TransformCamera).MoveCamera(new Vector3(0,8*.5f,-1f * .5f * 16f),new Vector3(25,0,0),CameraManager.Instance.GetCameraFOV(),1.5f,TransformCamera.LerpType.EASEOUT);

		FinishSpiritAnim ();
	}
	
	/// <summary>
	/// Returns false on every call, unlike the attack classes, which return true while their
	/// timeline runs.
	/// </summary>
	public override bool Update(float dTime){

		
		return false;
	}
	public override void Stop(bool earlyStop){	
		// Spirit effects are cleared only on an early stop.
		if(earlyStop){
			KillSpiritEffects(false);
		}
	}
}
