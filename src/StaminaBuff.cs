/*
 * Stamina buff: pushes a stamina control of 1 and agility of 1 × strength for the duration and
 * shows a stamina effect. RemoveBuff pops the stamina control by its id and removes the effect;
 * any impact zeroes the remaining life.
 */
using UnityEngine;

public class StaminaBuff : BaseBuff
{
	private SelroTor mBlade;
	private Effect mEffect;
	private int mStaminaControlId = -1;

	public override void ApplyBuff(SelroTor blade, float strength, float duration)
	{
		mBlade = blade;
		mLife = duration;

		// The returned id lets RemoveBuff pop exactly this stamina control.
		mStaminaControlId = mBlade.Attributes.Stamina.PushControlValue(1f, mLife);
		mBlade.Attributes.Agility.PushControlValue(1f * strength, mLife);

		mEffect = blade.EffectComponent.AddEffect("VFX/FX_Stamina", true);
	}
	
	//--------------------------------------------------------------------
	
	public override void RemoveBuff( SelroTor blade )
	{
		// The stamina pop is tied to the effect check, so it happens at most once, since mEffect
		// is cleared below.
		if(mEffect != null)
		{
			mBlade.Attributes.Stamina.PopControlValue(mStaminaControlId);

			mEffect.Stop(false);
			mBlade.EffectComponent.RemoveEffect(mEffect);
			mEffect = null;
		}
	}
	
	//--------------------------------------------------------------------
	
	public override void HandleImpact(Vector3 pos)
	{
		// Zeroing life spends the buff on the first impact.
		mLife = 0;
	}
}
