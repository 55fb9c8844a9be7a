/*
 * Lays out the blades before an attack. The first blade is teleported to z = -8.5 and brightened,
 * the second goes to the origin, and both are held in place with contact sparks off while the
 * spirit effects play. The camera starts close behind the origin and eases back to (0, 4, -8),
 * tilting from 5.75 to 25 degrees over 1.5 seconds.
 */
using UnityEngine;

public class HadesSetup : BaseAI
{
	public HadesSetup(){
	}
	
	public override void Start(SelroTor blade1,SelroTor blade2){
		base.Start(blade1, blade2);	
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
	
	public override void Stop(bool earlyStop){
		// Spirit effects are killed here only when the stop comes early.
		if(earlyStop){
			KillSpiritEffects(false);
		}
		base.Stop(earlyStop);
	}
	
	public override bool Update(float dTime){
		return false;
	}
}
