/*
 * Speed buff: brightens the blade, raises attack by half its base and agility by 5 × strength for
 * the duration, and shows an attack effect that RemoveBuff stops and removes.
 */
using UnityEngine;

public class SpeedBoostBuff : BaseBuff
{
	private SelroTor mBlade;
	private Effect mEffect;
	public override void ApplyBuff(SelroTor blade, float strength, float duration)
	{
		mBlade = blade;
		mLife = duration;

		blade.ModelComponent.SetMaterialBrightness(3f * strength, mLife);
		mBlade.Attributes.Attack.PushControlValue(blade.Attributes.Attack.GetBaseValue() * 0.5f * strength, mLife);
		mBlade.Attributes.Agility.PushControlValue(5f * strength, mLife);

		mEffect = blade.EffectComponent.AddEffect("VFX/FX_Attack", true);
	}
	
	//--------------------------------------------------------------------
	
	public override void RemoveBuff( SelroTor blade )
	{
		// Clearing mEffect makes a second RemoveBuff call do nothing.
		if(mEffect != null)
		{
			mEffect.Stop(false);
			mBlade.EffectComponent.RemoveEffect(mEffect);
			mEffect = null;
		}
	}
}
