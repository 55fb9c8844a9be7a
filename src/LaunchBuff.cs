/*
 * Two launch buffs. LaunchBuff raises attack, defense and agility and brightens the blade for the
 * given duration, adding a visual effect only at near-full strength; RemoveBuff stops and removes
 * any effect. LaunchFailBuff sets a very long life and relies on its bounce check in Update
 * instead.
 */
using UnityEngine;

public class LaunchBuff : BaseBuff
{
	private SelroTor mBlade;
	private Effect mEffect;
	private Effect mEffect2;
	
	private ParticleSystem emitter;
	
	public override void ApplyBuff(SelroTor blade, float strength, float duration)
	{
		mBlade = blade;
		mLife = duration;

		mBlade.ModelComponent.SetMaterialBrightness(3f * strength, mLife);
		// Attack and defense gain half their base value scaled by strength, so base attack 20 at
		// strength 1 adds 10.
		mBlade.Attributes.Attack.PushControlValue(blade.Attributes.Attack.GetBaseValue() * 0.5f * strength, mLife);
		mBlade.Attributes.Defense.PushControlValue(blade.Attributes.Defense.GetBaseValue() * 0.5f * strength, mLife);
		mBlade.Attributes.Agility.PushControlValue(5f * strength, mLife);

		// Below strength 0.9 no visual effect is added, so RemoveBuff has nothing to stop.
		if(strength >= 0.9f)
		{
			mEffect = blade.EffectComponent.AddEffect("VFX/Buffs/LaunchEffect", true);
		}
	}
	
	//--------------------------------------------------------------------
	
	public override void RemoveBuff( SelroTor blade )
	{
		if(mEffect != null)
		{
			mEffect.Stop(false);
			mBlade.EffectComponent.RemoveEffect(mEffect);
			mEffect = null;
		}

		if(mEffect2 != null)
		{
			mEffect2.Stop(false);
			mBlade.EffectComponent.RemoveEffect(mEffect2);
			mEffect2 = null;
		}
	}
	
	//--------------------------------------------------------------------
	
	public override void HandleImpact(Vector3 pos)
	{
	}
}

public class LaunchFailBuff : BaseBuff
{
	private SelroTor mBlade;
	private bool mDamageSent = false;

	public override void ApplyBuff(SelroTor blade, float strength, float duration)
	{
		mBlade = blade;
		// A life of 10000 keeps duration from ending this buff; Update's bounce test does instead.
		mLife = 10000;
		mDamageSent = false;
	}

	public override void HandleImpact(Vector3 pos)
	{
	}

	// used to check for termination by duration.  
	// left to the derived object to determine adjust internal state 
	// @dTime is a delta time to avoid having to call time function repeatedly
	public override bool Update(float dTime)
	{
		// Returns false once the blade has bounced three or more times, and true before that.
		if(mBlade.MoveComponent.BouncedCount() >= 3 && !mDamageSent)
		{
			return false;
		}
		return true;
	}
}
