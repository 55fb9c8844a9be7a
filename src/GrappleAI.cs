using UnityEngine;

public class GrappleAI : BaseAI {

    // ai info 
    public override bool IsCombatAI() { return true; }
	
	// the character is going into an attack stance for part of the fight
	// keep them from moving
	
	int mDefenderImpactResistModifierId = -1;
	int mDefenderAttackPowerModifierId = -1;
	int mDefenderSpeedModifierId = -1;
	
	int mAttackerSpeedModifierId = -1;
	int mAttackerAttackPowerModifierId = -1;
	int mAttackerImpactResistModifierId = -1;
	
	
    // monobehavior override
	public override void Start(SelroTor blade1, SelroTor blade2) {
		
		// setup
		mBlade1 = blade1;
		mBlade2 = blade2;
		
		// the attacker loses a lot of his speed and attackPower
		mAttackerSpeedModifierId = mBlade1.Attributes.Agility.PushControlValue(0.25f,-1);
		// Pushing -1.5 times the base value drives attack below zero before any clamp; the second
		// argument -1 is passed as is.
		mAttackerAttackPowerModifierId = mBlade1.Attributes.Attack.PushControlValue(-1.5f*mBlade1.Attributes.Attack.GetBaseValue(), -1);
		
		// the defender as well
		mDefenderSpeedModifierId = mBlade2.Attributes.Agility.PushControlValue(0.25f,-1);
		mDefenderAttackPowerModifierId = mBlade2.Attributes.Attack.PushControlValue(-1.5f*mBlade2.Attributes.Attack.GetBaseValue(), -1);
		
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.FRAME, mBlade1.transform, mBlade2.transform, 2.0f, new Vector3(0.5f,0,0), Vector3.zero);
		
		// Called once at start so both tops get charge targets on the first frame, before Update
		// runs.
		UpdateChargeLocation();
	}
	
	public override void Stop(bool earlyStop) {
		
		// let players regain their attributes
		mBlade1.Attributes.Agility.PopControlValue(mAttackerSpeedModifierId);
		// Pops must use the exact ids from Start; Stop without Start would pass -1.
		mBlade2.Attributes.Agility.PopControlValue(mDefenderSpeedModifierId);
		mBlade1.Attributes.Attack.PopControlValue(mAttackerAttackPowerModifierId);
		mBlade2.Attributes.Attack.PopControlValue(mDefenderAttackPowerModifierId);
		
	}
	
    public override bool Update( float dTime ) {
		
		UpdateChargeLocation();

        // Never ends on its own; it runs until stopped from outside.
        return true;
	}
	
	void UpdateChargeLocation() {
		
		// mBlade1 dir from mBlade2
		Vector3 mBlade2ToBlade1Dir = mBlade2.MoveComponent.Position() - mBlade1.MoveComponent.Position();
		mBlade2ToBlade1Dir.y = 0;
		// If both tops share x and z this normalizes a zero vector and the target falls on the
		// other top's centre.
		mBlade2ToBlade1Dir.Normalize();
		 
		// mBlade1 rotated 90
		Vector3 mBlade1PerpDir = new Vector3(mBlade2ToBlade1Dir.z, 0, -mBlade2ToBlade1Dir.x);
		
		// set postion infront of mBlade1 rotated 90 degress towards center
		((ChargeMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE)).
			SetTargetPos(mBlade2.MoveComponent.Position() + mBlade1PerpDir*0.7f);
		
		// set posn in 90 degreeson opposite side
		Vector3 mBlade1ToBlade2Dir = mBlade1.transform.position - mBlade2.transform.position;
		mBlade1ToBlade2Dir.y = 0;
		mBlade1ToBlade2Dir.Normalize();
		
		mBlade1PerpDir = new Vector3(mBlade1ToBlade2Dir.z, 0, -mBlade1ToBlade2Dir.x);
						
		((ChargeMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE)).
			SetTargetPos(mBlade1.MoveComponent.Position() + mBlade1PerpDir*0.7f);
		
	}
		
}
