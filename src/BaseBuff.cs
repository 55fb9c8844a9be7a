/*
 * Defines the base timed buff: ApplyBuff sets its remaining life, Update counts it down each
 * frame, and mNext chains idle instances in BuffManager's per-type pools.
 */
using UnityEngine;

//=======================================================================

public class BaseBuff
{
	public enum BuffType
	{
		SPEEDBOOST = 0,
		SHIELD,
		DODGE,
		STAMINA,
		LAUNCH,
		TUTORIAL,
		LAUNCHFAIL,

		NUMTYPES
	}

	//-----------------------------------

	protected BuffType mBuffType;
	protected float		mLife;

	/// <summary>
	/// Links to the next idle buff of the same type while this one sits in a pool.
	/// </summary>
	public BaseBuff mNext = null;

	//-----------------------------------

	public void					SetBuffType(BuffType type)
	{
		mBuffType = type;
	}
	public BuffType				GetBuffType()
	{
		return mBuffType;
	}

	public virtual void			ApplyBuff(SelroTor blade, float strength, float duration)
	{
		mLife = duration;
	}

	public virtual void			RemoveBuff(SelroTor blade)
	{
		
	}

	public virtual bool			Update(float dTime)
	{
		// With a duration of 2 and dTime 0.5, the fourth call brings life to 0 and returns false.
		mLife -= dTime;
		if (mLife <= 0.0f)
			return false;
		return true;
	}

	public virtual void			HandleImpact(Vector3 pos)
	{
		
	}
}
