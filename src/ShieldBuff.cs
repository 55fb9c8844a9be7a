using UnityEngine;

public class ShieldBuff : BaseBuff
{
	private Effect mEffect;
	private ShieldEffect mShieldEffect;
	private SelroTor mBlade;
	public override void ApplyBuff(SelroTor blade, float strength, float duration)
	{
		mLife = duration;
		mBlade = blade;

		// The effect prefab must carry ShieldEffect, since RemoveBuff and HandleImpact use it.
		mEffect = blade.EffectComponent.AddEffect("VFX/FX_Shield_DomeLow", true);
		mShieldEffect = mEffect.gameObject.GetComponent<ShieldEffect>();
		
		// Flat boosts that don't scale with strength.
		blade.Attributes.Defense.PushControlValue(0.15f, mLife);
		blade.Attributes.CollisionRadius.PushControlValue(0.5f, mLife);
	}
	
	//--------------------------------------------------------------------
	
	public override void RemoveBuff( SelroTor blade )
	{
		// Done plays the end animation and removes the effect about a second later.
		mShieldEffect.Done(blade);
		mEffect = null;
		
	}
	//--------------------------------------------------------------------
	
	// used to check for termination by duration.  
	// left to the derived object to determine adjust internal state 
	// @dTime is a delta time to avoid having to call time function repeatedly
	public override bool Update(float dTime)
	{
		mLife -= dTime;
		return (mLife > 0);
	}
	
	//--------------------------------------------------------------------
	
	public override void HandleImpact(Vector3 pos)
	{
		// The impact direction points from this blade to the other one. pos is not used.
		Vector3 dir = (BladeManager.Instance.GetOtherBlade(mBlade).transform.position - mBlade.transform.position).normalized;
		mShieldEffect.HandleImpact(dir, mBlade);
	}
}
